using Interpreter.Objects;

namespace Interpreter.CSharp
{
static class CSUtils
    {
        internal static string AccessToSource ( AccessType access )
        {
            switch ( access )
            {
            case AccessType.Public:    return "public";
            case AccessType.Private:   return "private";
            case AccessType.Protected: return "protected";
            case AccessType.Internal:  return "internal";

            // Unsupported values such as Undefined produce placeholder text in the generated C#
            // rather than throwing.
            default: return "<not supported access qualifier: " + access + ">";
            }
        }
    }
}
