/*
 * Resolves one interface name for a class. The name is looked up in the process. If the class
 * found is an interface, it is attached to the class. A class that is not an interface gives
 * CannotImplementClass, and no match at all gives CouldNotResolveInterface. Each of these errors
 * carries the name as a detail and the token's source interval.
 */
using Common.Documents.Tokens;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Execution;
using Interpreter.Objects;

namespace Interpreter.Resolving
{
    internal class InterfaceResolver : IResolver
    {
        private Class subClass;
        private Token interfaceName;

        internal InterfaceResolver(Class subClass, Token interfaceName)
        {
            this.subClass = subClass;
            this.interfaceName = interfaceName;
        }

        public void Resolve(Process process, CContext context)
        {
            Class theInterface = process.ResolveClass(interfaceName.Value);
            if (theInterface != null)
            {
                if (!theInterface.IsInterface)
                {
                    Error error = new Error(ErrorId.CannotImplementClass, interfaceName.SourceInterval);
                    error.AddDetail(interfaceName.Value);
                    context.AddEvent(error);
                    return;
                }
                subClass.AddInterface(theInterface);
                return;
            }

            Error unresolvedError = new Error(ErrorId.CouldNotResolveInterface, interfaceName.SourceInterval);
            unresolvedError.AddDetail(interfaceName.Value);
            context.AddEvent(unresolvedError);
        }
    }
}
