/*
 * Links a class to its superclass by looking up the superclass name token in the process. The link
 * is made only if the class is found and is neither an interface nor final. Each failure adds one
 * error that carries the name as its detail and leaves SuperClass unset.
 */
using Interpreter.Objects;
using Common.Documents.Tokens;
using Interpreter.Execution;
using Interpreter.Compilation.Events;
using Interpreter.Compilation;

namespace Interpreter.Resolving
{
	class SuperClassResolver : IResolver
	{
		Class subClass;
		Token superClassName;

		internal SuperClassResolver(Class subClass, Token superClassName)
		{
			this.subClass = subClass;
			this.superClassName = superClassName;
		}

		public void Resolve(Process process, CContext context)
		{
			Class superClass = process.ResolveClass(superClassName.Value);
			if (superClass != null)
			{
				// Interface is checked before final, so only one of the two errors is ever added.
				if (superClass.IsInterface)
				{
					Error error = new Error(ErrorId.CannotExtendInterface, superClassName.SourceInterval);
					error.AddDetail(superClassName.Value);
					context.AddEvent(error);
					return ;
				}
				if (superClass.IsFinal)
				{
					Error error = new Error(ErrorId.CannotInheritFromFinalClass, superClassName.SourceInterval);
					error.AddDetail(superClassName.Value);
					context.AddEvent(error);
					return ;	
				}

				subClass.SuperClass = superClass;
			}
			else
			{
				Error error = new Error(ErrorId.CouldNotResolveSuperClass, superClassName.SourceInterval);
				error.AddDetail(superClassName.Value);
				context.AddEvent(error);
			}
		}
	}
}
