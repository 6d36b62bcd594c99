/*
 * Wraps text as an interpreter value: the raw string is returned as Value, the type is reported as
 * a string type, and source output is delegated to a string literal expression.
 */
using System;
using Interpreter.State.Types;
using Interpreter.CSharp;
using Interpreter.Expressions;

namespace Interpreter.State.Values
{
    class StringValue : IValue
    {
        private String value;

        public StringValue(String value) { this.value = value; }

        public Object Value
        {
            get { return value; }
        }

        public IType Type
        {
            // Every read of Type creates a new StringType instance instead of reusing one.
            get { return new StringType(); }
        }

        public void ToSource(CSContext context)
        {
            // The same constructor call as a string literal's, with the text escaped.
            new StringLiteralExpression(value).ToSource(context);
        }
    }
}
