/*
 * Connects host C# code with interpreted objects. It turns interpreted values into host strings,
 * builds interpreted String objects from host strings, and constructs interpreted objects from
 * host arguments. Calls into interpreted code, such as toString and constructors, run
 * synchronously: the context's thread is ticked until the activation and expression stacks return
 * to the depths recorded before the call. Strings are read and written through the String class's
 * "chars" field, which is an array of character values. Both creation paths run Initialize and
 * then repeat PreConstructorInitialize before invoking the resolved constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Interpreter.State.Values;
using Interpreter.Execution;
using Interpreter.Expressions;
using Interpreter.State.Variables;
using Interpreter.Objects;
using Interpreter.State.Types;
using Interpreter.Parsing;

namespace Interpreter
{
    internal static class ClassUtils
    {
        /// <summary>
        /// The result depends on the kind of value. A null reference gives "null". A boolean is
        /// lowercased, so True gives "true". Other primitives use their own ToString. Objects run
        /// the interpreted toString. Arrays give a fixed placeholder. Any other kind leaves
        /// stringValue null and ends in the exception at the bottom.
        /// </summary>
        internal static string CallToString(EContext context, IValue value)
        {
            string stringValue = null;
            if (value is NullReferenceValue)
            {
                stringValue = "null";
            }
            else if (value.Type is BooleanType)
            {
                stringValue = value.ToString().ToLower();
            }
            else if (value.Type is PrimitiveType)
            {
                stringValue = value.ToString();
            }
            else if (value is ObjectReferenceValue)
            {
                // The call expression below names no receiver, so the target object is handed over
                // through DotInstance before the call is pushed.
                context.DotInstance = (Instance) ((ObjectReferenceValue) value).Value;
                MethodCallExpression methodCallExpression = new MethodCallExpression(new NameSourceInterval("toString", null));
                // Both depths are recorded before anything is pushed, so the loops below can tell
                // when the call has been entered and when it has fully unwound.
                int expressionStackCount = context.ExpressionStack.Count;
                int activationStackCount = context.ActivationStack.Count;
                ReturnedValueCatcher returnedValueCatcher = new ReturnedValueCatcher();
                // The call's result is delivered to the catcher's Handle callback instead of to an
                // enclosing expression.
                context.ExpressionStack.Init(context, methodCallExpression, returnedValueCatcher.Handle);
                // Ticks until a new activation frame appears, meaning toString has actually been
                // entered. Without this loop, the next loop would end at once, because the depth
                // has not grown yet.
                while (context.ActivationStack.Count <= activationStackCount)
                {
                    context.Thread.Tick();
                }
                // Runs the toString body until its frame is popped again.
                while (context.ActivationStack.Count > activationStackCount)
                {
                    context.Thread.Tick();
                }
                // Keeps ticking until the call expression itself is popped, which happens after it
                // has passed the returned value to the catcher.
                while (context.ExpressionStack.Count > expressionStackCount)
                {
                    context.Thread.Tick();
                }
                stringValue = StringReferenceToString(context, returnedValueCatcher.Value);
            }
            else if (value is ArrayReferenceValue)
            {
                stringValue = "<array-reference>";
            }

            if (stringValue != null)
            {
                return stringValue;
            }
            throw new Exception("Could not call toString on: " + value.GetType().Name);
        }

        /// <summary>
        /// Receives the value the call expression hands back. Value stays null until Handle has
        /// run.
        /// </summary>
        private class ReturnedValueCatcher
        {
            private IValue value;
            internal void Handle(EContext context, IValue value)
            {
                this.value = value;
            }

            internal IValue Value { get { return value; } }
        }

        /// <summary>
        /// A null reference gives "null". Any other value is treated as a reference whose Value is
        /// a String Instance.
        /// </summary>
        internal static string StringReferenceToString(EContext context, IValue stringValue)
        {
            if (stringValue is NullReferenceValue)
            {
                return "null";
            }
            return StringObjectToString(context, (Instance)stringValue.Value);
        }

        /// <summary>
        /// Resolves "chars" starting from the object's own class and copies each element into a
        /// host char. For example, an array holding 'h' and 'i' gives "hi", and a zero-length array
        /// gives "". The casts assume the field holds an array reference.
        /// </summary>
        internal static string StringObjectToString(EContext context, Instance stringObject)
        {
            ResolvedVariable resolvedVariable = stringObject.ResolveVariable(new NameSourceInterval("chars", null), false, stringObject.Class);
            ArrayReferenceValue charArrayValue = (ArrayReferenceValue)((ArrayReferenceVariable)resolvedVariable.Variable).GetValue(context);

            char[] chars = new char[charArrayValue.Length];

            for (int i = 0; i < charArrayValue.Length; i++)
            {
                chars[i] = (char)charArrayValue[i].GetValue(context).Value;
            }
            return new string(chars);
        }

        /// <summary>
        /// Fills a new char array from the text, creates the instance, runs the field initializers,
        /// and then runs the String constructor with that array. Empty text gives a zero-length
        /// array.
        /// </summary>
        internal static Instance CreateStringObject(EContext context, string text)
        {
            Class stringClass = TypeUtils.GetStringClass(context);

            ArrayReferenceValue charArrayValue = new ArrayReferenceValue(context, CharacterType.Type, text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                ((PrimitiveVariable)charArrayValue.Lookup(i).Value).SetValue(context, PrimitiveValue.Create(CharacterType.Type, text[i]));
            }

            List<IValue> constructorParameters = new List<IValue>();
            constructorParameters.Add(charArrayValue);

            Instance stringObject = new Instance(context, stringClass);
            // Field initializers may take several steps, so PreConstructorInitialize is repeated
            // until it reports true.
            stringObject.Initialize(context);
            while (!stringObject.PreConstructorInitialize(context)) {};

            // Constructor resolution here works on expressions, so a one-element char array
            // initializer is built and type-checked only so that its type selects the char array
            // constructor. The real array goes in through constructorParameters.
            ArrayInitializerExpression arrayInitializerExpression = new ArrayInitializerExpression();
            LiteralExpression literalExpression = new LiteralExpression(PrimitiveValue.Create(CharacterType.Type, '\0'));
            arrayInitializerExpression.AddInitializerExpression(literalExpression);
            arrayInitializerExpression.TypeCheck(null);

            List<IExpression> dummyConstructorParams = new List<IExpression>();
            dummyConstructorParams.Add(arrayInitializerExpression);

            Constructor resolvedConstructor = (Constructor)stringClass.ResolveConstructor(dummyConstructorParams, false).Method;
            if (resolvedConstructor == null)
            {
                throw new Exception("Could not resolve constructor.");
            }
            // Invoke pushes the constructor's frame. Ticking until the depth is back at the
            // recorded count runs the whole body before the object is returned.
            int activationStackCount = context.ActivationStack.Count;
            resolvedConstructor.Invoke(context, stringObject, constructorParameters);
            while (context.ActivationStack.Count > activationStackCount)
            {
                context.Thread.Tick();
            }

            return stringObject;
        }

        internal static Instance CreateObject(EContext context, string className, params object[] args)
        {
            // Looks the class up by name in the process and passes it to the overload below.
            Class theClass = context.Process.ResolveClass(className);
            return CreateObject(context, theClass, args);
        }

        /// <summary>
        /// Each host argument is converted in order. int, double and bool are wrapped as primitive
        /// values of the matching type, and an IValue is passed through unchanged. Anything else,
        /// including a null argument, reaches the else branch and throws.
        /// </summary>
        internal static Instance CreateObject(EContext context, Class theClass, params object[] args)
        {
            List<IValue> constructorParameters = new List<IValue>();

            foreach (object arg in args)
            {
                IValue value;
                if (arg is int)
                {
                    value = PrimitiveValue.Create(IntegerType.Type, arg);
                }
                else if (arg is double)
                {
                    value = PrimitiveValue.Create(DoubleType.Type, arg);
                }
                else if (arg is bool)
                {
                    value = PrimitiveValue.Create(BooleanType.Type, arg);
                }
                else if (arg is IValue)
                {
                    value = (IValue)arg;
                }
                else
                {
                    throw new Exception("ClassUtils.CreateObject() could not handle type: " + arg.GetType().FullName);
                }

                constructorParameters.Add(value);
            }

            Instance instance = new Instance(context, theClass);
            instance.Initialize(context);
            while (!instance.PreConstructorInitialize(context)) { };

            // Unlike CreateStringObject, this resolves the constructor from the runtime argument
            // values themselves.
            Constructor resolvedConstructor = (Constructor)theClass.ResolveConstructor(constructorParameters, false).Method;
            if (resolvedConstructor == null)
            {
                throw new Exception("ClassUtils.CreateObject() could not resolve constructor.");
            }

            // As with strings, the thread is ticked until the constructor's frame has been popped,
            // so the returned instance is fully constructed.
            int activationStackCount = context.ActivationStack.Count;
            resolvedConstructor.Invoke(context, instance, constructorParameters);
            while (context.ActivationStack.Count > activationStackCount)
            {
                context.Thread.Tick();
            }

            return instance;
        }
    }
}
