/*
 * Controls a fan service through a shared memory-mapped file named "HubFanControl". The object
 * stored there holds the speed, an automatic-mode flag and a consent flag. The constructor reads
 * that object, writes a default one when none exists, and fills the fields directly. Each property
 * setter updates its field, raises change notification through Set, and writes the matching value
 * back into the shared object on a worker thread. Custom mode and speed both depend on consent:
 * turning custom mode on without it shows a yes/no dialog first, and speed changes are ignored
 * until consent is given.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Hub.Common.Extensions;
using Hub.Core.FanControl;
using Hub.UI.ViewModels.Dialogs;
using Hub.UI.Views.Dialogs;
using MaterialDesignThemes.Wpf;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using TinyIpc.IO;

namespace Hub.UI.ViewModels
{
    public class FanControlMenuViewModel : ViewModelBase
    {
        private readonly object speedValueLock = new object();

        private int speedValue;
        private bool isCustom;
        private bool isSureToHarm;
        private readonly TinyMemoryMappedFile fanConnection;

        public int SpeedValue
        {
            get 
            {
                return speedValue;        
            }
            set
            {
                // Without consent the new value is dropped and no change notification is raised,
                // so the stored speed stays as it was.
                if (!IsSureToHarm)
                    return;

                Set(ref speedValue, value);
                lock (speedValueLock)
                {
                    // This wakes any task still waiting from an earlier set. For example, setting
                    // 40 and then 60 within 500 ms wakes the task for 40, which skips its write,
                    // and only the task for 60 times out and writes 60.
                    Monitor.PulseAll(speedValueLock);
                }
                Task.Run(() =>
                {
                    lock (speedValueLock)
                    {
                        // Wait returns true when pulsed by a newer value, which skips this
                        // now-stale write; a pulse sent before this task began waiting is missed,
                        // so the value is compared as well.
                        if (!Monitor.Wait(speedValueLock, 500) && value == speedValue)
                        {
                            fanConnection.ModifyObj<FanControlServiceInterface>((data) =>
                            {
                                data.Speed = value;
                                return data;
                            });
                        }
                    }
                });
            }
        }

        public bool IsCustom
        {
            get
            {
                return isCustom;
            }
            set
            {
                // Turning custom mode on without consent waits for the dialog. If the user
                // confirms, the consent flag is set first, so the nested IsCustom assignment takes
                // the else branch and is stored. If the user declines, isCustom is left unchanged.
                if (value && !IsSureToHarm)
                {
                    Task.Run(async () =>
                    {
                        // The dialog must be created and shown on the UI thread, so the worker
                        // task hands the work to the dispatcher.
                        await Application.Current.Dispatcher.InvokeAsync(async () =>
                        {
                            if (await CheckIfSureToHarm())
                            {
                                IsSureToHarm = true;
                                IsCustom = true;
                            }
                        });
                    });
                }
                else
                {
                    Set(ref isCustom, value);
                    Task.Run(() =>
                    {
                        fanConnection.ModifyObj<FanControlServiceInterface>((data) =>
                        {
                            // Custom mode is stored inverted, as the service's automatic flag.
                            data.IsAuto = !value;
                            return data;
                        });
                    });
                }
            }
        }

        public async Task<bool> CheckIfSureToHarm()
        {
            YesNoDialogViewModel vm = new YesNoDialogViewModel()
            {
                QuestionText = "Custom fan speeds may harm your system, are you sure that you want to continue?"
            };

            YesNoDialog view = new YesNoDialog()
            {
                DataContext = vm
            };

            // A dismissed dialog or any result that is not a bool gives null, and null counts as
            // not sure.
            bool? result = await DialogHost.Show(view, "RootDialog") as bool?;

            bool sure = result.GetValueOrDefault();

            fanConnection.ModifyObj<FanControlServiceInterface>((data) =>
            {
                data.IsSureToHarm = sure;
                return data;
            });

            return sure;
        }

        public bool IsSureToHarm
        {
            get
            {
                return isSureToHarm;
            }
            set
            {
                Set(ref isSureToHarm, value);
                Task.Run(() =>
                {
                    fanConnection.ModifyObj<FanControlServiceInterface>((data) =>
                    {
                        data.IsSureToHarm = value;
                        return data;
                    });
                });
            }
        }

        public ICommand SetModeCommand { get; }

        public FanControlMenuViewModel()
        {
            fanConnection = new TinyMemoryMappedFile("HubFanControl");

            FanControlServiceInterface intf = fanConnection.ReadObj<FanControlServiceInterface>();

            if (intf == null)
            {
                intf = new FanControlServiceInterface();

                fanConnection.WriteObj(intf);
            }

            // The fields are set directly instead of through the setters, which would write back
            // to the shared object and, for custom mode, could open the consent dialog while the
            // object is being built.
            speedValue = intf.Speed;
            isCustom = !intf.IsAuto;
            isSureToHarm = intf.IsSureToHarm;
        }
     }
}
