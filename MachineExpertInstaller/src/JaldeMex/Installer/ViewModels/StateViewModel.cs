/*
 * Base for navigable pages. Back, Cancel and Next commands are created lazily once per instance
 * and call virtual methods. By default, Back and Cancel go through the shared IStateService: Back
 * returns through the history and Cancel resets to the landing page. Next does nothing.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;

using JaldeMex.Installer.Services;
using System.ComponentModel;
using System.Windows;

namespace JaldeMex.Installer.ViewModels
{
    public abstract class StateViewModel : ViewModelBase
    {
        private RelayCommand _navigateBackCommand;
        private RelayCommand _navigateCancelCommand;
        private RelayCommand _navigateNextCommand;
        /// <summary>
        /// This field is static, so every page shares the service that the most recently
        /// constructed page resolved.
        /// </summary>
        protected static IStateService StateService;

        protected StateViewModel()
        {
            // In the designer, the container lookup is skipped and StateService keeps its previous
            // value.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                return;
            }

            StateService = SimpleIoc.Default.GetInstance<IStateService>();
        }

        public RelayCommand NavigateBackCommand
        {
            get { return _navigateBackCommand ?? (_navigateBackCommand = new RelayCommand(NavigateBack)); }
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
            get { return _navigateNextCommand ?? (_navigateNextCommand = new RelayCommand(NavigateNext)); }
        }

        protected virtual void NavigateBack()
        {
            StateService.GoToLastState();
        }

        protected virtual void NavigateCancel()
        {
            StateService.SwitchState<LandingViewModel>();
        }

        /// <summary>
        /// Empty by default; pages that move forward override it.
        /// </summary>
        protected virtual void NavigateNext()
        {
        }
    }
}
