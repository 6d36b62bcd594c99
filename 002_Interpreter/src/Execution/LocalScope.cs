/*
 * Holds the variables declared in one block, keyed by name, and hands out a ResolvedVariable
 * wrapper when a name matches. ActivationFrame stacks these scopes, searching them for names and
 * calling Cleanup on a scope when it is removed.
 */
using System.Collections.Generic;
using System.Linq;
using Interpreter.Parsing;
using Interpreter.State.Variables;
using System;
using Interpreter.Consoles;
using Common;

namespace Interpreter.Execution
{
    class LocalScope
    {
        Dictionary<string, Variable> variables;

        internal LocalScope() {
            variables = new Dictionary<string, Variable>();
        }

        internal void Cleanup(EContext context)
        {
            foreach (Variable variable in variables.Values)
            {
                variable.Cleanup(context);
            }
        }

        internal void AddVariable(Variable variable)
        {
            // Dictionary.Add throws if the name is already in this scope, so a duplicate
            // declaration in the same block fails here.
            variables.Add(variable.Name, variable);
        }

        internal ResolvedVariable GetVariable(NameSourceInterval name)
        {
            if (variables.ContainsKey(name.Text))
            {
                // A new wrapper is built on each lookup around the stored variable.
                return new ResolvedVariable(variables[name.Text]);
            }
            return null;
        }

        internal void PrintState()
        {
            ExecutionConsole.I.WriteLine("LocalScope (" + variables.Count + " variable".PluralEnding(variables.Count) + ")");
            ExecutionConsole.I.IncIndent();
            foreach (var item in variables.Values)
            {
                ExecutionConsole.I.WriteLine(item);
            }
            ExecutionConsole.I.DecIndent();
        }
    }
}
