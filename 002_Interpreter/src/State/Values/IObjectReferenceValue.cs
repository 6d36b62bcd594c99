namespace Interpreter.State.Values
{
	/// <summary>
	/// A reference to an object instance, or null.
	/// </summary>
	internal interface IObjectReferenceValue : IReferenceValue
	{
	}
}
