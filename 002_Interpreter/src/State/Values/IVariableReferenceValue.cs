namespace Interpreter.State.Values
{
	/// <summary>
	/// A reference to a variable, or null.
	/// </summary>
	internal interface IVariableReferenceValue : IReferenceValue
	{
	}
}
