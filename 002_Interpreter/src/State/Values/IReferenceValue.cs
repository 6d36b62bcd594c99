namespace Interpreter.State.Values
{
	/// <summary>
	/// A value that refers to something held elsewhere: an object, an array or a variable.
	/// </summary>
	internal interface IReferenceValue : IValue
	{
	}
}
