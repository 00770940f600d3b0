/*
 * Declares the client's sealed partial message sink, which adds only a parameterless constructor
 * calling its base.
 */
using Valvilia.Common.RemotingTypes;

namespace JaldeMex.RepositoryService.Client
{
    internal sealed partial class RepositoryServiceMessageSink : RepositoryServiceServerMessageSink
    {
        #region Constructor

        public RepositoryServiceMessageSink() : base()
        {
        }

        #endregion
    }
}
