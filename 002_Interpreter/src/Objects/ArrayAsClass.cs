/*
 * The class that gives arrays members. Its body is filled in by CompilationService from inline
 * source, and the instance is obtained through the service locator, since the constructor is
 * private.
 */
namespace Interpreter.Objects
{
	using Common.Services;
	using Compilation;
	using Parsing;
	using Tokens;

	internal class ArrayAsClass : Class, IService
	{
		private ArrayAsClass()
		{
		}

		public void Destruct()
		{
		}
	}
}
