/*
 * Maps type names and literal token kinds to the interpreter's primitive types, and decides
 * whether one type can be compared with, assigned to or cast to another. Two dictionaries are
 * built once by the static constructor and back the name and token lookups. NameToType first tries
 * the primitive names, then "void", then process.ResolveClass. CanAssignToType is the base rule:
 * CanCastToType widens it with a trial conversion, and CastValue converts actual values at run
 * time, throwing RuntimeError with an Error id when it cannot.
 */
using System;
using Interpreter.State.Values;
using Interpreter.State.Variables;
using Interpreter.Methods;
using Interpreter.Execution;
using Interpreter.Compilation;
using Common;
using Common.Documents;
using System.Collections.Generic;
using Common.Documents.Tokens;
using Interpreter.Objects;
using Interpreter.Compilation.Events;
using Interpreter.Tokens;

namespace Interpreter.State.Types
{
    public   static class   TypeUtils
    {
        #region Class Constructor

        /// <summary>
        /// Runs once before TypeUtils is first used, so both dictionaries are filled before any
        /// lookup. Dictionary.Add throws on a duplicate key, so each name or token may be listed
        /// only once.
        /// </summary>
        static TypeUtils()
        {
            // TypeUtils.NameToPrimitiveType Mapping
            {
                // Keys use the default case-sensitive string comparison, so "Int" is not primitive
                // and NameToType hands it to ResolveClass.
                nameToPrimitiveTypeMapping = new Dictionary<string, PrimitiveType>();
                nameToPrimitiveTypeMapping.Add("byte",      ByteType.Type);
                nameToPrimitiveTypeMapping.Add("ubyte",     UByteType.Type);
                nameToPrimitiveTypeMapping.Add("short",     ShortType.Type);
                nameToPrimitiveTypeMapping.Add("ushort",    UShortType.Type);
                nameToPrimitiveTypeMapping.Add("char",      CharacterType.Type);
                nameToPrimitiveTypeMapping.Add("int",       IntegerType.Type);
                nameToPrimitiveTypeMapping.Add("uint",      UIntegerType.Type);
                nameToPrimitiveTypeMapping.Add("long",      LongType.Type);
                nameToPrimitiveTypeMapping.Add("ulong",     ULongType.Type);
                nameToPrimitiveTypeMapping.Add("float",     FloatType.Type);
                nameToPrimitiveTypeMapping.Add("double",    DoubleType.Type);
                nameToPrimitiveTypeMapping.Add("decimal",   DecimalType.Type);
                nameToPrimitiveTypeMapping.Add("bool",      BooleanType.Type);
                // "boolean" is a second key for the same BooleanType.Type as "bool".
                nameToPrimitiveTypeMapping.Add("boolean",   BooleanType.Type);
            }

            // TypeUtils.TokenToPrimitiveType Mapping
            {
                // Token kinds missing from this table make TokenToPrimitiveType return null.
                tokenToPrimitiveTypeMapping = new Dictionary<TokenType, PrimitiveType>();
                tokenToPrimitiveTypeMapping.Add(SourceTokenType.CharacterLiteral,    CharacterType.Type);
                tokenToPrimitiveTypeMapping.Add(SourceTokenType.IntegerLiteral,      IntegerType.Type);
                tokenToPrimitiveTypeMapping.Add(SourceTokenType.UIntegerLiteral,     UIntegerType.Type);
                tokenToPrimitiveTypeMapping.Add(SourceTokenType.LongLiteral,         LongType.Type);
                tokenToPrimitiveTypeMapping.Add(SourceTokenType.ULongLiteral,        ULongType.Type);
                tokenToPrimitiveTypeMapping.Add(SourceTokenType.FloatLiteral,        FloatType.Type);
                tokenToPrimitiveTypeMapping.Add(SourceTokenType.DoubleLiteral,       DoubleType.Type);
                tokenToPrimitiveTypeMapping.Add(SourceTokenType.DecimalLiteral,      DecimalType.Type);
                tokenToPrimitiveTypeMapping.Add(SourceTokenType.BooleanLiteral,      BooleanType.Type);
            }
        }

        #endregion

        #region PrimitiveType & ValueType Operations

        /// <summary>
        /// Unboxes value.Value as the exact C# type that matches the interpreter type, then widens
        /// it to double. A char gives its code, so 'A' becomes 65.0. Types other than these three
        /// throw a bare Exception.
        /// </summary>
        internal static double DoubleValue(IValue value)
        {
            if (value.Type is IntegerType)
            {
                return ((int)              value.Value);
            }
            else
            if (value.Type is DoubleType)
            {
                return ((double)           value.Value);
            }
            else
            if (value.Type is CharacterType)
            {
                return ((char)             value.Value);
            }
            throw new Exception();
        }
        internal static bool IsNumericValue(IValue value)
        {
            return IsNumericType(value.Type);
        }

        /// <summary>
        /// Only IntegerType, DoubleType and CharacterType pass. This is a narrower set than the
        /// NumericalType checks in CanAssignToType and BestCommonType.
        /// </summary>
        internal static bool IsNumericType(IType type)
        {
            return (type is IntegerType ||
                    type is DoubleType ||
                    type is CharacterType);
        }

        /// <summary>
        /// Both types must pass IsNumericType, or both must be the String class. A mixed pair such
        /// as int and String gives false.
        /// </summary>
        internal static bool IsComparableTypes(IType type1, IType type2)
        {
            if (IsNumericType(type1) && IsNumericType(type2))
            {
                return true;
            }
            if (IsStringType(type1) && IsStringType(type2))
            {
                return true;
            }
            return false;
        }

        public static bool IsPrimitiveType(string typename)
        {
            return nameToPrimitiveTypeMapping.ContainsKey(typename);
        }

        /// <summary>
        /// Returns null rather than throwing for a name that is not primitive, so callers must
        /// check the result.
        /// </summary>
        internal static PrimitiveType NameToPrimitiveType(string typename)
        {
            if (IsPrimitiveType(typename))
            {
                return nameToPrimitiveTypeMapping[typename];
            }
            return null;
        }

        /// <summary>
        /// Order matters: primitive names are matched first, then "void". Anything else is resolved
        /// as a class name through the process, and whatever ResolveClass returns for an unknown
        /// name is passed on unchanged.
        /// </summary>
        internal static IType NameToType(Process process, string typename)
        {
            if (IsPrimitiveType(typename))
            {
                return nameToPrimitiveTypeMapping[typename];
            }
            if (typename == "void")
            {
                return VoidType.Type;
            }
            else
            {
                return process.ResolveClass(typename);
            }
        }

        internal static bool IsTokenOfPrimitiveType(TokenType tokenType)
        {
            return tokenToPrimitiveTypeMapping.ContainsKey(tokenType);
        }

        /// <summary>
        /// Returns null for a token kind that is not in tokenToPrimitiveTypeMapping.
        /// </summary>
        internal static PrimitiveType TokenToPrimitiveType(TokenType tokenType)
        {
            if (IsTokenOfPrimitiveType(tokenType))
            {
                return tokenToPrimitiveTypeMapping[tokenType];
            }
            return null;
        }
        #endregion

        #region String Operations
        /// <summary>
        /// Looks up "String" through the running process on every call.
        /// </summary>
        internal static Class GetStringClass(EContext context)
        {
            return context.Process.ResolveClass("String");
        }
        /// <summary>
        /// Compares against the class the process resolves for "String", while IsStringType matches
        /// any Class by its name text.
        /// </summary>
        internal static bool IsStringValue(EContext context, IValue value)
        {
            return value.Type == GetStringClass(context);
        }
        internal static bool IsStringType(this IType type)
        {
            return type is Class && (type as Class).Name.Text == "String";
        }
        #endregion

        #region Variable & Method Operations

        // Check access type and resolved instance
        internal static bool CanAccess(EContext context, ResolvedVariable resolvedVariable)
        {
            return CanAccess(context, resolvedVariable.Variable.Access, resolvedVariable.Instance);
        }
        internal static bool CanAccess(EContext context, ResolvedMethod resolvedMethod)
        {
            return CanAccess(context, resolvedMethod.Method.Access, resolvedMethod.Instance);
        }
        /// <summary>
        /// With no resolved instance, access is granted. With an instance, Private access needs a
        /// current activation that has an instance whose class equals the resolved instance's class
        /// exactly, so a subclass fails. Public access, and any AccessType value not listed in the
        /// switch, fall through to true.
        /// </summary>
        private  static bool CanAccess(EContext context, AccessType accessType, Instance resolvedInstance)
        {
            if (resolvedInstance != null)
            {
                switch(accessType)
                {
                    case AccessType.Private:
                    {
                        if (context.ActivationStack.Current != null && context.ActivationStack.Current.Instance != null)
                        {
                            return ExactTypeMatch(context.ActivationStack.Current.Instance.Class, resolvedInstance.Class);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    case AccessType.Public:
                    {
                        return true;
                    }
                }
            }
            return true;
        }
        #endregion

        #region Type Operations
        /// <summary>
        /// Null on either side is never a match, even when both are null. Otherwise the type's own
        /// Equals decides.
        /// </summary>
        internal static bool ExactTypeMatch(IType target, IType source)
        {
            if (target != null && source != null)
            {
                return target.Equals(source);
            }
            return false;
        }
        /// <summary>
        /// Implicit assignment rule. The exact-match step comes first, so char to char passes
        /// before the char rule rejects every other source. Numeric pairs reject float and double
        /// into decimal, reject a SymmetricalType source into an ASymmetricalType target, and
        /// otherwise need a strictly larger ValueRangeIndex on the target. Class targets accept
        /// subclasses and null. Array targets accept only null. Every other pair gives false.
        /// </summary>
        internal static bool CanAssignToType(IType target, IType source)
        {
            if (target == null || source == null)    return false; 
            if (ExactTypeMatch(target, source))     return true;
            // Only an exact match can reach a char target, so int to char is never implicit.
            if (target is CharacterType)            return false;
            if (target is NumericalType && source is NumericalType)
            {
                if (target is DecimalType)
                {
                    if (source is FloatType || source is DoubleType)
                    {
                        return false;
                    }
                }
                if (target is ASymmetricalType && source is SymmetricalType)
                {
                    return false;
                }
                // The comparison is strict: a source with an equal ValueRangeIndex but a different
                // type is rejected.
                return ((target as NumericalType).ValueRangeIndex > (source as NumericalType).ValueRangeIndex);
            }
            // Reference Types:
            else
            if (target is Class)
            {
                if (source is Class)
                {
                    return (source as Class).IsSubClassOf(target as Class);
                }
                else
                if (source is NullReferenceType)
                {
                    return true;
                }
                return false;
            }
            else
            if (target is ArrayType) // Arrays are reference types
            {
                // Array-to-array assignment succeeds only through the ExactTypeMatch step above.
                if (source is NullReferenceType)    return true;
                return false;
            }
            else 
            {
                return false;
            }
        }
        /// <summary>
        /// An explicit cast is allowed when assignment is allowed. Otherwise a cast between boolean
        /// and non-boolean is refused. For two primitives, the method converts the default value of
        /// the source backing type with Convert.ChangeType, and success means the pair is castable.
        /// This tests the type pair, not any particular value, so range failures surface only in
        /// CastValue.
        /// </summary>
        internal static bool CanCastToType(IType target, IType source)
        {
            if (CanAssignToType(target, source))
            {
                return true;
            }
            if (target == null || source == null)
            {
                return false;
            }
            // The XOR is true when exactly one side is boolean.
            if ((target is BooleanType) ^ (source is BooleanType))
            {
                return false;
            }
            try
            {
                if (target is PrimitiveType && source is PrimitiveType)
                {
                    // Activator.CreateInstance on a value backing type yields its zero value,
                    // which stands for any source value in the trial conversion.
                    object sourceValue = Activator.CreateInstance((source as PrimitiveType).BackingType);
                    object targetValue = Convert.ChangeType(sourceValue, (target as PrimitiveType).BackingType);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// An exact type match returns the same value object. A Class target passes null or a
        /// subclass value through unchanged, and otherwise throws CastClassException with both
        /// class names. An Array target accepts only null. Primitive pairs convert through
        /// Convert.ChangeType, and any exception there becomes CastOutOfRangeException carrying the
        /// value text. Every other pair throws CastFailed. sourceInterval, which may be null, is
        /// recorded in the Error.
        /// </summary>
        internal static IValue CastValue(IType targetType, IValue value, TextFileInterval sourceInterval = null)
        {
            if (ExactTypeMatch(targetType, value.Type))
            {
                return value;
            }
            if (targetType is Class && (value.Type is Class || value.Type is NullReferenceType))
            {
                if (!(value.Type is NullReferenceType) && !(value.Type as Class).IsSubClassOf(targetType as Class))
                {
                    Error castClassException      = new Error(ErrorId.CastClassException, sourceInterval);
                    castClassException.AddDetail((value.Type as Class).Name.Text);
                    castClassException.AddDetail((targetType as Class).Name.Text);
                    RuntimeError runtimeError    = new RuntimeError();
                    runtimeError.Error           = castClassException;
                    throw runtimeError;
                }
                return value;
            }
            if (targetType is ArrayType && value.Type is NullReferenceType)
            {
                return value;
            }
            if (targetType is PrimitiveType && value.Type is PrimitiveType)
            {
                try
                {
                    // True when a source at or above Float in ValueRangeIndex goes to a target
                    // below Float. Truncating first keeps the cast from rounding the way
                    // Convert.ChangeType does: 2.7 becomes 2.0, then 2, where converting directly
                    // would give 3. Likewise -2.7 gives -2.
                    if (targetType   is NumericalType && 
                        (int)((targetType   as NumericalType).ValueRangeIndex) < (int)(ValueRangeIndex.Float) &&
                        value.Type   is NumericalType && 
                        (int)((value.Type   as NumericalType).ValueRangeIndex) >= (int)(ValueRangeIndex.Float))
                    {
                        value = Truncate(value);
                    }
                    // A value outside the target backing type's range makes Convert.ChangeType
                    // throw, and the catch below reports that as CastOutOfRangeException.
                    return PrimitiveValue.Create(targetType as PrimitiveType, Convert.ChangeType(value.Value, (targetType as PrimitiveType).BackingType));
                }
                catch
                {
                    Error castNotInRangeException = new Error(ErrorId.CastOutOfRangeException, sourceInterval);
                    castNotInRangeException.AddDetail(value.Value.ToString());
                    RuntimeError runtimeError     = new RuntimeError();
                    runtimeError.Error            = castNotInRangeException;
                    throw runtimeError;
                }
            }
            else
            {
                Error castFailed              = new Error(ErrorId.CastFailed, sourceInterval);
                castFailed.AddDetail(value.Type.Text);
                castFailed.AddDetail(targetType.Text);
                RuntimeError runtimeError     = new RuntimeError();
                runtimeError.Error            = castFailed;
                throw runtimeError;
            }
        }

        /// <summary>
        /// Drops the fraction by casting through long, but keeps the original type, so 2.7f becomes
        /// 2.0f. For float and double the checked cast throws OverflowException on NaN or values
        /// beyond long's range, and the decimal-to-long cast throws it on overflow as well;
        /// CastValue catches both. Other types come back unchanged.
        /// </summary>
        private static IValue Truncate(IValue value)
        {
            if (value.Type is FloatType)
            {
                return PrimitiveValue.Create(FloatType.Type, (float)checked((long)((float)value.Value)));
            }
            else
            if (value.Type is DoubleType)
            {
                return PrimitiveValue.Create(DoubleType.Type, (double)checked((long)((double)value.Value)));
            }
            else
            if (value.Type is DecimalType)
            {
                return PrimitiveValue.Create(DecimalType.Type, (decimal)((long)((decimal)value.Value)));
            }
            return value;
        }

        /// <summary>
        /// Numeric pairs go to BestCommonType. Any other pair needs Equals to hold and then yields
        /// type1, and unequal non-numeric pairs give null.
        /// </summary>
        internal static IType CommonBaseType(CContext context, IType type1, IType type2)
        {
            if (type1 is NumericalType && type2 is NumericalType)
            {
                return BestCommonType(type1 as NumericalType, type2 as NumericalType);
            }
            else
            if (type1.Equals(type2))
            {
                return type1;
            }
            return null;
        }

        /// <summary>
        /// Takes the operand with the larger ValueRangeIndex, or type2 on a tie. If that winner is
        /// not a SymmetricalType and the two operands are not both ASymmetricalType, it is promoted
        /// one step: a UInteger winner becomes LongType, and a ULong winner becomes FloatType. A
        /// winner with any unlisted index throws.
        /// </summary>
        internal static NumericalType BestCommonType(NumericalType type1, NumericalType type2)
        {
            NumericalType result = (type1.ValueRangeIndex > type2.ValueRangeIndex) ? type1 : type2;
            if (!(result is SymmetricalType))
            {
                if (!((type1 is ASymmetricalType) && (type2 is ASymmetricalType)))
                {
                    switch (result.ValueRangeIndex)
                    {
                        case ValueRangeIndex.UByte:                        { result =   ShortType.Type;   break; }
                        case ValueRangeIndex.UShort:
                        case ValueRangeIndex.Char:                         { result =  IntegerType.Type;  break; }
                        case ValueRangeIndex.UInteger:                     { result =     LongType.Type;  break; }
                        case ValueRangeIndex.ULong:                        { result =    FloatType.Type;  break; }
                        default:                                           { throw new Exception("TypeUtils.BestCommonType(...)"); }
                    }
                }
            }
            return result;
        }

        #endregion

        #region Data Members

        /// <summary>
        /// Filled only by the static constructor and only read afterwards.
        /// </summary>
        private static Dictionary<string, PrimitiveType>    nameToPrimitiveTypeMapping;
        private static Dictionary<TokenType, PrimitiveType> tokenToPrimitiveTypeMapping;
        #endregion
    }
}
