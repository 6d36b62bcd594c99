/*
 * Compilation context built on ParserContext around a new Process, with fresh Settings and a fresh
 * ResolverBase; it also holds the path of the source being compiled, null until set, and a flag
 * for standard-library code.
 */
using Common;
using Interpreter.Compilation.Events;
using Interpreter.Execution;
using Interpreter.Objects;
using Interpreter.Parsing;

namespace Interpreter.Compilation
{
	public class CContext : ParserContext
	{
		private Settings settings;
		private ResolverBase resolverBase;

		public CContext()
			: base(new Process())
		{
			this.settings = new Settings();
			this.CurrentSourcePath = null;
			this.resolverBase = new ResolverBase();
		}

		public string CurrentSourcePath
		{
			get;
			set;
		}

		internal ResolverBase ResolverBase
		{
			get
			{
				return this.resolverBase;
			}
		}

		public bool InStandardLibrary
		{
			get;
			set;
		}

		public Settings Settings
		{
			get
			{
				return this.settings;
			}
		}
	}
}
