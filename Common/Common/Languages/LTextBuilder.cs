namespace Common.Languages {

    /// <summary>
    /// The text under a language key, read when asked for.
    /// </summary>
    public class LTextBuilder {

        private readonly string key;

        public LTextBuilder(string key) {
            this.key = key;
        }

        public string Text {
            get { return LanguageBase.I[key]; }
        }

        public override string ToString() {
            return Text;
        }

    }

}
