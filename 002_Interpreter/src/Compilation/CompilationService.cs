/*
 * Drives a compile in three stages. StartCompilation clears the resolver, defines the built-in
 * array class from inline source, and parses the standard library into the context's Process.
 * CompileFromFile, CompileFromText and CompileFromTokens then parse user sources into that
 * process, and EndCompilation resolves all references before running the checks. Failures are
 * recorded as Error events on the context and are not rethrown. Every public entry point sets the
 * invariant culture, so number text parses and prints the same on any machine.
 */
namespace Interpreter.Compilation
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Threading;

	using Common;
	using Common.Reporting;
	using Common.Documents;
	using Common.Services;

	using Compilation.Events;

	using Execution;
	using Objects;
	using Parsing;
	using Tokens;
	using Sources;

	public class CompilationService
	{
		public CompilationService()
		{
		}

		public Interpreter.Execution.Process StartCompilation( CContext context )
		{
			// With the invariant culture, a literal such as 1.5 reads the same whatever the
			// machine's locale.
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

			context.ResolverBase.Clear();
			
			LoadArrayAsClass( context );
			
			try
			{
				// When there is no library iterator, this records an error and returns null; an
				// exception during loading is recorded instead, but the process is still returned.
				if( !LoadStandardLibrary( context ) )
				{
					context.AddEvent( new Error( ErrorId.CouldNotLoadStandardLibrary ) );
					return null;
				}
			}
			catch( Exception e )
			{
				var error = new Error( ErrorId.NotSpecified );
				error.Exception = e;
				context.AddEvent( error );
			}

			return context.Process;
		}

		private void LoadArrayAsClass( CContext context )
		{
			var qualifiers = new QualifierCollection();
			qualifiers.Add( "final", null );

			var iterator = new SourceTokenIterator();
			// Inline source that gives arrays a final length field and a getLength(dimension)
			// method.
			iterator.FromText(
				"\r\n        class ArrayAsClass {\r\n          public native final int length;\r\n\r\n          public native int getLength( int dimension );\r\n        }"
			);

			var arrayAsClass = ServiceLocator.I.Get<ArrayAsClass>();

			arrayAsClass.FromTokens( context, iterator, qualifiers );
		}

		public void EndCompilation( CContext context, Interpreter.Execution.Process process )
		{
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

			// Clears the source path and library flag so that errors raised during resolution
			// aren't attributed to the last file read.
			context.CurrentSourcePath = null;
			context.InStandardLibrary = false;

			try
			{
				// The checks run on the resolved program, and an exception at any step skips the
				// checks after it.
				context.ResolverBase.ResolveAll( process, context );

				process.SuperCallFirstCheck();
				process.TypeCheck( context );
				process.CheckMultipleGlobalMethodDeclarations( context );
			}
			catch( Exception e )
			{
				// An exception is recorded and reported only when no errors have been recorded
				// yet.
				if( !context.ErrorsFound )
				{
					var error = new Error( ErrorId.NotSpecified );
					error.Exception = e;
					context.AddEvent( error );
					ServiceLocator.I.Get<Common.Reporting.ReportService>().SendReport( "Unknown EndCompilation Error", e );
				}
			}
		}

		public void CompileFromFile( CContext context, Interpreter.Execution.Process process, string path )
		{
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

			var iterator = new SourceTokenIterator();
			iterator.FromFile( path );

			CompileFromTokens( context, process, iterator );
		}

		public void CompileFromText( CContext context, Interpreter.Execution.Process process, string text )
		{
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

			var iterator = new SourceTokenIterator();
			// Text has no file of its own, so locations use the context's current source path.
			iterator.FilePath = context.CurrentSourcePath;
			iterator.FromText( text );

			CompileFromTokens( context, process, iterator );
		}

		public void CompileFromTokens( CContext context, Interpreter.Execution.Process process, SourceTokenIterator iterator )
		{
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

			// Comments are removed before parsing.
			iterator.RemoveComments();

			try
			{
				process.FromTokens( context, iterator );
			}
			catch( Exception e )
			{
				// No expected value means input ran out, as opposed to a wrong token.
				if( e is TokenExpectedException )
				{
					var ex = ( TokenExpectedException )e;
					Error error;

					// A token was expected: its value goes into the message when known; otherwise
					// the input ran out.
					if( ex.Value != null )
					{
						error = new Compilation.Events.Error( ErrorId.ExpectedTokenNotFound, ex.Location );
						error.AddDetail( ex.Value );
					}
					else
					{
						error = new Compilation.Events.Error( ErrorId.UnexpectedEndOfFile, ex.Location );
					}

					context.AddEvent( error );
				}

				// Unless errors are already recorded, the exception becomes a NotSpecified error
				// tied to the file without an interval, and it is reported together with the path
				// and that file's source text.
				if( !context.ErrorsFound )
				{
					var path = iterator.FilePath;

					Error error;

					if( path != null )
					{
						error = new Error( ErrorId.NotSpecified, new TextFileInterval( path, ( TextInterval )null ) );
					}
					else
					{
						error = new Error( ErrorId.NotSpecified );
					}

					error.AddDetail( " (" + e.Message + ")" );
					error.Exception = e;
					context.AddEvent( error );

					ServiceLocator.I.Get<Common.Reporting.ReportService>().SendReport( "Unknown Compilation Error", e, path, path != null ? process.SourceTexts.GetValueOrDefault( path ) : null );
				}
			}
		}

		private bool LoadStandardLibrary( CContext context )
		{
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

			// The library may declare globals and classes; Settings.Reset afterwards returns the
			// settings to their defaults.
			context.Settings.AcceptGlobals = true;
			context.Settings.AcceptClasses = true;

			var iterator = ServiceLocator.I.Get<StandardLibrary>().Iterator;

			if( iterator != null )
			{
				// The library's iterator is shared, so it is rewound before every compile.
				iterator.Reset();

				context.InStandardLibrary = true;

				var skipInDebug = context.Settings.SkipInDebug;
				// Library code is parsed with SkipInDebug on, and the caller's value is put back
				// afterwards.
				context.Settings.SkipInDebug = true;

				context.Process.FromTokens( context, iterator );

				context.Settings.SkipInDebug = skipInDebug;

				context.InStandardLibrary = false;

				context.Settings.Reset();

				return true;
			}

			return false;
		}
	}
}
