/*
 * Canvas pane that registers itself with the reference mediator it is given, and by default
 * returns false from BuildContextMenu, adding no entries.
 */
using System.Windows.Controls;
using Common;
using Common.Gui;

namespace ProgrammingStudio.Gui.Diagrams
{
	public class DiagramPane : CanvasMixin, IMenuContributor
	{
        protected ReferenceMediator mediator;

		public DiagramPane( ReferenceMediator mediator )
		{
            this.mediator = mediator;
            this.mediator.Set(this);
		}

        public virtual bool BuildContextMenu( ContextMenu contextMenu )
		{
			return false;
		}
	}
}
