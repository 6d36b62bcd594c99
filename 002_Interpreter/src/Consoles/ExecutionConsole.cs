/*
 * Sends console output to every registered listener and adds indentation at the start of each
 * line. The single instance is created on the first read of I. Write puts the current indent in
 * front of the text only when the previous call ended a line, and WriteLine marks that the next
 * Write starts a new line. Reset and Clear both return the indent to zero before they notify the
 * listeners.
 */
using System.Collections.Generic;

using Common;
using Common.DataStructures;

namespace Interpreter.Consoles
{
    public class ExecutionConsole
    {
        /// <summary>
        /// Stays null until the first access of I, which creates it.
        /// </summary>
        static private ExecutionConsole instance;
        private string indent;
        /// <summary>
        /// True when the next Write begins a new line, so the indent is added only once per line.
        /// </summary>
        private bool doIndent;
        private Set<IConsoleListener> listeners;

        private ExecutionConsole()
        {
            ResetIndent();
            this.listeners = new Set<IConsoleListener>();
        }

        public void Reset()
        {
            this.ResetIndent();
            this.FireReset();
        }

        public void Clear()
        {
            this.ResetIndent();
            this.FireClear();
        }

        public void Write(object obj)
        {
            // With two IncIndent calls the indent is four spaces, so Write("a") followed by
            // Write("b") sends "    a" and then "b".
            string str = (doIndent ? indent : "") + obj;

            FireWrite(str);

            doIndent = false;
        }

        public void WriteLine()
        {
            FireWriteLine();
            // The flag is set after the listeners are notified, so the next Write receives the
            // indent.
            doIndent = true;
        }

        public void WriteLine(object obj)
        {
            Write(obj);
            WriteLine();
        }

        internal void IncIndent()
        {
            indent = indent + "  ";
        }

        internal void DecIndent()
        {
            // Without this guard, Substring(2) on an indent shorter than two characters would
            // throw, so a DecIndent at zero depth does nothing.
            if (indent.Length >= 2)
                indent = indent.Substring(2);
        }
        
        internal void ResetIndent()
        {
            indent = "";
            // A reset also starts a fresh line, so the next Write is indented at the new depth of
            // zero.
            doIndent = true;
        }


        #region Listeners
        public void AddListener(IConsoleListener listener)
        {
            listeners.Add(listener);
        }

        public void RemoveListener(IConsoleListener listener)
        {
            listeners.Remove(listener);
        }

        private void FireReset()
        {
            foreach (IConsoleListener listener in listeners)
            {
                listener.OnConsoleReset();
            }
        }

        private void FireClear()
        {
            foreach (IConsoleListener listener in listeners)
            {
                listener.OnConsoleClear();
            }
        }

        private void FireWrite(string text)
        {
            foreach (IConsoleListener listener in listeners)
            {
                listener.OnConsoleWrite(text);
            }
        }

        private void FireWriteLine()
        {
            foreach (IConsoleListener listener in listeners)
            {
                listener.OnConsoleWriteLine();
            }
        }
        #endregion


        public static ExecutionConsole I
        {
            get
            {
                // The instance is created on the first access, and every later access returns that
                // same instance.
                if (instance == null)
                {
                    instance = new ExecutionConsole();
                }
                return instance;
            }
        }
    }
}
