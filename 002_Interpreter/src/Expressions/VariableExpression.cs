/*
 * Represents a use of a variable by name. TypeCheckHook looks the name up in the compile context
 * and keeps its VariableInfo, which IsFinal reads later; a name that is a class raises
 * VariableToLiteralClassException, and an unknown name is reported and typed as ErrorPseudoType.
 * Evaluate resolves the name again at run time and returns either a reference to the variable or
 * its current value.
 */
using Common.Documents;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Compilation.TypeChecking;
using Interpreter.CSharp;
using Interpreter.Execution;
using Interpreter.Native;
using Interpreter.Objects;
using Interpreter.Parsing;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.State.Variables;
using System;

namespace Interpreter.Expressions {

    internal class VariableExpression : AbstractExpression {

        protected NameSourceInterval name;
        protected VariableInfo variableInfo;

        internal VariableExpression (NameSourceInterval name) {
            this.name = name;
            this.variableInfo = null;
        }

        internal NameSourceInterval Name {
            get {
                return this.name;
            }
        }

        public override bool CanEvaluateToReference () {
            return true;
        }

        /// <summary>
        /// ResolveVariableHook is virtual, so a subclass can change where the name is looked up at
        /// run time.
        /// </summary>
        public override void Evaluate (EContext context) {
            var resolvedVariable = ResolveVariableHook(context);
            if (resolvedVariable == null) {
                // Variable is not yet declared.
                var error = new Error(ErrorId.VariableNotYetDeclared, this.name.SourceInterval);
                error.AddDetail(this.name.Text);
                throw new RuntimeError() {
                    Error = error
                };
            } else if (resolvedVariable.Variable.IsNative) {
                // For a native variable the first lookup only finds the owning instance. The name
                // is resolved again by that instance's class through GlobalNativeMethods, and the
                // instance is set on both the new ResolvedVariable and its NativeVariable. It is
                // saved first because the reassignment replaces resolvedVariable.
                var instance = resolvedVariable.Instance;
                resolvedVariable = GlobalNativeMethods.I.ResolveVariable(resolvedVariable.Instance.Class, this.name);
                resolvedVariable.Instance = instance;
                ((NativeVariable)resolvedVariable.Variable).Instance = instance;
            }

            // Variable is declared
            if (this.evaluationTargetType == ExpressionTargetType.Reference) {
                ReturnValueToExpression(context, new VariableReferenceValue(resolvedVariable.Variable));
            } else {
                ReturnValueToExpression(context, resolvedVariable.Variable.GetValue(context));
            }
        }

        protected virtual ResolvedVariable ResolveVariableHook (EContext context) {
            return context.ResolveVariable(this.name, false);
        }

        /// <summary>
        /// False until TypeCheckHook has found the name, because variableInfo starts out null.
        /// </summary>
        internal bool IsFinal () {
            return this.variableInfo != null && this.variableInfo.IsFinal;
        }

        protected override IType TypeCheckHook (CContext context) {
            this.variableInfo = context.GetVariableInfo(this.name);
            if (this.variableInfo != null) {
                return this.variableInfo.Type;
            }
            // Tried only after the variable lookup fails, so a variable hides a class of the same
            // name.
            var aClass = context.GetClass(this.name.Text);
            if (aClass != null) {
                throw new VariableToLiteralClassException(aClass);
            }
            var error = new Error(ErrorId.UnknownVariableName, this.name.SourceInterval);
            error.AddDetail(this.name.Text);
            context.AddEvent(error);
            return ErrorPseudoType.Type;
        }

        public override void ToSource (CSContext context) {
            context.WriteVariableName(this.name);
        }

    }

}
