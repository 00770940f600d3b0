namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.InputDTOs
{
    /// <summary>
    /// Marks the machine input DTO.
    /// </summary>
    public interface IMachine
    {
    }

    /// <summary>
    /// Marks the input DTOs that are nodes of the configuration tree.
    /// </summary>
    public interface INodeBase
    {
    }
}

namespace Evberen.Edesign.RuleInterfaces.CodeGenerator.OutputDTOs
{
    /// <summary>
    /// Marks a function POU created by the code generator.
    /// </summary>
    public interface IPouFUN
    {
    }
}
