/*
 * Keeps a list of heap entries, each pairing an array or object instance with the set of variables
 * that currently point at it, and uses that set as a reference count. Variables register through
 * AddReference, which creates the entry the first time a value is seen. They leave through
 * RemoveReference, which cleans up the value and drops the entry once no variable refers to it.
 * Cleanup tears down whatever entries remain.
 */
using System;
using System.Collections.Generic;
using Interpreter.State;
using Interpreter.Consoles;
using Interpreter.State.Values;
using Interpreter.State.Variables;
using Interpreter.Objects;
using Common.DataStructures;
using Common;

namespace Interpreter.Execution {
	internal class Heap {
		/// <summary>
		/// A tracked value with its referencing variables; a Set means the same variable added
		/// twice still counts once.
		/// </summary>
		internal class HeapEntry {
			private IValue value;
			private Set<Variable> references;

			internal HeapEntry(IValue value) {
				this.value = value;
				references = new Set<Variable>();
			}

			internal IValue Value {
				get { return value; }
			}

			internal Set<Variable> ReferenceVariables {
				get { return references; }
			}

			internal int ReferenceCount {
				get { return references.Count; }
			}

			internal void PrintState() {
				ExecutionConsole.I.WriteLine("[" + references.Count + "] " + value);
			}
		}

		private List<HeapEntry> entries;

		internal Heap() {
			entries = new List<HeapEntry>();
		}

		internal bool ContainsArray(ArrayReferenceValue array) {
			return (FindEntry(array) != null);
		}

		internal bool ContainsObject(Instance instance) {
			return (FindEntry(instance) != null);
		}

		/// <summary>
		/// Object reference values are unwrapped to the instance they hold, then matched by
		/// reference identity through the object cast, so two equal-looking values are still
		/// separate entries; the search is linear in the number of entries.
		/// </summary>
		private HeapEntry FindEntry(object value) {
			if (value is IObjectReferenceValue) {
				value = ((IObjectReferenceValue)value).Value;
			}
			foreach (HeapEntry entry in entries) {
				if ((object)entry.Value == value) {
					return entry;
				}
			}
			return null;
		}

		/// <summary>
		/// Adding a value that already has an entry throws, so callers check first, as AddReference
		/// does through FindEntry.
		/// </summary>
		internal HeapEntry AddArray(ArrayReferenceValue array) {
			if (!ContainsArray(array)) {
				HeapEntry entry = new HeapEntry(array);
				entries.Add(entry);
				return entry;
			} else {
				throw new Exception();
			}
		}

		internal HeapEntry AddInstance(Instance instance) {
			if (!ContainsObject(instance)) {
				HeapEntry entry = new HeapEntry(instance);
				entries.Add(entry);
				return entry;
			} else {
				throw new Exception();
			}
		}

		/// <summary>
		/// For an object variable the tracked value is the Instance inside its reference value,
		/// while an array variable's own ArrayReferenceValue is tracked.
		/// </summary>
		internal void AddReference(EContext context, Variable referenceVariable) {
			HeapEntry entry = FindEntry(referenceVariable.GetValue(context));
			if (entry == null) {
				if (referenceVariable is ObjectReferenceVariable) {
					entry = AddInstance((Instance)referenceVariable.GetValue(context).Value);
				} else if (referenceVariable is ArrayReferenceVariable) {
					entry = AddArray((ArrayReferenceValue)referenceVariable.GetValue(context));
				}
			}
			entry.ReferenceVariables.Add(referenceVariable);
		}

		internal void RemoveReference(EContext context, Variable referenceVariable) {
			// Variables named "this" are never removed, so releasing one never collects its
			// object.
			if (referenceVariable.Name != "this") {
				HeapEntry entry = FindEntry(referenceVariable.GetValue(context));
				if (entry != null) {
					entry.ReferenceVariables.Remove(referenceVariable);
					if (entry.ReferenceCount == 0) {
						GarbageCollect(entry, context);
					}
				}
			}
		}

		/// <summary>
		/// Each pass removes the first entry, so the loop ends when the list is empty; no context
		/// is available here, so null is passed on.
		/// </summary>
		internal void Cleanup() {
			while (entries.Count > 0) {
				GarbageCollect(entries.First(), null);
			}
		}

		/// <summary>
		/// Any value that is not an array is treated as an Instance.
		/// </summary>
		private void GarbageCollect(HeapEntry entry, EContext context) {
			if (entry.Value is ArrayReferenceValue) {
				((ArrayReferenceValue)entry.Value).Cleanup(context);
			} else {
				((Instance)entry.Value).Cleanup();
			}
			entries.Remove(entry);
		}

		internal void PrintState() {
			ExecutionConsole.I.WriteLine("Heap (objects: " + entries.Count + ")");
			ExecutionConsole.I.IncIndent();
			foreach (HeapEntry entry in entries) {
				entry.PrintState();
			}
			ExecutionConsole.I.DecIndent();
		}
	}
}
