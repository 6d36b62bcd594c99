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
	
	/// <summary>Instead of adding code enclosed by a '#if DEBUG .. #endif',
	/// it is simply removed before parsing. This can help compliat regular
	/// compiling more than executing scripts.</summary>
	public bool SkipInDebug { get; set; }
	
	/// <summary>When true, single-level blocks (i.e. with no open/close brackets)
	/// will parse any global declarations within, not related to classes, functions,
	/// or variables. Useful for script languages where there are some declarations
	/// you would like to place in a file to use with many other scripts. When false,
	/// just functions and classes are okay at the top-level.</summary>
	public bool AcceptGlobals { get; set; }
	
	/// <summary>Like AcceptGlobals, but applies to declaration keyword 'class'
	/// instead of 'var'.</summary>
	public bool AcceptClasses { get; set; }
}
}
