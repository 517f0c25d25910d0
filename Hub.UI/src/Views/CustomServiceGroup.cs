/*
 * Presents a named group of Windows services as one switch: the group counts as running when any
 * member is running, and setting IsRunning starts the members in order, or stops them in reverse,
 * on a background task. Each member is checked, has its start mode changed, is started or stopped
 * and is then waited on; any failure is posted as a snackbar message and the loop moves on to the
 * next service.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Hub.Common.Messages;
using Hub.Manager.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Hub.UI.Views
{
public class CustomServiceGroup : ObservableObject
{
    public string Description
    {
        get; private set;
    }

    /// <summary>
    /// Shows the action a click would take: Stop while any member is running, otherwise Start.
    /// </summary>
    public string ButtonText {get => IsRunning ? "Stop": "Start"; }

    public IEnumerable<ServiceControllerDetail> ServiceController { get; set; }

    public bool IsRunning
    {
        get
        {
            // An empty group reports false, and pending states count as not running; e.g. one
            // Running member and one Stopped member give true.
            var anyRunning = false;
            ServiceController.ToList().ForEach(x => anyRunning = anyRunning || x.ServiceController.Status == ServiceControllerStatus.Running);
            return anyRunning;
        }
        // The assigned value is never stored. Setting it starts or stops the group on a background
        // task, then raises IsRunning and ButtonText so the getters re-read the real service states.
        set
        {
            Task.Factory.StartNew(() =>
            {
                // reset
                IsStarting = false;
                // Mouse.OverrideCursor belongs to the UI thread, so it is set through the
                // application Dispatcher from this background task.
                Application.Current.Dispatcher.Invoke(() => 
                {
                    Mouse.OverrideCursor = Cursors.AppStarting;
                });

                //action
                if (value)
                {
                    RunServiceAction("start", 3000);
                }
                else
                {
                    RunServiceAction("stop", 3000);
                }

                IsStarting = true;

                Application.Current.Dispatcher.Invoke(() => 
                {
                    Mouse.OverrideCursor = null;
                });

                RaisePropertyChanged("IsRunning");
                RaisePropertyChanged("ButtonText");
            });
        }
    }

    /// <summary>
    /// False only while a start or stop action is in progress.
    /// </summary>
    bool isStarting = true;
    public bool IsStarting
    {
        get => isStarting;
        set => Set(ref isStarting, value);
    }

    public CustomServiceGroup(string desc, ServiceControllerDetail[] services)
    {
        ServiceController = services;
        Description = desc;
    }

    private void RunServiceAction(string action, int timeout = 3000)
    {
        var services = ServiceController;

        // Stopping walks the members backwards, so [A, B, C] starts A, B, C but stops C, B, A.
        if (action == "stop")
            services = services.Reverse();

        foreach (ServiceControllerDetail service in services)
        {
            bool doNotStart = service.DoNotStart;
            ServiceController serviceController = service.ServiceController;

            try
            {
                #region Tests
                if (serviceController == null)
                    throw new Exception(serviceController.ServiceName + " is not a service.");

                // For a DoNotStart member the checks below are skipped, and this current status is
                // what the final wait expects.
                ServiceControllerStatus desiredStatus = serviceController.Status;

                if (!doNotStart)
                {
                    switch (action)
                    {
                        case "start": desiredStatus = ServiceControllerStatus.Running; break;
                        case "stop": desiredStatus = ServiceControllerStatus.Stopped; break;
                        case "kill": desiredStatus = ServiceControllerStatus.Stopped; break;
                        default: throw new Exception(action + " is an invalid Operation");
                    }

                    // Being in the desired state already counts as an error: the message is shown
                    // and this member's start mode is left unchanged.
                    if (serviceController.Status == desiredStatus)
                        throw new Exception(serviceController.ServiceName + " is already " + desiredStatus.ToString().ToLower() + ".");

                    if (desiredStatus == ServiceControllerStatus.Stopped && !serviceController.CanStop)
                        throw new Exception(serviceController.ServiceName + " cannot stop.");
                }
                    #endregion

                if (action == "start")
                {
                    // A DoNotStart member is still switched to Manual start mode but is not
                    // started.
                    serviceController.ChangeStartMode("Manual");
                    if (!doNotStart)
                        serviceController.Start();
                }

                if (action == "stop")
                {
                    serviceController.ChangeStartMode("Disabled");
                    // Stop is skipped when the service is already stopped or stopping.
                    if (serviceController.Status != ServiceControllerStatus.Stopped && serviceController.Status != ServiceControllerStatus.StopPending)
                        serviceController.Stop();
                }

                if (action == "kill")
                {
                    serviceController.ChangeStartMode("Disabled");
                    serviceController.Kill();
                }
                        
                if (!serviceController.HasStateInTime(desiredStatus, timeout))
                    throw new Exception("Operation timeout while setting " + serviceController.ServiceName + " into state " + desiredStatus.ToString().ToLower() + ".");
            }
            catch (Exception x)
            {
                // Errors are caught per member, so one failure does not halt the rest of the
                // group.
                Messenger.Default.Send(new SnackbarInformationMessage(x.Message));
            }
        }
    }

    public override string ToString()
    {
        // Queries the live status of every member each time it is called.
        return (IsRunning ? "✔ " : "❌ ") + Description;
    }
}

public class ServiceControllerDetail
{
    /// <summary>
    /// Members flagged this way are not started by the group, yet they are still disabled and
    /// stopped with it.
    /// </summary>
    public bool DoNotStart { get; set; } = false;

    public ServiceControllerDetail() { }

    public ServiceControllerDetail(ServiceController serviceController)
    {
        ServiceController = serviceController;
    }

    public ServiceController ServiceController { get; private set; }
}
}
