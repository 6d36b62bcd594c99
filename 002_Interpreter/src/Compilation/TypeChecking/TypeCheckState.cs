/*
 * Records the type-check progress of one item and its result. Begin claims the check and returns
 * false when it has already finished or is still running, so a repeated or re-entrant request can
 * be told apart from the first one. End stores the type, null for the parameterless overload, and
 * marks the check done.
 */
using Interpreter.State.Types;

namespace Interpreter.Compilation.TypeChecking {

    internal class TypeCheckState {

        private bool typeChecked;
        private bool isCheckingType;
        private IType type;

        internal TypeCheckState() {
            typeChecked = false;
            isCheckingType = false;
            type = null;
        }

        internal bool TypeChecked {
            get {
                return typeChecked;
            }
        }

        internal bool IsCheckingType {
            get {
                return isCheckingType;
            }
        }

        internal IType Type {
            get {
                return type;
            }
        }

        internal bool Begin () {
            if (typeChecked || isCheckingType) {
                return false;
            }
            isCheckingType = true;
            return true;
        }

        internal void End () {
            this.End(null);
        }

        internal void End (IType type) {
            this.type = type;
            isCheckingType = false;
            typeChecked = true;
        }

    }

}
