using Evberen.Edesign.RuleInterfaces;
using System;
using System.Linq;

namespace Evberen.Edesign.ModuleRepository
{
    /// <summary>
    /// IModuleRepository Version 1.6
    /// </summary>
    public interface IModuleRepository3 : IModuleRepository2
    {
        /// <summary>
        /// Checks whether the situation model contains a python type with a instance type equal to or derived from the generic type.
        /// </summary>
        /// <param name="moduleIdentification">Id of the module.</param>
        /// <returns>True if the assembly of the identification was created with support for python.</returns>
        bool ContainsType<T>(IModuleIdentification moduleIdentification);
    }
}
