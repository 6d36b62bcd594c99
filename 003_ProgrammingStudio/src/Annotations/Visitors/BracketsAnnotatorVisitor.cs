using System.Collections.Generic;
using Common;
using Common.Documents.Annotations;
using Common.Documents.Tokens;
using Common.Services;
using Common.Settings;
using TokenType = Common.Documents.Tokens.TokenType;

namespace ProgrammingStudio.Annotations.Visitors
{
    /// <summary>
    /// This class visits tokenize source lines and annotates the bracket positions.
    /// </summary>
    internal class BracketsAnnotatorVisitor : AbstractAnnotatorVisitor
    {
        private ReferenceMediator mediator;

        private List<Token> bracketTokens;

        private bool doNormalBrackets;
        private bool doSquareBrackets;
        private bool doCurlyBrackets;


        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="mediator">ProgramSourceManager's mediator.</param>
        internal BracketsAnnotatorVisitor(ReferenceMediator mediator)
        {
            this.mediator = mediator;
        }

        /// <see cref="AbstractAnnotatorVisitor.Type"/>
        internal override int Type
        {
            get { return Common.Documents.Annotations.Annotator.LINES; }
        }

        /// <see cref="AbstractAnnotatorVisitor.Init()"/>
        public override void Init()
        {
            // Tokens are collected again for every pass, so results from earlier passes don't
            // carry over.
            this.bracketTokens = new List<Token>();

            // Each bracket kind can be turned off in the settings and is on by default; turned off
            // kinds are never checked.
            doNormalBrackets = ServiceLocator.I.Get<SettingsService>().Get<bool>("AidNormalBrackets", true);
            doSquareBrackets = ServiceLocator.I.Get<SettingsService>().Get<bool>("AidSquareBrackets", true);
            doCurlyBrackets = ServiceLocator.I.Get<SettingsService>().Get<bool>("AidCurlyBrackets", true);
        }

        /// <summary>
        /// Annotates the brackets position.
        /// </summary>
        /// <param name="model">Line's annotation model.</param>
        /// <param name="token">Token that will be annotated.</param>
        protected override void VisitHook(AnnotationModel model, Token token)
        {
            if (token.Is(TokenType.Delimiter))
            {
                switch (token.Value)
                {
                    case "(":
                    case ")":
                        if (doNormalBrackets)
                            this.bracketTokens.Add(token);
                        break;
                    case "[":
                    case "]":
                        if (doSquareBrackets)
                            this.bracketTokens.Add(token);
                        break;
                    case "{":
                    case "}":
                        if (doCurlyBrackets)
                            this.bracketTokens.Add(token);
                        break;
                }
            }
        }

        /// <summary>
        /// Adds the required annotated line positions to the model.
        /// </summary>
        /// <param name="model">Model that consists the annotated lines.</param>
        public override void Terminate(AnnotationModel model)
        {
            var brackets = new Stack<Token>();
            var errorTokens = new List<Token>();
            var tokensToRemove = new List<Token>();

            foreach (var tok in this.bracketTokens)
            {

                switch (tok.Value)
                {
                    case ")":
                    case "}":
                    case "]":
                        tokensToRemove.Clear();
                        // Open brackets that don't fit this closing one are put aside in order, to
                        // find a matching opener further down.
                        while (!brackets.Empty() && !MatchingPairs(brackets.Peek().Value, tok.Value))
                        {
                            // Inserting at the front keeps the stack order, so the tokens can be
                            // pushed back unchanged.
                            tokensToRemove.InsertFirst(brackets.Pop());
                        }
                        // When a match is found, the brackets skipped over to reach it are errors.
                        // Example: "( [ )" marks "[" and closes "(".
                        if (!brackets.Empty() && MatchingPairs(brackets.Peek().Value, tok.Value))
                        {
                            brackets.Pop();
                            errorTokens.AddRange(tokensToRemove);
                        }
                        else
                        {
                            // Without a match this closing bracket is the error, and the skipped
                            // openers go back so later closers can still match them.
                            errorTokens.Add(tok);
                            while (tokensToRemove.Count > 0)
                            {
                                brackets.Push(tokensToRemove.RemoveFirst());
                            }
                        }
                        break;
                    case "(":
                    case "{":
                    case "[":
                        brackets.Push(tok);
                        break;

                }
            }

            // Open brackets still on the stack at the end were never closed and count as errors.
            errorTokens.AddRange(brackets);
            ServiceLocator.I.Get<ErrorMediatorService>().ParantesCheckCompleted(this.mediator, errorTokens);

        }

        /// <summary>
        /// Checks whether the two seperators are a matching pair or not.
        /// </summary>
        /// <param name="startBracket">Generally the first string entered.</param>
        /// <param name="endBracket">Generally the second string entered.</param>
        /// <returns>True if they are a matching pair else false.</returns>
        private bool MatchingPairs(string startBracket, string endBracket)
        {
            if ((startBracket == "(" && endBracket == ")") || (startBracket == "{" && endBracket == "}") || (startBracket == "[" && endBracket == "]"))
            {
                return true;
            }
            return false;
        }

    }
}
