/*
 * Runs native cleanup when an instance is finalized, chosen by the exact name of the instance's
 * class. FileReader and FileWriter instances close the stream kept in their native state. Any
 * other class gets no action. A class with a different name, even one derived from these, is not
 * matched.
 */
using System.IO;
using System.Collections.Generic;

using Common.Services;

using Interpreter.Objects;

namespace Interpreter.Native {
    internal class NativeFinalizeMethods : IService {

        private interface INativeFinalizeMethod {
            void Finalize(Instance instance);
        }

        private class FileReaderFinalizeMethod : INativeFinalizeMethod {
            public void Finalize(Instance instance) {

                // A constructor that failed before storing the reader leaves nothing to close.
                (instance.NativeState.GetValueOrDefault("reader") as StreamReader)?.Close();
            }
        }

        private class FileWriterFinalizeMethod : INativeFinalizeMethod {
            public void Finalize(Instance instance) {
                
                // A constructor that failed before storing the writer leaves nothing to close.
                (instance.NativeState.GetValueOrDefault("writer") as StreamWriter)?.Close();
            }
        }

        /// <summary>
        /// Keyed by the class name text as compared in Finalize.
        /// </summary>
        private Dictionary<string, INativeFinalizeMethod> methods;

        private NativeFinalizeMethods() {
            methods = new Dictionary<string, INativeFinalizeMethod>();
            Initialize();
        }

        internal void Finalize(Instance instance) {
            string className = instance.Class.Name.Text;
            // A class with no entry is skipped without error.
            if (methods.ContainsKey(className)) {
                methods[className].Finalize(instance);
            }
        }

        private void Initialize() {
            // Dictionary.Add throws on a duplicate key, so each name can be registered only once.
            methods.Add("FileReader", new FileReaderFinalizeMethod());
            methods.Add("FileWriter", new FileWriterFinalizeMethod());
        }

        public void Destruct() { }
    }
}
