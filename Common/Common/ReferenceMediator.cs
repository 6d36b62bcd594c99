using System.Collections.Generic;

namespace Common {

    /// <summary>
    /// Stand-in until the branch of the developer who writes ReferenceMediator is merged; theirs
    /// replaces this file. It has only the members the editor controls use.
    /// The objects of one view; Get finds an object by its own type or any base type.
    /// </summary>
    public class ReferenceMediator {

        private readonly List<object> objects = new List<object>();

        public void Set<T>(T obj) {
            objects.Add(obj);
        }

        /// <summary>
        /// The object set first among those of type T, or the default of T.
        /// </summary>
        public T Get<T>() {
            foreach (object obj in objects) {
                if (obj is T) {
                    return (T)obj;
                }
            }
            return default(T);
        }

    }

}
