/*
 * Lists the installed input languages and the system time zones, and applies each selection to the
 * system at once. A language is passed by its LCID to KeyboardInputChanger, as both the current
 * and the default input language. A time zone is passed by its id to TimeZoneChanger. Because the
 * constructor sets the first selections through the same setters, creating this view model applies
 * the user's default input language and the local time zone again.
 */
using GalaSoft.MvvmLight;
using Hub.Common.Extensions;
using Hub.Common.Menu;
using Hub.Core;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Forms;

namespace Hub.UI.ViewModels
{
    class LanguageMenuViewModel : ViewModelBase , IMenuItemModel
    {
        private ObservableCollection<CultureInfo> languages;
        private CultureInfo selectedLanguage;
        private ObservableCollection<TimeZoneInfo> timeZones;
        private TimeZoneInfo selectedTimeZone;

        public ObservableCollection<CultureInfo> Languages
        {
            get
            {
                return languages;
            }
            set
            {
                Set(ref languages, value);
            }
        }

        public CultureInfo SelectedLanguage
        {
            get
            {
                return selectedLanguage;
            }
            set
            {
                Set(ref selectedLanguage, value);

                int lcid = selectedLanguage.LCID;

                KeyboardInputChanger.SetCurrentInputLanguage(lcid);
                KeyboardInputChanger.SetUserDefaultInputLanguage(lcid);
            }
        }
        public ObservableCollection<TimeZoneInfo> TimeZones
        {
            get
            {
                return timeZones;
            }
            set
            {
                Set(ref timeZones, value);
            }
        }

        public TimeZoneInfo SelectedTimeZone
        {
            get
            {
                return selectedTimeZone;
            }
            set
            {
                Set(ref selectedTimeZone, value);

                TimeZoneChanger.SetSystemTimeZone(selectedTimeZone.Id);
            }
        }

        public LanguageMenuViewModel()
        {
            SetupLanguages();
            SetupTimeZones();
        }

        private void SetupTimeZones()
        {
            TimeZones = TimeZoneInfo.GetSystemTimeZones().AsObservableCollection();
            SelectedTimeZone = TimeZoneInfo.Local;
        }

        private void SetupLanguages()
        {
            try
            {
                Languages = new ObservableCollection<CultureInfo>();

                // The selection is set before the list is filled. Any exception during setup is
                // swallowed, and Languages keeps whatever was added before it was thrown.
                SelectedLanguage = new CultureInfo(KeyboardInputChanger.GetUserDefaultInputLanguage());

                // Each installed Windows Forms input language adds its culture to the list.
                foreach (InputLanguage input in InputLanguage.InstalledInputLanguages)
                    Languages.Add(input.Culture);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Required by IMenuItemModel; the arguments are ignored.
        /// </summary>
        public void OnSelect(string[] args)
        {
        }
    }
}
