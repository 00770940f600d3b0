/*
 * Runs the language step of the installer. On load it finds the installed version whose label
 * matches the selected version and builds one Language entry for each language key of that
 * version. Every entry starts selected, and the first one becomes the default. A handler on the
 * view model's own PropertyChanged event keeps the default flags in line with DefaultLanguage.
 * Moving forward waits on a background task until the facade reports both components and a
 * selected product, then passes the selected keys and the default key to the facade and switches
 * to feature selection. Language wraps a CultureInfo together with a selection flag, a default
 * flag, its key and its display text.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using JaldeMex.Installer.Engine.Facade;
using JaldeMex.Installer.Translations;

namespace JaldeMex.Installer.ViewModels
{
    public class SelectLanguageViewModel : StateViewModel
    {
        private ObservableCollection<Language> _availableLanguages;
        private Language _defaultLanguage;
        /// <summary>
        /// Rebuilt from the IsSelected flags, but NavigateNext reads those flags from
        /// AvailableLanguages directly and does not use this collection.
        /// </summary>
        private ObservableCollection<Language> _selectedLanguages;
        private bool _isBusy;
        private RelayCommand<string> _languageSelectionChanged;
        private RelayCommand _viewLoaded;
        private readonly Facade _facade;

        public SelectLanguageViewModel(Facade facade)
        {
            _facade = facade;
            // The view model listens to its own notifications so that a new DefaultLanguage
            // updates the flags; Cleanup removes this subscription.
            PropertyChanged += SelectLanguageViewModel_PropertyChanged;
        }

        public RelayCommand ViewLoaded
        {
            get
            {
                return _viewLoaded
                       ?? (_viewLoaded = new RelayCommand(
                           UserControlLoaded));
            }
            set
            {
                _viewLoaded = value;
            }
        }

        public void UserControlLoaded()
        {
            ShowNavigationView = true;

            IsBusy = true;
            SelectedLanguages = new ObservableCollection<Language>();
            AvailableLanguages = new ObservableCollection<Language>();

            // First throws InvalidOperationException if no installed version carries the selected
            // version's label.
            foreach (var lang in _facade.GetInstalledVersions().First(x => x.Label.Equals(_facade.GetSelectedVersion().Label)).AvailableLanguages)
            {
                // Each entry starts selected and only the key "en" starts without the not-default
                // flag. GetCultureInfo throws CultureNotFoundException for a key it does not know.
                AvailableLanguages.Add(new Language(CultureInfo.GetCultureInfo(lang.Key), true, lang.Key != "en", lang.Key));
            }
            // Holds the same Language instances, so the selection flags are shared between both
            // collections.
            SelectedLanguages = new ObservableCollection<Language>(AvailableLanguages);

            // Setting this fires the handler, which moves the default flag to the first entry, not
            // to "en". For keys "de" and "en", "de" becomes the default and "en" gets
            // IsNotDefaultLanguage true. On an empty list First throws.
            DefaultLanguage = AvailableLanguages.First();
            IsBusy = false;
            EnableNextBtn = true;
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        public ObservableCollection<Language> AvailableLanguages
        {
            get => _availableLanguages;
            set
            {
                _availableLanguages = value;
                RaisePropertyChanged(() => AvailableLanguages);
            }
        }

        public ObservableCollection<Language> SelectedLanguages
        {
            get => _selectedLanguages;
            set
            {
                _selectedLanguages = value;
                RaisePropertyChanged(() => SelectedLanguages);
            }
        }

        public Language DefaultLanguage
        {
            get => _defaultLanguage;
            set
            {
                _defaultLanguage = value;
                RaisePropertyChanged(() => DefaultLanguage);
            }
        }

        public RelayCommand<string> LanguageSelectionChanged
        {
            get
            {
                return _languageSelectionChanged
                       ?? (_languageSelectionChanged = new RelayCommand<string>(
                           OnLanguageSelectionChanged));
            }
            set
            {
                _languageSelectionChanged = value;
            }
        }

        private void SelectLanguageViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The string matches the name that the DefaultLanguage setter raises.
            if (e.PropertyName.Equals("DefaultLanguage"))
            {
                AvailableLanguages.ToList().ForEach(x => x.IsNotDefaultLanguage = true);
                // Sets every flag first and then clears the one entry whose key equals the
                // default's key; First throws if that key is missing.
                AvailableLanguages.First(x => x.LanguageKey.Equals(DefaultLanguage.LanguageKey)).IsNotDefaultLanguage = false;
            }
        }

        protected override void NavigateNext()
        {
            IsBusy = true;
            EnableNextBtn = false;
            Task.Factory.StartNew(() =>
            {
                // Polls every 100 ms with no timeout until both values are non-null.
                while (_facade.GetAvailableComponents() == null || _facade.GetSelectedProduct() == null)
                {
                    Thread.Sleep(100);
                }

                // The default language is passed separately and is not added to this list if it
                // was deselected.
                _facade.UpdateInstallLanguageList(AvailableLanguages.Where(x => x.IsSelected).Select(x => x.LanguageKey).ToList());
                _facade.UpdateDefaultLanguage(DefaultLanguage.LanguageKey);

                // Assigns the state directly from the container; IsBusy is reset only after that.
                StateService.State = SimpleIoc.Default.GetInstance<FeatureSelectionViewModel>();
                IsBusy = false;
            });
        }

        public override void Cleanup()
        {
            SimpleIoc.Default.Unregister<SelectLanguageViewModel>();
            PropertyChanged -= SelectLanguageViewModel_PropertyChanged;
        }

        /// <summary>
        /// The argument is ignored. IsSelected raises no notification, so this command is the path
        /// by which selection changes reach SelectedLanguages.
        /// </summary>
        private void OnLanguageSelectionChanged(string obj)
        {
            SelectedLanguages = new ObservableCollection<Language>(AvailableLanguages.Where(x => x.IsSelected).ToList());
        }
    }

    public class Language : INotifyPropertyChanged
    {
        private bool _isNotDefaultLanguage;

        /// <summary>
        /// DisplayLanguage is computed once here and does not follow later changes to CultureInfo.
        /// For "de" under an English UI it reads "German (Deutsch)".
        /// </summary>
        public Language(CultureInfo cultureInfo, bool isSelected, bool isNotDefaultLanguage, string languageKey)
        {
            CultureInfo = cultureInfo;
            IsSelected = isSelected;
            IsNotDefaultLanguage = isNotDefaultLanguage;
            LanguageKey = languageKey;
            DisplayLanguage = cultureInfo.DisplayName + " (" + cultureInfo.NativeName + ")";
        }

        public CultureInfo CultureInfo { get; set; }
        /// <summary>
        /// Unlike IsNotDefaultLanguage, this flag raises no change notification.
        /// </summary>
        public bool IsSelected { get; set; }
        public bool IsNotDefaultLanguage
        {
            get => _isNotDefaultLanguage;
            set
            {
                _isNotDefaultLanguage = value;
                NotifyPropertyChanged("IsNotDefaultLanguage");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }
        public string DisplayLanguage { get; set; }

        public string LanguageKey { get; set; }

        /// <summary>
        /// Windows language identifiers of the installer languages (the SCM_Language registry value).
        /// </summary>
        public enum SCMLanguage
        {
            /// <summary>
            /// SettingsViewModel falls back to this value when the registry holds no stored
            /// language.
            /// </summary>
            English = 9
        }
    }
}
