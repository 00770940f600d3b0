namespace Evberen.Edesign.RuleInterfaces.Rules.OnlineHelp {
    /// <summary>
    /// When implemented by an object, indicates that an online help topic is associated.
    /// </summary>
    public interface IHasAssociatedOnlineHelpTopic {
        /// <summary>
        /// Supplies both a help keyword and a help URL for the associated topic, matching the two
        /// ways IOnlineHelpService can show help.
        /// </summary>
        string GetOnlineHelpKeyword();
        string GetOnlineHelpUrl();
    }
}
