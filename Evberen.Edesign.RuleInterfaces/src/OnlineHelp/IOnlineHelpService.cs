namespace Evberen.Edesign.RuleInterfaces.Rules.OnlineHelp {
    /// <summary>
    /// Interface to interact with the products application's online help
    /// </summary>
    public interface IOnlineHelpService {
        /// <summary>
        /// Show one specific help topic
        /// </summary>
        /// <param name="topicId">This identifies the specific module, property or method for which documentation is to be displayed.</param>
        void ShowTopic(int topicId);
        /// <summary>
        /// Show one specific help topic
        /// </summary>
        /// <param name="url">Any valid URL. May not be null.</param>
        void ShowTopic(string url);
        /// <summary>
        /// Tells the online help service to take the search results from the specified keyword as the active search result.  Handled asynchronously.
        /// </summary>
        /// <param name="keyword">Search string, such as "MovesVariable". May not be null.</param>
        void ShowIndexResult(string keyword);
    }
}
