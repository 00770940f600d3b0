/*
 * Base for wizard pages that provides lazily created back, cancel and next commands. Back and
 * cancel forward to the IStateService resolved at construction. StateService is static, so every
 * page shares it and each new page reassigns it. NavigateNext does nothing unless a subclass
 * overrides it.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using SoMachineWebInstaller.Services;
using System.ComponentModel;
using System.Windows;

namespace SoMachineWebInstaller.ViewModels
{
    public abstract class StateViewModel : ViewModelBase
    {
        protected static IStateService StateService;
        private RelayCommand _lastCommand;
        private RelayCommand _navigateCancelCommand;
        private RelayCommand _navigateNextCommand;

        protected StateViewModel()
        {
            // In design mode resolution is skipped, so StateService keeps whatever a previous page
            // set, or null if no page was built outside the designer.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                return; // Code runs in Blend
            }

            StateService = SimpleIoc.Default.GetInstance<IStateService>();
        }

        public RelayCommand NavigateBackCommand
        {
            get
            {
                return _lastCommand ?? (_lastCommand = new RelayCommand(NavigateBack));
            }
        }

        public virtual RelayCommand NavigateCancelCommand
        {
            get
            {
                return _navigateCancelCommand ?? (_navigateCancelCommand = new RelayCommand(NavigateCancel));
            }
        }

        public virtual RelayCommand NavigateNextCommand
        {
            get
            {
                return _navigateNextCommand ?? (_navigateNextCommand = new RelayCommand(NavigateNext));
            }
        }

        protected virtual void NavigateBack()
        {
            StateService.GoToLastState();
        }

        /// <summary>
        /// Cancel clears all history and registered view models and starts again from a fresh
        /// landing page.
        /// </summary>
        protected virtual void NavigateCancel()
        {            
                StateService.SwitchState<LandingViewModel>();
        }

        /// <summary>
        /// Empty by default, so the Next button has no effect on pages that do not override this.
        /// </summary>
        protected virtual void NavigateNext()
        {
            
        }
    }
}
