/*
 * Prepares the machine on first run: registers a logon-triggered, highest-privilege scheduled task
 * if none named Launchpad exists, creates the data subfolders, then unpacks embedded resources
 * under the data folder. Setup calls these in that order; the folders must exist before the
 * resource copy, since File.Create does not create missing directories.
 */
using Microsoft.Win32.TaskScheduler;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Hub.Common
{
    public static class FirstSteps
    {
        public static void Setup()
        {
            CreateLaunchpadTask();
            CreateDirectories();
            CopyFolderStructureFromAssembly("Hub.Common.ProgramData.", Paths.DataFolder);
        }

        private static void CreateLaunchpadTask()
        {
            var task = TaskService.Instance?.GetTask("Launchpad");
            if (task == null)
            {
                TaskDefinition td = TaskService.Instance.NewTask();
                td.RegistrationInfo.Description = "Hub autostart task";
                td.Actions.Add(new ExecAction(Paths.Exe.LaunchpadExe));
                td.Triggers.Add(new LogonTrigger());
                td.Principal.RunLevel = TaskRunLevel.Highest;
                // The registered task is run at once, so the launcher starts now and not only at
                // the next logon.
                TaskService.Instance.RootFolder.RegisterTaskDefinition("Launchpad", td).Run();
            }
        }

        private static void CreateDirectories()
        {
            Directory.CreateDirectory(Paths.TempFolder);
            Directory.CreateDirectory(Paths.LogsFolder);
            Directory.CreateDirectory(Paths.Resources.SystemImagesFolder);
            Directory.CreateDirectory(Paths.Resources.HubInstallerFolder);
            Directory.CreateDirectory(Paths.Resources.BrasarixInstallerFolder);
        }

        private static void CopyFolderStructureFromAssembly(string assemblyRoot, string targetPath)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var resourceNames = assembly.GetManifestResourceNames();

            foreach (var resourceName in resourceNames)
            {
                if (resourceName.StartsWith(assemblyRoot))
                {
                    // The prefix is stripped and the rest split on dots; all parts but the last
                    // two become folders, and the last two form name.extension:
                    // "Hub.Common.ProgramData.resources.bg.png" gives resources\bg.png.
                    var folderParts = resourceName.Substring(assemblyRoot.Length).Split('.');
                    var folders = string.Join(@"\", folderParts.Take(folderParts.Length - 2));
                    if (folders != "") folders += @"\";
                    var file = folderParts[folderParts.Length - 2] + "." + folderParts.Last();
                    var filePath = Path.Combine(targetPath, folders, file);

                    // An existing file is never overwritten, so running Setup again leaves files
                    // already on disk unchanged.
                    if (!File.Exists(filePath))
                    {
                        using (Stream input = assembly.GetManifestResourceStream(resourceName))
                        {
                            using (Stream output = File.Create(filePath))
                            {
                                input.CopyTo(output);
                            }
                        }
                    }
                }
            }
        }

        private static void CreateEmptyFileIfNotExist(string fileName)
        {
            if (!File.Exists(fileName))
            {
                // The parent folder is created first because File.Create fails when it is missing;
                // Close releases the handle held by the returned stream.
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                File.Create(fileName).Close();
            }
        }
    }
}
