using System.Collections.Generic;

namespace Evberen.Edesign.RuleInterfaces.Rules.Modules.Declaration {
	/// <summary>
	/// Gives read access to the variables a module declares. AllVariables covers every scope, while
	/// each other property holds only one VariableScope, so a variable appears in AllVariables and
	/// in exactly one scoped list.
	/// </summary>
	public interface IDeclaration {
		/// <summary>
        /// Enumerates all declared variables
		/// </summary>
		IEnumerable<IVariable> AllVariables { get; } 

		/// <summary>
		/// Enumerates all declared in/out variables
		/// </summary>
		/// <seealso cref="VariableScope.InOut"/>
		IEnumerable<IVariable> InOuts { get; }
		/// <summary>
		/// Enumerates all declared input variables
		/// </summary>
		IEnumerable<IVariable> Inputs { get; }
		/// <summary>
		/// Enumerates all declared local variables
		/// </summary>
		IEnumerable<IVariable> Locals { get; }
		/// <summary>
		/// Enumerates all declared output variables
		/// </summary>
		IEnumerable<IVariable> Outputs { get; }
		/// <summary>
		/// Enumerates all declared temp variables
		/// </summary>
		IEnumerable<IVariable> Temps { get; }

	}	

}
