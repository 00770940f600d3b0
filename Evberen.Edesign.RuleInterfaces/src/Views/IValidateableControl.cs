using System.Windows.Forms;

namespace Evberen.Edesign.RuleInterfaces.Rules.Views {
    /// <summary>
    /// This interface must be implemented by the main window if it provides a method to validate the form.
    /// </summary>
    public interface IValidateableControl {
        /// <summary>
        /// This method is called after the control has performed its standard validate process.
        /// </summary>
        /// <param name="message">the validation error message to be displayed - or null or string.Empty in case of success</param>
        /// <param name="failedControl">the control that failed to validate, or null if no failed control could be determined or if the validation was successful</param>
        /// <returns>true, if the validation has succeeded, or false otherwise</returns>
        /// <remarks>
        /// This method can only be called from within the Validate event handler methods or any other event not handled previously.
        /// </remarks>
        bool Validate(ref string message, ref Control failedControl);
    }
}
