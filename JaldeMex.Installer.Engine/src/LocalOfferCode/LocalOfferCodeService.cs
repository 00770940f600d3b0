/*
 * Decides whether a local offer id is unlocked by checking it against the activation codes kept by
 * the database service, and checks code syntax through UserFunctions. Both public checks turn any
 * failure or exception into false rather than throwing. Disposal only sets a flag, because the
 * service holds nothing to release.
 */
using System;
using JaldeMex.Installer.Cryptography;
using JaldeMex.Installer.Engine.Database;
using JaldeMex.Installer.Logging;

namespace JaldeMex.Installer.Engine.LocalOfferCode
{
    public class LocalOfferCodeService : IBaseService, ILocalOfferCodeService
    {
        private readonly DatabaseService _databaseService;
        private bool _disposed;

        public LocalOfferCodeService(DatabaseService databaseService)
        {
            _databaseService = databaseService;
        }

        /// <summary>
        /// Unlock the local offer that needs to activation code(IDS or only need code), at here only unlock the offer 
        /// whose activation code saved in IMDE Delivery Service database. Same validation can be done by setting API.
        /// </summary>
        public bool IsLocalOfferIdUnlocked(string id)
        {
            // Returns false for a null id, for an id that UserFunctions.ValidateID rejects, or
            // when no stored code matches. It returns true at the first stored code for which
            // IsIDInCode succeeds. Errors, including failures while reading codes from the
            // database, are logged with their stack trace and reported as false.
            try
            {
                if (id == null)
                {
                    return false;
                }

                if (!UserFunctions.ValidateID(id))
                    return false;

                foreach (var code in _databaseService.GetLocalOfferCodes())
                {
                    if (UserFunctions.IsIDInCode(id, code))
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                return false;
            }
        }


        public bool ValidateLocalOfferCode(string code)
        {
            try
            {
                // Any exception from the validator becomes false, so callers only ever see a yes
                // or no.
                return UserFunctions.ValidateCode(code);
            }
            catch
            {
                return false;
            }
        }

        private static void ReleaseUnmanagedResources()
        {
        }

        /// <summary>
        /// Records disposal only when called with disposing true; the finalizer path leaves the
        /// flag unchanged.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            ReleaseUnmanagedResources();
            if (!disposing) return;

            if (!_disposed)
            {
                _disposed = true;
            }
        }

        public void Dispose()
        {
            if (_disposed) return;

            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
