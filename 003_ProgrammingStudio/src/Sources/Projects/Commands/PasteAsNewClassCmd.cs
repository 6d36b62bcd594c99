/*
 * Paste command for a project node: CreateFile receives the content and passes it, together with
 * the project given at construction, to ProjectsService.CreateNewClass.
 */
using ProgrammingStudio.Sources.TreeViews.Commands;
using System.Windows;
using Common.Services;
namespace ProgrammingStudio.Sources.Projects.Commands
{
    class PasteAsNewClassCmd : AbstractPasteAsNewFileCmd
    {
        private Project node;
        internal PasteAsNewClassCmd(UIElement element, Project node)
            : base(element)
        {
            this.node = node;
        }
        
        protected override void CreateFile(string content)
        {
            ServiceLocator.I.Get<ProjectsService>().CreateNewClass(node, content);
        }
    }
}
