using System;
using System.Globalization;
using Common;
using Interpreter.State.Types;
using Interpreter.CSharp;

namespace Interpreter.State.Values
{
    /// <summary>
    /// Wraps a raw CLR value together with the interpreter type it belongs to.
    /// </summary>
    class PrimitiveValue : IValue
    {
        private PrimitiveType type;
        private Object value;

        private PrimitiveValue()
        {
        }

        public Object Value
        {
            get { return value; }
        }

        public IType Type
        {
            get { return type; }
        }

        public override string ToString()
        {
            return value.ToString();
        }

        /// <summary>
        /// Parses the text with the given type's own parser, so any parse failure surfaces from
        /// here.
        /// </summary>
        public static PrimitiveValue Create(PrimitiveType type, String s)
        {
            PrimitiveValue val = new PrimitiveValue();
            val.type = type;
            val.value = type.ParseToPrimitive(s);
            return val;
        }

        /// <summary>
        /// Stores the value as given; the caller must pass an object matching the type's backing
        /// CLR type.
        /// </summary>
        public static PrimitiveValue Create(PrimitiveType type, Object value)
        {
            PrimitiveValue val = new PrimitiveValue();
            val.type = type;
            val.value = value;
            return val;
        }

        public void ToSource(CSContext context)
        {
            // Emits a C# literal, adding a suffix so the emitted literal keeps the interpreter
            // type, e.g. 5 of LongType becomes "5L"; fractions are written with a point, whatever
            // the culture. Booleans are lower-cased because CLR prints
            // "True". Chars are wrapped in single quotes, control characters, quotes and
            // backslashes as \u escapes.
            if (type == LongType.Type)
                context.Write(value.ToString() + "L");
            else if (type == ULongType.Type)
                context.Write(value.ToString() + "UL");
            else if (type == DecimalType.Type)
                context.Write(Convert.ToString(value, CultureInfo.InvariantCulture) + "M");
            else if (type == FloatType.Type)
                context.Write(Convert.ToString(value, CultureInfo.InvariantCulture) + "F");
            else if (type == DoubleType.Type)
                context.Write(Convert.ToString(value, CultureInfo.InvariantCulture) + "D");
            else if (type == BooleanType.Type)
                context.Write(value.ToString().ToLower());
            else if (type == CharacterType.Type)
                context.Write(char.IsControl((char)value) || (char)value == '\'' || (char)value == '\\' ? "'\\u" + ((int)(char)value).ToString("x4") + "'" : "'" + value + "'");
            else
                context.Write(value.ToString());
        }
    }
}
