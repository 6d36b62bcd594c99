/*
 * Named token kinds shared by the tokenizer and parser. Each field is a plain TokenType created
 * with its name string, not a SourceTokenType instance. The kinds cover identifiers, reserved
 * words and operators, literals split by value type, and block and line comments.
 */
using System.Diagnostics.Contracts;
using Common.Documents.Tokens;

namespace Interpreter.Tokens
{
	public class SourceTokenType : TokenType
	{
		public SourceTokenType(string name)
			: base(name)
		{
		}

		public static readonly TokenType Identifier = new TokenType("Identifier");
		public static readonly TokenType ReservedWord = new TokenType("ReservedWord");
		public static readonly TokenType Operator = new TokenType("Operator");
		public static readonly TokenType CharacterLiteral = new TokenType("CharacterLiteral");
		/// <summary>
		/// Integer literals are split by width and signedness, and each floating kind has its own
		/// type, so a literal's token kind already fixes its value type.
		/// </summary>
		public static readonly TokenType IntegerLiteral = new TokenType("IntegerLiteral");
		public static readonly TokenType UIntegerLiteral = new TokenType("UIntegerLiteral");
		public static readonly TokenType LongLiteral = new TokenType("LongLiteral");
		public static readonly TokenType ULongLiteral = new TokenType("ULongLiteral");
		public static readonly TokenType FloatLiteral = new TokenType("FloatLiteral");
		public static readonly TokenType DoubleLiteral = new TokenType("DoubleLiteral");
		public static readonly TokenType DecimalLiteral = new TokenType("DecimalLiteral");
		public static readonly TokenType BooleanLiteral = new TokenType("BooleanLiteral");
		public static readonly TokenType StringLiteral = new TokenType("StringLiteral");
		public static readonly TokenType BlockComment = new TokenType("BlockComment");
		public static readonly TokenType LineComment = new TokenType("LineComment");

		/// <summary>
		/// A separate group that classifies names by role, distinct from Identifier.
		/// </summary>
		public static readonly TokenType ClassName = new TokenType("ClassName");
		public static readonly TokenType MethodName = new TokenType("MethodName");
		public static readonly TokenType VariableName = new TokenType("VariableName");
	}
}
