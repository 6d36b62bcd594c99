namespace Common.Documents.Tokens {

    /// <summary>
    /// The kind of a token. Each kind is one shared instance, compared by reference.
    /// </summary>
    public class TokenType {

        public static readonly TokenType Delimiter = new TokenType("Delimiter");
        public static readonly TokenType Unknown = new TokenType("Unknown");

        private readonly string name;

        public TokenType(string name) {
            this.name = name;
        }

        public override string ToString() {
            return name;
        }

    }

}
