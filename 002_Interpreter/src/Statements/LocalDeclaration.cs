/*
 * A local variable declaration statement. Parsing, type checking, execution and C# output are all
 * delegated to its VariableDeclarationCollection. Each variable created during execution is added
 * to the current frame's local scope through a callback. The statement moves on only when Execute
 * returns true; otherwise it stays on the stack. IsGlobal is passed down to the collection.
 */
using Interpreter.CSharp;
using Interpreter.Compilation;
using Interpreter.Execution;
using Interpreter.State.Variables;
using Interpreter.Tokens;

namespace Interpreter.Statements {
    internal class LocalDeclaration : Statement {
        private VariableDeclarationCollection declarations;

        public LocalDeclaration(bool isFinal) {
            this.declarations = new VariableDeclarationCollection();
            this.declarations.IsFinal = isFinal;
        }

        /// <summary>
        /// The null check covers a set that happens before the constructor assigns declarations.
        /// </summary>
        public override bool IsGlobal {
            set {
                base.IsGlobal = value;
                if (declarations != null) {
                    declarations.IsGlobal = value;
                }
            }
        }
        public override bool RequiresSemiColon { get { return true; } }

        internal override void Initialize(EContext context) {
            // Base initialization runs before the declarations are initialized.
            base.Initialize(context);
            declarations.Initialize(context);
        }

        protected void OnVariableCreated(EContext context, Variable variable) {
            context.AddLocalVariable(variable);
        }

        protected override void ExecuteHook(EContext context) {
            // When Execute returns false, the statement stays on top of the stack and runs again
            // later.
            if (declarations.Execute(context, OnVariableCreated)) {
                SetStatementToNext(context);
            }
        }

        protected override void TypeCheckHook(CContext context) {
            declarations.TypeCheck(context);
        }

        protected override void FromTokensHook(SourceTokenIterator iterator, CContext context) {
            declarations.FromTokens(context, iterator);
        }

        internal override void ToSource(CSContext context) {
            declarations.ToSource(context);
        }

        /// <summary>
        /// The declaration and the initialization are written separately here, while ToSource
        /// writes the collection's combined form.
        /// </summary>
        internal void ToSourceDeclaration(CSContext context) {
            declarations.ToSourceDeclaration(context);
        }

        internal void ToSourceInitialization(CSContext context) {
            declarations.ToSourceInitialization(context);
        }
    }
}
