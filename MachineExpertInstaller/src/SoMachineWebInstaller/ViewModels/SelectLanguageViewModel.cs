using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using JaldeMex.Installer.Engine.LanguageHandler;
using JaldeMex.Installer.Engine.Product;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SoMachineWebInstaller.ViewModels
{
    /// <summary>
    /// Lets the user pick installation languages for the selected product; English and languages
    /// already installed stay checked and locked.
    /// </summary>
    public class SelectLanguageViewModel : StateViewModel
    {
        private readonly IProductHandler _productHandler;
        private ObservableCollection<SupportedLanguage> _availableLanguages;
        private SupportedLanguage _defaultLanguage;
        private ObservableCollection<SupportedLanguage> _defaultLanguages;

        private bool _isBusy;
        private RelayCommand<string> _languageSelectionChanged;
        private readonly IProductService _productService;

        /// <summary>
        /// The view model provides methods to view and interact with the model.
        /// In this case the model is <see cref="SupportedLanguage"/>.
        /// </summary>
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectLanguageViewModel"/> class.
        /// </summary>
        public SelectLanguageViewModel(IProductService productService, IProductHandler productHandler)
        {
            _productHandler = productHandler;
            ShowNavigationView = true;
            // Subscribed before DefaultLanguage is first set below, so that first assignment is
            // already pushed to the product configuration.
            PropertyChanged += SelectLanguageViewModel_PropertyChanged;

            IsBusy = true;
            _productService = productService;
            DefaultLanguages = new ObservableCollection<SupportedLanguage>();
            AvailableLanguages = new ObservableCollection<SupportedLanguage>();

            // Fill the available languages based on the information provided in the configuration file
            foreach (SupportedLanguage availableLanguage in _productHandler.AvailableProducts.Products[_productService.SelectedVersion.ProductLabel].LanguageConfiguration.AvailableLanguages)
            {
                AvailableLanguages.Add(availableLanguage);
            }

            // Based on the configurations, set the default values to true(user can't change the selection for mandatory and selected languages)
            if (AvailableLanguages != null)
            {
                foreach (SupportedLanguage availableLanguage in AvailableLanguages)
                {
                    // Every language starts selected, so the Selected checks below always see true
                    // and the unselected branches are not reached during construction.
                    availableLanguage.Selected = true;
                    if (availableLanguage.Tag == "en")
                    {
                        if (!availableLanguage.Selected)
                        {
                            availableLanguage.Selected = true;
                        }
                        // English can never be unchecked.
                        availableLanguage.CanChange = false;

                        // Save the language in the default languages collection, which will be used by license text
                        DefaultLanguages.Add(availableLanguage);
                    }
                    else
                    {
                        // If the language is installed on the machine, user can't uninstall it by changing the default state
                        if (availableLanguage.Selected)
                        {
                            // A language already installed on the machine is locked so the user
                            // cannot remove it; one not installed stays changeable.
                            availableLanguage.CanChange = !_productHandler.AvailableProducts.Products[_productService.SelectedVersion.ProductLabel].InstalledLanguages.Contains(availableLanguage.Tag);
                            DefaultLanguages.Add(availableLanguage);
                        }
                        else
                        {
                            availableLanguage.CanChange = true;
                        }
                    }
                }
            }

            // Default language is first selected language
            DefaultLanguage = AvailableLanguages.First();

            IsBusy = false;
            // Next is enabled once the language lists are built.
            EnableNextBtn = true;
        }

        /// <summary>
        /// Gets or sets the IsBusy.
        /// </summary>
        /// <value>
        /// The IsBusy.
        /// </value>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
            }
        }


        /// <summary>
        /// Gets or sets the AvailableLanguages.
        /// </summary>
        /// <value>
        /// The Languages.
        /// </value>
        public ObservableCollection<SupportedLanguage> AvailableLanguages
        {
            get { return _availableLanguages; }
            set
            {
                _availableLanguages = value;
                RaisePropertyChanged(nameof(AvailableLanguages));
            }
        }

        /// <summary>
        /// Gets or sets the DefaultLanguages.
        /// </summary>
        /// <value>
        /// The DefaultLanguages.
        /// </value>
        public ObservableCollection<SupportedLanguage> DefaultLanguages
        {
            get { return _defaultLanguages; }
            set
            {
                _defaultLanguages = value;
                RaisePropertyChanged(nameof(DefaultLanguages));
            }
        }

        /// <summary>
        /// Gets or sets the Default Language.
        /// </summary>
        /// <value>
        /// The Default Language.
        /// </value>
        public SupportedLanguage DefaultLanguage
        {
            get { return _defaultLanguage; }
            set
            {
                _defaultLanguage = value;
                RaisePropertyChanged(nameof(DefaultLanguage));
            }
        }

        /// <summary>
        /// Gets or sets the LanguageSelectionChanged.
        /// </summary>
        public RelayCommand<string> LanguageSelectionChanged
        {
            get { return _languageSelectionChanged ?? (_languageSelectionChanged = new RelayCommand<string>(OnLanguageSelectionChanged)); }
            set { _languageSelectionChanged = value; }
        }

        /// <summary>
        /// Raise a property changed event and update the UI for the specified property.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">The event data returned by the event.</param>
        private void SelectLanguageViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Keeps the product's language configuration in step with whatever DefaultLanguage the
            // UI or this class sets.
            if (e.PropertyName.Equals(nameof(DefaultLanguage)))
            {
                _productHandler.AvailableProducts.Products[_productService.SelectedVersion.ProductLabel].LanguageConfiguration.AvailableLanguages.DefaultLanguage = DefaultLanguage;
            }
        }

        /// <summary>
        /// Load all required data after selecting next button
        /// </summary>
        protected override void NavigateNext()
        {
            IsBusy = true;
            EnableNextBtn = false;

            Task.Factory.StartNew(() =>
            {
                // Waits for another part of the program to load the component list and selected
                // product; while either stays null this loop never ends.
                while (_productService.ProductComponentList == null || _productService.SelectedProduct == null)
                {
                    Thread.Sleep(100);
                }
                // State is set from the worker thread.
                StateService.State = SimpleIoc.Default.GetInstance<FeatureSelectionViewModel>();
                IsBusy = false;
            });
        }

        /// <summary>
        /// Clean up of resources and events.
        /// </summary>
        public override void Cleanup()
        {
            SimpleIoc.Default.Unregister<SelectLanguageViewModel>();
            // Unsubscribes the handler added in the constructor so a disposed instance no longer
            // writes to the product configuration.
            PropertyChanged -= SelectLanguageViewModel_PropertyChanged;
        }

        /// <summary>
        /// If the unchecked language is remove it from Default languages.
        /// </summary>
        /// <param name="obj"></param>
        private void OnLanguageSelectionChanged(string obj)
        {
            // The parameter is the MixedName of the toggled language; First() throws when no
            // language matches.
            var languageVm = AvailableLanguages.First(c => c.MixedName == obj);

            if (languageVm.Selected)
            {
                // Adds at most once, so repeated checks never create duplicates.
                if (DefaultLanguages.Count(x => x == languageVm) == 0)
                {
                    DefaultLanguages.Add(languageVm);
                }
            }
            else
            {
                if (DefaultLanguages.Count(x => x == languageVm) == 0) { return; }
                DefaultLanguages.Remove(languageVm);
                // After an uncheck the default goes back to the first available language, which
                // may be one that is no longer selected.
                DefaultLanguage = AvailableLanguages.First();
            }
        }
    }
}
