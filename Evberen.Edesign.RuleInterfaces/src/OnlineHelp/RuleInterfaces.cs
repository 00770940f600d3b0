using Evberen.Edesign.RuleInterfaces.CodeGenerator.Api;
using Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs;
using Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs.ExceptionHandling;
using Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs;
using Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs.OnlineMode;
using Evberen.Edesign.RuleInterfaces.CodeGenerator.Rules;
using Evberen.Edesign.RuleInterfaces.Rules;
using Evberen.Edesign.RuleInterfaces.Rules.Commands;
using Evberen.Edesign.RuleInterfaces.Rules.MechanicalData;
using Evberen.Edesign.RuleInterfaces.Rules.Modules;
using Evberen.Edesign.RuleInterfaces.Rules.OnlineHelp;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace Evberen.Edesign.RuleInterfaces.Rules.OnlineHelp
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
    public class AssociatedOnlineHelpDefaultTopicAttribute : Attribute
    {
        public string Url { get; private set; }

        public AssociatedOnlineHelpDefaultTopicAttribute(string url)
        {
            Url = url;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class AssociatedOnlineHelpTopicAttribute : Attribute
    {
        public string Url { get; private set; }

        public AssociatedOnlineHelpTopicAttribute(string url)
        {
            Url = url;
        }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs
{
    /// <summary>
    /// The base interface of all input DTOs.
    /// </summary>
    public interface IDTOBase
    {
        /// <summary>
        ///     Gets or sets the Parent. If the Parent is not set manually, it gets the Parent automatically, using the Parent, which has been passed to the ParentDropped Event. 
        ///     The Parent can be changed by the Rule itself if necessary (via the Setter).
        /// </summary>
        /// <value>
        ///     Gets or sets the parent DTO, or null if the DTO object is not a child of another DTO object.
        /// </value>
        IDTOBase Parent { get; set; }

        /// <summary>
        ///     Gets the children which are attached to this DTO, or an empty collection if no child DTO objects are available.
        /// </summary>
        IDtoCollection Children { get; }

        /// <summary>
        ///     Gets or sets the Name. Automatically associated by SoMM3.
        /// </summary>
        /// <value>
        ///     The Name is a runnable Identifier. It should follow the IEC61131-3 conventions.
        /// </value>
        string Name { get; set; }

        /// <summary>
        ///     Gets or sets the Guid. Automatically associated by SoMM3.
        /// </summary>
        /// <value>
        ///     The Id(Guid) is a Unique ID, which identifies an visual componend in the visual engineering.
        /// </value>
        Guid Id { get; set; }

        /// <summary>
        ///     Gets or sets the Index. Indicates the order of DTO after extracting. Higher value - lower position in SFC sequences.
        /// </summary>
        int Index { get; set; }
        /// <summary>
        /// Returns whether this DTO is of the DTO type T. The constraint limits T to DTO
        /// interfaces, so it can only be asked about types in the IDTOBase family.
        /// </summary>
        bool IsType<T>() where T : IDTOBase;
    }

    /// <summary>
    /// A class to configure Input-Pins in Motion Nodes.
    /// </summary>
    public interface IDeviceRequest : IDTOBase
    {
        /// <summary>
        ///     Gets or sets the name of the assigned device.
        /// </summary>
        string AssignedDeviceName { get; set; }


        /// <summary>
        ///     Gets or sets the id of the assigned module.
        /// </summary>
        string AssignedModuleId { get; set; }
    }

    /// <summary>
    /// A collection of child DTOs with typed query helpers.
    /// </summary>
    public interface IDtoCollection
        : IList<IDTOBase>
          , ICollection<IDTOBase>
          , IEnumerable<IDTOBase>
          , System.Collections.IEnumerable
    {
        /// <summary>
        /// The typed helpers below apply only to children of type T and ignore the other entries in
        /// the list. A predicate is never called for a child that is not a T.
        /// </summary>
        bool All<T>(Func<T, bool> predicate) where T : IDTOBase;
        /// <summary>
        /// True if at least one child is of type T. An empty collection gives false.
        /// </summary>
        bool Any<T>() where T : IDTOBase;
        bool Any<T>(Func<T, bool> predicate) where T : IDTOBase;
        /// <summary>
        /// Counts only the children of type T, so the result can be less than the Count of the
        /// whole list.
        /// </summary>
        int Count<T>() where T : IDTOBase;
        int Count<T>(Func<T, bool> predicate) where T : IDTOBase;
        /// <summary>
        /// Gives the same count as Count&lt;T&gt; but as a long value.
        /// </summary>
        long LongCount<T>() where T : IDTOBase;
        long LongCount<T>(Func<T, bool> predicate) where T : IDTOBase;
        /// <summary>
        /// With no child of type TResult this yields a single default(TResult) element, which is
        /// null for an interface type. Callers must check for that null before using the element.
        /// </summary>
        IEnumerable<TResult> DefaultIfEmpty<TResult>() where TResult : IDTOBase;
        IEnumerable<TResult> DefaultIfEmpty<TResult>(TResult defaultValue) where TResult : IDTOBase;
        /// <summary>
        /// Returns an empty sequence typed as TResult. It does not look at the contents of the
        /// collection.
        /// </summary>
        IEnumerable<TResult> Empty<TResult>() where TResult : IDTOBase;
        /// <summary>
        /// Throws if there is no child of type TResult. Use FirstOrDefault when an empty result is
        /// allowed.
        /// </summary>
        TResult First<TResult>() where TResult : IDTOBase;
        TResult First<TResult>(Func<TResult, bool> predicate) where TResult : IDTOBase;
        /// <summary>
        /// Returns null instead of throwing when no child of type TResult matches.
        /// </summary>
        TResult FirstOrDefault<TResult>() where TResult : IDTOBase;
        TResult FirstOrDefault<TResult>(Func<TResult, bool> predicate) where TResult : IDTOBase;
        /// <summary>
        /// The result depends on the list order, which Index and Sort can change.
        /// </summary>
        TResult Last<TResult>() where TResult : IDTOBase;
        TResult Last<TResult>(Func<TResult, bool> predicate) where TResult : IDTOBase;
        TResult LastOrDefault<TResult>() where TResult : IDTOBase;
        TResult LastOrDefault<TResult>(Func<TResult, bool> predicate) where TResult : IDTOBase;
        /// <summary>
        /// Filters the children by DTO type and keeps their list order.
        /// </summary>
        IEnumerable<TResult> OfType<TResult>() where TResult : IDTOBase;
        /// <summary>
        /// Throws if the number of children of type TResult is anything other than exactly one. Two
        /// matches count as an error, in the same way as none.
        /// </summary>
        TResult Single<TResult>() where TResult : IDTOBase;
        TResult Single<TResult>(Func<TResult, bool> predicate) where TResult : IDTOBase;
        /// <summary>
        /// Returns null when no child matches, but still throws when more than one matches.
        /// </summary>
        TResult SingleOrDefault<TResult>() where TResult : IDTOBase;
        TResult SingleOrDefault<TResult>(Func<TResult, bool> predicate) where TResult : IDTOBase;
        /// <summary>
        /// Makes a snapshot of the matching children. Later changes to the collection do not show
        /// up in the array.
        /// </summary>
        TResult[] ToArray<TResult>() where TResult : IDTOBase;
        List<TResult> ToList<TResult>() where TResult : IDTOBase;
        /// <summary>
        /// Sorts the children in place. This changes the order seen by First, Last and by
        /// enumeration.
        /// </summary>
        void Sort(IComparer<IDTOBase> comparer);
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs
{
    /// <summary>
    /// A class to define which variables shall be modified in additional interface.
    /// </summary>
    public interface IAdditionalInterface
        : IDTOBase
    {
        /// <summary>
        ///     Gets the Entities.
        /// </summary>
        List<IAdditionalInterfaceEntity> Entities { get; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs
{
    /// <summary>
    /// An input DTO that carries a list of process command strings.
    /// </summary>
    public interface ICommandList
        : IDTOBase
    {
        /// <summary>
        /// The array is exposed as a get-only property, yet its elements can still be written
        /// through it.
        /// </summary>
        string[] ProcessCommands { get; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs
{
    /// <summary>
    /// One variable entry for an additional interface: its section, name, data type, assigned
    /// expression and comment.
    /// </summary>
    public interface IAdditionalInterfaceEntity
    {
        /// <summary>
        /// The meaning of the section number is not defined here. It is stored as a plain int with
        /// no range check.
        /// </summary>
        int VariableSection { get; set; }
        string VariableName { get; set; }
        /// <summary>
        /// The spelling of this name is part of the public contract. Renaming it breaks every
        /// implementer and every caller.
        /// </summary>
        string VarariableDatatype { get; set; }
        string VariableIsAssignedWith { get; set; }
        string VariableComment { get; set; }
    }
}
namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs.ExceptionHandling
{
    /// <summary>
    /// An input DTO that holds the exceptions configured for a module.
    /// </summary>
    public interface IExceptions
        : IDTOBase
    {
        /// <summary>
        /// The returned list is live: callers add and remove exceptions on it directly, because
        /// there is no setter.
        /// </summary>
        List<IException> ListOfExceptions { get; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs.ExceptionHandling
{
    /// <summary>
    /// A configured exception. Its Number and Name can only be read, while its reaction handling
    /// can be changed.
    /// </summary>
    public interface IException
    {
        /// <summary>
        /// Gets the exception number.
        /// </summary>
        /// <value> The exception number.
        ///
        ///
        ///</value>
        ushort Number { get; }

        /// <summary>
        /// Gets the exception name.
        /// </summary>
        /// <value>The exception name.</value>
        string Name { get; }

        /// <summary>
        /// Gets and sets the delay of first response in miliseconds.
        /// </summary>
        /// <value>The delay in miliseconds.</value>
        int DelayinMs { get; set; }

        /// <summary>
        /// Gets and sets the HMI variable.
        /// </summary>
        /// <value>The HMI variable.</value>
        string HmiVariable { get; set; }

        /// <summary>
        /// Gets and sets the auto quit feature.
        /// </summary>
        /// <value> True if auto quit shall be active.</value>
        bool AutoQuit { get; set; }

        /// <summary>
        /// Gets and sets a value indicating whether this instance is standard exception.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is standard exception; otherwise, <c>false</c>.
        /// </value>
        bool IsStandardException { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        string Message { get; set; }

        /// <summary>
        /// Gets or sets the classification.
        /// </summary>
        /// <value>The classification.</value>
        int Classification { get; set; }

        /// <summary>
        /// Gets the configured reaction references.
        /// </summary>
        /// <value>The configured reaction references.</value>
        List<IReactionReference> Reactions { get; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs.ExceptionHandling
{
    /// <summary>
    /// A reaction that can be referenced by number from an exception.
    /// </summary>
    public interface IReaction
        : IDTOBase
    {
        /// <summary>
        /// Gets or sets the reaction number.
        /// </summary>
        /// <value> The reaction number.</value>
        ushort Number { get; set; }

        /// <summary>
        /// Gets or sets the reaction is a standard reaction.
        /// </summary>
        /// <value> Is standard reaction.</value>
        bool IsStandard { get; set; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs.ExceptionHandling
{
    /// <summary>
    /// Links an exception to a reaction by the reaction's number together with the Guid of the
    /// owning module. Both values are needed, because a reaction number alone is only meaningful
    /// within its module.
    /// </summary>
    public interface IReactionReference
        : IDTOBase
    {
        /// <summary>
        /// Gets or sets the reaction number.
        /// </summary>
        /// <value> The reaction number.
        ///
        ///
        ///</value>
        ushort Number { get; set; }

        /// <summary>
        /// Gets or sets the parent module.
        /// </summary>
        /// <value> The identifier of the parent module.
        ///
        ///
        ///</value>
        Guid ParentModule { get; set; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs.ExceptionHandling
{
    /// <summary>
    /// An input DTO that holds the list of reactions. The list is changed in place, because there
    /// is no setter.
    /// </summary>
    public interface IReactions
        : IDTOBase
    {
        List<IReaction> ListOfReactions { get; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs
{
    /// <summary>
    /// An input DTO for logic. Its snippets are merged into the declaration and implementation of
    /// the FB or PRG that contains it.
    /// </summary>
    public interface ILogic
        : IDTOBase
    {
        /// <summary>
        /// Snippet which will be added to the declaration of the FBs or PRGs containing the method.
        /// </summary>
        string DeclarationSnippet { get; set; }

        /// <summary>
        /// The according method implementation snippet.
        /// </summary>
        string ImplementationSnippet { get; set; }

        /// <summary>
        /// Snippet which will be added after the declaration of the FBs or PRGs containing the method.
        /// </summary>
        string AdditionalDeclarationSnippet { get; set; }

        /// <summary>
        /// Hidden declaration needed for implicit variable declarations.
        /// </summary>
        string ImplicitDeclarationSnippetForPou { get; set; }

        /// <summary>
        /// The additional language model.
        /// </summary>
        string AdditionalLanguageModel { get; set; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs
{
    /// <summary>
    /// The input form of a method. It has the same snippet set as ILogic, but it is added only to
    /// FBs.
    /// </summary>
    public interface IMethod
        : IDTOBase
    {
        /// <summary>
        /// Snippet which will be added to the declaration of the FBs containing the method.
        /// </summary>
        string DeclarationSnippet { get; set; }

        /// <summary>
        /// The according method implementation snippet.
        /// </summary>
        string ImplementationSnippet { get; set; }

        /// <summary>
        /// Snippet which will be added after the declaration of the FBs containing the method.
        /// </summary>
        string AdditionalDeclarationSnippet { get; set; }

        /// <summary>
        /// Hidden declaration needed for implicit variable declarations.
        /// </summary>
        string ImplicitDeclarationSnippetForPou { get; set; }

        /// <summary>
        /// The additional language model.
        /// </summary>
        string AdditionalLanguageModel { get; set; }
    }
}
namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs
{
    /// <summary>
    /// Implemented by the node types that are keyed in the output model's PouCollections. Rules
    /// receive these nodes in IRule.Execute.
    /// </summary>
    public interface INodeWithModuleIdentification
    {
        /// <summary>
        /// This value selects the rule: it is compared with IRule.ModuleIdentification through
        /// IEquatable.
        /// </summary>
        IModuleIdentification ModuleIdentification { get; set; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs
{
    /// <summary>
    /// Every member is read-only, so rules consume the operation mode but cannot change it.
    /// </summary>
    public interface IOperationMode
        : IDTOBase
    {
        /// <summary>
        /// Snippet which will be added to the declaration of the FBs containing the method.
        /// </summary>
        string AdditionalDeclarationSnippet { get; }

        /// <summary>
        /// The according method implementation snippet.
        /// </summary>
        string MethodImplementationSnippet { get; }

        /// <summary>
        /// Hidden declaration needed for implicit variable declarations.
        /// </summary>
        string ImplicitDeclarationSnippetForPou { get; }

        /// <summary>
        /// The additional language model.
        /// </summary>
        string AdditionalLanguageModel { get; }

        /// <summary>
        /// The values for the operation mode enumeration.
        /// </summary>
        string[] States { get; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs
{
    /// <summary>
    /// Adds a validity flag for the state chart. Code should be generated only when the flag is
    /// true, because an invalid chart is incomplete or deadlocks.
    /// </summary>
    public interface IOperationMode2
        : IDTOBase
               , IOperationMode
    {
        /// <summary>
        /// True if the operation mode state chart is valid and complete. Example: Start/End of chart, no infinite self cycles (deadlocks).
        /// </summary>
        bool IsStatechartValid { get; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs
{
    /// <summary>
    /// Describes the permitted changes between operation modes, grouped by start and end mode.
    /// </summary>
    public interface IOperationModeChange
        : IDTOBase
    {
        /// <summary>
        /// The directions in which the operation mode can be changed.
        /// </summary>
        IOperationModeChangeDirection[] Directions { get; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs
{
    /// <summary>
    /// A single directed change from one operation mode to another, together with the transitions
    /// it uses.
    /// </summary>
    public interface IOperationModeChangeDirection
    {
        /// <summary>
        /// The (IEC) name of the start enumeration value.
        /// </summary>
        string StartOperationModeName { get; }

        /// <summary>
        /// The (IEC) name of the end enumeration value.
        /// </summary>
        string EndOperationModeName { get; }

        /// <summary>
        /// An array of the possible transitions in this direction.
        /// </summary>
        ITransition[] Transitions { get; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs
{
    /// <summary>
    /// Holds the IEC name of the operation mode that is active at start-up.
    /// </summary>
    public interface IOperationModePool
        : IDTOBase
    {
        /// <summary>
        /// The (IEC) name of the initial operation mode.
        /// </summary>
        string InitialOperationModeName { get; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs
{
    /// <summary>
    /// Descriptive project metadata that is made available to rules through IInputModel.
    /// </summary>
    public interface IProjectInformation
    {
        /// <summary>
        /// These values are free text. Nothing here checks them against IEC identifier rules.
        /// </summary>
        string Author { get; set; }
        DateTime CreateDate { get; set; }
        string Customer { get; set; }
        string Description { get; set; }
        string ProjectName { get; set; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs
{
    /// <summary>
    /// The input form of a property. Its get and set parts arrive as separate IPropertyGet and
    /// IPropertySet DTOs.
    /// </summary>
    public interface IProperty
        : IDTOBase
    {
        /// <summary>
        /// Hidden declaration needed for implicit variable declarations.
        /// </summary>
        string ImplicitDeclarationSnippetForPou { get; set; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs
{
    /// <summary>
    /// The input DTO for the getter of a property. IUtilities.AddPropertiesToPou copies it into the
    /// output IPropertyGet.
    /// </summary>
    public interface IPropertyGet
        : IDTOBase
    {
        /// <summary>
        /// The declaration.
        /// </summary>
        string DeclarationSnippet { get; set; }

        /// <summary>
        /// The according implementation.
        /// </summary>
        string ImplementationSnippet { get; set; }

        /// <summary>
        /// The additional language model.
        /// </summary>
        string AdditionalLanguageModel { get; set; }

        /// <summary>
        /// Hidden declaration needed for implicit variable declarations.
        /// </summary>
        string ImplicitDeclarationSnippetForPou { get; set; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs
{
    /// <summary>
    /// The input DTO for the setter of a property. IUtilities.AddPropertiesToPou copies it into the
    /// output IPropertySet.
    /// </summary>
    public interface IPropertySet
        : IDTOBase
    {
        /// <summary>
        /// The declaration.
        /// </summary>
        string DeclarationSnippet { get; set; }

        /// <summary>
        /// The according implementation.
        /// </summary>
        string ImplementationSnippet { get; set; }

        /// <summary>
        /// The additional language model.
        /// </summary>
        string AdditionalLanguageModel { get; set; }

        /// <summary>
        /// Hidden declaration needed for implicit variable declarations.
        /// </summary>
        string ImplicitDeclarationSnippetForPou { get; set; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs
{
    /// <summary>
    /// Base class for module settings.
    /// </summary>
    public interface ITemplateNodeBase
        : INodeBase
               , IDTOBase
               , INodeWithModuleIdentification
    {
        /// <summary>
        /// Read-only access to the module's own XML settings. IModuleSpecificDialogResult.Data
        /// returns an edited document rather than changing this one through a setter.
        /// </summary>
        XmlDocument ModuleSpecificData { get; }

        /// <summary>
        /// Gets or sets the module identifier.
        /// </summary>
        /// <value>
        /// The module identifier.
        /// </value>
        int ModuleId { get; set; }
    }

    /// <summary>
    /// Extends the template node with the parameters that were supplied when the node was created.
    /// </summary>
    public interface ITemplateNodeBase2
        : ITemplateNodeBase
               , INodeWithModuleIdentification
               , INodeBase
               , IDTOBase
    {
        /// <summary>
        /// Matches ICreationParameters.GenericParameters by being a key-value map of strings.
        /// </summary>
        IDictionary<string, string> CreationParameters { get; }
    }
}
namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs
{
    /// <summary>
    /// A single guarded transition between two states, identified by their IEC enumeration names.
    /// </summary>
    public interface ITransition
    {
        /// <summary>
        /// The (IEC) name of the start enumeration value.
        /// </summary>
        string StartStateName { get; }

        /// <summary>
        /// The (IEC) name of the end enumeration value.
        /// </summary>
        string EndStateName { get; }

        /// <summary>
        /// The enabling functionality.
        /// </summary>
        string GuardText { get; }

        /// <summary>
        /// The action functionality.
        /// </summary>
        string ActionText { get; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs
{
    /// <summary>
    /// The input form of a transition. IUtilities2.AddTransitionsToPou converts it into the output
    /// ITransitionObject.
    /// </summary>
    public interface ITransitionObject
        : IDTOBase
    {
        /// <summary>
        /// Snippet which will be added to the global transition declaration list.
        /// </summary>
        string DeclarationSnippet { get; set; }

        /// <summary>
        /// The according transition implementation snippet.
        /// </summary>
        string ImplementationSnippet { get; set; }

        /// <summary>
        /// Hidden declaration needed for implicit variable declarations.
        /// </summary>
        string ImplicitDeclarationSnippetForPou { get; set; }
    }
}
namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs
{
    /// <summary>
    /// An action that is generated inside an FB or PRG. ApplicationId ties it to a single
    /// application.
    /// </summary>
    public interface IAction
    {
        /// <summary>
        /// The id of the action.
        /// </summary>
        System.Guid Id { get; set; }

        /// <summary>
        /// The name of the action.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Hidden declaration needed for implicit variable declarations.
        /// </summary>
        string ImplicitDeclarationSnippet { get; set; }

        /// <summary>
        /// The according implementation.
        /// </summary>
        string ImplementationSnippet { get; set; }

        /// <summary>
        /// The corresponding application id.
        /// </summary>
        System.Guid ApplicationId { get; set; }
    }
}
namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs
{
    /// <summary>
    /// A generated DUT. DeclarationSnippet holds the full type declaration, not only a fragment.
    /// </summary>
    public interface IDataUnitType
    {
        /// <summary>
        /// The id of the Data Unit Type.
        /// </summary>
        System.Guid Id { get; set; }

        /// <summary>
        /// The name of the Data Unit Type
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The complete declaration of the Data Unit Type.
        /// </summary>
        string DeclarationSnippet { get; set; }

        /// <summary>
        /// The corresponding application id.
        /// </summary>
        System.Guid ApplicationId { get; set; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs
{
    /// <summary>
    /// A generated global variable list. Properties is live, with no setter, so it is filled in
    /// place.
    /// </summary>
    public interface IGlobalVariableList
    {
        /// <summary>
        /// The id of the Global Variable List.
        /// </summary>
        System.Guid Id { get; set; }

        /// <summary>
        /// The name of the Global Variable List.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The complete declaration of the Global Variable List.
        /// </summary>
        string DeclarationSnippet { get; set; }

        /// <summary>
        /// The corresponding application id.
        /// </summary>
        System.Guid ApplicationId { get; set; }

        /// <summary>
        /// The (object) properties.
        /// </summary>
        List<IProperty> Properties { get; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs
{
    /// <summary>
    /// The output method. Unlike the input IMethod, DeclarationSnippet holds the full declaration.
    /// </summary>
    public interface IMethod
    {
        /// <summary>
        /// The id of the method.
        /// </summary>
        System.Guid Id { get; set; }

        /// <summary>
        /// The name of the method.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The complete declaration of the method.
        /// </summary>
        string DeclarationSnippet { get; set; }

        /// <summary>
        /// The according implementation.
        /// </summary>
        string ImplementationSnippet { get; set; }

        /// <summary>
        /// Hidden declaration needed for implicit variable declarations.
        /// </summary>
        string ImplicitDeclarationSnippetForPou { get; set; }

        /// <summary>
        /// The corresponding application id.
        /// </summary>
        System.Guid ApplicationId { get; set; }
    }
}
namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs
{
    /// <summary>
    /// The base of the generated POUs. IPouContainer.ReferencedPous is declared to hold at least
    /// one of them.
    /// </summary>
    public interface IPou
    {
        /// <summary>
        /// The id of the pou.
        /// </summary>
        System.Guid Id { get; set; }

        /// <summary>
        /// The name of the pou.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The complete (interface) declaration of the pou.
        /// </summary>
        string DeclarationSnippet { get; set; }

        /// <summary>
        /// The according implementation.
        /// </summary>
        string ImplementationSnippet { get; set; }

        /// <summary>
        /// The corresponding application id.
        /// </summary>
        System.Guid ApplicationId { get; set; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs
{
    /// <summary>
    /// Adds a list of transitions. IUtilities2.AddTransitionsToPou fills it.
    /// </summary>
    public interface IPou2
        : IPou
    {
        /// <summary>
        /// The (object) transitions.
        /// </summary>
        List<ITransitionObject> Transitions { get; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs
{
    /// <summary>
    /// Collects everything that one rule run generates for one module. Clear empties the four
    /// Referenced lists.
    /// </summary>
    public interface IPouContainer
    {
        /// <summary>
        /// The referenced pous. (At least one.)
        /// </summary>
        List<IPou> ReferencedPous { get; }

        /// <summary>
        /// The referenced Data Unit Types.
        /// </summary>
        List<IDataUnitType> ReferencedDUTs { get; }

        /// <summary>
        /// The referenced Global Variable Lists.
        /// </summary>
        List<IGlobalVariableList> ReferencedGVLs { get; }

        /// <summary>
        /// The referenced RAWs.
        /// </summary>
        List<IRaw> ReferencedRaws { get; }

        /// <summary>
        /// Provides clearing of all referenced pous, duts, gvls and raws.
        /// </summary>
        void Clear();

        /// <summary>
        /// The upstream inputDtos.
        /// </summary>
        List<Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs.IDTOBase> DependentDTOs { get; }

        /// <summary>
        /// The ObjectGuid.
        /// </summary>
        System.Guid ObjectGuid { get; }

        /// <summary>
        /// The ModuleId.
        /// </summary>
        int ModuleId { get; }

        /// <summary>
        /// Contains the instance of the online module for this pou container if available.
        /// </summary>
        IOnlineModule OnlineDataAccess { get; set; }

        /// <summary>
        /// The human readable declaration snippet aggregated from the global variables.
        /// </summary>
        string HumanReadableDeclarationSnippet { get; set; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs
{
    /// <summary>
    /// Adds the name that is used for cross references.
    /// </summary>
    public interface IPouContainer2
        : IPouContainer
    {
        /// <summary>
        /// The cross reference name.
        /// </summary>
        string CrossReferenceName { get; set; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs
{
    /// <summary>
    /// The IPou base is also listed directly. This is redundant because IPou2 already derives from
    /// it, but it does no harm.
    /// </summary>
    public interface IPouFB
        : IPou2
          , IPou
    {
        /// <summary>
        /// The (object) properties.
        /// </summary>
        List<IProperty> Properties { get; }

        /// <summary>
        /// The (object) methods.
        /// </summary>
        List<IMethod> Methods { get; }

        /// <summary>
        /// The (object) actions.
        /// </summary>
        List<IAction> Actions { get; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs
{
    /// <summary>
    /// A PRG has properties and actions. Methods come only with IPouPRG2.
    /// </summary>
    public interface IPouPRG
        : IPou2
          , IPou
    {
        /// <summary>
        /// The (object) properties.
        /// </summary>
        List<IProperty> Properties { get; }

        /// <summary>
        /// The (object) actions.
        /// </summary>
        List<IAction> Actions { get; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs
{
    /// <summary>
    /// Adds methods to the PRG. Code that holds only an IPouPRG has to cast to reach them.
    /// </summary>
    public interface IPouPRG2
        : IPouPRG
          , IPou2
          , IPou
    {
        /// <summary>
        /// The (object) methods.
        /// </summary>
        List<IMethod> Methods { get; }
    }
}
namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs
{
    /// <summary>
    /// Groups an optional getter and an optional setter under one property name. Either one can be
    /// null.
    /// </summary>
    public interface IProperty
    {
        /// <summary>
        /// The property name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The PropertyGet.
        /// </summary>
        IPropertyGet Get { get; set; }

        /// <summary>
        /// The PropertySet.
        /// </summary>
        IPropertySet Set { get; set; }

        /// <summary>
        /// Hidden declaration needed for implicit variable declarations.
        /// </summary>
        string ImplicitDeclarationSnippetForPou { get; set; }
    }
}
namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs
{
    /// <summary>
    /// The generated getter. It carries its own Id and ApplicationId, separate from the enclosing
    /// property.
    /// </summary>
    public interface IPropertyGet
    {
        /// <summary>
        /// The id of the PropertyGet.
        /// </summary>
        System.Guid Id { get; set; }

        /// <summary>
        /// The name of the PropertyGet.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The actual declaration.
        /// </summary>
        string DeclarationSnippet { get; set; }

        /// <summary>
        /// The according implementation.
        /// </summary>
        string ImplementationSnippet { get; set; }

        /// <summary>
        /// The corresponding application id.
        /// </summary>
        System.Guid ApplicationId { get; set; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs
{
    /// <summary>
    /// The generated setter. It carries its own Id and ApplicationId, separate from the enclosing
    /// property.
    /// </summary>
    public interface IPropertySet
    {
        /// <summary>
        /// The id of the PropertySet.
        /// </summary>
        System.Guid Id { get; set; }

        /// <summary>
        /// The name of the PropertySet.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The actual declaration.
        /// </summary>
        string DeclarationSnippet { get; set; }

        /// <summary>
        /// The according implementation.
        /// </summary>
        string ImplementationSnippet { get; set; }

        /// <summary>
        /// The corresponding application id.
        /// </summary>
        System.Guid ApplicationId { get; set; }
    }
}
namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs
{
    /// <summary>
    /// Raw text that is emitted as it is. The AddMethodsToPou family writes its overflow into lists
    /// of these.
    /// </summary>
    public interface IRaw
    {
        /// <summary>
        /// The complete snippet of the RAW.
        /// </summary>
        string RawSnippet { get; set; }
    }
}
namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs
{
    /// <summary>
    /// A generated transition. IPou2.Transitions holds these.
    /// </summary>
    public interface ITransitionObject
    {
        /// <summary>
        /// The id of the transition.
        /// </summary>
        System.Guid Id { get; set; }

        /// <summary>
        /// The name of the transition.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The complete declaration of the transition.
        /// </summary>
        string DeclarationSnippet { get; set; }

        /// <summary>
        /// The according implementation.
        /// </summary>
        string ImplementationSnippet { get; set; }

        /// <summary>
        /// Hidden declaration needed for implicit variable declarations.
        /// </summary>
        string ImplicitDeclarationSnippetForPou { get; set; }

        /// <summary>
        /// The corresponding application id.
        /// </summary>
        System.Guid ApplicationId { get; set; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs.OnlineMode
{
    /// <summary>
    /// Represents the online handling of operation modes for VRX modules.
    /// </summary>
    public interface IOperationModeHandling
    {
        /// <summary>
        /// Creates an online data that represents the online enumeration value of the ActiveOperationMode PLC variable.
        /// </summary>
        IOnlineData<string> CreateActiveOperationModeOnlineData();
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs.OnlineMode
{
    /// <summary>
    /// Represents the online handling of module status for modules.
    /// </summary>
    public interface IModuleStatusHandling
    {
        /// <summary>
        /// Creates an online data that represents the module status of the module statemachine.
        /// </summary>
        IOnlineData<string> CreateModuleStatusOnlineData();
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs.OnlineMode
{
    /// <summary>
    /// Represents the online handling of exceptions for VRX moodules
    /// </summary>
    public interface IOnlineExceptionsHandling
    {
        /// <summary>
        /// Creates an online data that represents the globally active runtime Reactions
        /// </summary>
        IOnlineData<ushort[]> CreateActiveReactionsOnlineData();
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs.OnlineMode
{
    /// <summary>
    /// Represents the online handling of exceptions for VRX moodules
    /// </summary>
    public interface IOnlineGlobalExceptionsHandling
    {
        /// <summary>
        /// Quits the currently raised fault in a diag step.
        /// </summary>
        void DiagQuit();

        /// <summary>
        /// Creates an online data that represents the globally active runtime Reactions
        /// </summary>
        IOnlineData<ushort[]> CreateActiveGlobalReactionsOnlineData();

        /// <summary>
        /// Creates an online data that represents the globally active runtime exceptions
        /// </summary>
        IOnlineData<IOnlineException[]> CreateActiveExceptionsOnlineData();
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs.OnlineMode
{
    /// <summary>
    /// Online access to a module's state, enable flag and command state. Each call creates a new
    /// IOnlineData, which the caller must dispose.
    /// </summary>
    public interface IOnlineModule
    {
        IOnlineData<IModuleState> CreateCurrentStateOnlineData();

        IOnlineData<bool> CreateEnableOnlineData();

        IOnlineData<uint> CreateCommandStateOnlineData();
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs.OnlineMode
{
    /// <summary>
    /// A module state as a numeric id together with its display text.
    /// </summary>
    public interface IModuleState
    {
        /// <summary>
        /// Gets the id of the module state.
        /// </summary>
        uint Id { get; }

        /// <summary>
        /// Gets the text of the module state.
        /// </summary>
        string Text { get; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs.OnlineMode
{
    /// <summary>
    /// A raised exception as read from the PLC. ModuleId is a ushort here but an int in
    /// IPouContainer.
    /// </summary>
    public interface IOnlineException
    {
        /// <summary>
        /// Gets the id of the raised exception.
        /// </summary>
        /// <value>The module id.</value>
        ushort ModuleId { get; }

        /// <summary>
        /// Gets the number of the raised exception.
        /// </summary>
        /// <value> The number.</value>
        ushort Number { get; }

        /// <summary>
        /// Gets the raised time.
        /// </summary>
        DateTime RaisedTime { get; }

        /// <summary>
        /// Gets the message of the.
        /// </summary>
        /// <value>The message.</value>
        string Message { get; }
    }
}
namespace Evberen.Edesign.RuleInterfaces
{
    /// <summary>
    /// Rule lookup depends on equality. Implementations must compare Title, Version and Vendor
    /// consistently and override GetHashCode to match, because these values are used as dictionary
    /// keys.
    /// </summary>
    public interface IModuleIdentification
        : System.IEquatable<IModuleIdentification>
    {
        string Title { get; }
        System.Version Version { get; }
        string Vendor { get; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.Api
{
    /// <summary>
    /// The input model, always initialized while code is being generated.
    /// </summary>
    public interface IInputModel
    {
        /// <summary>
        /// Access to the machine DTO.
        /// </summary>
        IMachine Machine { get; }

        /// <summary>
        /// Access to the project information DTO.
        /// </summary>
        IProjectInformation ProjectInformation { get; }

        /// <summary>
        /// The application id of the current application.
        /// </summary>
        System.Guid ApplicationId { get; }

        /// <summary>
        /// Clears the complete input model.
        /// </summary>
        void Clear();
    }
}
namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.Api
{
    /// <summary>
    /// Created through ICodeGeneratorApi2.CreateLanguageModelVerifier.
    /// </summary>
    public interface ILanguageModelVerifier
    {
        /// <summary>
        /// Check agains the Reserved Use of the current language model
        /// </summary>
        bool IsIecIdentifier(string identifier);
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.Api
{
    /// <summary>
    /// Represent online data easy to use by visual elements in VE. 
    /// Redesigned to allow access without many checks. Instead an intern verification is used, so that nothing wrong will be displayed.
    /// </summary>
    /// <typeparam name="T">.Data type of the online variable.</typeparam>
    public interface IOnlineData2<out T>
        : IOnlineData<T>
          , IDisposable
    {
        /// <summary>
        /// True if the data is valid and compiled
        /// </summary>
        bool IsValidAndCompiled();
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.Api
{
    /// <summary>
    /// Represents a variable that allows online writable and readable access to data with polling cyclic online mechanism
    /// </summary>
    /// <typeparam name="T">The data type of the online variable.</typeparam>
    public interface IOnlineData<out T>
        : IDisposable
    {
        /// <summary>
        /// Activates the online variable.
        /// </summary>
        void Start();

        /// <summary>
        /// Deactivates the online variable.
        /// </summary>
        /// <remarks>
        /// This does not Dispose this online variable.
        /// </remarks>
        void Stop();

        /// <summary>
        /// Gets the value of the Online Variable.
        /// </summary>
        T Value { get; }

        /// <summary>
        /// The state of the Online Variable data received from the PLC.
        /// </summary>
        OnlineDataState State { get; }

        /// <summary>
        /// Gets or sets the event notification while data has be changed.
        /// </summary>
        event EventHandler Changed;
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.Api
{
    /// <summary>
    /// Create an online variable and allow of writing these to the Plc
    /// </summary>
    public interface IOnlineMonitor
    {
        /// <summary>
        /// Creates a variable for the named PLC variable. It has to be started before it supplies
        /// values, and disposed when it is no longer needed.
        /// </summary>
        IOnlineVariable<T> CreateOnlineVariable<T>(string varName);

        /// <summary>
        /// Only PreparedValue is sent. Value is not updated until the next poll.
        /// </summary>
        void WriteOnlineVariables<T>(IOnlineVariable<T>[] variables);

        /// <summary>
        /// Wraps a variable in the simpler IOnlineData view.
        /// </summary>
        IOnlineData<T> CreateOnlineDataWrapper<T>(IOnlineVariable<T> onlineVar);

        /// <summary>
        /// Creates the wrapper directly from a PLC variable name.
        /// </summary>
        IOnlineData<T> CreateOnlineDataWrapper<T>(string varName);

        /// <summary>
        /// Raised when the application goes online or offline. Handlers should read isOnline and
        /// must not assume the current state.
        /// </summary>
        event EventHandler<OnlineModeEventArgs> OnlineModeChanged;
    }

    /// <summary>
    /// Adds a query for the current online state.
    /// </summary>
    public interface IOnlineMonitor2
        : IOnlineMonitor
    {
        /// <summary>
        /// True if the application is online.
        /// </summary>
        bool IsApplicationOnline { get; }
    }

    /// <summary>
    /// Adds a check on an identifier. Call it before creating online data, so that unknown or
    /// uncompiled names are not monitored.
    /// </summary>
    public interface IOnlineMonitor3
        : IOnlineMonitor2
          , IOnlineMonitor
    {
        /// <summary>
        /// True if the given variable name is valid and compiled.
        /// </summary>
        bool IsValidAndCompiledIdentifier(string varName);
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.Api
{
    /// <summary>
    /// The event data for IOnlineMonitor.OnlineModeChanged.
    /// </summary>
    public class OnlineModeEventArgs
        : EventArgs
    {
        /// <summary>
        /// Stores the online flag that is passed to the event handlers.
        /// </summary>
        public OnlineModeEventArgs(bool isOnline)
        {
            this.isOnline = isOnline;
        }

        /// <summary>
        /// The lowercase name is part of the public contract. The setter lets handlers overwrite
        /// the flag.
        /// </summary>
        public bool isOnline { get; set; }
    }
}
namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.Api
{
    /// <summary>
    /// Api for adding elements into the Motion Sequencer Editor online.
    /// </summary>
    public interface ICodeGeneratorApi
    {
        /// <summary>
        /// The input model, which is always initialized for the code generation process.
        /// </summary>
        IInputModel InputModel { get; }

        /// <summary>
        /// The output model, which is always initialized for the code generation process.
        /// </summary>
        IOutputModel OutputModel { get; }

        /// <summary>
        /// Helpful utilities.
        /// </summary>
        IUtilities Utilities { get; }

        /// <summary>
        /// The Output Dto Factory is available only in Code Generation process and will return null otherwise.
        /// </summary>
        IOutputDTOFactory OutputDTOFactory { get; }

        /// <summary>
        /// IPersistentLmmIds will create and associate variable names to corresponding Guids. This allows global variables to be kept persistent to their variable names over layout updates and save and load cycles.
        /// </summary>
        IPersistentLmmIds PersistentLmmIds { get; }

        /// <summary>
        /// Provides general mechanics for online mode.
        /// </summary>
        IOnlineMonitor OnlineMonitor { get; }

        /// <summary>
        /// Switches the behavior of module visible variables. The buffer status will be set to false for each value if set to true.
        /// </summary>
        bool IsSoMMInDebugMode { get; }

        /// <summary>
        /// This offers a gateway to registered libraries. It offers information about what libraries are registered. 
        /// </summary>
        IReferencedLibrariesManager ReferencedLibrariesManager { get; }

        /// <summary>
        /// Contains whether the communication is on or not.
        /// </summary>
        bool IsOnline { get; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.Api
{
    /// <summary>
    /// Api for adding elements into the Motion Sequencer Editor online.
    /// </summary>
    public interface ICodeGeneratorApi2
        : ICodeGeneratorApi
    {
        /// <summary>
        /// This settings object offers access to settings as sent by the ConnectionManager. For Example, target version, target temperature range, license issues, etc..
        /// </summary>
        ISettingProvider SettingProvider { get; }

        /// <summary>
        /// To check for reserved identifiers, this verifyer shall be used.
        /// </summary>
        ILanguageModelVerifier CreateLanguageModelVerifier();
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.Api
{
    /// <summary>
    /// Represents a variable that allows online access to data with polling cyclic online mechanism.
    /// Quality depends on set OnlineMode.
    /// </summary>
    /// <typeparam name="T">The data type of the online variable.</typeparam>
    public interface IOnlineVariable2<T>
        : IOnlineVariable<T>
          , IDisposable
    {
        /// <summary>
        /// True if the data is valid in PLC and compiled
        /// </summary>
        bool IsValidAndCompiled();
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.Api
{
    /// <summary>
    /// Represents a variable that allows online writable and readable access to data with polling cyclic online mechanism
    /// </summary>
    /// <typeparam name="T">The data type of the online variable.</typeparam>
    public interface IOnlineVariable<T>
        : IDisposable
    {
        /// <summary>
        /// Activates the online variable.
        /// </summary>
        void Start();

        /// <summary>
        /// Deactivates the online variable.
        /// </summary>
        /// <remarks>
        /// This does not Dispose this online variable.
        /// </remarks>
        void Stop();

        /// <summary>
        /// Gets the current data received from the PLC.
        /// </summary>
        T Value { get; }

        /// <summary>
        /// Gets the raw bytes of the current data received from the PLC.
        /// </summary>
        byte[] RawValue { get; }

        /// <summary>
        /// Gets the time stamp of the last received online variable value.
        /// </summary>
        DateTime TimeStamp { get; }

        /// <summary>
        /// The state of the Online Variable data received from the PLC.
        /// </summary>
        OnlineVariableState State { get; }

        /// <summary>
        /// Gets or sets the event notification while data has be changed.
        /// </summary>
        event EventHandler Changed;

        /// <summary>
        /// This value will be written to the PLC when the method WriteOnlineVariables is called.
        /// </summary>
        T PreparedValue { get; set; }

        /// <summary>
        /// The Raw value with the PreparedValue will be written to the PLC when WriteOnlineVariables is called
        /// </summary>
        byte[] PreparedRawValue { get; }
    }
}
namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.Api
{
    /// <summary>
    /// The numeric values come from the PLC monitoring packet and must not be renumbered. Only Good
    /// means that Value can be used.
    /// </summary>
    public enum OnlineVariableState
    {
        /// <summary>
        /// Online variable is monitored properly
        /// </summary>
        Good = 0,

        /// <summary>
        /// Online variable monitoring is suspended
        /// </summary>
        MonitoringSuspended = 1,

        /// <summary>
        /// Online variable contains bad variable reference (e.g. not existing in the AppView)
        /// </summary>
        InvalidVarRef = 2,

        /// <summary>
        /// Online variable is not read, yet
        /// </summary>
        NotMonitoredYet = 3,

        /// <summary>
        /// Device is not connected
        /// </summary>
        NotLoggedIn = 4,

        /// <summary>
        /// Not defined state from CCL packet
        /// </summary>
        Bad = 5,

        /// <summary>
        /// Output Level not used
        /// </summary>
        NoBP = 6,

        /// <summary>
        /// Variable address is invalid
        /// </summary>
        InvalidPointer = 7,

        /// <summary>
        /// To complex expression for runtime system
        /// </summary>
        ExpressionTooComplex = 8,

        /// <summary>
        /// Not defined and not supported state from CCL packet
        /// </summary>
        Void = 9,

        /// <summary>
        /// Engineered Data is not consistent or up to date.
        /// E.g. Project already online
        /// </summary>
        ConsistencyError = 10,

        /// <summary>
        /// Buffer size exceeded
        /// </summary>
        BufferSizeExceeded = 11,

        /// <summary>
        /// Can not access input 'MEM1'
        /// </summary>
        InvalidIndex = 12,

        /// <summary>
        /// The function or operator is not supported
        /// </summary>
        UnsupportedOperator = 13,

        /// <summary>
        /// The datatype not supported
        /// </summary>
        UnsupportedDataType = 14,

        /// <summary>
        /// The module reference area can be accessed because the module is
        /// not loaded.
        /// </summary>
        InvalidArea = 15,

        /// <summary>
        /// The PLC rejected the requested operation.
        /// </summary>
        OperationDenied = 16,

        /// <summary>
        /// An exception occurred while the variable was being monitored.
        /// </summary>
        Exception = 17,

        /// <summary>
        /// The processing resource is not enough
        /// </summary>
        StackOverflow = 18,

        /// <summary>
        /// Not enough data in stack for execute operation
        /// </summary>
        StackUnderflow = 19,

        /// <summary>
        /// input 'IO' does not contain a valid parameter
        /// </summary>
        IoParam = 20,

        /// <summary>
        /// Data is divided by zero
        /// </summary>
        DivisionByZero = 21,

        /// <summary>
        /// Branch Jump out of allocated code area
        /// </summary>
        InvalidBranchOffset = 22,

        /// <summary>
        /// No application loaded
        /// </summary>
        NoApp = 23,

        /// <summary>
        /// Obsolete. No CCL function is defined by this package
        /// </summary>
        WrongFunction = 24,
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.Api
{
    /// <summary>
    /// Represents a variable that allows online writable and readable access to data with polling cyclic online mechanism
    /// </summary>
    /// <typeparam name="T">The data type of the online variable.</typeparam>
    public interface IWritableOnlineData<T>
        : IOnlineData<T>
          , IDisposable
    {
        /// <summary>
        /// Writes the given value to the PLC.
        /// </summary>
        void WriteValue(T val);
    }
}
namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.Api
{
    /// <summary>
    /// The Online state of the BusObject.
    /// </summary>
    public enum OnlineDataState
    {
        /// <summary>
        /// BusObject is monitored properly
        /// </summary>
        Good = 0,

        /// <summary>
        /// BusObject contains bad variable reference
        /// </summary>
        Bad = -1
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.Api
{
    /// <summary>
    /// Access to this class is needed to create LMM ids for elements without Guids.
    /// </summary>
    public interface IPersistentLmmIds
    {
        /// <summary>
        /// This method can be used to check if a LMM id has been already registered.
        /// </summary>
        bool HasIdByGuidAndName(Guid parentGuid, string name);

        /// <summary>
        /// This method will return (and create if required) the guids for a given parent guid and name.
        /// </summary>
        /// <param name="parentGuid">For status super state it's the SoMM root, for plugin nodes the plugins guid itself.</param>
        /// <param name="name">The variable name.</param>
        Guid GetIdByGuidAndName(Guid parentGuid, string name);

        /// <summary>
        /// Registers a single name with a parent Guid and generates a unique one for it.
        /// </summary>
        /// <param name="parentGuid">For status super state it's the SoMM root, for plugin nodes the plugins guid itself.</param>
        /// <param name="name">The variable name.</param>
        Guid RegisterId(Guid parentGuid, string name);

        /// <summary>
        /// Registers a single name with a parent Guid and generates a unique one for it.
        /// </summary>
        /// <param name="parentGuid">For status super state it's the SoMM root, for plugin nodes the plugins guid itself.</param>
        /// <param name="name">The variable name.</param>
        /// <param name="id">The custom ID for this entry.</param>
        Guid RegisterId(Guid parentGuid, string name, Guid id);

        /// <summary>
        /// Unregisters all ids for the given parent guid.
        /// </summary>
        void UnregisterId(Guid parentGuid);

        /// <summary>
        /// Unregisters an id for the given parent guid and name.
        /// </summary>
        void UnregisterId(Guid parentGuid, string name);
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.Api
{
    /// <summary>
    /// Lists the libraries that are referenced for a given application.
    /// </summary>
    public interface IReferencedLibrariesManager
    {
        /// <summary>
        /// The applicationId is usually taken from IInputModel.ApplicationId.
        /// </summary>
        IReferencedLibrary[] GetReferencedLibraries(Guid applicationId);
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.Api
{
    /// <summary>
    /// Reads settings by category, key and subkey. The return value is untyped, so callers have to
    /// cast it.
    /// </summary>
    public interface ISettingProvider
    {
        /// <summary>
        /// Call HasSetting first. What this returns for a missing setting is not defined here.
        /// </summary>
        object GetSetting(SettingCategory settingCategory, string key, string subkey);

        /// <summary>
        /// True if the setting exists for this category, key and subkey.
        /// </summary>
        bool HasSetting(SettingCategory settingCategory, string key, string subkey);
    }

    /// <summary>
    /// The scope a setting is read from.
    /// </summary>
    public enum SettingCategory
    {
        Project,
        User
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.Api
{
    /// <summary>
    /// Adds support for transitions to IUtilities.
    /// </summary>
    public interface IUtilities2
        : IUtilities
    {
        /// <summary>
        /// Adds input transitions (DTOs) to output transitions.
        /// </summary>
        void AddTransitionsToPou(List<Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs.ITransitionObject> inTransitions, List<Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs.ITransitionObject> outTransitions, System.Guid applicationId);
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.Api
{
    /// <summary>
    /// Helpers that copy input snippet DTOs into output POUs. Text that does not fit the target
    /// object goes into rawOutputList.
    /// </summary>
    public interface IUtilities
    {
        /// <summary>
        /// Adds input methods (DTOs) to output methods.
        /// </summary>
        void AddMethodsToPou(List<Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs.IMethod> inMethods, List<Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs.IMethod> outMethods, List<Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs.IRaw> rawOutputList, System.Guid applicationId);

        /// <summary>
        /// Adds input properties (DTOs) to output properties.
        /// </summary>
        void AddPropertiesToPou(List<Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs.IProperty> inProperties, List<Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs.IProperty> outProperties, List<Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs.IRaw> rawOutputList, System.Guid applicationId);

        /// <summary>
        /// Adds input logic (DTO) to output FB.
        /// </summary>
        void AddLogicMethodToPou(Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs.ILogic logic, Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs.IPouFB fb, List<Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs.IRaw> rawOutputList, System.Guid applicationId);

        /// <summary>
        /// Adds input logic (DTO) to output FB. The snippent are with the format {0}=> startpattern, {1}=> start pattern indent, {2}=> end pattern, {3}=> end pattern indent
        /// </summary>
        void AddLogicMethodToPou(Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs.ILogic logic, Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs.IPouFB fb, List<Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs.IRaw> rawOutputList, string additionalInterfaceSnippet, string additionalPreLogicSnippet, string additionalPostLogicSnippet, System.Guid applicationId);
    }
}
namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.Api
{
    /// <summary>
    /// The event data for IOutputModel2.OutputModelCreated. It carries the finished container.
    /// </summary>
    public class OutputModelCreatedEventArgs
        : System.EventArgs
    {
        /// <summary>
        /// The container reference is stored as it is. Subscribers see the live object.
        /// </summary>
        public OutputModelCreatedEventArgs(Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs.IPouContainer pouContainer)
        {
            PouContainer = pouContainer;
        }

        /// <summary>
        /// Can only be set in the constructor, which keeps the event data fixed.
        /// </summary>
        public Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs.IPouContainer PouContainer { get; private set; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.Api
{
    /// <summary>
    /// The generated output, keyed by the input node. Lookups are also possible by Guid or by
    /// module id.
    /// </summary>
    public interface IOutputModel
    {
        /// <summary>
        /// Access to the library output model.
        /// Key = InputDTO, Value = The corresponding pou container.
        /// </summary>
        Dictionary<INodeWithModuleIdentification, IPouContainer> PouCollections { get; }

        /// <summary>
        /// Access to the generated pou container of this module given the module InputDto.
        /// </summary>
        /// <param name="dto">The module dto.</param>
        /// <returns>The according pou container.</returns>
        IPouContainer GetPouContainer(INodeWithModuleIdentification dto);

        /// <summary>
        /// Access to the generated pou container of this module given the module GUID.
        /// </summary>
        /// <param name="objectGuid">The module GUID.</param>
        /// <returns>The according pou container.</returns>
        IPouContainer GetPouContainer(Guid objectGuid);

        /// <summary>
        /// Access to the generated pou container of this module given the module id.
        /// </summary>
        /// <param name="moduleId">The module id.</param>
        /// <returns>The according pou container.</returns>
        IPouContainer GetPouContainer(int moduleId);

        /// <summary>
        /// Clears the output model completely.
        /// </summary>
        void Clear();
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.Api
{
    /// <summary>
    /// Adds an event that announces each container once it has been created.
    /// </summary>
    public interface IOutputModel2
        : IOutputModel
    {
        /// <summary>
        /// Raised with the container that has been created.
        /// </summary>
        event EventHandler<OutputModelCreatedEventArgs> OutputModelCreated;
    }
}
namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.Api
{
    /// <summary>
    /// Describes one referenced library.
    /// </summary>
    public interface IReferencedLibrary
    {
        string Title { get; }

        /// <summary>
        /// Kept for existing callers. New code reads Company instead.
        /// </summary>
        [System.Obsolete("Please use Company property.")]
        string Vendor { get; }

        /// <summary>
        /// Replaces Vendor.
        /// </summary>
        string Company { get; }

        /// <summary>
        /// A plain string, not a System.Version, so comparisons are done as text.
        /// </summary>
        string Version { get; }

        /// <summary>
        /// The library namespace used to qualify identifiers.
        /// </summary>
        string Namespace { get; }

        /// <summary>
        /// The placeholder name through which the library is referenced.
        /// </summary>
        string PlaceholderName { get; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.Api
{
	using Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs;

	/// <summary>
	/// The IOutputDTOFactory is used to correctly instanciate the available Output DTO types. 
	/// </summary>
	public interface IOutputDTOFactory
	{
		/// <summary>
		/// Creates an IPouPRG
		/// </summary>
		/// <param name="id">A Guid to uniquely identify the Object. Generate a Guid if you provide an "empty Guid" (see Sample).</param>
		/// <param name="name">A name (a DeviceIdentifier should be sufficient). Logical device addressing will be solved automatically.</param>
		IPouPRG CreatePRG(Guid id, string name);

		/// <summary>
		/// Creates an IPouFB
		/// </summary>
		/// <param name="id">A Guid to uniquely identify the Object. Generate a Guid if you provide an "empty Guid" (see Sample).</param>
		/// <param name="name">A name (a DeviceIdentifier should be sufficient). Logical device addressing will be solved automatically.</param>
		IPouFB CreateFB(Guid id, string name);

		/// <summary>
		/// Creates and IPouFUN
		/// </summary>
		/// <param name="id">A Guid to uniquely identify the Object. Generate a Guid if you provide an "empty Guid" (see Sample).</param>
		/// <param name="name">A name (a DeviceIdentifier should be sufficient). Logical device addressing will be solved automatically.</param>
		IPouFUN CreateFUN(Guid id, string name);

		/// <summary>
		/// Creates an IRaw
		/// </summary>
		IRaw CreateRaw();

		/// <summary>
		/// Creates an IGVL
		/// </summary>
		/// <param name="id">A Guid to uniquely identify the Object. Generate a Guid if you provide an "empty Guid" (see Sample).</param>
		/// <param name="name">A name (a DeviceIdentifier should be sufficient). Logical device addressing will be solved automatically.</param>
		IGlobalVariableList CreateGVL(Guid id, string name);

		/// <summary>
		/// Creates an IDUT
		/// </summary>
		/// <param name="id">A Guid to uniquely identify the Object. Generate a Guid if you provide an "empty Guid" (see Sample).</param>
		/// <param name="name">A name (a DeviceIdentifier should be sufficient). Logical device addressing will be solved automatically.</param>
		IDataUnitType CreateDUT(Guid id, string name);

		/// <summary>
		/// Creates an IAction
		/// </summary>
		/// <param name="id">A Guid to uniquely identify the Object. Generate a Guid if you provide an "empty Guid" (see Sample).</param>
		/// <param name="name">A name (a DeviceIdentifier should be sufficient). Logical device addressing will be solved automatically.</param>
		IAction CreateAction(Guid id, string name);

		/// <summary>
		/// Creates an IMethod
		/// </summary>
		/// <param name="id">A Guid to uniquely identify the Object. Generate a Guid if you provide an "empty Guid" (see Sample).</param>
		/// <param name="name">A name (a DeviceIdentifier should be sufficient). Logical device addressing will be solved automatically.</param>
		IMethod CreateMethod(Guid id, string name);

		/// <summary>
		/// Creates an IProperty
		/// </summary>
		/// <param name="name">A name (a DeviceIdentifier should be sufficient). Logical device addressing will be solved automatically.</param>
		IProperty CreateProperty(string name);

		/// <summary>
		/// Creates an IPropertyGet
		/// </summary>
		/// <param name="id">A Guid to uniquely identify the Object. Generate a Guid if you provide an "empty Guid" (see Sample).</param>
		/// <param name="name">A name (a DeviceIdentifier should be sufficient). Logical device addressing will be solved automatically.</param>
		IPropertyGet CreatePropertyGet(Guid id, string name);

		/// <summary>
		/// Creates an IPropertySet
		/// </summary>
		/// <param name="id">A Guid to uniquely identify the Object. Generate a Guid if you provide an "empty Guid" (see Sample).</param>
		/// <param name="name">A name (a DeviceIdentifier should be sufficient). Logical device addressing will be solved automatically.</param>
		IPropertySet CreatePropertySet(Guid id, string name);
	}
}

namespace Evberen.Edesign.RuleInterfaces.Rules.Modules
{
    /// <summary>
    /// The parameters supplied when a module node is created.
    /// </summary>
    public interface ICreationParameters
    {
        /// <summary>
        /// The device configuration, held as an opaque string.
        /// </summary>
        string DeviceConfiguration { get; }

        /// <summary>
        /// The task configuration, held as an opaque string.
        /// </summary>
        string TaskConfiguration { get; }

        /// <summary>
        /// Free-form string key-value pairs.
        /// </summary>
        IDictionary<string, string> GenericParameters { get; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.Rules.Modules
{
    /// <summary>
    /// A module in the configuration. ParentModule forms the grouping tree, and null marks a
    /// top-level module.
    /// </summary>
    public interface IModule
    {
        /// <summary>
        /// User defined name of the module.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Groups the modules in a hierarchical way.
        /// If null then the module is not grouped.
        /// </summary>
        IModule ParentModule { get; }

        /// <summary>
        /// Module identifier.
        /// </summary>
        IModuleIdentification ModuleIdentification { get; }

        /// <summary>
        /// Unique id in the configuration.
        /// </summary>
        Guid ObjectGuid { get; }

        /// <summary>
        /// Parameters given to a node on creation.
        /// </summary>
        ICreationParameters CreationParameters { get; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.Rules
{
    /// <summary>
    /// This interface provides the most basic interface for rules.
    /// </summary>
    public interface IRule
    {
        /// <summary>
        /// Access to the module identitfication.
        /// </summary>
        IModuleIdentification ModuleIdentification { get; }

        /// <summary>
        /// Provides the rule execution. This method will execute a rule at a certain Input DTO.
        /// </summary>
        /// <param name="codeGeneratorApi">Access to the codegenerator api.</param>
        /// <param name="pouContainer">The pou container, which will be converted and filled.</param>
        /// <param name="dto">The input dto corresponding to the module.</param>
        /// <param name="parentDto">Contains the parent dto, if there is any.</param>
        void Execute(ICodeGeneratorApi codeGeneratorApi, IPouContainer pouContainer, INodeWithModuleIdentification dto, IDTOBase parentDto);
    }
}

namespace Evberen.Edesign.RuleInterfaces.Rules
{
    /// <summary>
    /// Lets a rule change library constants before generation. A constant with ShallOverwrite set
    /// is left out of the language model.
    /// </summary>
    public interface ICanOverwriteConstants
    {
        /// <summary>
        /// Returns the list to apply. Implementations set ShallOverwrite and Value on the entries
        /// they replace.
        /// </summary>
        List<IOverwritableConstant> OverwriteConstants(ICodeGeneratorApi api, List<IOverwritableConstant> constants);
    }

    /// <summary>
    /// A Overwritable Constant is a discrete constant in the PLC which shall be manipulated.
    /// It won't be part of the language model if it gets overwritten.
    /// </summary>
    public interface IOverwritableConstant
    {
        /// <summary>
        /// Name and Library together identify the constant.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// The library that the constant belongs to.
        /// </summary>
        string Library { get; }
        /// <summary>
        /// When true, Value replaces the constant and the constant is dropped from the language
        /// model.
        /// </summary>
        bool ShallOverwrite { get; set; }
        /// <summary>
        /// The replacement value, as a string.
        /// </summary>
        string Value { get; set; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.Rules
{
    /// <summary>
    /// A settings dialog specific to one module, shown modally with a Windows Forms owner.
    /// </summary>
    public interface IModuleSpecificDialog
    {
        /// <summary>
        /// The owner is the parent window for the dialog. The edited data comes back in the result.
        /// </summary>
        IModuleSpecificDialogResult ShowModuleSpecificDialog(IWin32Window owner, IModuleSpecificData data);
    }
    
    /// <summary>
    /// Callers should apply Data only when DialogResult is OK.
    /// </summary>
    public interface IModuleSpecificDialogResult
    {
        /// <summary>
        /// The Windows Forms result that the dialog closed with.
        /// </summary>
        DialogResult DialogResult { get; }

        /// <summary>
        /// The module-specific XML after editing.
        /// </summary>
        XmlDocument Data { get; }
    }

    /// <summary>
    /// The input to the offline dialog: the module together with callbacks into the host.
    /// </summary>
    public interface IModuleSpecificData
    {
        /// <summary>
        /// The template node that the dialog edits.
        /// </summary>
        CodeGenerator.InputDTOs.ITemplateNodeBase Module { get; }

        /// <summary>
        /// Gives access back into the host, such as showing help.
        /// </summary>
        IModuleSpecificDialogCallbackApi CallbackApi { get;  }
    }

    /// <summary>
    /// Callbacks that the host offers to the dialog.
    /// </summary>
    public interface IModuleSpecificDialogCallbackApi
    {
        /// <summary>
        /// Shows the help topic with the given id.
        /// </summary>
        void ShowOnlineHelpTopic(int topicId);
    }
}
namespace Evberen.Edesign.RuleInterfaces.Rules
{
    /// <summary>
    /// A Module can retrieve data from a ModuleSpecificDialog by invoking the ShowModuleSpecificOnlineDialog method.
    /// </summary>
    public interface IModuleSpecificDialog2 
        : IModuleSpecificDialog
    {
        /// <summary>
        /// The online variant of the dialog. It also gets an online monitor through its callback
        /// API.
        /// </summary>
        IModuleSpecificDialogResult ShowModuleSpecificOnlineDialog(System.Windows.Forms.IWin32Window owner , IModuleSpecificOnlineData data);
    }
}

namespace Evberen.Edesign.RuleInterfaces.Rules
{
    /// <summary>
    /// The input to the online dialog.
    /// </summary>
    public interface IModuleSpecificOnlineData
    {
        /// <summary>
        /// The template node shown in the online dialog.
        /// </summary>
        ITemplateNodeBase Module { get; }

        /// <summary>
        /// Adds online monitoring to the base callbacks.
        /// </summary>
        IModuleSpecificDialogOnlineCallbackApi CallbackApi { get; }
    }
}

namespace Evberen.Edesign.RuleInterfaces.Rules
{
    /// <summary>
    /// Extends the base callbacks with an online monitor.
    /// </summary>
    public interface IModuleSpecificDialogOnlineCallbackApi
        : IModuleSpecificDialogCallbackApi
    {
        /// <summary>
        /// Gives the dialog IOnlineMonitor2 so that it can check IsApplicationOnline.
        /// </summary>
        IOnlineMonitor2 OnlineMonitor { get; }
    }

    /// <summary>
    /// Extends the base callbacks with mechanics data.
    /// </summary>
    public interface IModuleSpecificDialogCallbackApi2
      : IModuleSpecificDialogCallbackApi
    {
        /// <summary>
        /// Access to the module's mechanic.
        /// </summary>
        IMechanics Mechanics { get;  }
    }
}

namespace Evberen.Edesign.RuleInterfaces.Rules.MechanicalData
{
    /// <summary>
    /// The kinds of mechanics. The type of the IMechanic object must match the value used to create
    /// it.
    /// </summary>
    public enum MechanicType
    {
        /// <summary>
        /// The enum spells this as Conveyer, while the interface is named IConveyor. Both names are
        /// public and must stay as they are.
        /// </summary>
        Conveyer,
        /// <summary>
        /// A crank driving linear motion.
        /// </summary>
        CrankLinear,
        /// <summary>
        /// A crank driving rotary motion.
        /// </summary>
        CrankRotary,
        /// <summary>
        /// A lead screw.
        /// </summary>
        LeadScrew,
        /// <summary>
        /// A nip roll.
        /// </summary>
        NipRoll,
        /// <summary>
        /// A rack and pinion.
        /// </summary>
        RackAndPinion,
        /// <summary>
        /// A rotary table.
        /// </summary>
        RotaryTable,
        /// <summary>
        /// Only the common MechanicType member is defined for this case here.
        /// </summary>
        UniversalCase
    }

    /// <summary>
    /// Gives access to the module's single mechanic.
    /// </summary>
    public interface IMechanics
    {
        /// <summary>
        /// Returns the current mechanic. Cast it to the interface that matches its MechanicType.
        /// </summary>
        IMechanic GetMechanic();
        /// <summary>
        /// Creates the mechanic for the given type.
        /// </summary>
        void CreateMechanic(MechanicType mechanicType);
    }

    /// <summary>
    /// The base interface of every mechanic. MechanicType tells which derived interface to use.
    /// </summary>
    public interface IMechanic 
    {
        /// <summary>
        /// Tells which specific mechanic interface applies.
        /// </summary>
        MechanicType MechanicType { get; }
    }

    /// <summary>
    /// Conveyor geometry.
    /// </summary>
    public interface IConveyor
        : IMechanic
    {
        /// <summary>
        /// The diameter of the driver pulley, in meters.
        /// </summary>
        double DiameterDriverPulleyInMeter{ get; set; }
        /// <summary>
        /// No unit is stated for this angle.
        /// </summary>
        double InclinationAngle { get; set; }
    }

    /// <summary>
    /// Crank geometry, with every length in meters.
    /// </summary>
    public interface ICrank 
        : IMechanic
    {
        /// <summary>
        /// The crank radius, in meters.
        /// </summary>
        double RadiusInMeter { get; set; }
        /// <summary>
        /// The push rod length, in meters.
        /// </summary>
        double PushRodInMeter { get; set; }
        /// <summary>
        /// The start position along X, in meters.
        /// </summary>
        double XStartInMeter { get; set; }

        /// <summary>
        /// The offset, in meters.
        /// </summary>
        double OffsetInMeter{ get; set; }
    }

    /// <summary>
    /// Lead screw geometry.
    /// </summary>
    public interface ILeadScrew 
        : IMechanic
    {
        /// <summary>
        /// The pitch in meters. For example, a 5 mm pitch is 0.005.
        /// </summary>
        double PitchInMeter { get; set; }
        /// <summary>
        /// No unit is stated for this angle.
        /// </summary>
        double InclinationAngle { get; set; }
    }

    /// <summary>
    /// Nip roll geometry.
    /// </summary>
    public interface INipRoll
        : IMechanic
    {
        /// <summary>
        /// The diameter of the driver roll, in meters.
        /// </summary>
        double DiameterDriverRollInMeter { get; set; }
    }

    /// <summary>
    /// Rack and pinion geometry.
    /// </summary>
    public interface IRackAndPinion
        : IMechanic
    {
        /// <summary>
        /// The pitch, in meters.
        /// </summary>
        double PitchInMeter { get; set; }
        /// <summary>
        /// No unit is stated for this angle.
        /// </summary>
        double InclinationAngle { get; set; }
        /// <summary>
        /// Declared as a double even though a tooth count is a whole number.
        /// </summary>
        double NumberOfTeeth { get; set; }
    }
}
namespace Evberen.Edesign.RuleInterfaces.Rules.Commands
{
    /// <summary>
    /// Editor commands. Cut, Copy and Paste follow their clipboard equivalents, and Undo and Redo
    /// move through the undo history.
    /// </summary>
    public enum StandardCommand
    {
        /// <summary>
        /// The clipboard equivalent for "Cut".
        /// </summary>
        Cut,

        /// <summary>
        /// The clipboard equivalent for "Copy".
        /// </summary>
        Copy,

        /// <summary>
        /// The clipboard equivalent for "Paste".
        /// </summary>
        Paste,

        /// <summary>
        /// Deletes the selected nodes and chain links.
        /// </summary>
        Delete,

        /// <summary>
        /// One step back in the undo history.
        /// </summary>
        Undo,

        /// <summary>
        /// Steps forward in the undo history.
        /// </summary>
        Redo,

        /// <summary>
        /// Selects all nodes and chain links.
        /// </summary>
        SelectAll
    }
}
