using JaldeMex.Installer.ViewModels;

namespace JaldeMex.Installer.Services
{
    /// <summary>
    /// the interface for the state service, that switches the view models
    /// </summary>
    public interface IStateService
    {
        /// <summary>
        /// the current state (= viewmodel)
        /// </summary>
        ViewModelBase State { get; set; }
        /// <summary>
        /// Title of the main window
        /// </summary>
        string MainWindowTitle { get; set; }
        /// <summary>
        /// Switch to last state
        /// </summary>
        void GoToLastState();

        /// <summary>
        /// switch to a certain state 
        /// </summary>
        /// <typeparam name="T">class of viewmodel will be switched to</typeparam>
        void SwitchState<T>() where T : ViewModelBase;

        /// <summary>
        /// Clear All States
        /// </summary>
        void ClearAllStates();

        /// <summary>
        /// Clear state
        /// </summary>
        void ClearState<T>() where T : ViewModelBase;
    }
}
