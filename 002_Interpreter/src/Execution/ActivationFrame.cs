/*
 * Keeps the state of one method call: the stacks of statements and expressions still to run, a
 * list of local scopes for variable lookup, and a keyed map where other code can store per-frame
 * state. Tick advances execution by one step, working on pending expressions before the current
 * statement. EnterLocalScope and ExitLocalScope must be called in pairs so that scopes are added
 * and removed at the same end of the list. Global variables reach a new frame through
 * CreateAndIncludeGlobals, which shares the global frame's outermost scope instead of copying it.
 */
using System.Collections.Generic;
using Interpreter.Objects;
using Interpreter.State.Variables;
using Interpreter.Methods;
using Interpreter.Statements;
using Interpreter.Parsing;
using System;
using Interpreter.Consoles;
using Common;

namespace Interpreter.Execution
{
    class ActivationFrame
    {
        /// <summary>
        /// Scope list used as a stack: new scopes go in at the front, so the front is the innermost
        /// scope.
        /// </summary>
        List<LocalScope> localScopes;
        StatementStack statementStack;
        ExpressionStack expressionStack;
        Dictionary<object, object> states = new Dictionary<object, object>();

        internal ActivationFrame()
        {
            Instance = null;
            Method = null;
            statementStack = new StatementStack();
            expressionStack = new ExpressionStack();
            localScopes = new List<LocalScope>();
        }

        /// <summary>
        /// Empties the scope list front to back, letting each scope clean up its own variables.
        /// </summary>
        internal void Cleanup(EContext context)
        {
            while (!localScopes.Empty())
            {
                LocalScope localScope = localScopes.RemoveFirst();
                localScope.Cleanup(context);
            }
        }

        internal Instance Instance { get; set; }

        internal AbstractMethod Method { get; set; }

        internal void EnterLocalScope()
        {
            localScopes.InsertFirst(new LocalScope());
        }

        internal void ExitLocalScope(EContext context)
        {
            LocalScope current = localScopes.RemoveFirst();
            current.Cleanup(context);
        }

        internal void AddLocalVariable(Variable variable)
        {
            // Adds to the innermost scope, so at least one scope must have been entered first.
            localScopes.First().AddVariable(variable);
        }

        internal ResolvedVariable ResolveVariable(NameSourceInterval name, bool super)
        {
            // Searches from the innermost scope outward and returns the first match, so an inner
            // variable hides an outer one with the same name; returns null if no scope has it.
            foreach (LocalScope localScope in localScopes)
            {
                ResolvedVariable variable = localScope.GetVariable(name);
                if (variable != null)
                {
                    return variable;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null both for a missing key and for a key stored with a null value.
        /// </summary>
        internal object GetState(object key) {
            if (states.ContainsKey(key)) {
                return states[key];
            }
            return null;
        }

        internal void SetState(object key, object state) {
            // Any existing entry for the key is cleared first, so the new state replaces it.
            RemoveState(key);

            states[key] = state;
        }

        internal void RemoveState(object key) {
            if (states.ContainsKey(key)) {
                states.Remove(key);
            }
        }

        internal StatementStack StatementStack
        {
            get {
                return statementStack; 
            }
        }

        internal ExpressionStack ExpressionStack
        {
            get
            {
                return expressionStack;
            }
        }

        /// <summary>
        /// Runs one step and returns what ran, for the debugger.
        /// </summary>
        internal IDebugable Tick(EContext context)
        {
            // If the expression stack has expressions on it, tick the expression stack
            if (expressionStack.Count > 0)
            {
                return expressionStack.Tick(context);
            }
            else
            // If the expression stack is empty, tick the statement stack
            {
                // The statement is peeked, not popped, so this method leaves the statement stack
                // itself unchanged.
                Statement statement = statementStack.Peek();
                // Recorded before Execute runs, so it still points at this statement if Execute
                // throws.
                context.Process.WasExecuting = statement;
                statement.Execute(context);
                return statement;
            }
        }

        internal IDebugable Peek()
        {
            // If the expression stack has expressions on it, peek the expression stack
            if (expressionStack.Count > 0)
            {
                return expressionStack.Peek();
            }
            else
            // If the expression stack is empty, peek the statement stack
            {
                return statementStack.Peek();
            }
        }

        internal static ActivationFrame CreateAndIncludeGlobals(ActivationFrame globalFrame)
        {
            ActivationFrame activationFrame = new ActivationFrame();
            // The global frame's last scope is its outermost one; the same object is put in the
            // new frame, so writes to globals are seen by both frames.
            activationFrame.localScopes.InsertFirst(globalFrame.localScopes.Last());
            return activationFrame;
        }

        internal void PrintState(EContext context)
        {
            // Nested IncIndent calls indent the instance and method lines one level and the scopes
            // below them two levels.
            ExecutionConsole.I.Write("ActivationFrame");
            ExecutionConsole.I.IncIndent();
            if (Instance == null)
            {
                ExecutionConsole.I.WriteLine(" (Global scope):");
            }
            else
            {
                ExecutionConsole.I.WriteLine(": ");
                ExecutionConsole.I.WriteLine("Instance: " + Instance);
            }
            if (Method != null)
            {
                ExecutionConsole.I.WriteLine("Method: " + Method);
            }
            if (!localScopes.Empty())
            {
                ExecutionConsole.I.WriteLine("LocalScopeStack (" + localScopes.Count + " local " + "scope".PluralEnding(localScopes.Count) + ")");
            }
            ExecutionConsole.I.IncIndent();
            foreach (LocalScope localScope in localScopes)
            {
                localScope.PrintState();
            }
            ExecutionConsole.I.DecIndent();

            ExecutionConsole.I.DecIndent();
        }

        internal Common.Documents.TextFileInterval LastUserSourceLocation()
        {
            Common.Documents.TextFileInterval tfi = null;
            // A pending expression's location is more recent than the current statement's, so it
            // is checked first; null if neither stack has one.
            if ((tfi = expressionStack.LastUserSourceLocation()) != null)
            {
                return tfi;
            }
            else if ((tfi = statementStack.LastUserSourceLocation()) != null)
            {
                return tfi;
            }
            return null;
        }
    }
}
