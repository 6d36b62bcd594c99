/*
 * Carries an interpreter Error as a .NET exception. The ErrorId constructors build the Error and
 * add the details in the given order, and the overload that takes an Exception also stores it on
 * that Error. The parameterless constructor leaves Error null until the internal setter assigns
 * it.
 */
using Interpreter.Compilation.Events;
using System;

namespace Interpreter.Execution {

    public class RuntimeError : Exception {

        private Error error;

        internal RuntimeError () {
        }

        internal RuntimeError (ErrorId errorId, params object[] details) {
            this.error = new Error(errorId);
            foreach (var detail in details) {
                this.error.AddDetail(detail);
            }
        }

        internal RuntimeError (ErrorId errorId, Exception e, params object[] details)
            : this (errorId, details) {
            this.error.Exception = e;
        }

        public Error Error {
            internal set {
                this.error = value;
            }
            get {
                return this.error;
            }
        }

    }

}
