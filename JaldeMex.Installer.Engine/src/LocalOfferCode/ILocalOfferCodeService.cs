namespace JaldeMex.Installer.Engine.LocalOfferCode
{
    /// <summary>
    /// Contract interface for an services that manages the validation of local offers
    /// </summary>
    public interface ILocalOfferCodeService
    {
        /// <summary>
        /// Validate if product package corresponding to Local Offer ID is unlocked based on local offer code registration.
        /// </summary>
        /// <param name="id">LocalOffer ID</param>
        bool IsLocalOfferIdUnlocked(string id);

        /// <summary>
        /// Validate code offer.
        /// </summary>
        /// <param name="code">Local Offer Code.</param>
        /// <returns>true if validation is successful, false otherwise.</returns>
        bool ValidateLocalOfferCode(string code);

        /// <summary>
        /// Disposing the class
        /// </summary>
        void Dispose();
    }
}
