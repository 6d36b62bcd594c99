/*
 * The interpreter's int type: a single shared instance backed by the .NET int, with a default of
 * 0. It parses literal text with int.Parse and is written as "int" in C#. It counts as equal to
 * itself and to the error pseudo-type.
 */
using System;

using Interpreter.Compilation.TypeChecking;
using Interpreter.State.Values;
using Interpreter.CSharp;

namespace Interpreter.State.Types
  {
//==================================================================================================
internal class IntegerType : SymmetricalType
//==================================================================================================
  {
//--------------------------------------------------------------------------------------------------
// Fields
//--------------------------------------------------------------------------------------------------
    public static readonly IntegerType Type = new IntegerType();
//--------------------------------------------------------------------------------------------------
// Methods
//--------------------------------------------------------------------------------------------------
    private IntegerType()
      {
      }
//..................................................................................................
    internal override Type BackingType
      {
        get
          {
            // A 32-bit signed value.
            return typeof( int );
          }
      }
//..................................................................................................
    internal override object DefaultBackingValue
      {
        get
          {
            // The boxed default is an int, matching BackingType.
            return 0;
          }
      }

    internal override ValueRangeIndex ValueRangeIndex
      {
        get
          {
            return ValueRangeIndex.Integer;
          }
      }
        
    internal override object ParseToPrimitive(String s)
      {
        // int.Parse throws on text that is not a whole number, and on values outside the 32-bit
        // range, such as "2147483648".
        return int.Parse(s);
      }
//..................................................................................................
    public override string Text
      {
        get
          {
            return "int";
          }
      }
//..................................................................................................
    public override bool Equals( IType other )
      {
        // Equality also accepts ErrorPseudoType, so an expression already typed as an error
        // compares equal to int.
        return ( other is IntegerType || other is ErrorPseudoType );
      }
//..................................................................................................
    public override void ToSource( CSContext context )
      {
        // The same keyword serves in the C# translation.
        context.Write( "int" );
      }
  }
}
