/*
 * Classifies the program element at the token iterator's position without parsing it, so the
 * caller can dispatch on the result. HasMore reports whether an element remains before a closing
 * brace or the end of input. Next first checks for conditions, labels and keyword statements. It
 * then reads qualifiers and tells classes, interfaces, constructors, method declarations, variable
 * declarations and expression statements apart. The qualifiers read by the last Next call stay
 * available through Qualifiers. A static cursor and counter, shared by all instances, abort
 * compilation when Next keeps being called at one position.
 */
using Common;
using Common.Documents.Tokens;
using Interpreter.Compilation;
using Interpreter.Expressions;
using Interpreter.Tokens;

namespace Interpreter.Parsing {
    internal class ProgramElementIterator {

        private CContext context;
        private SourceTokenIterator iterator;
        /// <summary>
        /// Name of the enclosing class, or null outside a class; an element can be a Constructor
        /// only when this is set.
        /// </summary>
        private string className;
        private QualifierCollection qualifiers;
        /// <summary>
        /// Static, so the stuck check covers calls made through every instance, not just this one.
        /// </summary>
        private static TokenCursor lastStartCursor;
        private static int stuckCounter;

        internal ProgramElementIterator (CContext context, SourceTokenIterator iterator, string className = null) {
            this.context = context;
            this.iterator = iterator;
            this.className = className;
            this.qualifiers = new QualifierCollection();
        }

        internal QualifierCollection Qualifiers {
            get {
                return qualifiers;
            }
        }

        /// <summary>
        /// A "}" ends the element sequence of a block but is not consumed here, which leaves it for
        /// the caller to skip.
        /// </summary>
        internal bool HasMore () {
            return iterator.HasCurrent() && !iterator.IsCurrent("}");
        }

        internal ProgramElement Next () {
            // Cleared on every call so Qualifiers reflects only this element, even when it returns
            // before any qualifiers are read.
            this.qualifiers.Clear();
            // Stuck guard: a call that starts at the same cursor as the previous start bumps the
            // counter, and a new cursor resets it. The first call at a position stores that
            // position, calls two to six there count 1 to 5, and the sixth call throws
            // AbortCompilationException.
            if (lastStartCursor != null && lastStartCursor.Equals(iterator.GetCursor())) {
                stuckCounter++;
                if (stuckCounter >= 5) {
                    throw new AbortCompilationException();
                }
            } else {
                lastStartCursor = iterator.GetCursor();
                stuckCounter = 0;
            }
            using (var resetter = new TokenIteratorResetter(iterator)) {
                // A "[" opens a condition: "pre:" or "post:" after it, matched in any letter case,
                // marks a PreCondition or PostCondition, and anything else is an Invariant.
                if (iterator.IsCurrent("[")) {
                    iterator.Next();
                    if (iterator.IsCurrentIgnoreCase("pre") && iterator.Is(1, ":")) {
                        return ProgramElement.PreCondition;
                    } else if (iterator.IsCurrentIgnoreCase("post") && iterator.Is(1, ":")) {
                        return ProgramElement.PostCondition;
                    }
                    return ProgramElement.Invariant;
                } else if (iterator.IsCurrent(SourceTokenType.Identifier) && iterator.Is(1, ":")) {
                    return ProgramElement.Label;
                } else if (iterator.HasCurrent()){
                    // Matches on the token text alone; a first token not listed here falls through
                    // to the qualifier and declaration checks.
                    switch (iterator.Current.Value) {
                        case ";": return ProgramElement.EmptyStatement;
                        case "{": return ProgramElement.CompoundStatement;
                        case "if": return ProgramElement.IfStatement;
                        case "switch": return ProgramElement.SwitchStatement;
                        case "while": return ProgramElement.WhileStatement;
                        case "do": return ProgramElement.DoWhileStatement;
                        case "for": return ProgramElement.ForStatement;
                        case "loop": return ProgramElement.LoopStatement;
                        case "break": return ProgramElement.BreakStatement;
                        case "continue": return ProgramElement.ContinueStatement;
                        case "return": return ProgramElement.ReturnStatement;
                    }
                }
            }

            // Qualified?
            ParseQualifiers(iterator, this.qualifiers);
            // Variable declaration?
            // Method declaration?
            // Constructor?
            using (var resetter = new TokenIteratorResetter(iterator)) {
                // ParseQualifiers ran outside any resetter, so its Next calls have moved the
                // iterator past public, static and the other qualifiers. These checks start at the
                // first token after them.
                if (iterator.IsCurrent(SourceTokenType.ReservedWord, "class")) {
                    return ProgramElement.Class;
                } else if (iterator.IsCurrent(SourceTokenType.ReservedWord, "interface")) {
                    return ProgramElement.Interface;
                } else if (className != null && iterator.IsCurrent(SourceTokenType.Identifier, className) && iterator.Is(1, "(")) {
                    return ProgramElement.Constructor;
                }
                using (var resetter2 = new TokenIteratorResetter(iterator)) {
                    // A non-empty result means the leading tokens were read as a type; the checks
                    // below look at what follows that type.
                    var typeTokens = ParserUtils.GetTypeTokens(context, iterator);
                    if (typeTokens.Count > 0) {
                        // A name after the type decides between a method and a variable: in int
                        // f(...) the "(" after f makes a MethodDeclaration, while int x = 1; gives
                        // a VariableDeclaration.
                        if (iterator.IsCurrent(SourceTokenType.ReservedWord) || iterator.IsCurrent(SourceTokenType.Identifier)) {
                            if (iterator.Is(1, "(")) {
                                return ProgramElement.MethodDeclaration;
                            } else {
                                return ProgramElement.VariableDeclaration;
                            }
                        } else if (this.qualifiers.Count > 0 && iterator.IsCurrent("(")) {
                            return ProgramElement.MethodDeclaration;
                        } else if (this.qualifiers.Count == 0) {
                            return ProgramElement.ExpressionStatement;
                        }
                    }
                }
                // Unqualified input that matched nothing above is treated as an expression;
                // qualified input that matched nothing is Unknown.
                if (this.qualifiers.Count == 0) {
                    return ProgramElement.ExpressionStatement;
                }
            }
            return ProgramElement.Unknown;
        }

        /// <summary>
        /// Consumes consecutive qualifier words in order and stops at the first other token,
        /// leaving the iterator on it. The collection is cleared first, so it holds only this run
        /// of qualifiers.
        /// </summary>
        private void ParseQualifiers (SourceTokenIterator iterator, QualifierCollection qualifiers) {
            qualifiers.Clear();
            while (iterator.HasCurrent()) {
                switch (iterator.Current.Value) {
                    case "public":
                    case "private":
                    case "protected":
                    case "final":
                    case "static":
                    case "abstract":
                    case "native":
                        break;
                    default:
                        return;
                }
                qualifiers.Add(iterator.Current.Value, iterator.Current);
                iterator.Next();
            }
        }

    }

}
