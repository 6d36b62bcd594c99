/*
 * Checks how SourceTokenIterator splits text: operator and range splitting, literal types and
 * cooked values, comment tokens and their removal, and zero-based line and column places. Tokenize
 * drains the iterator into a list so whole sequences can be compared.
 */
using System.Collections.Generic;
using Common.Documents.Tokens;
using Interpreter.Tokens;
using Xunit;

namespace Interpreter.Tests {

    public class TokenizerTests {

        /// <summary>
        /// Next returns the token it passes and advances Current, so the list starts with the first
        /// token.
        /// </summary>
        private static List<Token> Tokenize(string text) {
            var iterator = new SourceTokenIterator();
            iterator.FromText(text);
            var tokens = new List<Token>();
            while (iterator.HasCurrent()) {
                tokens.Add(iterator.Next());
            }
            return tokens;
        }

        [Fact]
        public void LongestOperatorsAndRangesAreSplitAsTheLanguageReadsThem() {
            var tokens = Tokenize("if(a<=b) x = 1..5;");
            // "<=" stays one token, and "1..5" splits into 1, "..", 5 instead of reading "1." as a
            // number.
            Assert.Equal(new[] { "if", "(", "a", "<=", "b", ")", "x", "=", "1", "..", "5", ";" }, tokens.ConvertAll(t => t.Value));
            Assert.Same(SourceTokenType.ReservedWord, tokens[0].Type);
            // Assert.Same shows token types are shared instances. The range is a general
            // Delimiter, not a source-specific type.
            Assert.Same(TokenType.Delimiter, tokens[9].Type);
            Assert.Same(SourceTokenType.IntegerLiteral, tokens[10].Type);
        }

        [Fact]
        public void LiteralsGetTheirTypes() {
            // 12L becomes a LongLiteral whose value drops the suffix. 3000000000, beyond int
            // range, is typed DoubleLiteral, and 1.5 is also DoubleLiteral. Escapes are resolved
            // in string values. "ifx" and "int_2" are identifiers even though they begin with
            // reserved words. '\'' yields a lone quote.
            var tokens = Tokenize("12L 3000000000 1.5 \"a\\tb\\\"\" 'c' true ifx int_2 '\\''");
            Assert.Same(SourceTokenType.LongLiteral, tokens[0].Type);
            Assert.Equal("12", tokens[0].Value);
            Assert.Same(SourceTokenType.DoubleLiteral, tokens[1].Type);
            Assert.Same(SourceTokenType.DoubleLiteral, tokens[2].Type);
            Assert.Equal("a\tb\"", tokens[3].Value);
            Assert.Same(SourceTokenType.CharacterLiteral, tokens[4].Type);
            Assert.Same(SourceTokenType.BooleanLiteral, tokens[5].Type);
            Assert.Same(SourceTokenType.Identifier, tokens[6].Type);
            Assert.Same(SourceTokenType.Identifier, tokens[7].Type);
            Assert.Equal("'", tokens[8].Value);
        }

        [Fact]
        public void CommentsAreTokensUntilRemovedAndPlacesCountLinesAndColumns() {
            var iterator = new SourceTokenIterator();
            iterator.FromText("a // one\n  /* two */ b");
            // Both comments are tokens until removed: a, the line comment, the block comment, b.
            Assert.Equal(4, iterator.Count);
            iterator.RemoveComments();
            Assert.Equal(2, iterator.Count);
            iterator.Next();
            var b = iterator.Current.SourceInterval;
            Assert.Equal(1, b.Start.Line);
            Assert.Equal(12, b.Start.Column);
            Assert.Equal(12, b.End.Column);
            iterator.Next();
            Assert.False(iterator.HasCurrent());
            // Reading past the end throws, and the current place then sits one column after b, at
            // 13.
            Assert.Throws<TokenExpectedException>(() => iterator.Next());
            Assert.Equal(13, iterator.CurrentTextInterval.Start.Column);
        }

    }

}
