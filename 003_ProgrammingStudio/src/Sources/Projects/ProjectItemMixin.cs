/*
 * Base for project tree items. It gives each header the project drag advisor and tells
 * ProjectsService about a rename after the base rename has finished. It also passes
 * CloseAllProjectExcept down through the item tree.
 */
using Common;
using Common.DragAndDrop;
using Common.Services;
using ProgrammingStudio.Sources.Projects.DragAndDrop;
using ProgrammingStudio.Sources.TreeViews;
using Image = System.Windows.Controls.Image;

namespace ProgrammingStudio.Sources.Projects
{
  internal abstract class ProjectItemMixin : TreeViewItemMixin
  {
    internal ProjectItemMixin(string path, Image icon)
      : base(path, icon)
    {
      header.SetValue(DragDropManager.DragSourceAdvisorProperty, new ProjectDragAdvisor());
    }

    protected override void OnTextChangedHook(string oldValue, string newValue)
    {
      base.OnTextChangedHook(oldValue, newValue);
      ServiceLocator.I.Get<ProjectsService>().OnRenamedPath(oldValue, newValue);
    }

    internal virtual void CloseAllProjectExcept(Project exception)
    {
      // Each child is cast to ProjectItemMixin by the foreach, so every child item must be of that
      // type.
      foreach (ProjectItemMixin projectItemMixin in Items)
        projectItemMixin.CloseAllProjectExcept(exception);
    }
  }
}
