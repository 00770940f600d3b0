namespace Evberen.Edesign.RuleInterfaces.Rules.OnlineUI {
    /// <summary>
    /// Implemented by modules to allow the products main window to change the module UI mode to online/offline.
    /// </summary>
    public interface IHasOnlineMode {
        /// <summary>
        /// Gets/Sets the OnlineMode property value.
        /// </summary>
        OnlineState OnlineState { get;  set; }
    }

    /// <summary>
    /// Defines the offline / online mode used for online debugging.
    /// </summary>
    /// <remarks>
    /// Note: This property is not the same as communication state. Even in online mode the PC may be disconnected from the target.
    /// </remarks>
    public enum OnlineState {
        /// <summary>Module is in online mode.</summary>
        Online,
        /// <summary>Module is in offline mode.</summary>
        Offline,
    }
}
