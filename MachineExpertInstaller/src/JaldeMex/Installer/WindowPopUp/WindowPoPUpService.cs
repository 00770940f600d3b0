/*
 * Holds one shared DialogService, which stays null until assigned.
 */
namespace JaldeMex.Installer.WindowPopUp
{
    public static class WindowPoPUpService
    {
        #region Properties

        public static DialogService Service { get; set; }

        #endregion
    }
}
