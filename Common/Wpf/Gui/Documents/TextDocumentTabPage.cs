using System.Windows.Controls;
using Common.Documents;
using Common.Gui.Tabs;

namespace Common.Gui.Documents {

    /// <summary>
    /// A tab page for the document of the mediator, headed by its file name. Registers itself in
    /// the mediator; subclasses put the panes in Panel.
    /// </summary>
    public class TextDocumentTabPage : PanelTabPage {

        protected ReferenceMediator mediator;

        public TextDocumentTabPage(ReferenceMediator mediator) {
            this.mediator = mediator;
            mediator.Set(this);
            Panel = new Grid();
            TextDocument document = mediator.Get<TextDocument>();
            Header = System.IO.Path.GetFileName(document.Path);
            document.PathChanged += OnPathChanged;
        }

        private void OnPathChanged(string oldPath, string newPath) {
            Header = System.IO.Path.GetFileName(newPath);
        }

    }

}
