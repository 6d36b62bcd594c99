/*
 * A service linking running programs to pixel panels drawn by a GUI listener. Drawing calls from
 * the interpreter are forwarded by panel id to the listener and do nothing while no listener is
 * set. Open records, for each id, the variable holding the panel's object and the owning Process.
 * Mouse and key events from the GUI use these to dispatch calls in new threads. A named handler
 * method is called when the process has one with matching parameters, and then the panel object's
 * fire method is always called.
 */
using Interpreter.Execution;
using Interpreter.Objects;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.State.Variables;
using Common;
using Common.Services;
using Interpreter.Compilation;
using System;
using System.Collections.Generic;

namespace Interpreter.Gui.PixelPanels
{
    public class ExecutionPixelPanel : IService
    {
        private IPixelPanelListener listener;
        /// <summary>
        /// thisVariables and processes are keyed by the same panel ids and are always added to and
        /// removed from together.
        /// </summary>
        private Dictionary<long, Variable> thisVariables;
        private Dictionary<long, Process> processes;
        /// <summary>
        /// Key events pass on only when OnPressed or OnReleased returns true.
        /// </summary>
        private KeyboardState keyboardState = new KeyboardState();

        private ExecutionPixelPanel()
        {
            thisVariables = new Dictionary<long, Variable>();
            processes = new Dictionary<long, Process>();
        }

        public void SetListener(IPixelPanelListener listener)
        {
            this.listener = listener;
        }

        /// <summary>
        /// Without a listener nothing is recorded. Dictionary.Add throws ArgumentException if the
        /// id is already open.
        /// </summary>
        internal void Open(long id, Variable thisVariable, Process process, int width, int height)
        {
            if (listener != null)
            {
                thisVariables.Add(id, thisVariable);
                processes.Add(id, process);
                listener.OnOpen(id, width, height);
            }
        }

        internal void Close(long id)
        {
            // The listener is told first, then the id is forgotten. With no listener, the maps are
            // left untouched.
            if (listener != null)
            {
                listener.OnClose(id);
                thisVariables.Remove(id);
                processes.Remove(id);
            }
        }

        internal void CloseAll()
        {
            if (listener != null)
            {
                // Each recorded panel is closed at the listener, then both maps are emptied in one
                // step.
                foreach (long id in new List<long>(thisVariables.Keys))
                {
                    listener.OnClose(id);
                }
                thisVariables.Clear();
                processes.Clear();
            }
        }

        public void Remove(long id)
        {
            // Unlike Close, this forgets the id without notifying the listener, and it works even
            // when no listener is set.
            thisVariables.Remove(id);
            processes.Remove(id);
        }

        internal void SetTitle(long id, string title)
        {
            if (listener != null)
            {
                listener.OnTitleChanged(id, title);
            }
        }

        internal void FlipY(long id)
        {
            if (listener != null)
            {
                listener.OnFlipY(id);
            }
        }

        internal void Clear(long id, PixelColor color)
        {
            if (listener != null)
            {
                listener.OnClear(id, color);
            }
        }

        internal void DrawPixel(long id, int x, int y, PixelColor color)
        {
            if (listener != null)
            {
                listener.OnDrawPixel(id, x, y, color);
            }
        }

        internal void DrawLine(long id, int x0, int y0, int x1, int y1, PixelColor color)
        {
            if (listener != null)
            {
                listener.OnDrawLine(id, x0, y0, x1, y1, color);
            }
        }

        internal void DrawRectangle(long id, int x, int y, int width, int height, PixelColor color)
        {
            if (listener != null)
            {
                listener.OnDrawRectangle(id, x, y, width, height, color);
            }
        }

        internal void FillRectangle(long id, int x, int y, int width, int height, PixelColor color)
        {
            if (listener != null)
            {
                listener.OnFillRectangle(id, x, y, width, height, color);
            }
        }

        internal void Update(long id)
        {
            if (listener != null)
            {
                listener.OnUpdate(id);
            }
        }

        public void OnMouseClicked(long id, int pixelX, int pixelY)
        {
            // The indexers throw KeyNotFoundException for an id that was never opened or has
            // already been removed.
            Variable thisVariable = thisVariables[id];
            Process process = processes[id];

            // The handler is called only if it is defined with two int parameters.
            // fireMouseClicked on the panel object is dispatched regardless, each call in its own
            // new thread.
            if (process.HasMethod("handleMouseClick", IntegerType.Type, IntegerType.Type))
            {
                process.DispatchMethodCallInNewThread("handleMouseClick",
                    pixelX,
                    pixelY);
            }
            process.DispatchMethodCallInNewThread(
                thisVariable,
                "fireMouseClicked",
                pixelX,
                pixelY);
        }

        public void OnKeyDown(long id, char c)
        {
            // If KeyboardState rejects the press, neither call is dispatched; OnKeyUp applies the
            // same gate to releases.
            if (keyboardState.OnPressed(c))
            {
                Variable thisVariable = thisVariables[id];
                Process process = processes[id];

                if (process.HasMethod("handleKeyDown", CharacterType.Type))
                {
                    process.DispatchMethodCallInNewThread("handleKeyDown", c);
                }
                process.DispatchMethodCallInNewThread(
                    thisVariable,
                    "fireKeyDown",
                    c);
            }
        }

        public void OnKeyUp(long id, char c)
        {
            if (keyboardState.OnReleased(c))
            {
                Variable thisVariable = thisVariables[id];
                Process process = processes[id];

                if (process.HasMethod("handleKeyUp", CharacterType.Type))
                {
                    process.DispatchMethodCallInNewThread("handleKeyUp", c);
                }
                process.DispatchMethodCallInNewThread(
                    thisVariable,
                    "fireKeyUp",
                    c);
            }
        }

        public void Destruct()
        {
        }
    }
}
