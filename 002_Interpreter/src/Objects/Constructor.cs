/*
 * Constructor as an AbstractMethod. Its name is the current token, followed by the shared
 * parameter and body parsing. ToSource writes a C# constructor and moves its first call into the
 * constructor initializer, unless that call is a super call without arguments.
 */
using Interpreter.Compilation;
using Interpreter.Methods;
using Interpreter.Parsing;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.Statements;
using Interpreter.Tokens;
using Interpreter.CSharp;
using Interpreter.Expressions;

namespace Interpreter.Objects
{
    internal class Constructor : AbstractMethod
    {
        public Constructor(Class theClass)
            : base(theClass)
        {
        }

        /// <summary>
        /// Forwards the check to the body, and does nothing when there is no body.
        /// </summary>
        public virtual void SuperCallFirstCheck()
        {
            if (body != null)
            {
                body.SuperCallFirstCheck();
            }
        }

        internal override void FromTokens(CContext context, SourceTokenIterator iterator, QualifierCollection qualifiers, bool inInterface)
        {
            // Name
            name = new NameSourceInterval(iterator.Current.Value, iterator.Current.SourceInterval);
            // The name token is consumed without checking its kind before the base parses the
            // parameter list.
            iterator.Next();
            base.FromTokens(context, iterator, qualifiers, inInterface);
        }

        //Public Constructor(<formalParameters>) :
        //{
        //    <Body>
        //}

        internal override void ToSource(CSContext context)
        {
            context.Scopes.EnterMethod(this);
            foreach (FormalParameter a in formalParameters)
            {
                context.Scopes.RegisterVariable(a.Name.Text, a.Type, false, false, false, false);
            }
            // Unlike Method.ToSource, the access text is written unconditionally.
            context.Write(CSUtils.AccessToSource(Access) + " ");
            context.WriteClassName(name);
            context.Write("(");
            if (formalParameters.Count > 0)
            {
                context.Write(" ");
                for (int c = 0; c < formalParameters.Count; c++)
                {
                    formalParameters[c].ToSource(context);
                    if (c < formalParameters.Count - 1)
                    {
                        context.Write(", ");
                    }
                }
                context.Write(" ");
            }
            context.Write(")");
            // Needs a body whose first statement is an ExpressionStatement, otherwise the cast
            // throws.
            var firstStatement = (ExpressionStatement)body.FirstStatement();
            {
                var expression = firstStatement.AsMethodCallExpression();
                // A super call without arguments is left out, since C# calls the base constructor
                // implicitly. Any other first call, or a super call with arguments such as
                // super(1), is written after " : ".
                if (!firstStatement.IsSuperCall() || expression.ActualParameters.Count > 0)
                {
                    context.Write(" : ");
                    expression.ToSource(context);
                }

                using (context.CreateIndenter()) 
                {
                    body.ToSource(context);
                }

                context.Scopes.ExitMethod(this);
            }
        }
    }
}
