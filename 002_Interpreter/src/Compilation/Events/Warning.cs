/*
 * Compiler event tagged with a WarningId that is fixed when the warning is constructed.
 */
using Common.Documents;

namespace Interpreter.Compilation.Events
{
	public class Warning : Event
	{
		private WarningId id;

		public Warning(WarningId id)
		{
			this.id = id;
		}

		public WarningId Id
		{
			get
			{
				return this.id;
			}
		}
	}
}
