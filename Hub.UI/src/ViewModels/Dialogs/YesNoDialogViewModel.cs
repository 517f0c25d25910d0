/*
 * Holds the question text that a yes/no dialog displays.
 */
using GalaSoft.MvvmLight;

namespace Hub.UI.ViewModels.Dialogs
{
    public class YesNoDialogViewModel : ViewModelBase
    {
        public string QuestionText { get; set; }
    }
}
