using System.Xml;


namespace Evberen.Edesign.RuleInterfaces.Rules.Views
{
    /// <summary>
    /// This interface allows the module editor to see the current data
    /// </summary>
    public interface IConfigurationData
    {
        /// <summary>
        /// Gets a value indicating whether this instance is to modify.
        /// </summary>
        /// <value>
        /// <c>true</c> if this module is to be modified, otherwise <c>false</c>.
        /// </value>
        bool IsToModify { get; }
        /// <summary>
        /// Gets the module specific data.
        /// </summary>
        /// <value>The module specific data.</value>
        XmlDocument ModuleSpecificData { get; }
    }
}
