/*
 * Lists the compile and runtime error kinds. Members are numbered from 0 in declaration order, so
 * inserting one shifts the numbers of all the members after it. Each name, spelled exactly as it
 * stands, forms part of the key Error.GetMessage uses to find its text, and StringToEnum maps
 * names back to ids; renaming a member therefore needs a matching change in the language table.
 */
namespace Interpreter.Compilation.Events
{
	public enum ErrorId : int
	{
		/// <summary>
		/// CompilationService records this for exceptions it can't classify.
		/// </summary>
		NotSpecified = 0,
		/// <summary>
		/// Recorded when the standard library has no token iterator.
		/// </summary>
		CouldNotLoadStandardLibrary,
		BracketProblem,
		/// <summary>
		/// The expected token is added to the message as a detail.
		/// </summary>
		ExpectedTokenNotFound,

		InvariantExpressionNotBoolean,
		InvariantFailed,

		ArrayIndexNegative,
		ArrayIndexToLarge,
		ArrayNullReferenceException,
		ObjectNullReferenceException,
		DivideByZeroException,
		CastOutOfRangeException,

		FileNotFoundException,
		CouldNotOpenFile,
		CannotReadFromClosedFile,
		CannotReadBeyondEOF,
		CannotWriteToClosedFile,
		ImageFileFormatNotSupported,
		IOException,

		VariableNotYetDeclared,

		CastFailed,
		ParameterOutOfBounds,
		CannotTakeSquareRootOf,

		UnexpectedCharacterInDeclaration,
		CannotInitializeVariableWithExpression,

		LeftHandSideOfAssignmentNotVariableOrArrayEntry,
		LeftHandSideOfAssignmentIsConstantVariable,
		IfStatementMissingStartBracketBeforeExpression,
		IfStatementMissingEndBracketAfterExpression,
		IfStatementExpressionNotBoolean,
		SwitchStatementMissingStartBracketBeforeExpression,
		SwitchStatementMissingEndBracketAfterExpression,
		SwitchStatementMissingStartCurlyBracket,
		SwitchStatementNotComparableTypesEquals,
		SwitchStatementNotComparableTypesIntervalMinimum,
		SwitchStatementNotComparableTypesIntervalMaximum,
		WhileStatementMissingStartBracketBeforeExpression,
		WhileStatementMissingEndBracketAfterExpression,
		WhileStatementExpressionNotBoolean,
		DoWhileStatementMissingStartBracketBeforeExpression,
		DoWhileStatementMissingEndBracketAfterExpression,
		DoWhileStatementExpressionNotBoolean,
		DoWhileStatementMissingWhileAfterStatement,
		ForStatementExpressionNotBoolean,
		ForStatementMissingStartBracketBeforeDeclaration,
		ForStatementMissingSemiColonAfterDeclarationPart,
		ForStatementMissingSemiColonAfterExpressionPart,
		ForStatementMissingEndBracketAfterIncrementPart,
		LoopStatementExpressionNotInteger,
		LoopStatementMissingStartBracketBeforeExpression,
		LoopStatementMissingEndBracketAfterExpression,
		ReturnStatementOutsideMethod,
		ReturnExpressionTypeDoesNotMatchReturnTypeOfMethod,
		MethodMustReturnSomething,
		MissingReturnStatement,

		ErrorInParmeterList,
		AnotherGlobalMethodWithSameSignature,
		AnotherGlobalMethodWithSameSignatureInStdLib,
		MissingActualParameter,
		DoublicateFormalParameterName,
		ClassNameIsNotLegalParameter,
		UnknownVariableName,
		UnknownArrayReferenceName,
		UnknownMethod,
		TernaryExpressionExpressionNotBoolean,
		TernaryExpressionExpressionsNotCompatible,
		ArrayOnlyHasMemberLength,
		UnknownInstanceVariable,
		UnknownInstanceMethod,
		RightHandSideOfDotOperationNotVariableOrMethod,
		LeftHandSideOfDotOperationNotArrayOrObject,
		NotCannotOperateOnNonBooleanOperand,
		SignCannotOperateOnOperand,
		IncDecCannotOperateOnNonVariable,
		IncDecCannotOperateOnConstantVariable,
		IncDecCannotOperateOnNonNumericalVariable,
		LogicalBinaryOperatorMustOperateOnBooleanOperands,
		BinaryOperatorCannotOperateOnTheseOperands,
		CannotCompareOperands,
		CannotAssignOperands,
		MissingIndexExpression,
		VariableNotArrayReferenceVariable,
		IndexExpressionNotInteger,
		CannotParseArrayIndexList,

		CannotParseArrayInitializer,
		ArrayInitializerEitherAllOrNoneMustBeSubArrays,
		ArrayInitializerNoCommonBaseType,
		ArrayInitializerUnexpectedType,
		MissingArrayInitializerEntry,

		MissingClassName,
		ClassNameAlreadyUsed,
		AbstractMethodMustNotHaveImplementation,
		CannotDeclareVariablesInInterface,
		CannotExtendInterface,
		CannotImplementClass,
		CannotInheritFromFinalClass,
		CannotInstantiateAbstractClass,
		CannotResolveConstructor,
		CannotResolveConstructorInSuperClass,
		ClassMustBeAbstractItDoesNotImplementAllMethod,
		ConstructorCannotBeAbstract,
		ConstructorCannotReturnAnything,
		CouldNotResolveInterface,
		CouldNotResolveSuperClass,
		CouldNotResolveTypeOrClass,
		CouldNotResolveTypeOrClass_WithTypeName,
		CastClassException,
		InterfaceCannotHaveConstructor,
		NonAbstractMethodMustHaveImplementation,
		MissingAccessQualifier,
		MissingNameOfInterface,
		MissingNameOfSuperClass,
		MissingReturnTypeOrMethodName,
		NotAccessable,
		NotAccessableBecauseItIs,
		NotAccessableBecauseItIsNotPublic,
		OperandMustBeClass,
		OperandMustBeObjectReference,
		UnexpectedContentInClass,
		AnotherConstructorWithSameFormalParameters,
		AnotherMethodInClassWithSameSignature,
		CannotCallMethodBecauseItIsNotStatic,
		CannotCallMethodBecauseItIsStatic,
		CannotAccessVariableBecauseItIsNotStatic,
		CannotAccessVariableBecauseItIsStatic,
		/// <summary>
		/// SuperQualifier reports this whenever it is type-checked.
		/// </summary>
		IllegalUseOfSuper,

		IlligalVariableName,
		MissingSemiColon,

		CouldNotParseExpression,
		CannotParseParameterList,
		MissingArrayIndexesOrParameters,
		UnexpectedCharacterInExpression,
		UnexpectedOperatorInExpression,
		ExpectingStatement,
		VariableNameAlreadyUsed,
		ColonExpectedAfterCaseOrDefault,
		MissingExpression,
		/// <summary>
		/// Recorded when parsing wants a token but no expected value is known.
		/// </summary>
		UnexpectedEndOfFile,

		/// <summary>
		/// A bracket without its partner, marked on the navigation bar of the source.
		/// </summary>
		MissingSpecifiedBracket,
	}
}
