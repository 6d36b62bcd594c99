namespace Interpreter.Compilation {
public class Settings {
	/// <summary>
	/// Internal, so only this assembly creates instances; calling Reset makes the starting values
	/// match what Reset restores.
	/// </summary>
	internal Settings() {
		Reset();
	}
	
	/// <summary>
	/// Every option returns to false. A new option must be reset here too, or it keeps its old
	/// value.
	/// </summary>
	public void Reset() {
		SkipInDebug = false;
		AcceptGlobals = false;
		AcceptClasses = false;
	}
	
	/// <summary>Statements parsed while this is set are marked SkipInDebug, so the debugger
	/// steps over them; the standard library is parsed so.</summary>
	public bool SkipInDebug { get; set; }
	
	/// <summary>Whether global variables, methods and statements are accepted at the top level.
	/// The IDE and the standard library's compilation set it; no parsing step reads it.</summary>
	public bool AcceptGlobals { get; set; }
	
	/// <summary>Like AcceptGlobals, but for class declarations.</summary>
	public bool AcceptClasses { get; set; }
}
}
