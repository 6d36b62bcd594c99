/*
 * Holds one declared variable name with an optional initializer. TypeCheck checks the initializer
 * against the declared type and reports an error when it cannot be assigned. It then registers the
 * name in the context's scopes unless the name already exists there. The ToSource methods emit C#
 * in two shapes: a local name=expr, or a bare identifier declaration followed by a separate name =
 * expr; statement written through WriteVariableName.
 */
using Common.Documents;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.CSharp;
using Interpreter.Execution;
using Interpreter.Expressions;
using Interpreter.Parsing;
using Interpreter.State.Types;
using System;

namespace Interpreter.State.Variables {

    internal class VariableDeclaration : IDebugable {

        private NameSourceInterval name;
        private IExpression expression;

        internal VariableDeclaration (NameSourceInterval name) {
            this.name = name;
            this.expression = null;
        }

        public bool SkipInDebug {
            get;
            set;
        }

        public TextFileInterval SourceInterval {
            get;
            set;
        }

        internal NameSourceInterval Name {
            get {
                return this.name;
            }
        }

        public IExpression Expression {
            get {
                return this.expression;
            }
        }

        public void SetExpression (IExpression expression) {
            this.expression = expression;
        }

        public void TypeCheck (CContext context, IType targetType, bool isStatic, bool isFinal, bool isNative, bool isGlobal) {
            if (this.expression != null) {
                // The expected array type is set before the initializer is type checked, so it is
                // already in place when AbstractExpression.TypeCheck runs on it.
                if (targetType is ArrayType && this.expression is ArrayInitializerExpression) {
                    var aie = (ArrayInitializerExpression)this.expression;
                    aie.ExpectedType = (ArrayType)targetType;
                }
                // TypeCheck takes the field by ref and may replace the expression, so
                // this.expression and its Type are read only after this call.
                AbstractExpression.TypeCheck(context, ref this.expression);
                // An int or double literal is accepted whenever TypeUtils.CanCastToType allows the
                // cast, and the assignment check is skipped. For a byte target and the literal 5,
                // no error is raised here if that cast is allowed. Char targets are excluded, so
                // char c = 65 must pass CanAssignToType.
                if (!(targetType is CharacterType) && this.expression is LiteralExpression && (this.expression.Type is IntegerType || this.expression.Type is DoubleType) && TypeUtils.CanCastToType(targetType, this.expression.Type)) {
                    // cast
                } else {
                    if (!TypeUtils.CanAssignToType(targetType, this.expression.Type)) {
                        var error = new Error(ErrorId.CannotInitializeVariableWithExpression, this.SourceInterval);
                        error.AddDetail(this.name.Text);
                        context.AddEvent(error);
                    }
                }
            }
            // The name is registered only after the initializer is checked, so the initializer
            // does not see this declaration. A duplicate name is reported, and the earlier
            // registration is left as it was.
            if (context.Scopes.VariableExists(this.name.Text)) {
                var error = new Error(ErrorId.VariableNameAlreadyUsed, this.SourceInterval);
                error.AddDetail(this.name.Text);
                context.AddEvent(error);
            } else {
                context.Scopes.RegisterVariable(this.name.Text, targetType, isStatic, isFinal, isNative, isGlobal);
            }
        }

        /// <summary>
        /// Local form: a plain identifier and "=" with no spaces, as in x=1, and only the name when
        /// there is no initializer.
        /// </summary>
        internal void ToSourceLocal (CSContext context, IType targetType) {
            ToSourceSub(context, targetType, false, false);
        }

        internal void ToSourceDeclaration (CSContext context) {
            context.Write(CSUtils.Identifier(this.name.Text));
        }

        /// <summary>
        /// Writes nothing without an initializer. Otherwise it writes name = expr; on its own line,
        /// with the name going through WriteVariableName.
        /// </summary>
        internal void ToSourceInitialization (CSContext context, IType targetType) {
            if (this.expression != null) {
                ToSourceSub(context, targetType, true, true);
                context.WriteLine(";");
            }
        }

        private void ToSourceSub (CSContext context, IType targetType, bool global, bool extraSpaces) {
            if (global) {
                context.WriteVariableName(this.name);
            } else {
                context.Write(CSUtils.Identifier(this.name.Text));
            }
            if (this.expression != null) {
                if (extraSpaces) {
                    context.Write(" = ");
                } else {
                    context.Write("=");
                }
                // C# has no implicit conversion from double to float, decimal or an integer type
                // (a literal too large for int or long is a double), so these targets get an
                // explicit cast, as in f = (float) ( 1.5 ).
                if (targetType == FloatType.Type || targetType == DecimalType.Type || (this.expression.Type is DoubleType && !(targetType is DoubleType))) {
                    CSUtils.CastToSource(context, targetType, this.expression);
                }
                else {
                    this.expression.ToSource(context);
                }
            }
        }

    }
}
