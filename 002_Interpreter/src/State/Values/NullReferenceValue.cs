/*
 * The null reference, usable wherever an object, array or variable reference is expected. Its
 * value is null, its type is NullReferenceType.Type, and it is written as "null" in C#.
 */
using System;

using Interpreter.Objects;
using Interpreter.Execution;
using Interpreter.State.Types;
using Interpreter.CSharp;

namespace Interpreter.State.Values
  {
//==================================================================================================
internal class NullReferenceValue : IObjectReferenceValue, IArrayReferenceValue, IVariableReferenceValue
//==================================================================================================
  {
//--------------------------------------------------------------------------------------------------
// Methods
//--------------------------------------------------------------------------------------------------
    internal NullReferenceValue( EContext context = null )
      {
      }
//..................................................................................................
    public object Value
      {
        get
          {
            // Every instance has the same null value.
            return null;
          }
      }

    public IType Type
      {
        get
          {
            // One shared type object for every null value.
            return NullReferenceType.Type;
          }
      }


    public void ToSource( CSContext context )
      {
        // Written as the C# literal null.
        context.Write( "null" );
      }
  }
}
