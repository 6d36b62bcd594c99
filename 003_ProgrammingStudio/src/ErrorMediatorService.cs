/*
 * Routes compilation, runtime and bracket-check results into the editor views. One SourceFileInfo
 * per path holds that file's events. FindOrCreateInfo creates these on demand, and they are
 * renamed when the single-file or project services report a path change. CompilationCompleted
 * refreshes the error list and rebuilds each compiled file's events. UpdateSourceView then pushes
 * those events to the view's ErrorAnnotator, re-annotates the source and redraws the error points
 * on the navigate bar. Files with no open view are skipped, but their events stay stored.
 */
using System.Collections.Generic;
using Common;
using Common.Documents;
using Common.Documents.Tokens;
using Common.Gui.Documents;
using Common.IO;
using Common.Services;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Execution;
using ProgrammingStudio.Annotations;
using ProgrammingStudio.Gui.Sources;
using ProgrammingStudio.Sources;
using ProgrammingStudio.Sources.Projects;
using ProgrammingStudio.Sources.SingleFiles;

namespace ProgrammingStudio
{
  internal class ErrorMediatorService : IService
  {
    private List<SourceFileInfo> sourceFileInfos;
    private SourceNavigateBar.INavigateTag errorTag;
    /// <summary>
    /// Kept apart from errorTag despite the same NavigateType, so clearing error points leaves
    /// bracket points in place and vice versa.
    /// </summary>
    private SourceNavigateBar.INavigateTag parantesProblemTag;

    private ErrorMediatorService()
    {
      // Both services' path changes are forwarded so stored paths follow renames and moves.
      ServiceLocator.I.Get<SingleFileService>().PathChanged += OnPathChanged;
      ServiceLocator.I.Get<ProjectsService>().PathChanged += OnPathChanged;
      errorTag = SourceNavigateBar.CreateNavigateTag(SourceNavigateBar.NavigateType.Error);
      parantesProblemTag = SourceNavigateBar.CreateNavigateTag(SourceNavigateBar.NavigateType.Error);
      sourceFileInfos = new List<SourceFileInfo>();
    }

    private void OnPathChanged(string oldPath, string newPath)
    {
      foreach (SourceFileInfo sourceFileInfo in sourceFileInfos)
        sourceFileInfo.OnPathChanged(oldPath, newPath);
    }

    internal void CompilationCompleted(
      CContext context,
      Process process)
    {
      UpdateErrorList(context);
      // Only files in this process's SourceTexts get their events reset; stored events for other
      // paths are left as they were.
      foreach (string key in process.SourceTexts.Keys)
      {
        SourceFileInfo sourceFileInfo = FindOrCreateInfo(key);
        sourceFileInfo.Events.Clear();
        foreach (Event evt in context.Events)
        {
          // Path matching ignores case through HasPath; events without a path reach only the error
          // list.
          if (evt.HasPath() && sourceFileInfo.HasPath(evt.TextInterval.Path))
            sourceFileInfo.Events.Add(evt);
        }
        UpdateSourceView(key);
      }
    }

    internal void UpdateErrorList(CContext context)
    {
      ServiceLocator.I.Get<ApplicationWindow>().ErrorList.ShowCompilationEvents(context.Events);
    }

    private SourceFileInfo FindOrCreateInfo(string path)
    {
      foreach (SourceFileInfo sourceFileInfo in sourceFileInfos)
      {
        if (sourceFileInfo.HasPath(path))
          return sourceFileInfo;
      }
      SourceFileInfo newSourceFileInfo = new SourceFileInfo(path);
      sourceFileInfos.Add(newSourceFileInfo);
      return newSourceFileInfo;
    }

    internal void UpdateSourceView(string path)
    {
      SourceFileInfo sourceFileInfo = FindOrCreateInfo(path);
      ApplicationWindow applicationWindow = ServiceLocator.I.Get<ApplicationWindow>();
      ReferenceMediator viewMediator = applicationWindow.FindSourceViewMediator(path);
      // No open view for the path: nothing is drawn, but the events stay stored for a later call.
      if (viewMediator == null)
        return;
      // The annotator gets the events before UpdateAnnotation so the fresh annotation pass
      // includes them.
      viewMediator.Get<ErrorAnnotator>().ShowErrors(sourceFileInfo.Events);
      viewMediator.Get<Interpreter.Sources.Source>().UpdateAnnotation();
      viewMediator.Get<SourceNavigateBar>().ClearTag(errorTag);
      foreach (Event evt in sourceFileInfo.Events)
      {
        // Other event kinds are annotated but get no navigate-bar point.
        if (evt is Error)
          viewMediator.Get<SourceNavigateBar>().AddPoint(evt.TextInterval.Start, evt.GetMessage(), errorTag);
      }
    }

    /// <summary>
    /// Clears only the views; stored Events lists remain, so a later UpdateSourceView for a path
    /// shows them again.
    /// </summary>
    internal void ClearAllErrors()
    {
      ApplicationWindow applicationWindow = ServiceLocator.I.Get<ApplicationWindow>();
      foreach (SourceFileInfo sourceFileInfo in sourceFileInfos)
      {
        ReferenceMediator viewMediator = applicationWindow.FindSourceViewMediator(sourceFileInfo.Path);
        if (viewMediator != null)
        {
          viewMediator.Get<ErrorAnnotator>().ClearErrors();
          viewMediator.Get<Interpreter.Sources.Source>().UpdateAnnotation();
          viewMediator.Get<SourceNavigateBar>().ClearTag(errorTag);
        }
      }
    }

    internal void ClearRuntimeErrors(Process process)
    {
      ApplicationWindow applicationWindow = ServiceLocator.I.Get<ApplicationWindow>();
      foreach (string key in process.SourceTexts.Keys)
      {
        // Unlike ClearAllErrors, this also empties the stored events for each file of the process.
        FindOrCreateInfo(key).Events.Clear();
        ReferenceMediator viewMediator = applicationWindow.FindSourceViewMediator(key);
        if (viewMediator != null)
        {
          viewMediator.Get<ErrorAnnotator>().ClearErrors();
          viewMediator.Get<Interpreter.Sources.Source>().UpdateAnnotation();
          viewMediator.Get<SourceNavigateBar>().ClearTag(errorTag);
        }
      }
    }

    /// <summary>
    /// The error always goes to the error list. When it has a path, it replaces every stored event
    /// for that file, so earlier compilation events vanish from that file's view.
    /// </summary>
    internal void RuntimeError(Error error)
    {
      ApplicationWindow applicationWindow = ServiceLocator.I.Get<ApplicationWindow>();
      applicationWindow.ErrorList.ShowRuntimeError(error);
      if (!error.HasPath())
        return;
      string path = error.TextInterval.Path;
      SourceFileInfo sourceFileInfo = FindOrCreateInfo(path);
      sourceFileInfo.Events.Clear();
      sourceFileInfo.Events.Add(error);
      UpdateSourceView(path);
    }

    internal void ParantesCheckCompleted(
      ReferenceMediator mediator,
      List<Token> problems)
    {
      mediator.Get<ParantesProblemAnnotator>().ShowProblems(problems);
      // The pane flag is set whenever at least one problem is reported and cleared for an empty
      // list.
      mediator.Get<TextDocumentPane>().HasBracketProblem = problems.Count > 0;
      mediator.Get<SourceNavigateBar>().ClearTag(parantesProblemTag);
      // Every problem point shares one localized message, looked up by "error-messages.Error."
      // plus the ErrorId name.
      string message = Common.Languages.LanguageBase.I[string.Concat("error-messages.Error.", ErrorId.MissingSpecifiedBracket)];
      foreach (Token problem in problems)
        mediator.Get<SourceNavigateBar>().AddPoint(problem.SourceInterval.Start, message, parantesProblemTag);
    }

    public void Destruct()
    {
    }

    private class SourceFileInfo
    {
      private string path;
      private List<Event> events;

      internal SourceFileInfo(string path)
      {
        this.path = path;
        events = new List<Event>();
      }

      internal List<Event> Events
      {
        get
        {
          return events;
        }
      }

      internal string Path
      {
        get
        {
          return path;
        }
      }

      /// <summary>
      /// Case-insensitive, so "C:\A.x" matches "c:\a.X".
      /// </summary>
      internal bool HasPath(string path)
      {
        return this.path.ToLower() == path.ToLower();
      }

      /// <summary>
      /// When SubPathOf accepts the pair, the part after oldPath's length is kept: oldPath "C:\p",
      /// path "C:\p\src\a.x", newPath "D:\q" gives "D:\q\src\a.x". Otherwise the path changes only
      /// when it equals oldPath.
      /// </summary>
      internal void OnPathChanged(string oldPath, string newPath)
      {
        if (Files.SubPathOf(oldPath, path))
          path = newPath + path.Substring(oldPath.Length);
        else
        {
          if (!Files.PathEquals(oldPath, path))
            return;
          path = newPath;
        }
      }
    }
  }
}
