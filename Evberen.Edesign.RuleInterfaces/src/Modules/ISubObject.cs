using System.Collections.Generic;

namespace Evberen.Edesign.RuleInterfaces.Rules.Modules
{
    /// <summary>
    /// Sub object of a module.
    /// A module can provide sub objects (such as methods or properties) to other modules.
    /// </summary>
    public interface ISubObject
    {
        /// <summary>
        /// Gets the sub object's name.
        /// </summary>
        /// <value>The sub object's name.</value>
        string Name { get; }

        /// <summary>
        /// Gets the kind of this sub object.
        /// </summary>
        /// <value>The kind of this sub object.</value>
        SubObjectKind Kind { get; }

        /// <summary>
        /// Gets any sub objects.
        /// </summary>
        /// <value>
        /// An IEnumerable instance that enumerates this object's sub objects
        /// </value>
        IEnumerable<ISubObject> SubObjects { get; }
    }

    /// <summary>
    /// The sub object's kind
    /// </summary>
    public enum SubObjectKind
    {
        /// <summary>
        /// Module interface
        /// </summary>
        ModuleInterface,
        /// <summary>
        /// Method
        /// </summary>
        Method,
        /// <summary>
        /// Property
        /// </summary>
        Property,
        /// <summary>
        /// get part of a property
        /// </summary>
        PropertyGet,
        /// <summary>
        /// Set part of a property
        /// </summary>
        PropertySet,
        /// <summary>
        /// Transition
        /// </summary>
        Transition,
        /// <summary>
        /// Something yet unspecified 
        /// </summary>
        Other
    }

}
