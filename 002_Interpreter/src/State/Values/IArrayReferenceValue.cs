namespace Interpreter.State.Values
{
	/// <summary>
	/// A reference to an array, or null.
	/// </summary>
	internal interface IArrayReferenceValue : IReferenceValue
	{
	}
}
