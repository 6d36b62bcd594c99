using System.Diagnostics;

namespace Common {

    /// <summary>
    /// Debug output of the program itself, written to the debug trace listeners.
    /// </summary>
    public class Debugging {

        private static readonly Debugging instance = new Debugging();

        private Debugging() {
        }

        public static Debugging I {
            get { return instance; }
        }

        public void WriteLine(string s) {
            Debug.WriteLine(s);
        }

    }

}
