/*
 * Holds a variable's name, type and four flags, each settable after construction. The constructor
 * takes them in the order name, type, static, final, native, global.
 */
using Interpreter.State.Types;

namespace Interpreter.Parsing
{
    internal class VariableInfo
    {
        public string Name { get; set; }

        public IType Type { get; set; }

        public bool IsStatic { get; set; }

        public bool IsFinal { get; set; }

        public bool IsNative { get; set; }

        public bool IsGlobal { get; set; }

        public VariableInfo(string name, IType type, bool isStatic, bool isFinal, bool isNative, bool isGlobal)
        {
            Name = name;
            Type = type;
            IsStatic = isStatic;
            IsFinal = isFinal;
            IsNative = isNative;
            IsGlobal = isGlobal;
        }
    }
}
