/*
 * Helpers for the C# translation: they spell an access qualifier as a C# keyword, escape names
 * that clash with C# keywords, and write an explicit cast around an expression.
 */
using Interpreter.Objects;
using Interpreter.Expressions;
using Interpreter.State.Types;

namespace Interpreter.CSharp
{
static class CSUtils
    {
        internal static string AccessToSource ( AccessType access )
        {
            // Only these four access types have a C# spelling; any other value gives a marker text
            // with the value's name rather than an exception.
            switch ( access )
            {
            case AccessType.Public:    return "public";
            case AccessType.Private:   return "private";
            case AccessType.Protected: return "protected";
            case AccessType.Internal:  return "internal";

            default: return "<not supported access qualifier: " + access + ">";
            }
        }

        /// <summary>
        /// The string has a space at both ends and between words, so a search for a name wrapped in
        /// spaces matches whole keywords only.
        /// </summary>
        private static readonly string keywords = " abstract as base bool break byte case catch char checked class const continue decimal default delegate do double else enum event explicit extern finally fixed float for foreach goto if implicit in int interface internal is lock long namespace new object operator out override params private protected public readonly ref return sbyte sealed short sizeof stackalloc static string struct switch throw try typeof uint ulong unchecked unsafe ushort using virtual void volatile while ";

        /// <summary>
        /// A variable name as a C# identifier: C# keywords, such as out, get an @.
        /// </summary>
        internal static string Identifier ( string name )
        {
            // For example, "out" matches " out " and becomes "@out", while "output" has no match
            // and stays as it is.
            return keywords.Contains( " " + name + " " ) ? "@" + name : name;
        }

        /// <summary>
        /// The value with an explicit cast to the target type: (T) ( value ).
        /// </summary>
        internal static void CastToSource ( CSContext context, IType targetType, IExpression value )
        {
            // The value is put in its own parentheses so the cast covers the whole expression; "a
            // + b" to int becomes "(int) ( a + b )" rather than casting only a.
            context.Write( "(" );
            targetType.ToSource( context );
            context.Write( ") ( " );
            value.ToSource( context );
            context.Write( " )" );
        }
    }
}
