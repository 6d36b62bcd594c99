/*
 * Tracks bracket nesting over a stream of delimiter tokens fed one at a time through Register, in
 * either reading direction. A stack holds the brackets still waiting for a partner. In forward
 * mode, openers are pushed and a closer pops its matching opener. In backward mode the roles swap,
 * so the tokens are expected in reverse order. BracketsClosed reports whether every pushed bracket
 * has been matched.
 */
using System.Collections.Generic;
using Common.Documents.Tokens;

namespace ProgrammingStudio.Annotations
{
    public class BracketMatcher
    {
        /// <summary>
        /// Unmatched brackets, innermost on top; the only tokens ever pushed are those whose Value
        /// is one of the six bracket strings.
        /// </summary>
        Stack<Token> stack;
        /// <summary>
        /// True when tokens arrive left to right, false when they arrive right to left.
        /// </summary>
        bool forward;

        public BracketMatcher() : this(true)
        {
        }

        public BracketMatcher(bool forward)
        {
            stack = new Stack<Token>();
            this.forward = forward;
        }

        /// <summary>
        /// Starts with one bracket already registered, so BracketsClosed turns true once its
        /// partner arrives; e.g. forward with "(" then "[", "]", ")" pops back to empty.
        /// </summary>
        internal BracketMatcher(Token token, bool forward) : this(forward)
        {
            Register(token);
        }

        internal bool BracketsClosed
        {
            get { return stack.Count == 0; }
        }

        /// <summary>
        /// Null tokens and non-delimiters are ignored. A bracket that neither pushes nor matches
        /// the top is dropped: in forward mode a ")" on an empty stack, or a "]" when "(" is on
        /// top, leaves the stack unchanged.
        /// </summary>
        internal void Register(Token token)
        {
            if (token != null && token.Is(TokenType.Delimiter))
            {
                switch (token.Value)
                {
                    case "(":
                        if (!forward && stack.Count > 0 && stack.Peek().Value == ")")
                        {
                            stack.Pop();
                            return;
                        }
                        if (forward)
                        {
                            stack.Push(token);
                            return;
                        }
                        break;
                    case "[":
                        if (!forward && stack.Count > 0 && stack.Peek().Value == "]")
                        {
                            stack.Pop();
                            return;
                        }
                        if (forward)
                        {
                            stack.Push(token);
                            return;
                        }
                        break;
                    case "{":
                        if (!forward && stack.Count > 0 && stack.Peek().Value == "}")
                        {
                            stack.Pop();
                            return;
                        }
                        if (forward)
                        {
                            stack.Push(token);
                            return;
                        }
                        break;
                    case ")":
                        if (forward && stack.Count > 0 && stack.Peek().Value == "(")
                        {
                            stack.Pop();
                            return;
                        }
                        if (!forward)
                        {
                            stack.Push(token);
                            return;
                        }
                        break;
                    case "]":
                        if (forward && stack.Count > 0 && stack.Peek().Value == "[")
                        {
                            stack.Pop();
                            return;
                        }
                        if (!forward)
                        {
                            stack.Push(token);
                            return;
                        }
                        break;
                    case "}":
                        if (forward && stack.Count > 0 && stack.Peek().Value == "{")
                        {
                            stack.Pop();
                            return;
                        }
                        if (!forward)
                        {
                            stack.Push(token);
                            return;
                        }
                        break;
                }
            }
        }
    }
}
