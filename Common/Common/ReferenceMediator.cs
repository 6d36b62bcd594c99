using System;
using System.Collections.Generic;

namespace Common {

    /// <summary>
    /// The objects that make up one view, each set under its static type. Get, Has and Remove
    /// match an object by any of its base types and interfaces, in the order the objects were set.
    /// </summary>
    public class ReferenceMediator {

        private readonly List<KeyValuePair<Type, object>> entries = new List<KeyValuePair<Type, object>>();

        /// <summary>
        /// Replaces the object set earlier under the same type.
        /// </summary>
        public void Set<T>(T obj) {
            lock (entries) {
                entries.RemoveAll(entry => entry.Key == typeof(T));
                entries.Add(new KeyValuePair<Type, object>(typeof(T), obj));
            }
        }

        /// <summary>
        /// The first object that is a T, or the default when there is none.
        /// </summary>
        public T Get<T>() {
            lock (entries) {
                foreach (KeyValuePair<Type, object> entry in entries) {
                    if (entry.Value is T) {
                        return (T)entry.Value;
                    }
                }
                return default(T);
            }
        }

        public bool Has<T>() {
            lock (entries) {
                return entries.Exists(entry => entry.Value is T);
            }
        }

        /// <summary>
        /// Removes every object that is a T.
        /// </summary>
        public void Remove<T>() {
            lock (entries) {
                entries.RemoveAll(entry => entry.Value is T);
            }
        }

    }

}
