/*
 * Lets a program element check its types and record problems on the compile context.
 */
namespace Interpreter.Compilation.TypeChecking
{
	internal interface ITypeCheckable
	{
		void TypeCheck( Interpreter.Compilation.CContext context );
	}
}
