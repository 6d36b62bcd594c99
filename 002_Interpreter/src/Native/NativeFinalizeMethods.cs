using System.IO;
using System.Collections.Generic;

using Common.Services;

using Interpreter.Objects;

namespace Interpreter.Native {
    /// <summary>
    /// Service that releases native resources held by built-in classes when their instances are
    /// finalized, keyed by class name.
    /// </summary>
    internal class NativeFinalizeMethods : IService {

        /// <summary>
        /// One handler per built-in class that owns a native resource.
        /// </summary>
        private interface INativeFinalizeMethod {
            void Finalize(Instance instance);
        }

        private class FileReaderFinalizeMethod : INativeFinalizeMethod {
            public void Finalize(Instance instance) {

                // Expects the reader to have been stored under "reader" in the instance's native
                // state; a missing key throws.
                StreamReader reader = (StreamReader)instance.NativeState["reader"];
                reader.Close();
            }
        }

        private class FileWriterFinalizeMethod : INativeFinalizeMethod {
            public void Finalize(Instance instance) {
                
                // Expects the writer to have been stored under "writer" in the instance's native
                // state.
                StreamWriter writer = (StreamWriter)instance.NativeState["writer"];
                writer.Close();
            }
        }

        private Dictionary<string, INativeFinalizeMethod> methods;

        private NativeFinalizeMethods() {
            methods = new Dictionary<string, INativeFinalizeMethod>();
            Initialize();
        }

        /// <summary>
        /// Classes with no registered handler are ignored, so finalizing an ordinary instance does
        /// nothing.
        /// </summary>
        internal void Finalize(Instance instance) {
            string className = instance.Class.Name.Text;
            if (methods.ContainsKey(className)) {
                methods[className].Finalize(instance);
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate name, so each class name may be registered only
        /// once.
        /// </summary>
        private void Initialize() {
            methods.Add("FileReader", new FileReaderFinalizeMethod());
            methods.Add("FileWriter", new FileWriterFinalizeMethod());
        }

        public void Destruct() { }
    }
}
