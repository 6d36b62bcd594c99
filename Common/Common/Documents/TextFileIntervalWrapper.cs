namespace Common.Documents {

    /// <summary>
    /// An object together with the place in a file it came from.
    /// </summary>
    public class TextFileIntervalWrapper {

        public TextFileIntervalWrapper(object attached, TextFileInterval textLocation) {
            Attached = attached;
            TextLocation = textLocation;
        }

        public object Attached { get; private set; }

        public TextFileInterval TextLocation { get; private set; }

    }

}
