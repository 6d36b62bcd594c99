/*
 * Answers questions about the qualifier keywords counted for one declaration. It reports whether a
 * given keyword appears, which access level applies, and which present keywords are forbidden for
 * a class, interface, method, constructor or member variable. Every check reads the counts kept by
 * the inherited instance statistics.
 */
using System.Collections.Generic;

using Common.DataStructures;
using Interpreter.Objects;

namespace Interpreter.Parsing
{
    class QualifierCollection: InstanceStats 
    {
        /// <summary>
        /// A test of at least one means a repeated keyword is still just set; repetition is not
        /// rejected here.
        /// </summary>
        internal bool IsAbstract()
        {
            return this.CountInstancesOf("abstract") >= 1;
        }

        internal bool IsFinal()
        {
            return this.CountInstancesOf("final") >= 1;
        }

        internal bool IsStatic()
        {
            return this.CountInstancesOf("static") >= 1;
        }

        internal bool IsPublic()
        {
            return this.CountInstancesOf("public") >= 1;
        }

        internal bool IsPrivate()
        {
            return this.CountInstancesOf("private") >= 1;
        }

        internal bool IsProtected()
        {
            return this.CountInstancesOf("protected") >= 1;
        }

        internal bool IsNative()
        {
            return CountInstancesOf("native") >= 1;
        }

        /// <summary>
        /// Checks run in a fixed order, so a set holding both public and private yields Public.
        /// With none of the three it yields Undefined.
        /// </summary>
        internal AccessType GetAccessType()
        {
            if (this.IsPublic())
            {
                return AccessType.Public;
            }

            if (this.IsPrivate())
            {
                return AccessType.Private;
            }

            if (this.IsProtected())
            {
                return AccessType.Protected;
            }

            return AccessType.Undefined;
        }

        internal List<object> IllegalForClass()
        {
            return this.CheckIllegals("static", "private", "protected");
        }

        internal List<object> IllegalForInterface()
        {
            return this.CheckIllegals("abstract", "final", "static", "private", "protected");
        }

        /// <summary>
        /// Only final is rejected for methods, so abstract, static and native pass this check.
        /// </summary>
        internal List<object> IllegalForMethod()
        {
            return this.CheckIllegals("final");
        }

        internal List<object> IllegalForConstructor()
        {
            return this.CheckIllegals("abstract", "final", "static", "protected");
        }

        internal List<object> IllegalForMemberVariables()
        {
            return this.CheckIllegals("abstract");
        }

        /// <summary>
        /// Gathers, in target order, every recorded instance of each target that is present. An
        /// empty list means nothing forbidden was found. For example, static final checked as a
        /// method returns only the final instances.
        /// </summary>
        private List<object> CheckIllegals(params object[] targets)
        {
            List<object> result = new List<object>();

            foreach (object target in targets)
            {
                if (CountInstancesOf(target) > 0)
                {
                    result.AddRange(this.GetInstancesOf(target));
                }
            }

            return result;
        }
    }
}
