/*
 * Represents a brace-delimited block of statements. It parses what lies between the braces,
 * type-checks the statements inside a fresh local scope, and writes them as an indented C# block.
 * At run time Initialize opens a local scope, execution hands control to the first statement, and
 * Cleanup closes the scope, so these must stay paired.
 */
using System.Collections.Generic;
using System.Linq;

using Interpreter.Expressions;
using Interpreter.Parsing;
using Interpreter.Tokens;
using Interpreter.Execution;
using Common;
using Common.Documents;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.CSharp;
using Interpreter.State;

namespace Interpreter.Statements
{
    class CompoundStatement: Statement
    {
        private List<Statement> statements;

        public CompoundStatement()
        {
            this.statements = new List<Statement>();
        }

        public override bool RequiresSemiColon
        {
            get { return false; }
        }

        /// <summary>
        /// If the block does not already start with a super or this call, a synthetic super call is
        /// placed at the front. Both the call and its statement are marked to be skipped in
        /// debugging.
        /// </summary>
        public void SuperCallFirstCheck()
        {
            if (!this.statements.Empty() && this.statements.First() is ExpressionStatement)
            {
                ExpressionStatement first = (ExpressionStatement) this.statements.First();
                if (first.IsSuperCall() || first.IsThisCall())
                {
                    return;
                }
            }

            MethodCallExpression superCall = new MethodCallExpression(new NameSourceInterval("super", null));
            superCall.SkipInDebug = true;
            ExpressionStatement superCallStatement = new ExpressionStatement();
            superCallStatement.SkipInDebug = true;
            superCallStatement.SetExpression(superCall);
            if (!this.statements.Empty())
            {
                // Links the inserted call to the old first statement so execution continues from
                // it. An empty block gets a call with no successor.
                superCallStatement.Next = this.statements.First();
            }
            this.statements.InsertFirst(superCallStatement);
        }

        internal Statement FirstStatement()
        {
            if (this.statements.Empty())
            {
                return null;    
            }
            return this.statements.First(); 
        }

        /// <summary>
        /// An empty block never ends with a return; otherwise only the last statement decides.
        /// </summary>
        protected override bool EndWithReturnHook()
        {
            return !this.statements.Empty() &&  this.statements.Last().EndWithReturn();
        }

        internal override void Initialize(EContext context)
        {
            base.Initialize(context);
            // The scope opened here is closed in Cleanup, so names declared in the block disappear
            // after it.
            context.EnterLocalScope();
        }

        internal override void Cleanup(EContext context)
        {
            context.ExitLocalScope(context);
        }


        protected override void ExecuteHook(EContext context)
        {
            if (this.statements.Count == 0)
            {
                // An empty block passes control straight to the statement after it.
                this.SetStatementToNext(context);
                return;
            }

            // Only the first statement is pushed; the block marks itself Terminated and does not
            // push later statements itself.
            this.PushStatement(context, this.statements.First());
            this.GetState(context).Value = StatementState.State.Terminated;
        }

        protected override void TypeCheckHook(CContext context)
        {
            context.Scopes.EnterLocalScope();

            foreach (var stat in statements)
            {
                stat.TypeCheck(context);
            }

            context.Scopes.ExitLocalScope();
        }

        protected override void FromTokensHook(SourceTokenIterator iterator, CContext context)
        {
            iterator.Skip("{");

            ProgramElementIterator elements = new ProgramElementIterator(context, iterator);
            while (elements.HasMore())
            {
                ProgramElement programElement = elements.Next();   
                QualifierCollection qualifiers = elements.Qualifiers;
                ParserUtils.ParseAndAddStatement(context, iterator, programElement, qualifiers, this.statements);
            }

            // Running out of tokens before the closing brace reports an unexpected end of file and
            // aborts.
            if (!iterator.HasCurrent())
            {
                context.AddEventAndAbort(new Error(ErrorId.UnexpectedEndOfFile, new TextFileInterval(iterator.FilePath)));
            }

            iterator.Skip("}");
        }

        internal override void ToSource(CSContext context)
    {
        context.Scopes.EnterLocalScope();
        // The outer indenter at -1 plus UndoNewLine place the opening brace at the end of the
        // previous line, one level out from the body.
        using (context.CreateIndenter(-1))
        {
            context.UndoNewLine();
            context.WriteLine(" {");
            using (context.CreateIndenter())
            {
                foreach (var stat in statements)
                {
                    stat.ToSource(context);
                }
            }
            context.WriteLine("}");
        }
        context.Scopes.ExitLocalScope();
    }
    }
}
