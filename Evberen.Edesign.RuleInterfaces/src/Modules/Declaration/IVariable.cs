namespace Evberen.Edesign.RuleInterfaces.Rules.Modules.Declaration {
	/// <summary>
	/// Interface that allows access to member variable data
	/// </summary>
	public interface IVariable {
		/// <summary>
		/// Gets the member variable name
		/// </summary>
		string Name { get;}
		/// <summary>
		/// The declaration scope (IN, OUT, IN_OUT or LOCAL)
		/// </summary>
		VariableScope Scope { get;}
		/// <summary>
		/// Gets the declared data type (e.g. "BOOL" or "Pointer&lt;INT&gt;")
		/// </summary>
		string DataType { get;}
		/// <summary>
		/// Gets the specified value during declaration: "INIT"
		/// </summary>
		string Initialization { get;}
		/// <summary>
		/// Gets the comment additional to the declaration: "COMMENT"
		/// </summary>
		string Comment { get;}

	}

	/// <summary>
	/// Enumeration for variable declaration scope
	/// </summary>
	public enum VariableScope {
		/// <summary>
		/// Declaration in "VAR_INPUT" block
		/// </summary>
		Input,
		/// <summary>
		/// Declaration in "VAR_OUTPUT" block
		/// </summary>
		Output,
		/// <summary>
		/// Declaration in "VAR_IN_OUT" block
		/// </summary>
		InOut,
		/// <summary>
		/// Declaration in "VAR" block
		/// </summary>
		Local,
		/// <summary>
		/// Declaration in "VAR_TEMP" block
		/// </summary>
		Temp,
		/// <summary>
		/// Variable declaration that is not covered by this enumeration.  This member is reserved for future use.
		/// </summary>
		Other
	}
}
