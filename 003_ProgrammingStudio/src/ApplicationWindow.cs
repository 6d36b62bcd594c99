using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Common;
using Common.Commands;
using Common.Documents;
using Common.Gui.Documents;
using Common.Gui.Tabs;
using Common.Languages;
using Common.Services;
using Common.Settings;
using Common.Settings.Dialog;
using Interpreter.Consoles;
using Interpreter.Execution;
using Interpreter.Gui.PixelPanels;
using Interpreter.Gui.V3Panels;
using Interpreter.Sources;
using ProgrammingStudio.Annotations;
using ProgrammingStudio.Annotations.Visitors;
using ProgrammingStudio.Commands;
using ProgrammingStudio.Data.Graphics;
using ProgrammingStudio.Gui;
using ProgrammingStudio.Gui.Menus;
using ProgrammingStudio.Gui.PixelPanels;
using ProgrammingStudio.Gui.Sources;
using ProgrammingStudio.Gui.V3Panels;
using ProgrammingStudio.SettingsUtils;
using ProgrammingStudio.Sources;
using ProgrammingStudio.Sources.Projects;
using ProgrammingStudio.Sources.SingleFiles;

namespace ProgrammingStudio
{
  /// <summary>
  /// The IDE's main window: menus and toolbar with every command, the file and project trees on
  /// the left, one tab per open source in the centre, errors and console below, and a status bar.
  /// It keeps the mediator of every open source view and is the console of running programs.
  /// </summary>
  public class ApplicationWindow : Window, IService, IConsoleListener
  {
    private const string FILES_TAB = "Files";
    private const string PROJECTS_TAB = "Projects";

    private List<ReferenceMediator> mediators = new List<ReferenceMediator>();
    private TabItem projectsTab;
    private TabControl sourceTabs;
    private TabItem errorsTab;
    private TabItem consoleTab;
    private ErrorList errorList;
    private TextBox console;
    private TextBlock statusMessage;
    private ToggleButton pauseButton;

    // Console output arrives off the UI thread; it is gathered here and shown in one go.
    private StringBuilder consoleBuffer = new StringBuilder();
    private bool consoleCleared;
    private bool consoleFlushPending;

    /// <summary>
    /// Registers itself first, so that everything built below finds this window through the
    /// service locator instead of having a second one made.
    /// </summary>
    public ApplicationWindow()
    {
      ServiceLocator.I.Register(this);

      Title = "Programming Studio " + App.Version;
      Icon = (ResourceBase.I.Resources["psIcon"] as Image).Source;

      errorList = new ErrorList(this);
      console = new TextBox {
        IsReadOnly = true,
        FontFamily = new FontFamily("Consolas"),
        HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
        VerticalScrollBarVisibility = ScrollBarVisibility.Auto
      };
      statusMessage = new TextBlock();

      DockPanel root = new DockPanel();
      AddDocked(root, CreateMenu(), Dock.Top);
      AddDocked(root, CreateToolBar(), Dock.Top);
      StatusBar statusBar = new StatusBar();
      statusBar.Items.Add(new StatusBarItem { Content = statusMessage });
      AddDocked(root, statusBar, Dock.Bottom);
      root.Children.Add(CreateWorkspace());
      Content = root;

      // Ctrl+S works wherever the focus is in the window.
      InputBindings.Add(new KeyBinding(saveFileCmd, Key.S, ModifierKeys.Control));

      RestoreWindowPlacement();

      ExecutionConsole.I.AddListener(this);
      ServiceLocator.I.Get<ExecutionPixelPanel>().SetListener(new PixelPanelController());
      ServiceLocator.I.Get<ExecutionV3Panel>().SetListener(new V3PanelController());
      ServiceLocator.I.Get<ExecutionService>().Paused += OnExecutionPaused;
      ServiceLocator.I.Get<ExecutionService>().Terminated += OnExecutionTerminated;
    }

    #region Menus and toolbar

    private SaveFileCmd saveFileCmd;
    private CompileProgramCmd compileProgramCmd;
    private ExecuteProgramCmd executeProgramCmd;
    private PauseExecuteProgramCmd pauseExecuteProgramCmd;
    private StopExecuteProgramCmd stopExecuteProgramCmd;

    /// <summary>
    /// The commands that the toolbar or a key shares with the menu are kept in fields.
    /// </summary>
    private Menu CreateMenu()
    {
      saveFileCmd = new SaveFileCmd(this);
      compileProgramCmd = new CompileProgramCmd(this);
      executeProgramCmd = new ExecuteProgramCmd(this);
      pauseExecuteProgramCmd = new PauseExecuteProgramCmd(this);
      stopExecuteProgramCmd = new StopExecuteProgramCmd(this);

      Menu menu = new Menu();

      MenuItem file = CreateMenuItem("menu.file", null);
      file.Items.Add(CreateMenuItem("menu-item.new-file", new NewFileCmd(this)));
      file.Items.Add(CreateMenuItem("menu-item.open-file", new OpenFileCmd(this)));
      file.Items.Add(new Separator());
      MenuItem save = CreateMenuItem("menu-item.save-file", saveFileCmd);
      save.InputGestureText = "Ctrl+S";
      file.Items.Add(save);
      file.Items.Add(CreateMenuItem("menu-item.save-file-as", new SaveFileAsCmd(this)));
      file.Items.Add(CreateMenuItem("menu-item.save-all-files", new SaveAllFilesCmd(this)));
      file.Items.Add(new Separator());
      file.Items.Add(new ResentFilesMenu(this));
      file.Items.Add(new Separator());
      file.Items.Add(CreateMenuItem("menu-item.exit", new ExitCmd()));
      menu.Items.Add(file);

      MenuItem edit = CreateMenuItem("menu.edit", null);
      edit.Items.Add(CreateMenuItem("menu-item.format-document", new FormatDocumentCmd(this)));
      edit.Items.Add(CreateMenuItem("menu-item.comment-lines", new LineCommentSelectionCmd(this)));
      edit.Items.Add(CreateMenuItem("menu-item.uncomment-lines", new LineUncommentSelectionCmd(this)));
      menu.Items.Add(edit);

      MenuItem program = CreateMenuItem("menu.program", null);
      program.Items.Add(CreateMenuItem("menu-item.compile", compileProgramCmd));
      program.Items.Add(CreateMenuItem("menu-item.execute", executeProgramCmd));
      program.Items.Add(CreateMenuItem("menu-item.pause", pauseExecuteProgramCmd));
      program.Items.Add(CreateMenuItem("menu-item.stop", stopExecuteProgramCmd));
      program.Items.Add(new Separator());
      program.Items.Add(CreateMenuItem("menu-item.compile-to-csharp", new CompileToCSharpCmd(this)));
      program.Items.Add(CreateMenuItem("menu-item.execute-in-csharp", new ExecuteInCSharpCmd(this)));
      menu.Items.Add(program);

      MenuItem debug = CreateMenuItem("menu.debug", null);
      debug.Items.Add(CreateMenuItem("menu-item.debug-start", new DebugStartCmd(this)));
      debug.Items.Add(CreateMenuItem("menu-item.debug-step", new DebugStepCmd(this)));
      debug.Items.Add(CreateMenuItem("menu-item.debug-stop", new DebugStopCmd(this)));
      menu.Items.Add(debug);

      MenuItem tools = CreateMenuItem("menu.tools", null);
      tools.Items.Add(CreateMenuItem("menu-item.settings", new DelegatedCommand(this, ShowSettingsDialog)));
      menu.Items.Add(tools);

      return menu;
    }

    private static MenuItem CreateMenuItem(string key, ICommand command)
    {
      MenuItem item = new MenuItem { Command = command };
      new LDependencyPropertyBinding(item, HeaderedItemsControl.HeaderProperty, key);
      return item;
    }

    /// <summary>
    /// Each icon greys itself out with the button it sits on.
    /// </summary>
    private ToolBar CreateToolBar()
    {
      ToolBar toolBar = new ToolBar();

      Button compileButton = new Button();
      StartCompile compileIcon = new StartCompile();
      toolBar.Items.Add(CreateToolButton(compileButton, compileProgramCmd, compileIcon, "menu-item.compile"));
      compileIcon.IsEnabledBoundTo = compileButton;

      Button executeButton = new Button();
      StartExecute executeIcon = new StartExecute();
      toolBar.Items.Add(CreateToolButton(executeButton, executeProgramCmd, executeIcon, "menu-item.execute"));
      executeIcon.IsEnabledBoundTo = executeButton;

      pauseButton = new ToggleButton();
      PauseExecute pauseIcon = new PauseExecute();
      toolBar.Items.Add(CreateToolButton(pauseButton, pauseExecuteProgramCmd, pauseIcon, "menu-item.pause"));
      pauseIcon.IsEnabledBoundTo = pauseButton;

      Button stopButton = new Button();
      StopExecute stopIcon = new StopExecute();
      toolBar.Items.Add(CreateToolButton(stopButton, stopExecuteProgramCmd, stopIcon, "menu-item.stop"));
      stopIcon.IsEnabledBoundTo = stopButton;

      return toolBar;
    }

    private static ButtonBase CreateToolButton(ButtonBase button, ICommand command, FrameworkElement icon, string key)
    {
      icon.Width = 16;
      icon.Height = 16;
      button.Content = icon;
      button.Command = command;
      // The menu texts carry access-key underscores, which a tooltip would show.
      button.ToolTip = LanguageBase.I[key].Replace("_", "");
      return button;
    }

    private void ShowSettingsDialog()
    {
      new SettingsDialog(new SettingsDialogFactory()) { Owner = this }.ShowDialog();
    }

    #endregion

    #region Workspace

    /// <summary>
    /// Trees on the left; source tabs above errors and console on the right; splitters between.
    /// </summary>
    private Grid CreateWorkspace()
    {
      CreateHomeDirectory(ServiceLocator.I.Get<SingleFileService>().BaseDirectory);
      CreateHomeDirectory(ServiceLocator.I.Get<ProjectsService>().BaseDirectory);
      TabControl filesTabs = new TabControl();
      TabItem filesTab = CreateTab("tabs.files", ServiceLocator.I.Get<SingleFileService>().View);
      filesTabs.Items.Add(filesTab);
      projectsTab = CreateTab("tabs.projects", ServiceLocator.I.Get<ProjectsService>().View);
      filesTabs.Items.Add(projectsTab);
      string selected = ServiceLocator.I.Get<SettingsService>().Get<string>("FilesViewSelectedTab", FILES_TAB);
      filesTabs.SelectedItem = selected == PROJECTS_TAB ? projectsTab : filesTab;

      sourceTabs = new TabControl();
      sourceTabs.SelectionChanged += OnSourceTabChanged;

      TabControl bottomTabs = new TabControl();
      errorsTab = CreateTab("tabs.errors", errorList);
      bottomTabs.Items.Add(errorsTab);
      consoleTab = CreateTab("tabs.console", console);
      bottomTabs.Items.Add(consoleTab);

      Grid right = new Grid();
      right.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
      right.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
      right.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
      AddToCell(right, sourceTabs, 0, 0);
      AddToCell(right, new GridSplitter { Height = 4, HorizontalAlignment = HorizontalAlignment.Stretch, ResizeDirection = GridResizeDirection.Rows }, 1, 0);
      AddToCell(right, bottomTabs, 2, 0);

      Grid workspace = new Grid();
      workspace.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(220) });
      workspace.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
      workspace.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
      AddToCell(workspace, filesTabs, 0, 0);
      AddToCell(workspace, new GridSplitter { Width = 4, HorizontalAlignment = HorizontalAlignment.Stretch, ResizeDirection = GridResizeDirection.Columns }, 0, 1);
      AddToCell(workspace, right, 0, 2);
      return workspace;
    }

    /// <summary>
    /// On first use the default homes do not exist yet, and New file writes into its home.
    /// </summary>
    private static void CreateHomeDirectory(string path)
    {
      try
      {
        if (!string.IsNullOrEmpty(path))
          System.IO.Directory.CreateDirectory(path);
      }
      catch
      {
      }
    }

    private static TabItem CreateTab(string key, UIElement content)
    {
      TabItem tab = new TabItem { Content = content };
      new LDependencyPropertyBinding(tab, HeaderedContentControl.HeaderProperty, key);
      return tab;
    }

    private static void AddToCell(Grid grid, UIElement element, int row, int column)
    {
      Grid.SetRow(element, row);
      Grid.SetColumn(element, column);
      grid.Children.Add(element);
    }

    private static void AddDocked(DockPanel panel, UIElement element, Dock dock)
    {
      DockPanel.SetDock(element, dock);
      panel.Children.Add(element);
    }

    /// <summary>
    /// The commands work on the last focused source, so selecting a tab focuses its pane.
    /// </summary>
    private void OnSourceTabChanged(object sender, SelectionChangedEventArgs e)
    {
      if (e.OriginalSource != sourceTabs)
        return;
      foreach (ReferenceMediator mediator in mediators)
      {
        if (mediator.Has<SourceTabPage>() && mediator.Get<SourceTabPage>() == sourceTabs.SelectedItem)
          new DelayedFocusSetter(mediator.Get<SourcePane>());
      }
    }

    #endregion

    #region Source views

    /// <summary>
    /// Builds the view of a newly opened source. The bracket checker must annotate before the
    /// bracket problems are shown, and the bracket-pair visitor needs the pane's caret, so it
    /// comes after the tab. The focus stays where it is, so that a new file's name stays editable
    /// in the tree; the callers that open a file for editing focus the pane themselves.
    /// </summary>
    internal ReferenceMediator SetupSourceView(Source source)
    {
      ReferenceMediator mediator = new ReferenceMediator();
      mediator.Set(this);
      mediator.Set(source);

      ErrorAnnotator errorAnnotator = new ErrorAnnotator();
      mediator.Set(errorAnnotator);
      ParantesProblemAnnotator parantesProblemAnnotator = new ParantesProblemAnnotator();
      mediator.Set(parantesProblemAnnotator);
      TokenVisitorAnnotators tokenVisitorAnnotators = new TokenVisitorAnnotators();
      tokenVisitorAnnotators.Add(new SyntaxAnnotatorVisitor());
      tokenVisitorAnnotators.Add(new BracketsAnnotatorVisitor(mediator));
      TokenAnnotators tokenAnnotators = new TokenAnnotators();
      tokenAnnotators.Add(new StructureAnnotator());
      tokenAnnotators.Add(tokenVisitorAnnotators);
      source.AddAnnotator(tokenAnnotators);
      source.AddAnnotator(parantesProblemAnnotator);
      source.AddAnnotator(errorAnnotator);

      SourceTabPage tab = new SourceTabPage(mediator);
      mediator.Get<TextDocumentScrollPane>().LineNumberPanel = new SourceLineNumberPanel(mediator);
      ServiceLocator.I.Get<SettingsService>().SettingsChanged += mediator.Get<SourcePane>().OnSettingsChanged;
      tokenVisitorAnnotators.Add(new BracketPairAnnotatorVisitor(mediator));

      mediators.Add(mediator);
      sourceTabs.Items.Add(tab);
      tab.Select();
      ServiceLocator.I.Get<ErrorMediatorService>().UpdateSourceView(source.Path);
      return mediator;
    }

    internal void RemoveMediator(ReferenceMediator mediator)
    {
      mediators.Remove(mediator);
      if (mediator.Has<SourcePane>())
        ServiceLocator.I.Get<SettingsService>().SettingsChanged -= mediator.Get<SourcePane>().OnSettingsChanged;
    }

    /// <summary>
    /// Null for a null source, as before any source has had the focus.
    /// </summary>
    internal ReferenceMediator FindSourceViewMediator(Source source)
    {
      if (source == null)
        return null;
      foreach (ReferenceMediator mediator in mediators)
      {
        if (mediator.Get<Source>() == source)
          return mediator;
      }
      return null;
    }

    /// <summary>
    /// Paths are compared without regard to case, as the error paths of a compilation may differ
    /// in case from the open file.
    /// </summary>
    internal ReferenceMediator FindSourceViewMediator(string path)
    {
      if (path == null)
        return null;
      foreach (ReferenceMediator mediator in mediators)
      {
        Source source = mediator.Get<Source>();
        if (source != null && string.Equals(source.Path, path, StringComparison.OrdinalIgnoreCase))
          return mediator;
      }
      return null;
    }

    /// <summary>
    /// The view whose pane has the keyboard focus; a menu may have taken the focus, so the view of
    /// the selected tab counts as focused when no pane has it.
    /// </summary>
    internal ReferenceMediator FindFocusedSourceViewMediator()
    {
      foreach (ReferenceMediator mediator in mediators)
      {
        if (mediator.Has<SourcePane>() && mediator.Get<SourcePane>().IsKeyboardFocusWithin)
          return mediator;
      }
      foreach (ReferenceMediator mediator in mediators)
      {
        if (mediator.Has<SourceTabPage>() && mediator.Get<SourceTabPage>().IsSelected)
          return mediator;
      }
      return null;
    }

    internal void DisableAllSourcePanes()
    {
      SetSourcePanesEnabled(false);
    }

    internal void EnableAllSourcePanes()
    {
      SetSourcePanesEnabled(true);
    }

    private void SetSourcePanesEnabled(bool enabled)
    {
      foreach (ReferenceMediator mediator in mediators)
      {
        if (mediator.Has<SourcePane>())
          mediator.Get<SourcePane>().IsEnabled = enabled;
      }
      Refresh();
    }

    /// <summary>
    /// Opens the file if needed, selects its tab and puts the caret at the location.
    /// </summary>
    internal void NavigateTo(string path, TextLocation location)
    {
      ReferenceMediator mediator = FindSourceViewMediator(path);
      if (mediator == null)
        mediator = ServiceLocator.I.Get<OpenedSourceFileService>().OpenSourceFile(path);
      if (mediator == null)
        return;
      mediator.Get<SourceTabPage>().Select();
      if (location != null)
        mediator.Get<SourcePane>().MoveCaretTo(mediator.Get<Source>().Clamp(location));
      new DelayedFocusSetter(mediator.Get<SourcePane>());
    }

    internal void NavigateTo(string path)
    {
      NavigateTo(path, null);
    }

    #endregion

    #region Bottom panels, status bar and commands

    internal ErrorList ErrorList
    {
      get { return errorList; }
    }

    internal ToggleButton PauseButton
    {
      get { return pauseButton; }
    }

    internal void ErrorsToFront()
    {
      errorsTab.IsSelected = true;
    }

    internal void ConsoleToFront()
    {
      consoleTab.IsSelected = true;
    }

    internal void SetStatusMessage(string message)
    {
      statusMessage.Text = message;
    }

    /// <summary>
    /// The execution state changes off the UI thread, which WPF does not notice by itself.
    /// </summary>
    internal void Refresh()
    {
      CommandManager.InvalidateRequerySuggested();
    }

    /// <summary>
    /// The pause button follows the program, also when it is paused from the menu.
    /// </summary>
    private void OnExecutionPaused(bool pause)
    {
      Dispatcher.BeginInvoke(new Action(() =>
      {
        pauseButton.IsChecked = pause;
        Refresh();
      }));
    }

    private void OnExecutionTerminated()
    {
      Dispatcher.BeginInvoke(new Action(() =>
      {
        pauseButton.IsChecked = false;
        Refresh();
      }));
    }

    #endregion

    #region IConsoleListener

    public void OnConsoleReset()
    {
      OnConsoleClear();
    }

    public void OnConsoleClear()
    {
      lock (consoleBuffer)
      {
        consoleBuffer.Clear();
        consoleCleared = true;
        ScheduleConsoleFlush();
      }
    }

    public void OnConsoleWrite(string text)
    {
      lock (consoleBuffer)
      {
        consoleBuffer.Append(text);
        ScheduleConsoleFlush();
      }
    }

    public void OnConsoleWriteLine()
    {
      OnConsoleWrite(Environment.NewLine);
    }

    /// <summary>
    /// Called under the buffer's lock. The writer never waits for the UI thread, so a program
    /// that is being stopped from the UI thread cannot deadlock on its own output.
    /// </summary>
    private void ScheduleConsoleFlush()
    {
      if (consoleFlushPending)
        return;
      consoleFlushPending = true;
      Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(FlushConsole));
    }

    private void FlushConsole()
    {
      string text;
      bool cleared;
      lock (consoleBuffer)
      {
        text = consoleBuffer.ToString();
        consoleBuffer.Clear();
        cleared = consoleCleared;
        consoleCleared = false;
        consoleFlushPending = false;
      }
      if (cleared)
        console.Clear();
      console.AppendText(text);
      console.ScrollToEnd();
    }

    #endregion

    #region Window placement and closing

    private void RestoreWindowPlacement()
    {
      SettingsService settings = ServiceLocator.I.Get<SettingsService>();
      Size size = settings.Get<Size>("WindowSize", new Size(800, 600));
      Point location = settings.Get<Point>("WindowLocation", new Point(20, 20));
      Width = size.Width;
      Height = size.Height;
      // A place saved on a screen that is gone is not used.
      if (location.X >= SystemParameters.VirtualScreenLeft && location.Y >= SystemParameters.VirtualScreenTop &&
          location.X < SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth - 50 &&
          location.Y < SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight - 50)
      {
        WindowStartupLocation = WindowStartupLocation.Manual;
        Left = location.X;
        Top = location.Y;
      }
      // A window saved minimized opens normal.
      if (settings.Get<WindowState>("WindowState", WindowState.Normal) == WindowState.Maximized)
        WindowState = WindowState.Maximized;
    }

    /// <summary>
    /// Offers to save every changed source, then saves the window's place and state.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)
    {
      base.OnClosing(e);
      if (e.Cancel)
        return;
      foreach (ReferenceMediator mediator in new List<ReferenceMediator>(mediators))
      {
        if (mediator.Has<PanelTabPage>())
          mediator.Get<PanelTabPage>().OnTabClosing();
      }

      SettingsService settings = ServiceLocator.I.Get<SettingsService>();
      Rect bounds = WindowState == WindowState.Normal ? new Rect(Left, Top, ActualWidth, ActualHeight) : RestoreBounds;
      if (!bounds.IsEmpty)
      {
        settings.Set("WindowSize", bounds.Size);
        settings.Set("WindowLocation", bounds.Location);
      }
      settings.Set("WindowState", WindowState == WindowState.Minimized ? WindowState.Normal : WindowState);
      settings.Set("FilesViewSelectedTab", projectsTab.IsSelected ? PROJECTS_TAB : FILES_TAB);
      settings.Save();
    }

    /// <summary>
    /// Ends the process as Exit does, since pixel and 3-D windows or their threads may still run.
    /// </summary>
    protected override void OnClosed(EventArgs e)
    {
      base.OnClosed(e);
      Environment.Exit(0);
    }

    #endregion

    public void Destruct()
    {
    }
  }
}
