/*
 * Defines the base class for interpreter variables, with access, name, final and native flags, an
 * initial-value expression and a numeric id. The constructor that takes a context registers the
 * variable with the context's id base, and Cleanup unregisters it, so the two calls come in pairs.
 * Subclasses supply the type and the storage of values. ToString(context) writes a debug form that
 * shows the id of the target for references and the value for other variables.
 */
using System;
using System.Linq;
using System.Text;

using Interpreter.Expressions;
using Interpreter.Objects;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.Execution;

namespace Interpreter.State.Variables
{
    internal abstract class Variable : IdOwner
    {
        private AccessType access;
        protected string name;
        private IExpression initialValue;
        // Is this variable final, i.e. a constant
        private bool isFinal;
        // In java some functionality are implemented in c-code, i.e. the variable is a native/external variable
        private bool isNative;
        /// <summary>
        /// The value is read and written through Id, and ToString includes it.
        /// </summary>
        private long id;

        /// <summary>
        /// This constructor does not register the variable with any id base.
        /// </summary>
        internal Variable()
        {
            name = null;
            
            access = AccessType.Undefined;
            isFinal = false;
            isNative = false;
        }

        internal Variable(EContext context) : this()
        {
            // Registration runs after this() has set the default field values.
            context.IdBase.Register(this);
        }

        internal abstract IValue GetValue(EContext context);
        internal abstract void SetValue(EContext context, IValue value);

        internal AccessType Access
        {
            get { return access; }
            set { access = value; }
        }


        internal abstract IType Type
        {
            get;
        }


        internal string Name
        {
            get { return name; }
            set { name = value; }
        }

        internal bool IsFinal
        {
            get { return isFinal; }
            set { isFinal = value; }
        }

        internal bool IsNative
        {
            get { return isNative; }
            set { isNative = value; }
        }

        internal void SetInitialValue(IExpression initialValue)
        {
            this.initialValue = initialValue;
        }

        /// <summary>
        /// A null context skips unregistering. Subclasses call this base method first.
        /// </summary>
        internal virtual void Cleanup(EContext context)
        {
            if (context != null)
            {
                context.IdBase.Unregister(this);
            }
        }

        public string ToString(EContext context)
        {
            StringBuilder stringbuilder = new StringBuilder();
            // For example, an object variable x that refers to instance 3 gives "[(id:7)
            // ObjectReferenceVariable: x=(id:3)]".
            stringbuilder.Append("[(id:" + id + ") " + GetType().Name + ":");

            if (this is ObjectReferenceVariable)
            {
                ObjectReferenceVariable objVariable = (ObjectReferenceVariable)this;
                // A null reference is detected by the value's type, not by comparing with null.
                if (objVariable.GetValue(context) is NullReferenceValue)
                {
                    stringbuilder.Append(" " + Name + "=null");
                }
                else
                {
                    // A non-null object reference holds an Instance, and the output shows that
                    // instance's Id.
                    stringbuilder.Append(" " + Name + "=(id:" + ((Instance)objVariable.GetValue(context).Value).Id + ")");
                }
            }
            else if (this is ArrayReferenceVariable)
            {
                ArrayReferenceVariable arrayVariable = (ArrayReferenceVariable)this;
                if (arrayVariable.GetValue(context) is NullReferenceValue)
                {
                    stringbuilder.Append(" " + Name + "=null");
                }
                else
                {
                    stringbuilder.Append(" " + Name + "=(id:" + ((ArrayReferenceValue)arrayVariable.GetValue(context)).Id + ")");
                }
            }
            else
            {
                // Other variables print the string form of their current value.
                stringbuilder.Append(" " + Name + "=" + GetValue(context));
            }
            stringbuilder.Append("]");

            return stringbuilder.ToString();
        }

        public long Id
        {
            get { return id; }
            set { id = value; }
        }
    }

    /// <summary>
    /// Gives reference variables a shared base that always registers through the context
    /// constructor.
    /// </summary>
    internal abstract class AbstractReferenceVariable : Variable
    {
        internal AbstractReferenceVariable(EContext context) : base(context)
        {
        }
    }

}
