/*
 * Loads the standard library source once at construction, splicing in #include'd files
 * recursively, and keeps the result as a comment-free token iterator. A read failure anywhere
 * prints a reinstall message and leaves no iterator, so Iterator then returns null.
 */
using Interpreter.Consoles;
using Interpreter.Tokens;
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Common;
using Common.Documents;
using Common.Services;

namespace Interpreter.Sources
{
	/// <summary>
	/// Represents the standard library.
	/// </summary>
	internal class StandardLibrary : IService
	{
		private SourceTokenIterator iterator;
		/// <summary>
		/// Starts true and is only ever cleared, so one failed file, even a nested include,
		/// discards the whole library.
		/// </summary>
		private bool loadSucceded;

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		private StandardLibrary()
		{
			loadSucceded = true;
			
			LoadSource("Data/Standard Library/stdlib.txt");
		}

		private void LoadSource(string path)
		{
			// Switches the calling thread to the invariant culture, which stays in effect for
			// later culture-sensitive parsing and formatting on that thread.
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

			TextBuilder tb = new TextBuilder();
			LoadSource(path, tb);

			if (loadSucceded)
			{
				iterator = new SourceTokenIterator();
				iterator.FilePath = null;
				iterator.FromText(tb.Text);
				iterator.RemoveComments();
			}
			else
			{
				iterator = null;
			}
		}

		private void LoadSource(string path, TextBuilder tb)
		{
			try
			{
				using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
				{
					using (StreamReader streamReader = new StreamReader(fileStream))
					{
						while (!streamReader.EndOfStream)
						{
							string line = streamReader.ReadLine();
							// An include line is replaced at this point by the included file's
							// lines, so the combined text follows the include order.
							if (line.StartsWith("#include "))
							{
								string file = line.Substring(9).Trim().RemoveHead(1).RemoveTail(1);
								// The included name is resolved relative to the directory of the
								// file containing the directive.
								file = Path.GetDirectoryName(path) + Path.DirectorySeparatorChar + file;
								LoadSource(file, tb);
							}
							else
							{
								tb.WriteLine(line);
							}
						}
					}
				}
			}
			catch
			{
				// Any exception is reported here, including one from a missing included file; the
				// including file's loop then keeps reading its remaining lines.
				ExecutionConsole.I.WriteLine("Corrupt Installation! - Could not read file in standard library: \"" + path + "\" - Please re-install program!");
				loadSucceded = false;
			}
		}

		internal SourceTokenIterator Iterator
		{
			get
			{
				if (iterator != null)
				{
					// Each call builds a new iterator from the stored one instead of handing out
					// the shared instance.
					return new SourceTokenIterator(iterator);
				}
				else
				{
					return null;
				}
			}
		}

		public void Destruct()
		{
		}
	}
}
