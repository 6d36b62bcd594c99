/*
 * Finds the newest installed .NET Framework folder, writes generated C# source fragments into a
 * project tree beside the running assembly, builds it with msbuild, and runs the result as a child
 * process. The constructor calls CheckFramework, which sets the framework home and msbuild path
 * that Compile relies on. Execute starts the program and passes its redirected standard output
 * through OutputListener to an IConsoleListener. A background thread then raises Terminated when
 * that process exits, and StopExecution kills it while the state is Running.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Threading;
using Common.Services;
using System.Reflection;
using Common;

namespace CSharpProxy
{
	public enum CSharpExecuteState { Stopped, Running }
	
	public class CSharpService : IService
	{
		private bool frameworkAvailable;
		private string frameworkVersion;
		private string frameworkHome;
		private string msBuildPath;
		private CSharpExecuteState state;
		private Process executer;

		private CSharpService()
		{
			this.frameworkAvailable = this.CheckFramework();
			this.executer = null;
			this.state = CSharpExecuteState.Stopped;
		}

		public event SenderlessEventHandler Terminated;

		public CSharpExecuteState State
		{
			get { return this.state; }
		}

		public bool Available
		{
			get { return this.frameworkAvailable; }
		}

		public string Version
		{
			get { return this.frameworkVersion; }
		}

		/// <summary>
		/// Keeps only subfolders whose name is 'v' followed by a digit, sorts them as strings and
		/// takes the last one. If no folder matches, indexing the empty array throws, and the
		/// exception is swallowed so the result is false.
		/// </summary>
		public bool CheckFramework()
		{
			try
			{
				// The setting CSHARP_FRAMEWORK_PATH points the service at another framework folder.
				string frameworkMainPath = Environment.GetEnvironmentVariable( "CSHARP_FRAMEWORK_PATH" ) ?? "C:\\WINDOWS\\Microsoft.NET\\Framework";

				if ( Directory.Exists( frameworkMainPath ) )
				{
					// folders list
					string[] folders = Directory.GetDirectories( frameworkMainPath );

					// get only versions
					string[] versions;
					{
						List<string> versionsL = new List<string>();

						foreach ( string folder in folders )
						{
							string folderName = Path.GetFileName( folder );
							if ( folderName.Length >= 2 && folderName[ 0 ] == 'v' && Char.IsDigit( folderName[ 1 ] ) )
								versionsL.Add( folderName );
						}
						versions = versionsL.ToArray();
					}

					// find version

					Array.Sort( versions );
					// For folders "v2.0.50727" and "v4.0.30319", the last after sorting is
					// "v4.0.30319", so the version is "4.0.30319". Because the sort is by text,
					// not by number, "v10" would sort before "v2".
					this.frameworkVersion = versions[ versions.Length - 1 ].Substring( 1 );
					this.frameworkHome = frameworkMainPath + Path.DirectorySeparatorChar + versions[ versions.Length - 1 ];
					this.msBuildPath = this.frameworkHome + Path.DirectorySeparatorChar + "msbuild.exe";
					return true;
				}
			}
			catch
			{
			}

			return false;
		}

		/// <summary>
		/// Returns false without writing anything when no framework was found. Otherwise it
		/// overwrites the four generated source files, which the project build then picks up.
		/// Exceptions from writing those files are not caught here.
		/// </summary>
		public bool Compile( string programName, string globalDeclarations, string globalMethods, string globalStatements, string classes )
		{
			if (!this.frameworkAvailable)
				return false;

			string currDir = Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location );

			string projectPath = Path.Combine( currDir, "Data", "CSharp" );
			string sourcesPath = Path.Combine( projectPath, "src", "g" );
			if (!Directory.Exists(sourcesPath))
				Directory.CreateDirectory(sourcesPath);

			File.WriteAllText(sourcesPath + Path.DirectorySeparatorChar + "GlobalDeclarations.g.cs", globalDeclarations);
			File.WriteAllText(sourcesPath + Path.DirectorySeparatorChar + "GlobalMethods.g.cs", globalMethods);
			File.WriteAllText(sourcesPath + Path.DirectorySeparatorChar + "Main.g.cs", globalStatements);
			File.WriteAllText(sourcesPath + Path.DirectorySeparatorChar + "Classes.g.cs", classes);

			try
			{
				// Quotes are removed so the name cannot end the quoted MSBuild property early. A
				// null name becomes an empty AssemblyName, because concatenation turns null into
				// "".
				string safeProgramName = programName == null ? null : programName.Replace( "\"", "" );

				Process compiler = new Process();
				compiler.StartInfo.WorkingDirectory = this.frameworkHome;
				compiler.StartInfo.FileName = this.msBuildPath;
				compiler.StartInfo.Arguments = "\"" + Path.Combine( projectPath, "project.csproj" ) + "\"" + " /p:AssemblyName=\"" + safeProgramName + "\" /p:Configuration=Release ";
				compiler.StartInfo.CreateNoWindow = true;
				compiler.StartInfo.UseShellExecute = false;
				compiler.StartInfo.RedirectStandardOutput = true;
				compiler.StartInfo.RedirectStandardError = true;
				compiler.Start();

				// read log
				string[] log = compiler.StandardOutput.ReadToEnd().Split( new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries );
				// Both pipes are drained before WaitForExit. Standard error is read only to empty
				// it, and its text is discarded; only standard output goes to msbuild.log.
				compiler.StandardError.ReadToEnd();
				File.WriteAllLines( Path.Combine( projectPath, "msbuild.log" ), log );
				compiler.WaitForExit();

				bool succeeded = true;
				foreach ( string line in log )
				{
					// Success is judged only by the text: any output line containing " error "
					// marks the build as failed, whatever the exit code.
					if ( line.Contains( " error " ) )
					{
						succeeded = false;
						break;
					}
				}

				return succeeded;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Arguments come out as -ide, or as -ide -basepath "path" with any quotes stripped from
		/// the path. State becomes Running before Start, and any failure resets it to Stopped and
		/// returns false.
		/// </summary>
		public bool Execute( string workPath, string filename, string basePath, IConsoleListener consoleListener)
		{
			try
			{
				string execFilePath = workPath + Path.DirectorySeparatorChar + filename;

				// arguments

				ListBuilder argBuilder = new ListBuilder( " " );
				argBuilder.Add( "-ide" );
				if ( basePath != null )
				{
					argBuilder.Add( "-basepath" );
					argBuilder.Add( "\"" + basePath.Replace( "\"", "" ) + "\"" );
				}

				// start
				executer = new Process();
				executer.StartInfo.WorkingDirectory = workPath;
				executer.StartInfo.FileName = execFilePath;
				executer.StartInfo.Arguments = argBuilder.Text;
				executer.StartInfo.CreateNoWindow = true;
				executer.StartInfo.UseShellExecute = false;
				executer.StartInfo.StandardOutputEncoding = Encoding.UTF8;
				executer.StartInfo.RedirectStandardOutput = true;
				executer.OutputDataReceived += new OutputListener( consoleListener ).OnOutput;

				this.state = CSharpExecuteState.Running;
				executer.Start();
				executer.BeginOutputReadLine();

				// Waits on a separate thread so Execute returns at once; Terminated is raised on
				// this thread, not the caller's, and only while no later run has started.
				Process started = executer;
				new Thread( () =>
				{
					started.WaitForExit();
					if ( this.executer != started )
						return;
					this.state = CSharpExecuteState.Stopped;
					if ( this.Terminated != null )
						this.Terminated();
				} ).Start();

				return true;
			}
			catch
			{
				this.state = CSharpExecuteState.Stopped;
				return false;
			}
		}

		public void StopExecution()
		{
			// Killing the process ends the waiting thread's WaitForExit, so state reset and
			// Terminated come from there, not from here.
			if ( this.executer != null && this.state == CSharpExecuteState.Running )
				this.executer.Kill();
		}

		public void Destruct()
		{
			
		}

		private class OutputListener
		{
			private IConsoleListener consoleListener;

			internal OutputListener( IConsoleListener consoleListener )
			{
				this.consoleListener = consoleListener;
			}


			/// <summary>
			/// Each output line is expected as "[Instruction]arg". For example,
			/// "[Console.Write]hello" gives the instruction "Console.Write" and the arg "hello". A
			/// non-empty line without ']' makes Substring throw.
			/// </summary>
			internal void OnOutput( object sendingProcess, DataReceivedEventArgs output )
			{
				string outData = output.Data;

				if ( string.IsNullOrEmpty( outData ) )
					return;

				// extract instruction info
				string instruction = outData.Substring( 1, outData.IndexOf( "]" ) - 1 );
				string arg = outData.Substring( outData.IndexOf( "]" ) + 1 );

				// lexic
				switch ( instruction )
				{
					// Unrecognised instructions fall through the switch and are ignored.
					// Console.WriteLine takes no arg, so anything after its bracket is dropped.
					case "Console.Clear": consoleListener.OnConsoleClear(); break;
					case "Console.Write": consoleListener.OnConsoleWrite( arg ); break;
					case "Console.WriteLine": consoleListener.OnConsoleWriteLine(); break;
				}
			}
		}
	}
}
