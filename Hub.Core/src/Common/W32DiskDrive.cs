/*
 * Lists USB-attached physical disks and maps a drive letter back to its physical disk, both
 * through WMI queries on Win32_DiskDrive. Each disk is identified by the number that ends its
 * DeviceID. The constructor stores this number and the drive-letter lookup returns it, so the
 * results of the two searches can be compared directly. The lookup walks two levels of WMI
 * associations: from disk to partitions, then from partition to logical disks.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Text.RegularExpressions;

namespace Hub.Common
{
    public class W32DiskDrive
    {
        public int DeviceId { get; }
        public string Caption { get; }
        public W32DiskDrive(int deviceId, string caption)
        {
            DeviceId = deviceId;
            Caption = caption;
        }

        /// <summary>
        /// Lazy iterator: the WMI query runs only when enumeration starts, and each disk is built
        /// as it is reached.
        /// </summary>
        public static IEnumerable<W32DiskDrive> GetRemoveableDevices()
        {
            string query = "SELECT Caption, DeviceID, Signature FROM Win32_DiskDrive WHERE InterfaceType='USB'";
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
            foreach (var drive in searcher.Get())
            {
                string devIdStr = drive["DeviceID"].ToString();
                // Takes the number that ends the device id, so "PHYSICALDRIVE12" gives 12.
                int devId = Convert.ToInt32(Regex.Match(devIdStr, @"\d+$").Value);
                yield return new W32DiskDrive(devId, drive["Caption"].ToString());
            }
        }
        public override string ToString()
        {
            return Caption;
        }
        /// <summary>
        /// Returns the number of the physical disk holding the volume with the given letter, or -1
        /// when no logical disk matches.
        /// </summary>
        public static int GetSerialOfDiskByDriveLetter(char driveLetter)
        {
            foreach (var drive in new ManagementObjectSearcher("select DeviceID, Signature from Win32_DiskDrive").Get())
            {
                foreach (ManagementBaseObject o in new ManagementObjectSearcher($"associators of {{Win32_DiskDrive.DeviceID='{drive["DeviceID"]}'}} where AssocClass = Win32_DiskDriveToDiskPartition").Get())
                {
                    if (o != null)
                    {
                        foreach (var o2 in new ManagementObjectSearcher($"associators of {{Win32_DiskPartition.DeviceID='{o["DeviceID"]}'}} where AssocClass = Win32_LogicalDiskToPartition").Get())
                        {
                            // Compares against the first character of the logical disk name, such
                            // as "C:". The char match is case-sensitive, so 'c' does not find
                            // drive C.
                            if (o2?["Name"].ToString()[0] == driveLetter)
                            {
                                string devIdStr = drive["DeviceID"].ToString();
                                // Same rule as the USB listing, so both methods give equal
                                // numbers for the same disk.
                                return Convert.ToInt32(Regex.Match(devIdStr, @"\d+$").Value);
                            }
                        }
                    }
                }
            }
            return -1;
        }
    }
}
