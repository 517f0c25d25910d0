/*
 * Lists the Windows power plans and switches the active one; the selection is not stored but read
 * from the plans' active flags.
 */
using GalaSoft.MvvmLight;
using Hub.Common.Extensions;
using Hub.Core;
using System.Collections.ObjectModel;
using System.Linq;

namespace Hub.UI.ViewModels
{
    public class PowerplanMenuViewModel : ViewModelBase
    {
        private ObservableCollection<W32Powerplan> powerplans;

        public ObservableCollection<W32Powerplan> Powerplans
        {
            get { return powerplans; }
            set { Set(ref powerplans, value); }
        }

        public W32Powerplan SelectedPowerplan
        {
            // Single throws unless exactly one plan in the list is active.
            get => Powerplans.Single(x => x.IsActive);
            set
            {
                if (value != null)
                {
                    value.SetActive();
                    // Reloaded after activating so the IsActive flags, and with them the getter,
                    // reflect the new plan; null assignments are ignored.
                    Powerplans = W32Powerplan.GetAllPowerplans().AsObservableCollection();
                    RaisePropertyChanged("SelectedPowerplan");
                }
            }
        }

        public PowerplanMenuViewModel()
        {
            Powerplans = W32Powerplan.GetAllPowerplans().AsObservableCollection();
        }
    }
}
