using Microsoft.Win32.TaskScheduler;
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;

namespace Hub.Common
{
    public static class PermElevator
    {
        /// <summary>
        /// Returns only when the process is already elevated and, with registerElevationTask, a
        /// task for this exe path exists. Every other path exits this process.
        /// </summary>
        public static void ElevateSelf(bool registerElevationTask = false)
        {
            var hubPath = Process.GetCurrentProcess().MainModule.FileName;
            var hubName = Path.GetFileNameWithoutExtension(hubPath);
            var isProcAdmin = (new WindowsPrincipal(WindowsIdentity.GetCurrent())).IsInRole(WindowsBuiltInRole.Administrator);

            if (!registerElevationTask)
            {
                // Without the task only elevation is asked for; RestartAsAdmin always exits.
                if (!isProcAdmin)
                    RestartAsAdmin(hubPath);
                return;
            }

            var taskName = hubName + "ElevationTask";
            Microsoft.Win32.TaskScheduler.Task task = TaskService.Instance?.GetTask(taskName);

            // check for existing task and if the app path matches
            if (task?.Definition.Actions[0] is ExecAction action && action.Path != hubPath)
            {
                // Only an elevated instance replaces the stale task. Otherwise it restarts
                // elevated and comes back here.
                if (isProcAdmin)
                {
                    TaskService.Instance.RootFolder.DeleteTask(taskName);
                    task = null;
                }
                else
                {
                    RestartAsAdmin(hubPath);
                }
            }

            // create elevation task
            if (task == null)
            {
                if (isProcAdmin)
                {
                    TaskDefinition td = TaskService.Instance.NewTask();
                    td.Actions.Add(new ExecAction(hubPath));
                    td.Principal.RunLevel = TaskRunLevel.Highest;
                    // The task starts the elevated copy, so this instance exits right after.
                    TaskService.Instance.RootFolder.RegisterTaskDefinition(taskName, td).Run();
                }
                else
                {
                    RestartAsAdmin(hubPath);
                }

                Environment.Exit(0);
            }
            
            // start elevated app if not elevated now
            if (!isProcAdmin)
            {
                // Starts the elevated copy through the highest-level task, then leaves so only
                // that copy runs.
                task.Run();
                Environment.Exit(0);
            }
        }

        private static void RestartAsAdmin(string hubPath)
        {
            var proc = new Process();
            proc.StartInfo.UseShellExecute = true;
            proc.StartInfo.FileName = hubPath;
            // The runAs verb requests elevation through the shell. It applies only with
            // UseShellExecute set.
            proc.StartInfo.Verb = "runAs";
            proc.StartInfo.CreateNoWindow = true;
            proc.Start();
            Environment.Exit(0);
        }
    }
}
