/*
 * Kinds of program element: contract clauses and labels, declarations, statements, and Unknown as
 * the first member.
 */
namespace Interpreter.Parsing
{
	internal enum ProgramElement
	{
		Unknown,

		Invariant, PreCondition, PostCondition, Label,

		Class, Interface, MethodDeclaration, VariableDeclaration, Constructor,
		IfStatement, SwitchStatement, WhileStatement, DoWhileStatement, ForStatement, LoopStatement,
		BreakStatement, ContinueStatement, ReturnStatement,
		CompoundStatement, ExpressionStatement, EmptyStatement
	}
}
