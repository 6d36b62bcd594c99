/*
 * Keeps the list of open Source objects, so that each path is opened only once, and relays their
 * change, path and save events through its own events. Opening a path loads a new Source,
 * subscribes to it, and asks ApplicationWindow to build its view. Closing a source unsubscribes
 * from it and removes it from the list. Renamed and deleted files or directories are mapped onto
 * the open sources, and tabs of deleted files are closed. Path changes also update the last-open
 * file and the recent-files list in settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common;
using Common.Documents;
using Common.Documents.Tokens;
using Common.Gui.Tabs;
using Common.IO;
using Common.Services;
using Common.Settings;
using Interpreter.Sources;
using OpenTK;
using ProgrammingStudio.Gui;
using ProgrammingStudio.Gui.Sources;


namespace ProgrammingStudio.Sources {
  internal class OpenedSourceFileService : IService {
		/// <summary>
		/// Every Source made by NewSource, removed only in OnSourceClosed. Lookups compare Path by
		/// exact string equality.
		/// </summary>
		private List<Source> sources = new List<Source>();
		/// <summary>
		/// Reset to null when this source closes, so it never refers to a closed source.
		/// </summary>
		private Source lastFocusedSource;

		/// <summary>
		/// Triggered when a source is opened.
		/// </summary>
		internal event SourceEventHandler SourceOpened;

		/// <summary>
		/// Triggered when a source is closed.
		/// </summary>
		internal event SourceEventHandler SourceClosed;

		/// <summary>
		/// Triggered when a source is marked for deletion.
		/// </summary>
		internal event SourceEventHandler SourceDeleted;

		/// <summary>
		/// Triggered when the contents of the source changes.
		/// </summary>
		internal event SourceChangedEventHandler SourceChanged;

		/// <summary>
		/// Triggered when the path of a source changes.
		/// </summary>
		internal event PathChangedEventHandler SourcePathChanged;

		/// <summary>
		/// Triggered when the contents of the source changes.
		/// </summary>
		internal event TextChangedListener SourceDocumentChanged;

		/// <summary>
		/// Triggered when a source is saved.
		/// </summary>
		internal event SenderEventHandler SourceSaved;

		/// <summary>
		/// Private, so other code cannot construct this service with new.
		/// </summary>
		private OpenedSourceFileService() {
		}

		/// <summary>
		/// Opens a source file.
		/// </summary>
		/// <param name="path">The path to the source file.</param>
		internal ReferenceMediator OpenSourceFile(String path) {
			// Check if already opened.
			foreach (Source source in this.sources) {
				// An already open path returns its existing view mediator without reloading the
				// file or raising SourceOpened.
				if (source.Path == path) {
					return ServiceLocator.I.Get<ApplicationWindow>().FindSourceViewMediator(source);
				}
			}

			ReferenceMediator referenceMediator = null;
			// A path that does not exist returns null and adds nothing.
			if (File.Exists(path)) {
				Source source = this.LoadSourceFile(path);
				referenceMediator = ServiceLocator.I.Get<ApplicationWindow>().SetupSourceView(source);

				// Trigger event.
				if (this.SourceOpened != null) {
					this.SourceOpened(path);
				}
			}

			return referenceMediator;
		}

		/// <summary>
		/// Attempts to find an already opened source file.
		/// </summary>
		/// <param name="path">The path to the source file.</param>
		/// <returns>Returns the reference.</returns>
		internal ReferenceMediator GetSourceFile(String path) {
			// Check if already opened.
			foreach (Source source in this.sources) {
				if (source.Path == path) {
					return ServiceLocator.I.Get<ApplicationWindow>().FindSourceViewMediator(source);
				}
			}

			return null;
		}

		private Source LoadSourceFile(String path) {
			// The source is subscribed and added to the list before its contents are loaded.
			Source source = this.NewSource();
			source.LoadFromFile(path);
			return source;
		}

		/// <summary>
		/// Handlers attached here are detached again in OnSourceClosed.
		/// </summary>
		private Source NewSource() {
			Source source = new Source();
			source.Changed += OnSourceChanged;
			source.PathChanged += OnSourcePathChanged;
			source.Saved += OnSourceSaved;
			this.sources.Add(source);
			return source;
		}

		internal void SaveAll() {
			// Save all
			foreach (Source openSource in this.sources) {
				// Sources without a view mediator are skipped.
				ReferenceMediator openSourceMediator = ServiceLocator.I.Get<ApplicationWindow>().FindSourceViewMediator(openSource);
				if (openSourceMediator != null) {
					openSourceMediator.Get<SourcePane>().SaveToFile();
				}
			}
		}

		internal bool AnyUnsavedFiles() {
			foreach (Source openSource in this.sources) {
				ReferenceMediator openSourceMediator = ServiceLocator.I.Get<ApplicationWindow>().FindSourceViewMediator(openSource);
				// Untitled sources never count as unsaved, even if they were edited.
				if (openSourceMediator.Get<SourcePane>().CommandStack.HasChangedSinceLastSave() && openSource.HasFilename) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// For a renamed directory, every source under it gets the new prefix. For example, oldPath
		/// "/a" and newPath "/b" turn "/a/x.c" into "/b" + "/x.c". Any exception is swallowed and
		/// leaves the sources as updated so far.
		/// </summary>
		internal void OnRenamedPath(String oldPath, String newPath) {
			try {
				// Checks which kind of item now exists at newPath. If neither a file nor a
				// directory exists there, nothing changes.
				if (File.Exists(newPath)) {
					foreach (Source source in this.sources) {
						if (source.Path == oldPath) {
							source.Path = newPath;
							break;
						}
					}
				} else if (Directory.Exists(newPath)) {
					foreach (Source source in this.sources) {
						if (Files.SubPathOf(oldPath, source.Path)) {
							source.Path = newPath + source.Path.Substring(oldPath.Length);
						}
					}
				}
			} catch {}
		}

		internal void OnDeletedSource(String path) {
			// Loops over a copy, so changes made to this.sources during Close or the event cannot
			// break the enumeration. Only the first match is handled.
			foreach (Source source in new List<Source>(this.sources)) {
				if (source.Path == path) {
					ReferenceMediator sourcePageMediator = ServiceLocator.I.Get<ApplicationWindow>().FindSourceViewMediator(source);
					if (sourcePageMediator != null) {
						sourcePageMediator.Get<SourceTabPage>().SourceDisposed = true;
						sourcePageMediator.Get<SourceTabPage>().Close();
					}
					if (this.SourceDeleted != null) {
						this.SourceDeleted(source.Path);
					}
					break;
				}
			}
		}

		internal void OnDeletedDirectory(String path) {
			foreach (Source source in new List<Source>(this.sources)) {
				if (Files.SubPathOf(path, source.Path)) {
					this.OnDeletedSource(source.Path);
				}
			}
		}

		/// <summary>
		/// Sources not in the list are ignored, so SourceClosed is raised once per source.
		/// </summary>
		internal void OnSourceClosed(Source source) {
			if (this.sources.Contains(source)) {
				source.Changed -= OnSourceChanged;
				source.PathChanged -= OnSourcePathChanged;
				source.Saved -= OnSourceSaved;
				if (this.lastFocusedSource == source) {
					this.lastFocusedSource = null;
				}
				this.sources.Remove(source);

				// Trigger event.
				if (this.SourceClosed != null) {
					this.SourceClosed(source.Path);
				}
			}
		}

		public Source LastFocusedSource {
			get {
				return this.lastFocusedSource;
			}
		}

		internal void OnSourceFocused(Source source) {
			this.lastFocusedSource = source;
		}

		private void OnSourceSaved(object sender) {
			if (this.SourceSaved != null) {
				this.SourceSaved(sender);
			}
		}

		private void OnSourcePathChanged(String oldPath, String newPath) {
			// A null new path is ignored entirely: settings stay unchanged and no event is raised.
			if (newPath != null) {
				ServiceLocator.I.Get<SettingsService>().Set("LastOpenFile", newPath);

				System.Collections.Specialized.StringCollection resentFiles = ServiceLocator.I.Get<SettingsService>().Get<System.Collections.Specialized.StringCollection>("ResentFiles");

				if (resentFiles == null) {
					resentFiles = new System.Collections.Specialized.StringCollection();
					ServiceLocator.I.Get<SettingsService>().Set("ResentFiles", resentFiles);
				}

				// A renamed entry takes the front place, without the trim to 10 entries. Otherwise
				// newPath moves to the front unless it is already first. For example, [x, y] with
				// new path y becomes [y, x] and is saved, while [y, x] is left unsaved.
				if (resentFiles.Contains(oldPath)) {
					resentFiles.Remove(oldPath);
					resentFiles.Insert(0, newPath);
					ServiceLocator.I.Get<SettingsService>().Save();
				} else {
					if (resentFiles.Count == 0 || resentFiles[0] != newPath) {
						if (resentFiles.Contains(newPath)) {
							resentFiles.Remove(newPath);
						}
						resentFiles.Insert(0, newPath);
						while (resentFiles.Count > 10) {
							resentFiles.RemoveAt(resentFiles.Count - 1);
						}
						ServiceLocator.I.Get<SettingsService>().Save();
					}
				}

				// Trigger event.
				if (this.SourcePathChanged != null) {
					this.SourcePathChanged(oldPath, newPath);
				}
			}
		}

		/// <summary>
		/// Raises the document-level event first, then the path-level one.
		/// </summary>
		private void OnSourceChanged(TextDocument document, ITextChangedEvent e) {
			if (this.SourceDocumentChanged != null) {
				this.SourceDocumentChanged(document, e);
			}

			// Trigger event.
			if (this.SourceChanged != null) {
				this.SourceChanged(document.Path, e);
			}
		}

		#region IService Members

		/// <summary>
		/// Does nothing; handlers are only detached per source in OnSourceClosed.
		/// </summary>
		public void Destruct() {
		} 

		#endregion
	}
}
