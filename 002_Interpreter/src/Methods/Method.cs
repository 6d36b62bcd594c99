/*
 * Ordinary method declaration. FromTokens reads the return type and name, then defers to the
 * shared parameter and body parsing. TypeCheck adds the rule that a non-void method with a body
 * must end with a return. ToSource writes the C# declaration, choosing its modifiers from the
 * global flag, the subclass (ClassMethod or InstanceMethod), abstractness and the superclass's
 * matching methods.
 */
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Execution;
using Interpreter.Expressions;
using Interpreter.Objects;
using Interpreter.Parsing;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.Statements;
using Interpreter.Tokens;
using Common.Documents;
using Common.Documents.Tokens;
using Interpreter.CSharp;
using Interpreter.Resolving;
using CSharpProxy;
using System;

namespace Interpreter.Methods
{
    internal class Method : AbstractMethod
    {
        internal Method()
            : this(null)
        {
        }

        internal Method(Class theClass) : base(theClass)
        {
        }

        public override void TypeCheck(CContext context)
        {
            base.TypeCheck(context);
            // Void methods and methods without a body are exempt. The void test compares against
            // the single VoidType.Type object.
            if (body != null && returnType != VoidType.Type && !body.EndWithReturn())
            {
                Error @event = new Error(ErrorId.MissingReturnStatement, name.SourceInterval);
                @event.AddDetail(name.Text);
                context.AddEvent(@event);
            }
        }

        // <Qualifiers> <Return type> <name> ( <FormalParameters> ) { <Body> }
        internal override void FromTokens(CContext context, SourceTokenIterator iterator, QualifierCollection qualifiers, bool inInterface)
        {
            // Return type or name error check
            Token firstToken = iterator.Current;

            // Return type
            ParserUtils.RequestTypeResolver(context, iterator, SetReturnType);
            // The name must be the identifier right after the return type. If it is missing, the
            // error spans from the first token to the current one, name stays unset, and parsing
            // continues into the parameter list.
            if (iterator.IsCurrent(SourceTokenType.Identifier))
            {
                // Name
                name = new NameSourceInterval(iterator.Current.Value, iterator.Current.SourceInterval);
                iterator.Next();
            }
            else
            {
                Error @event = new Error(ErrorId.MissingReturnTypeOrMethodName, firstToken, iterator.Current);

                context.AddEvent(@event);
            }

            base.FromTokens(context, iterator, qualifiers, inInterface);
        }

        //<access> <returntype> <methodname> ( <FormalParameters> )
        //{
        //    <Body>
        //}

        internal override void ToSource(CSContext context)
        {
            // The scope is entered and parameters registered as in TypeCheck, so names used in the
            // body can be resolved while it is written.
            context.Scopes.EnterMethod(this);
            foreach (FormalParameter a in formalParameters)
            {
                context.Scopes.RegisterVariable(a.Name.Text, a.Type, false, false, false, false);
            }

            // Outside interfaces, modifiers are written in the order access, static, abstract,
            // virtual or override; interface members get none. A global method is always written
            // "internal static" whatever its access. Example: a public instance method whose
            // superclass has no matching method gives "public virtual ".
            if (theClass == null || !theClass.IsInterface)
            {
                // Access
                if (IsGlobal)
                {
                    context.Write("internal ");
                }
                else
                {
                    if (access != AccessType.Undefined)
                    {
                        context.Write(CSUtils.AccessToSource(access) + " ");
                    }
                }

                // Static
                if (this is ClassMethod || IsGlobal)
                {
                    // Both ClassMethod and global methods become static.
                    context.Write("static ");
                }

                // Abstract
                if (IsAbstract)
                {
                    context.Write("abstract ");
                }

                // Virtual
                if (this is InstanceMethod && access != AccessType.Private)
                {
                    // InstanceMethod is written as override when the superclass has a method with
                    // the same name and parameters, otherwise as virtual (which C# forbids on
                    // private members and implies on abstract ones). This assumes theClass and
                    // its SuperClass are non-null.
                    if (theClass.SuperClass.HasInstanceMethod(name, formalParameters))
                    {
                        context.Write("override ");
                    }
                    else if (!IsAbstract)
                    {
                        context.Write("virtual ");
                    }
                }
            }

            // Returntype
            returnType.ToSource(context);
            context.Write(" ");
            // Methodname
            context.WriteMethodName(name);
            // FormalParameters
            context.Write("(");
            // A non-empty list is padded with a space inside each bracket, and an empty one is
            // written as "()".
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

            // An abstract method ends with ");" and no body; any other method has its body written
            // indented below the header.
            if (IsAbstract)
            {
                context.WriteLine(");");
            }
            else
            {
                context.WriteLine(")");
                using (context.CreateIndenter())
                {
                    // Body
                    body.ToSource(context);
                }
            }

            context.Scopes.ExitMethod(this);
        }
    }
}
