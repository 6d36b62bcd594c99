/*
 * Base tree item for source entries. It wraps an editable header, keeps the full path and shows
 * only its last segment. Editing the header text starts a rename: OnTextChanged checks and adjusts
 * the name, builds the new path in the same directory, and calls OnTextChangedHook. That hook
 * renames through the subclass, updates the path, re-sorts the siblings and informs
 * OpenedSourceFileService. Any failure restores the displayed name and shows the subclass's
 * message. FindItem and OnPathChanged walk the subtree recursively.
 */
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Input;
using Common;
using Common.Gui;
using Common.Gui.Tabs;
using Common.IO;
using Common.Services;
using ProgrammingStudio.Gui.Sources;
using ProgrammingStudio.Sources.SingleFiles;
using TreeView = System.Windows.Controls.TreeView;

namespace ProgrammingStudio.Sources.TreeViews
{
  internal abstract class TreeViewItemMixin : TreeViewItem, IComparable
  {
    protected TreeViewItemHeader header;
    protected string path;

    internal TreeViewItemMixin(string path, Image icon)
    {
      header = new TreeViewItemHeader(this, icon)
      {
        Editable = true
      };
      header.MouseRightButtonDown += OnMouseRightButtonDown;
      header.TextChanged += OnTextChanged;
      header.TextConfirmed += OnTextConfirmed;
      header.ContextMenu = CreateContextMenu();
      Header = header;
      // Assigned last because the setter writes header.Text, which needs the header created above.
      Path = path;
    }

    internal string Path
    {
      get
      {
        return path;
      }
      set
      {
        path = value;
        // Only the last path segment is shown, so "C:\src\main.x" displays "main.x".
        header.Text = NameOnly;
      }
    }

    protected string NameOnly
    {
      get
      {
        return System.IO.Path.GetFileName(path);
      }
    }

    internal void Edit()
    {
      header.Edit();
    }

    /// <summary>
    /// Removes the item from a top-level TreeView or from a parent item; with any other parent
    /// nothing changes.
    /// </summary>
    internal virtual void Delete()
    {
      if (Parent is TreeView)
        (Parent as TreeView).Items.Remove(this);
      else if (Parent is TreeViewItem)
        (Parent as TreeViewItem).Items.Remove(this);
    }

    internal TreeViewItemMixin FindItem(string path)
    {
      // Exact, case-sensitive comparison; the search is depth-first and returns the first match.
      if (Path == path)
        return this;
      foreach (TreeViewItemMixin treeViewItemMixin in Items)
      {
        TreeViewItemMixin fileTreeItem = treeViewItemMixin.FindItem(path);
        if (fileTreeItem != null)
          return fileTreeItem;
      }
      return null;
    }

    protected virtual ContextMenu CreateContextMenu()
    {
      return null;
    }

    protected void Activate()
    {
      ReferenceMediator mediator = ServiceLocator.I.Get<OpenedSourceFileService>().OpenSourceFile(path);
      // A null mediator means the file was not opened, so no tab is selected.
      if (mediator == null)
        return;
      mediator.Get<SourceTabPage>().Select();
      new DelayedFocusSetter(mediator.Get<SourcePane>());
    }

    internal void OnPathChanged(string oldPath, string newPath)
    {
      // This item's path is rewritten only when it falls under oldPath, but children are always
      // visited because each checks its own path.
      if (Files.SubPathOf(oldPath, Path))
      {
        string oldItemPath = Path;
        Path = newPath + Path.Substring(oldPath.Length);
        string newItemPath = Path;
        ServiceLocator.I.Get<OpenedSourceFileService>().OnRenamedPath(oldItemPath, newItemPath);
      }
      foreach (TreeViewItemMixin treeViewItemMixin in Items)
        treeViewItemMixin.OnPathChanged(oldPath, newPath);
    }

    protected virtual void OnTextConfirmed(object sender)
    {
    }

    private void OnTextChanged(object sender)
    {
      try
      {
        string name = header.Text;
        // Empty names and names with a path separator are rejected by throwing into the catch
        // below.
        if (name.Length == 0 || name.Contains("\\") || name.Contains("/"))
          throw new Exception();
        string adjustedName = AdjustName(name);
        if (adjustedName == null)
          throw new Exception();
        string oldValue = path;
        // The name stays in the same directory: path "C:\src\old.x" with name "new.x" gives
        // "C:\src\new.x".
        string newValue = System.IO.Path.GetDirectoryName(path) + System.IO.Path.DirectorySeparatorChar + adjustedName;
        // Typing " old.x " trims back to the current path, so no rename happens.
        if (oldValue == newValue)
          return;
        OnTextChangedHook(oldValue, newValue);
      }
      catch
      {
        // Reassigning Path reruns its setter and puts the current name back in the header;
        // exceptions from OnTextChangedHook land here too.
        Path = Path;
        RenameFailedMessage();
      }
    }

    /// <summary>
    /// Subclasses may return null to reject a name, which OnTextChanged treats as a failure.
    /// </summary>
    protected virtual string AdjustName(string name)
    {
      return name.Trim();
    }

    protected virtual void OnTextChangedHook(string oldValue, string newValue)
    {
      // Rename runs first, so if it throws, Path is not updated and the catch in OnTextChanged
      // restores the old name.
      Rename(oldValue, newValue);
      Path = newValue;
      if (Parent is TreeView)
        SourcesService.Sort((Parent as TreeView).Items);
      else if (Parent is TreeViewItem)
        SourcesService.Sort((Parent as TreeViewItem).Items);
      ServiceLocator.I.Get<OpenedSourceFileService>().OnRenamedPath(oldValue, newValue);
    }

    private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Selects the item under a right-click so it becomes the selected item when its context menu
      // opens.
      IsSelected = true;
    }

    protected abstract void RenameFailedMessage();

    protected abstract void Rename(string oldPath, string newPath);

    public abstract int CompareTo(object obj);
  }
}
