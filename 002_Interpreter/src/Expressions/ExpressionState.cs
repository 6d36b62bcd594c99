/*
 * Holds one statement's scratch values during execution, keyed by any object, plus a counter that
 * statements use both to track progress and as the key under which each evaluated expression's
 * result is stored.
 */
using System;
using System.Collections.Generic;

namespace Interpreter.Expressions
{
    class ExpressionState
    {
        private Dictionary<Object, Object> values;

        internal int EvaluatingExpressionNumber { get; set; }

        internal ExpressionState()
        {
            values = new Dictionary<Object, Object>();
            EvaluatingExpressionNumber = 0;
        }

        internal Object this[Object key]
        {
            get
            {
                // A missing key reads as null instead of throwing.
                if(values.ContainsKey(key))
                    return values[key];

                return null;
            }
            set
            {
                if (values.ContainsKey(key))
                    values.Remove(key);

                values[key] = value;
            }
        }
    }
}
