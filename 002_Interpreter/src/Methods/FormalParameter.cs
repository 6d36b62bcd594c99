/*
 * A method parameter: its name comes from the last token of its declaration, and its type is
 * filled in later by a type resolver callback. At run time it makes a named variable for the
 * argument, and in the C# translation it writes "type name".
 */
using System;
using System.Collections.Generic;

using Common.Documents.Tokens;
using Common;

using Interpreter.Compilation;
using Interpreter.Execution;
using Interpreter.Parsing;
using Interpreter.Resolving;
using Interpreter.State.Types;
using Interpreter.State.Variables;
using Interpreter.Consoles;
using Interpreter.CSharp;

namespace Interpreter.Methods
  {
//==================================================================================================
class FormalParameter
//==================================================================================================
  {
//--------------------------------------------------------------------------------------------------
// Fields
//--------------------------------------------------------------------------------------------------
    private IType                type;
    /// <summary>
    /// Set only by FromTokens.
    /// </summary>
    private NameSourceInterval   name;
//--------------------------------------------------------------------------------------------------
// Methods
//--------------------------------------------------------------------------------------------------

    internal FormalParameter()
      {
      }
//..................................................................................................
    internal FormalParameter( IType type )
      {
        // SetType is also the callback given to the type resolver, so both ways of setting the
        // type go through it.
        SetType( type );
      }
//..................................................................................................
    internal IType Type
      {
        get
          {
            return type;
          }
      }
//..................................................................................................
    private void SetType( IType type )
      {
        this.type = type;
      }
//..................................................................................................
    internal NameSourceInterval Name
      {
        get
          {
            return name;
          }
      }
//..................................................................................................
    internal Variable CreateVariable( EContext context )
      {
        // Needs the type to be resolved and the name set; otherwise the dereference fails.
        Variable v = type.New( context );
        v.Name = name.Text;

        return v;
      }
//..................................................................................................
    internal void FromTokens( CContext context, List<Token> tokens )
    {
      // RemoveLast takes the name off the list, so only the type tokens are passed on. For
      // example, "int count" leaves "int" for the resolver.
      name = new NameSourceInterval( tokens.RemoveLast() );

      // The type is assigned only when the resolver calls SetType, so Type stays null until then.
      ParserUtils.RequestTypeResolver(
        context, tokens, SetType
      );
    }
//..................................................................................................
    internal void ToSource( CSContext context )
      {
        type.ToSource( context );
        // Names that are C# keywords get an @, so a parameter named "out" is written as "@out".
        context.Write( " " + CSUtils.Identifier( name.Text ) );
      }
  }
}
