/*
 * Base for annotators that walk a token stream one token at a time. Visit runs the subclass hook
 * first and only then shifts its two-token history, so each hook sees the previous two tokens
 * through before and beforeBefore. Init clears that history before a new pass.
 */
using System;
using Common;
using Common.Documents;
using Common.Documents.Tokens;
using Common.Documents.Annotations;
namespace ProgrammingStudio.Annotations.Visitors
{
    abstract class AbstractAnnotatorVisitor
    {
        protected Token beforeBefore = null;
        protected Token before = null;
        protected abstract void VisitHook(AnnotationModel model, Token token);

        internal AbstractAnnotatorVisitor()
        {
        }

        public virtual void Init()
        {
            this.beforeBefore = null;
            this.before = null;
        }
        public void Visit(AnnotationModel model, Token token)
        {
            this.VisitHook(model, token);

            this.beforeBefore = this.before;
            this.before = token;
        }

        internal virtual int Type
        {
            get { return Annotator.DOCUMENT | Annotator.LINES; }
        }

        public virtual void Terminate(AnnotationModel model)
        {
        }
    }
}
