/*
 * Manages disk shares on this computer through the WMI Win32_Share class. An instance holds a
 * share's name, path and description, and Create and Remove act on the live share with that name.
 * IsShared and the static listing query WMI again each time instead of caching. Listing goes
 * through a private helper that keeps disk-type shares only, so Remove, IsShared and
 * GetSharedFolders all see the same set.
 */
using IWshRuntimeLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Hub.Core
{
    public class W32NetShare
    {
        /// <summary>
        /// Share name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Shared directory.
        /// </summary>
        public string Directory { get; set; }

        /// <summary>
        /// Share description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Whether this folder is shared already.
        /// </summary>
        public bool IsShared
        {
            get
            {
                // Name comparison is ordinal and case-sensitive.
                return GetSharedFolders().Where(x => x.Name == this.Name).Count() > 0;
            }
        }

        /// <summary>
        /// Creates a network share for this instance.
        /// </summary>
        public void Create(bool grantFullAccessToEveryone = false)
        {
            // Any nonzero ReturnValue from Win32_Share.Create throws, and 22 is reported as an
            // existing share. Because of this, the access step below runs only after creation
            // succeeded.
            ManagementClass managementClass = new ManagementClass("Win32_Share");

            // Get the parameters for the method
            ManagementBaseObject inParams = managementClass.GetMethodParameters("Create");

            // Fill in input paramaters
            if (Description != null)
                inParams["Description"] = Description;
            inParams["Name"] = Name;
            inParams["Path"] = Directory;
            inParams["Type"] = 0x0; // Disk Drive
            // A null Access makes Create use the system default security. Custom permissions are
            // applied afterwards only when requested.
            inParams["Access"] = null;

            ManagementBaseObject outParams = managementClass.InvokeMethod("Create", inParams, null);
            uint result = (uint)outParams.Properties["ReturnValue"].Value;
            if (result == 22u)
            {
                throw new Exception("Drive is already shared.");
            }
            else if (result != 0u)
            {
                throw new Exception("Unable to share directory.");
            }

            if (grantFullAccessToEveryone)
            {
                // The Everyone trustee is identified by the world SID in binary form, which WMI
                // takes as a byte array.
                SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                byte[] sidArray = new byte[everyone.BinaryLength];
                everyone.GetBinaryForm(sidArray, 0);

                ManagementObject everyoneTrustee = new ManagementClass(new ManagementPath("Win32_Trustee"), null);
                everyoneTrustee["Name"] = "Everyone";
                everyoneTrustee["SID"] = sidArray;

                // A single allow entry for Everyone, inherited by files and subfolders. The
                // descriptor's DACL holds only this entry, so it is the whole access list handed
                // to SetShareInfo.
                ManagementObject ace = new ManagementClass(new ManagementPath("Win32_Ace"), null);
                ace["AccessMask"] = 2032127;
                ace["AceFlags"] = AceFlags.ObjectInherit | AceFlags.ContainerInherit;
                ace["AceType"] = AceType.AccessAllowed;
                ace["Trustee"] = everyoneTrustee;

                ManagementObject securityDescriptor = new ManagementClass(new ManagementPath("Win32_SecurityDescriptor"), null);
                securityDescriptor["ControlFlags"] = 4; // SE_DACL_PRESENT 
                securityDescriptor["DACL"] = new object[] { ace };
                // Binds to the share just created by its Name key. The arguments follow
                // SetShareInfo's order: maximum connections, description and access.
                ManagementObject win32Share = new ManagementObject(managementClass.Path + $".Name='{Name}'");
                win32Share.InvokeMethod("SetShareInfo", new object[] { Int32.MaxValue, Description, securityDescriptor });
            }
        }

        /// <summary>
        /// Deletes this network share
        /// </summary>
        public void Remove()
        {
            // Every disk share with a matching name is deleted, and a nonzero ReturnValue from
            // Delete throws. If no share matches, the method returns without error.
            foreach (ManagementObject o in GetSharedFolderMOs())
            {
                string name = o["Name"].ToString();

                if (name == Name)
                {
                    // Delete it
                    ManagementBaseObject outParams = o.InvokeMethod("Delete", null, null);
                    uint result = (uint)outParams.Properties["ReturnValue"].Value;
                    if (result != 0u)
                    {
                        throw new Exception("Unable to remove directory.");
                    }
                }
            }
        }

        /// <summary>
        /// Retreives all instsances of network shares currently hosted on this computer.
        /// </summary>
        public static IEnumerable<W32NetShare> GetSharedFolders()
        {
            foreach (ManagementObject share in GetSharedFolderMOs())
            {
                string name = share["Name"].ToString();
                string path = share["Path"].ToString();
                // Description may be null when WMI reports none, hence the null-conditional. Name
                // and Path are read without that check.
                string description = share["Description"]?.ToString();

                yield return new W32NetShare { Name = name, Directory = path, Description = description };
            }
        }

        private static IEnumerable<ManagementObject> GetSharedFolderMOs()
        {
            // Lazy iterator: the searcher lives until enumeration ends, so it is disposed only
            // when the caller finishes or disposes the enumerator.
            string q = "select * from win32_share";
            using ManagementObjectSearcher searcher = new ManagementObjectSearcher(q);

            foreach (ManagementObject share in searcher.Get())
            {
                string type = share["Type"].ToString();
                // Type is compared as text and only "0" passes, which leaves out special and IPC
                // shares, whose Type values differ.
                if (type == "0") // disk drive
                {
                    yield return share;
                }
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
    
}
