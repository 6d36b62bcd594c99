/*
 * Builds a runnable program from the focused source, as the shared base of commands that compile
 * before they act. Compile gathers the sources that belong with the focused file into one
 * compilation context and one process. It compiles the user library first, if that file exists,
 * and then either the single focused file or every text file in the focused file's project folder.
 * The process is returned only when the context reports no errors. CompileCSharp builds on that
 * result by translating the process into C# text for the C# service to compile.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Common;
using Common.Commands;
using Common.Documents;
using Common.Gui.Documents;
using Common.Languages;
using Interpreter.Sources;
using ProgrammingStudio.Gui.V3Panels;
using Interpreter.Compilation;
using Common.Gui;
using Common.Services;
using ProgrammingStudio.Sources;
using ProgrammingStudio.Gui.Sources;
using Interpreter.Execution;
using Interpreter;

namespace ProgrammingStudio.Commands
{
	abstract class AbstractCompilingCmd : AbstractCommand
	{
		private CompilationService compiler;

		internal AbstractCompilingCmd(UIElement element)
			: base(element)
		{
			this.compiler = new CompilationService();
		}

		/// <summary>
		/// Enabled only when the last focused source has a view holding a Source and both the
		/// interpreter and the C# runner are Stopped, so a new compile never overlaps a running
		/// program.
		/// </summary>
		protected override bool CanExecuteHook()
		{
			ReferenceMediator med = ServiceLocator.I.Get<ApplicationWindow>().FindSourceViewMediator(
				ServiceLocator.I.Get<OpenedSourceFileService>().LastFocusedSource);
			return med != null && med.Has<Source>() && 
				ServiceLocator.I.Get<ExecutionService>().State == Interpreter.Execution.ExecuteState.Stopped &&
				ServiceLocator.I.Get<CSharpProxy.CSharpService>().State == CSharpProxy.CSharpExecuteState.Stopped;
		}

		protected Process Compile()
		{
			ApplicationWindow window = ServiceLocator.I.Get<ApplicationWindow>();
			Source source = ServiceLocator.I.Get<ProgrammingStudio.Sources.OpenedSourceFileService>().LastFocusedSource;
			ReferenceMediator mediator = window.FindSourceViewMediator(source);

			CContext context = new CContext();
			// StartCompilation can return null; then whatever it recorded in the context goes to
			// the error list and nothing else is compiled.
			Process process = this.compiler.StartCompilation(context);
			if (process == null)
			{
				// Update error list
				ServiceLocator.I.Get<ErrorMediatorService>().UpdateErrorList(context);
				return null;
			}

			// Special knowledge: userlib.txt is in the base directory of service
			string userLibPath = System.IO.Path.Combine(ServiceLocator.I.Get<Sources.SingleFiles.SingleFileService>().BaseDirectory, "userlib.txt");
			if (System.IO.File.Exists(userLibPath))
			{
				ReferenceMediator userLibMed = ServiceLocator.I.Get<Sources.OpenedSourceFileService>().GetSourceFile(userLibPath);

				// One context is shared by all files, so the source path and the globals and
				// classes flags are set again before each file is compiled.
				context.CurrentSourcePath = userLibPath;
				context.Settings.AcceptGlobals = true;
				context.Settings.AcceptClasses = true;
				if (userLibMed != null)
				{
					// Use text from window if already open
					this.compiler.CompileFromText(context, process, userLibMed.Get<Source>().TextSource);
				}
				else
				{
					// Load from file
					this.compiler.CompileFromFile(context, process, userLibPath);
				}
			}
			
			// Single files and project files are told apart by which service owns the path; a path
			// owned by neither leaves only the user library compiled.
			if (ServiceLocator.I.Get<ProgrammingStudio.Sources.SingleFiles.SingleFileService>().
				PathBelongsToService(mediator.Get<Source>().Path))
			{
				context.CurrentSourcePath = mediator.Get<Source>().Path;
				context.Settings.AcceptGlobals = true;
				context.Settings.AcceptClasses = true;

				// Check if document has bracket problem => report problem
				ReferenceMediator med = ServiceLocator.I.Get<Sources.OpenedSourceFileService>().GetSourceFile(mediator.Get<Source>().Path);
				// A file with unbalanced brackets is not compiled; instead a BracketProblem error
				// naming the file goes into the same context that is later handed to the error
				// service.
				if (med.Get<TextDocumentPane>().HasBracketProblem)
				{
					Interpreter.Compilation.Events.Error error = new Interpreter.Compilation.Events.Error(
						Interpreter.Compilation.Events.ErrorId.BracketProblem, 
						new TextFileInterval(context.CurrentSourcePath, null));
					error.AddDetail(System.IO.Path.GetFileName(context.CurrentSourcePath));
					context.AddEvent(error);
				}
				else
				{
					// Storing the text under its path in SourceTexts keeps the exact text that was
					// compiled, including unsaved edits from the editor.
					process.SourceTexts[mediator.Get<Source>().Path] = med.Get<Source>().TextSource;
					this.compiler.CompileFromText(context, process, mediator.Get<Source>().TextSource);
				}
			}
			else if (ServiceLocator.I.Get<ProgrammingStudio.Sources.Projects.ProjectsService>().
				PathBelongsToService(mediator.Get<Source>().Path))
			{
				string directory = System.IO.Path.GetDirectoryName(mediator.Get<Source>().Path);
				string[] files = null;
				try
				{
					files = System.IO.Directory.GetFiles(directory, "*.txt");
				}
				catch
				{
					System.Windows.MessageBox.Show(
						string.Format(LanguageBase.I["dialog.error-could-not-access-project-directory.text"], directory),
						LanguageBase.I["dialog.error-could-not-access-project-directory.title"]);
					// An unreadable folder ends the command after the message box, before
					// EndCompilation is reached.
					return null;
				}
				foreach (string path in files)
				{
					context.CurrentSourcePath = path;
					// Main.txt may hold global code but no classes; every other file may hold
					// classes but no globals. For a folder with Main.txt and Shape.txt, Shape.txt
					// is compiled with AcceptGlobals false and AcceptClasses true.
					if (System.IO.Path.GetFileName(path) == "Main.txt")
					{
						context.Settings.AcceptGlobals = true;
						context.Settings.AcceptClasses = false;
					}
					else
					{
						context.Settings.AcceptGlobals = false;
						context.Settings.AcceptClasses = true;
					}

					ReferenceMediator med = ServiceLocator.I.Get<Sources.OpenedSourceFileService>().GetSourceFile(path);
					// Files open in an editor are compiled from the editor text so unsaved changes
					// count; closed files are read from disk.
					if (med != null)
					{
						if (med.Get<TextDocumentPane>().HasBracketProblem)
						{
							Interpreter.Compilation.Events.Error error = new Interpreter.Compilation.Events.Error(
								Interpreter.Compilation.Events.ErrorId.BracketProblem, 
								new TextFileInterval(context.CurrentSourcePath, null));
							error.AddDetail(System.IO.Path.GetFileName(context.CurrentSourcePath));
							context.AddEvent(error);
						}
						else
						{
							process.SourceTexts[path] = med.Get<Source>().TextSource;
							this.compiler.CompileFromText(context, process, med.Get<Source>().TextSource);
						}
					}
					else
					{
						process.SourceTexts[path] = System.IO.File.ReadAllText(path);
						this.compiler.CompileFromFile(context, process, path);
					}
				}
			}

			// Set program base path
			process.ProgramBasePath = System.IO.Path.GetDirectoryName(mediator.Get<Source>().Path);

			this.compiler.EndCompilation(context, process);

			ServiceLocator.I.Get<ErrorMediatorService>().CompilationCompleted(context, process);

			if (!context.ErrorsFound)
			{
				return process;
			}
			return null;
		}

		protected bool CompileCSharp()
		{
			Process process = Compile();
			if (process != null)
			{
				Interpreter.CSharp.CSContext context = new Interpreter.CSharp.CSContext(process);
				// All four parts are generated inside one global scope, entered here and left
				// after the last part.
				context.Scopes.EnterGlobalScope();

				// ClearSource before each part makes each string hold only that part:
				// declarations, methods, statements, then classes.
				context.ClearSource();
				process.ToSourceGlobalDeclarations(context);
				string globalDeclaration = context.ToString();

				context.ClearSource();
				process.ToSourceGlobalMethods(context);
				string globalMethods = context.ToString();

				context.ClearSource();
				process.ToSourceGlobalStatements(context);
				string globalStatements = context.ToString();

				context.ClearSource();
				process.ToSourceClasses(context);
				string classes = context.ToString();

				context.Scopes.ExitGlobalScope();

				string name = "Program";
				name = name.Replace(" ", "");

				return ServiceLocator.I.Get<CSharpProxy.CSharpService>().Compile(
					name, globalDeclaration, globalMethods, globalStatements, classes);
			}
			return false;
		}
	}
}
