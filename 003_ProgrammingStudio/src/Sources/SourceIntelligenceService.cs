using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using Common;
using Common.Documents;
using Common.Services;

using Interpreter.Compilation;
using Interpreter.Execution;

using ProgrammingStudio.Sources.Projects;
using ProgrammingStudio.Sources.SingleFiles;

namespace ProgrammingStudio.Sources
{
	/// <summary>
	/// The source intelligence service is responsible for keeping the compilation intelligence up to date on a thread in the background.
	/// </summary>
	class SourceIntelligenceService: IService
	{
		/// <summary>
		/// This list is guarded by locking it, but activeProjects has no lock and is used only from
		/// the worker thread.
		/// </summary>
		private List<ActiveSingleFile> activeSingleFiles;	// A list of all the currently active single files and their intelligent counterparts.
		private List<ActiveProject> activeProjects;	// A list of all the currently active projects and their intelligent counterparts.
		private Queue<string> updateQueue;			// A queue of all updates that is to be compiled.
		CompilationService compiler;

		/// <summary>
		/// Construct a new source intelligence service.
		/// </summary>
		private SourceIntelligenceService()
		{
			activeSingleFiles = new List<ActiveSingleFile>();
			activeProjects = new List<ActiveProject>();
			updateQueue = new Queue<string>();
			compiler = new CompilationService();

			ServiceLocator.I.Get<OpenedSourceFileService>().SourceOpened += OnSourceOpened;
			ServiceLocator.I.Get<OpenedSourceFileService>().SourceChanged += OnSourceChanged;
			ServiceLocator.I.Get<OpenedSourceFileService>().SourceClosed += OnSourceClosed;
			ServiceLocator.I.Get<OpenedSourceFileService>().SourceDeleted += OnSourceDeleted;
			ServiceLocator.I.Get<OpenedSourceFileService>().SourcePathChanged += OnSourcePathChanged;

			// A single low-priority background thread consumes updateQueue, so it does not keep
			// the process alive on exit.
			new Thread(new ThreadStart(Run)) { IsBackground = true, Priority = ThreadPriority.Lowest }.Start();
		}

		/// <summary>
		/// Add a new path to the update queue.
		/// </summary>
		/// <param name="newPath">The new path to add.</param>
		private void AddToUpdateQueue(string newPath)
		{
			// The queue also works as the monitor that Run waits on, so both enqueueing and
			// pulsing must happen under this lock.
			lock (updateQueue)
			{
				// Is the path already waiting to be updated.
				foreach (string path in updateQueue)
				{
					// A path that is already queued is not added again, so a burst of edits to one
					// file still causes only one pending update.
					if (path == newPath) return;
				}

				// No, so add it to the queue.
				updateQueue.Enqueue(newPath);
				Monitor.Pulse(updateQueue);
			}
		}

		/// <summary>
		/// Add the path to the queue of paths to update.
		/// </summary>
		/// <param name="path">The path of the source code that was opened.</param>
		private void OnSourceOpened(string path)
		{
			this.AddToUpdateQueue(path);
		}

		/// <summary>
		/// Add the path to the queue of paths to update.
		/// </summary>
		/// <param name="path">The path of the source code that changed.</param>
		/// <param name="e">The changed event.</param>
		private void OnSourceChanged(string path, ITextChangedEvent e)
		{
			// Only text-changing events queue an update, and every other event type is ignored.
			if (e is TextUpdatedEvent || e is TextDeletedEvent || e is TextInsertedEvent || e is TextIndentedEvent)
			{
				this.AddToUpdateQueue(path);
			}
		}

		/// <summary>
		/// Ignore closing source.
		/// </summary>
		/// <param name="path">The path of the source code that was closed.</param>
		private void OnSourceClosed(string path)
		{
		}

		/// <summary>
		/// Ignore deleting source.
		/// </summary>
		/// <param name="path">The path of the source code that was deleted.</param>
		private void OnSourceDeleted(string path)
		{
		}

		/// <summary>
		/// Ignore path changing.
		/// </summary>
		/// <param name="newPath">The new path of the source code.</param>
		/// <param name="oldPath">The old path of the source code.</param>
		private void OnSourcePathChanged(string oldPath, string newPath)
		{
		}

		/// <summary>
		/// Thread for the intelligence service, which keeps the intelligence up to date.
		/// </summary>
		private void Run()
		{
			while (true)
			{
				string path = null;
				lock (updateQueue)
				{
					// This loop re-checks the queue after each wake-up, because Wait can return
					// when the queue is still empty.
					while (path == null)
					{
						if (updateQueue.Count > 0)
						{
							path = updateQueue.Dequeue();
						}
						else
						{
							Monitor.Wait(updateQueue);
						}
					}
				}

				// The document is read outside the lock, so event handlers can keep queueing paths
				// while an update is handled.
				TextDocument document = ServiceLocator.I.Get<OpenedSourceFileService>().GetSourceFile(path).Get<TextDocument>();

				if (document != null)
				{
					// The version is taken once, so a later edit queues a new update rather than
					// changing this one.
					long version = document.EditVersion;

					if (ServiceLocator.I.Get<SingleFileService>().PathBelongsToService(path))
					{
						HandleSingleFileUpdate(path, version);
					}

					else if (ServiceLocator.I.Get<ProjectsService>().PathBelongsToService(path))
					{
						HandleProjectFileUpdate(path, version);
					}
				}
			}
		}

		/// <summary>
		/// Handle the update of the single file.
		/// </summary>
		/// <param name="path">Part of the active files to update.</param>
		private void HandleSingleFileUpdate(string path, long version)
		{
			ActiveSingleFile updateActive = null;

			lock (activeSingleFiles)
			{
				foreach (ActiveSingleFile activeFile in activeSingleFiles)
				{
					if (activeFile.Intelligence.Path.EqualsIgnoreCase(path))
					{
						// Only a newer edit version causes an update, and a version equal to or
						// lower than the stored one returns without doing anything.
						if (version > activeFile.Intelligence.Version)
						{
							updateActive = activeFile;
							break;
						}

						else
						{
							return;
						}
					}
				}

				if (updateActive == null)
				{
					// A file that is not tracked yet gets a new entry with Version -1, so any edit
					// version of 0 or more counts as newer.
					updateActive = new ActiveSingleFile();
					updateActive.Intelligence.Path = path;
				}
			}

			lock (activeSingleFiles)
			{
				if (!activeSingleFiles.Contains(updateActive)) activeSingleFiles.Add(updateActive);
			}

			Debugging.I.WriteLine("Handling single file [" + version + "]: " + path);
		}

		/// <summary>
		/// Compiles the intelligence for the given single source code.
		/// </summary>
		/// <param name="currentIntelligence">The intelligence as it is now, which will act as the old intelligence in the intelligence compilation.</param>
		/// <returns>The updated version of the intelligence.</returns>
		private SourceIntelligence CompileSingleFile(SourceIntelligence currentIntelligence)
		{
			// Make a copy of the old intelligence.
			SourceIntelligence intelligence = new SourceIntelligence(currentIntelligence);
			TextDocument document = ServiceLocator.I.Get<OpenedSourceFileService>().GetSourceFile(currentIntelligence.Path).Get<TextDocument>();

			intelligence.Version = document.EditVersion;

			string text = document.TextSource;
			CContext context = new CContext();

			Process process = compiler.StartCompilation(context);

			compiler.CompileFromText(context, process, text);
			compiler.EndCompilation(context, process);

			return intelligence;
		}

		/// <summary>
		/// Handle the update of the project file.
		/// </summary>
		/// <param name="path">Part of the project files to update.</param>
		private void HandleProjectFileUpdate(string path, long version)
		{
			ActiveProject updateActive = null;

			foreach (ActiveProject activeProject in activeProjects)
			{
				if (activeProject.ContainsPath(path)) { updateActive = activeProject; break; }
			}

			if (updateActive == null)
			{
				updateActive = new ActiveProject();
				activeProjects.Add(updateActive);
			}

			SourceIntelligence updateIntelligence = null;

			foreach (SourceIntelligence singleIntelligence in updateActive.Intelligence)
			{
				if (singleIntelligence.Path.EqualsIgnoreCase(path))
				{
					// Version 0 against a precompiled entry, whose version is -1, only records the
					// version and returns early.
					if (version == 0 && singleIntelligence.PreCompiled)
					{
						singleIntelligence.Version = version;
						return;
					}

					else if (version > singleIntelligence.Version)
					{
						updateIntelligence = singleIntelligence;
						break;
					}

					else { return; }
				}
			}

			if (updateIntelligence == null)
			{
				updateIntelligence = new SourceIntelligence();
				updateIntelligence.Path = path;
				updateActive.Add(updateIntelligence);
			}

			updateIntelligence.Version = version;

			Debugging.I.WriteLine("Handling project file [" + version + "]: " + path);
		}

		/// <summary>
		/// An active single file being tracked with intelligence.
		/// </summary>
		private class ActiveSingleFile
		{
			private SourceIntelligence source;		// The currently intelligent source code.

			/// <summary>
			/// Construct a new active single file and its intelligence.
			/// </summary>
			internal ActiveSingleFile()
			{
				this.source = new SourceIntelligence();
			}

			/// <summary>
			/// Gets the intelligence of the source code.
			/// </summary>
			internal SourceIntelligence Intelligence
			{
				get { return source; }
			}
		}

		/// <summary>
		/// An active project being tracked with intelligence.
		/// </summary>
		private class ActiveProject
		{
			private List<SourceIntelligence> sources;	// The sources currently compiled.
			private string projectPath;					// The path of the project.

			/// <summary>
			/// Construct a new active project.
			/// </summary>
			internal ActiveProject()
			{
				sources = new List<SourceIntelligence>();
				projectPath = null;
			}

			/// <summary>
			/// Check if the given path belongs to the intelligent project.
			/// </summary>
			/// <param name="path">The path to check.</param>
			/// <returns>True if the path belongs to this project, otherwise false.</returns>
			internal bool ContainsPath(string path)
			{
				// A project is identified by its directory, so every file in the same folder maps
				// to the same ActiveProject.
				return projectPath == Path.GetDirectoryName(path);
			}

			/// <summary>
			/// Add a new intelligent source that this project has to track.
			/// </summary>
			/// <param name="source">The intelligent source to track.</param>
			internal void Add(SourceIntelligence source)
			{
				if (projectPath == null)
				{
					// The first source added fixes the project directory, and later sources do not
					// change it.
					projectPath = Path.GetDirectoryName(source.Path);
				}

				sources.Add(source);
			}

			/// <summary>
			/// Gets a reference to the intelligent sources for this project.
			/// </summary>
			internal List<SourceIntelligence> Intelligence
			{
				get { return sources; }
			}
		}

		/// <summary>
		/// An intelligent source represents the compiled intelligence of a single source.
		/// </summary>
		private class SourceIntelligence
		{
			public string Path { get; set; }			// Path pointing to the source code, which the intelligence is based upon.
			public long Version { get; set; }			// The version of the source that the intelligence was based upon.

			/// <summary>
			/// Construct a new source intelligence.
			/// </summary>
			internal SourceIntelligence()
			{
				Path = null;
				// -1 marks intelligence that has not yet been built from any edit version.
				Version = -1;
			}

			/// <summary>
			/// Construct a copy of an existing other SourceIntelligence.
			/// </summary>
			/// <param name="other">The source intelligence to copy.</param>
			internal SourceIntelligence(SourceIntelligence other)
			{
				Path = other.Path;
				Version = other.Version;
			}

			/// <summary>
			/// Checks if this SourceIntelligence is pre-compiled, i.e. has version number -1.
			/// </summary>
			internal bool PreCompiled
			{
				get { return Version == -1; }
			}
		}

		public void Destruct()
		{
		}
	}
}
