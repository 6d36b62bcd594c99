/*
 * Source-code editing behaviour layered on a text document pane: typed characters are intercepted
 * to pair quotes and brackets, build `{ }` blocks, smart-indent new lines and reformat the
 * statement just closed by `;` or `}`. OnTextInputHook routes each keystroke to a helper, and the
 * helpers edit through InsertLineSegment, InsertBlock or the base InsertText/ReplaceText, each
 * with an undo label. The chord records which auto-insertion just happened, so a following `)` or
 * `]` can collapse into the pair it created. SmartIndent works out one line's indentation;
 * HandleNewLinePressed uses it for a single new line and Format uses it for every line of a range.
 * The completion entries are static, built once in the static constructor and shared by every
 * pane.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using Common;
using Common.Documents;
using Common.Documents.Annotations;
using Common.Documents.Tokens;
using Common.Gui;
using Common.Gui.Documents;
using Common.Gui.Documents.TextCompletion;
using Common.Gui.Documents.TextDocumentDecorations;
using Common.IO;
using Common.Services;
using Common.Settings;

using Interpreter.Sources;
using Interpreter.State.Types;
using Interpreter.Tokens;

using ProgrammingStudio.Annotations;
using ProgrammingStudio.Gui.Sources.CodeCompletion;
using ProgrammingStudio.Sources;

namespace ProgrammingStudio.Gui.Sources
{
	internal class SourcePane : TextDocumentPane
	{
		/// <summary>
		/// Reserved words that make the line after them indent by two more spaces (see
		/// LineIsIndenter); any `{` on a line has the same effect.
		/// </summary>
		private static List<string> SMART_INDENT_STATEMENTS = new List<string>() { "if", "else", "switch", "case", "default", "while", "do", "for", "loop" };
		/// <summary>
		/// A previous line holding one of these words but no `{` has a brace-less body of one
		/// statement, so SmartIndentSub drops the line after that statement back to the keyword
		/// line's indentation.
		/// </summary>
		private static List<string> SMART_REVERSE_INDENT_STATEMENTS = new List<string>() { "if", "else", "while", "for", "loop" };
		/// <summary>
		/// Shared by all panes and filled once by the static constructor; GetTextCompletionEntries
		/// filters it and, on a forced request with no match, returns this list itself.
		/// </summary>
		private static List<AbstractTextCompletionEntry> codeCompletionEntries;
		private static string[] completeWords;

		internal SourcePane(ReferenceMediator mediator)
			: base(mediator)
		{

		}

		/// <summary>
		/// Tells the OpenedSourceFileService which Source gained focus; the Source comes from this
		/// pane's mediator.
		/// </summary>
		protected override void OnGotFocus(object sender, RoutedEventArgs e)
		{
			base.OnGotFocus(sender, e);
			ServiceLocator.I.Get<OpenedSourceFileService>().OnSourceFocused(mediator.Get<Source>());
		}

		/// <summary>
		/// Deletions, indent changes and updates clear the error annotations; any other change
		/// event, such as a plain insertion, leaves them in place.
		/// </summary>
		protected override void OnDocumentChanged(TextDocument textDocument, ITextChangedEvent e)
		{
			base.OnDocumentChanged(textDocument, e);

			if (e is TextDeletedEvent || e is TextIndentedEvent || e is TextUpdatedEvent)
				mediator.Get<ErrorAnnotator>().ClearErrors();
		}

		/// <summary>
		/// Only the structure-marking and bracket-pair settings trigger a fresh annotation pass;
		/// every other key is handled by the base alone.
		/// </summary>
		public override void OnSettingsChanged(string key, object value)
		{
			base.OnSettingsChanged(key, value);

			switch (key)
			{
				case "MarkIfStatements":
				case "MarkSwitchStatements":
				case "MarkCases":
				case "MarkWhileStatements":
				case "MarkForStatements":
				case "MarkDoWhileStatements":
				case "HighlightBracketPairs":
					Document.UpdateAnnotation();
					break;
			}
		}

		/// <summary>
		/// Returning null means the keystroke was fully handled here; any case that breaks falls
		/// through to the base. The marked text is copied before any deletion so a single-line
		/// selection can be wrapped, e.g. selecting `abc` and typing `(` gives `( abc )`.
		/// </summary>
		protected override string OnTextInputHook(TextCaret caret, string text, Chord chord)
		{
			String markedText = markedArea.IsValid ? CopyText(markedArea.Start, markedArea.End) : "";

			// While the left mouse button is held, none of the automatic handling below runs and
			// the text goes straight to the base.
			if (Mouse.LeftButton == MouseButtonState.Released)
			{
				switch (text)
				{
					case "\r":
					case "\n":
					case "\r\n":
						HandleNewLinePressed(caret);
						return null;

					// Pairing applies with no selection or a single-line one; the selection is
					// deleted first and re-inserted between the quotes. If the line already holds
					// an odd number of quotes, the helper returns false and the base inserts the
					// lone quote.
					case "\"":
						if (ServiceLocator.I.Get<SettingsService>().Get<bool>("AutoCompleteStringLiterals") && (!markedArea.IsValid || markedArea.IsSingleLine))
						{
							DeleteMarkedArea("Delete marked area");
							if (InsertEmptyStringLiteral(caret, markedText))
							{
								chord.Set("InsertEmptyStringLiteral");
								return null;
							}
						}
						break;

					case "'":
						if (ServiceLocator.I.Get<SettingsService>().Get<bool>("AutoCompleteCharacterLiterals") && (!markedArea.IsValid || markedArea.IsSingleLine))
						{
							DeleteMarkedArea("Delete marked area");
							if (InsertEmptyCharacterLiteral(caret, markedText))
							{
								chord.Set("InsertEmptyCharacterLiteral");
								return null;
							}
						}
						break;

					case "(":
						if (ServiceLocator.I.Get<SettingsService>().Get<bool>("AutoCompleteNormalBrackets") && (!markedArea.IsValid || markedArea.IsSingleLine))
						{
							DeleteMarkedArea("Delete marked area");
							if (InsertNormalBrackets(caret, markedText))
							{
								chord.Set("InsertNormalBracketPair");
								return null;
							}
						}
						break;

					// Collapses only while the chord still holds the bracket-pair insertion, so `(
					// )` followed by `)` becomes `()` with the caret after it and the typed `)`
					// swallowed.
					case ")":
						if (chord.Check("InsertNormalBracketPair") && EmptyBracketsAndPlaceAfter('(', ')', caret))
							return null;
						break;

					case "[":
						if (ServiceLocator.I.Get<SettingsService>().Get<bool>("AutoCompleteSquareBrackets") && (!markedArea.IsValid || markedArea.IsSingleLine))
						{
							DeleteMarkedArea("Delete marked area");
							if (InsertSquareBrackets(caret, markedText))
							{
								chord.Set("InsertSquareBracketPair");
								return null;
							}
						}
						break;

					case "]":
						if (chord.Check("InsertSquareBracketPair") && EmptyBracketsAndPlaceAfter('[', ']', caret))
							return null;
						break;

					// Unlike the other openers, `{` ignores any selection; InsertCurlyBrackets
					// always returns true, so the base never sees the brace when the setting is
					// on.
					case "{":
						if (ServiceLocator.I.Get<SettingsService>().Get<bool>("AutoCompleteCurlyBrackets") && InsertCurlyBrackets(caret))
							return null;
						break;

					case "}":
						// These two settings are read with a second argument of true, unlike the
						// other switches. The character is inserted first, so AutoFormat can find
						// it as the end of the statement just completed.
						if (ServiceLocator.I.Get<SettingsService>().Get<bool>("AutoFormatOnCloseCurlyBracket", true))
						{
							InsertText(caret.Location, "}", "CloseCurlyBracket");
							AutoFormat(caret);
							return null;
						}
						break;

					case ";":
						if (ServiceLocator.I.Get<SettingsService>().Get<bool>("AutoFormatOnSemiColon", true))
						{
							InsertText(caret.Location, ";", "SemiColon");
							AutoFormat(caret);
							return null;
						}
						break;
				}
			}

			return base.OnTextInputHook(caret, text, chord);
		}

		/// <summary>
		/// Reformats the statement that ends at or before the caret; when no `;` or `}` lies before
		/// the caret nothing changes.
		/// </summary>
		private void AutoFormat(TextCaret caret)
		{
			TextInterval previousStatementStructure = FindPreviousStatementStructure(caret);
			if (previousStatementStructure != null)
				Format(previousStatementStructure);
		}

		/// <summary>
		/// Find the previous statement before a semi-colon or block.
		/// Example: while (...) { if (a) {<caret> </code>
		/// Would return the implicit start and end of the 'if'
		/// </summary>
		/// <param name="caret"></param>
		/// <returns></returns>
		private TextInterval FindPreviousStatementStructure(TextCaret caret)
		{
			// Walks back from the caret, checking the caret position itself first, to the nearest
			// `;` or `}`; it stops at the document start if there is none.
			TextLocation location = new TextLocation(caret.Location);
			do
			{ } while (!";}".Contains(Document[location]) && Document.BackLocation(ref location));

			if (!";}".Contains(Document[location]))
				return null;

			bool foundSemiColon = Document[location] == ';';
			TextLocation end = location;
			int level = 0;

			// For `};` the brace is taken as the closing point, so the search treats it like a
			// closed block while `end` stays on the semicolon.
			if (foundSemiColon)
			{
				TextLocation tempLocation = location;
				Document.MoveToPreviousNoneWhiteSpace(ref location);

				if (Document[location] != '}')
					location = tempLocation;
			}

			if (Document[location] == '}')
				level++;

			if (!Document.BackLocation(ref location))
				return null;

			// Moves backwards, counting nested braces. A closing brace sets the level to 1, the
			// matching `{` brings it back to 0, and the walk then goes on through the statement
			// header. Example: in `x; if (a) { y; }` starting at `}`, the inner `;` is ignored at
			// level 1, `{` drops to 0, and the walk stops at the `;` after `x`.
			do
			{
				if (level == 0 && ";{}".Contains(Document[location]))
					break;

				switch (Document[location])
				{
					case '{': level--; break;
					case '}': level++; break;
				}
			} while (Document.BackLocation(ref location));

			// Steps off the boundary character and over whitespace, so `start` lands on the first
			// character of the statement, e.g. the `i` of `if`.
			do
			{ Document.AdvanceLocation(ref location, false); }
			while (char.IsWhiteSpace(Document[location]));

			TextLocation start = location;
			return new TextInterval(start, end);
		}

		/// <summary>
		/// Formats the whole document, from the first location to the last.
		/// </summary>
		public void Format()
		{
			Format(new TextInterval(new TextLocation(), Document.LastLocation));
		}

		/// <summary>
		/// Each entry holds the indentation a line would get if Enter were pressed at the end of
		/// the line before it, worked out from the current, unformatted text. The first line of the
		/// document gets zero.
		/// </summary>
		private void Format(TextInterval interval)
		{
			int start = interval.Start.Line;
			int end = interval.End.Line;
			int length = end - start + 1;

			SmartIndentInfo[] smartIndentInfo = new SmartIndentInfo[length];
			string[] text = new string[length];

			if (start == 0)
				smartIndentInfo[0] = new SmartIndentInfo();
			else
				smartIndentInfo[0] = SmartIndent(Document.LocationIfCaretAtEndOfLine(start - 1));

			for (int line = start + 1; line <= end; line++)
				smartIndentInfo[line - start] = SmartIndent(Document.LocationIfCaretAtEndOfLine(line - 1));

			// Fix leading } indents
			for (int line = start; line <= end; line++)
			{
				// A line that begins with `}` closes a block, so it goes two spaces left of what
				// the previous line implies. This may make the value negative; the removal below
				// is bounded.
				string line_text = Document[line].Text.Trim();

				if (line_text.StartsWith("}"))
					smartIndentInfo[line - start].Indentation -= 2;
			}

			int previousTotalDifference = 0;

			for (int i = 0; i < smartIndentInfo.Length; i++)
			{
				int line = start + i;

				if (!Document[line].IsEmpty())
				{
					int linedifference = smartIndentInfo[i].Indentation - Document[line].IndexOfStartOfText();
					int lineindent = previousTotalDifference + linedifference;

					// Entries stay null for empty lines and for lines whose net shift is zero.
					// Removal never cuts more than the line's existing leading whitespace.
					if (lineindent > 0) // Add spaces
						text[i] = Text.CreateSpaces(lineindent) + Document[line].Text.TrimEnd('\n');
					else if (lineindent < 0) // Remove spaces
						text[i] = Document[line].Text.RemoveHead(Math.Min(-lineindent, Document[line].IndexOfStartOfText())).TrimEnd('\n');

					previousTotalDifference += linedifference;
				}
			}

			ReplaceLines(start, text, "Format");
		}

		/// <summary>
		/// Builds newline, indentation spaces, the suffix (`*` inside block comments) and the
		/// spaces after it, e.g. `\n` plus six spaces after a `{` line indented four. Any selection
		/// is deleted before the insert.
		/// </summary>
		private void HandleNewLinePressed(TextCaret caret)
		{
			SmartIndentInfo info = SmartIndent(caret.Location);

			if (info != null)
			{
				StringBuilder text = new StringBuilder();
				text.Append('\n');
				text.AppendSpaces(info.Indentation);
				text.Append(info.Suffix);
				text.AppendSpaces(info.SuffixSpaces);

				DeleteMarkedArea("Delete text");
				InsertText(caret.Location, text.ToString(), "Newline (SmartIndent)");
			}
		}

		/// <summary>
		/// A caret on a blank or `//` line borrows the end of the nearest earlier code line; with
		/// no code line above, indentation is zero.
		/// </summary>
		private SmartIndentInfo SmartIndent(TextLocation caretLocation)
		{
			int newLine;
			if (!LineContainsCode(caretLocation.Line))
			{
				newLine = PreviousCodeLine(caretLocation.Line);
				if (newLine == -1)
					return new SmartIndentInfo();
				caretLocation = Document.LocationIfCaretAtEndOfLine(newLine);
			}

			int indent = 0;
			string suffix = "";
			int suffixSpaces = 0;

			int startOfLine = Document[caretLocation.Line].IndexOfStartOfText();

			// Enter at or before the first text of a line gives the new line the indentation that
			// would follow the previous code line. The assignment inside the call also resets
			// startOfLine to that line's indent.
			if (caretLocation.Column <= startOfLine) // Before non-white space text
			{
				// Find the *indent of the previous line with code
				int previousCodeLine = PreviousCodeLine(caretLocation.Line);
				if (previousCodeLine >= 0)
					indent = SmartIndentSub(previousCodeLine, startOfLine = Document[previousCodeLine].IndexOfStartOfText());
			}
			else if ((indent = LineIsInsideBlockComment(caretLocation.Line)) >= 0)
			{
				suffix = "*";
				suffixSpaces = indent - startOfLine;
				indent = startOfLine;

				if (Document[caretLocation.Line].TrimmedStartsWith("/*") >= 0)
				{
					indent++;
					suffixSpaces -= "/*".Length;
				}
				else
					suffixSpaces -= "*".Length;
			}
			else if (Document[caretLocation.Line].TrimmedStartsWith("*/") >= 0)
				indent = startOfLine - 1;

			else if (caretLocation.Column <= Document.GetLineTokenIterator(caretLocation.Line).First().SourceInterval.End.Column)
				indent = startOfLine;
			else
				indent = SmartIndentSub(caretLocation.Line, startOfLine);

			return new SmartIndentInfo
			{
				Indentation = indent,
				Suffix = suffix,
				SuffixSpaces = suffixSpaces
			};
		}

		/// <summary>
		/// An indenter line adds two spaces. Otherwise the loop walks up: each previous line that
		/// is a brace-less `if`/`else`/`while`/`for`/`loop` sets the indent to that line's own
		/// indent, blank and `//` lines are passed over, and the first other code line stops the
		/// walk. Nested brace-less headers therefore drop the indent back to the outermost one.
		/// </summary>
		private int SmartIndentSub(int caretLine, int startOfLine)
		{
			int newIndent;

			if (LineIsIndenter(caretLine))
				newIndent = startOfLine + 2;
			else
			{
				newIndent = startOfLine;

				for (int line = caretLine; line > 0; line--)
				{
					if (PreviousLineIsReverseIndenter(line))
						newIndent = Document[line - 1].IndexOfStartOfText();

					else if (PreviousLineContainsCode(line))
						break;
				}
			}

			return newIndent;
		}

		private bool LineContainsCode(int lineNo)
		{
			// Block-comment lines count as code here; only empty lines and lines starting with
			// `//` do not.
			return (!Document[lineNo].IsEmpty() && !Document[lineNo].Text.Trim().StartsWith("//"));
		}

		private int PreviousCodeLine(int lineNo)
		{
			for (int line = lineNo - 1; line >= 0; line--)
				if (LineContainsCode(line))
					return line;
			return -1;
		}

		private bool LineIsIndenter(int lineNo)
		{
			AbstractTokenIterator iterator = Document.GetLineTokenIterator(lineNo);

			// A line ending in `}` `;` is a finished statement, e.g. `int[] a = { 1 };`, so its
			// `{` does not indent the next line.
			if (iterator.Count >= 2)
			{
				Token last = iterator.Last();
				Token beforeLast = iterator[iterator.Count - 2];

				if (beforeLast.Is(TokenType.Delimiter, "}") && last.Is(TokenType.Delimiter, ";"))
					return false;
			}

			return ContainsReservedWord(iterator, SMART_INDENT_STATEMENTS) || iterator.Contains(TokenType.Delimiter, "{");
		}

		private bool PreviousLineContainsCode(int currentLine)
		{
			return (currentLine > 0 && LineContainsCode(currentLine - 1));
		}

		private bool PreviousLineIsReverseIndenter(int currentLine)
		{
			if (currentLine > 0)
			{
				AbstractTokenIterator iterator = Document.GetLineTokenIterator(currentLine - 1);
				return ContainsReservedWord(iterator, SMART_REVERSE_INDENT_STATEMENTS) && !iterator.Contains(TokenType.Delimiter, "{");
			}
			return false;
		}

		private bool ContainsReservedWord(AbstractTokenIterator iterator, List<String> words)
		{
			foreach (String word in words)
				if (iterator.Contains(SourceTokenType.ReservedWord, word))
					return true;
			return false;
		}

		private int LineIsInsideBlockComment(int lineNo)
		{
			// Is start of a block comment
			int trimmedCol;
			if ((trimmedCol = Document[lineNo].TrimmedStartsWith("/*")) >= 0)
				return Document[lineNo].IndexOfStartOfText(trimmedCol + 2);

			// Is part of a block comment
			else if (lineNo > 0)
			{
				if ((trimmedCol = Document[lineNo].TrimmedStartsWith("*")) >= 0)
				{
					// Ends a block comment
					if (Document[lineNo].TrimmedStartsWith("*/") >= 0)
						return -1;
					// Inside a block comment
					else if (LineIsInsideBlockComment(lineNo - 1) >= 0)
						return Document[lineNo].IndexOfStartOfText(trimmedCol + 1);
					else
						return -1;
				}
			}

			return -1;
		}

		private bool InsertEmptyStringLiteral(TextCaret caret, string text)
		{
			return InsertEmptyQuoteLiteral(caret, '"', text);
		}

		private bool InsertEmptyCharacterLiteral(TextCaret caret, string text)
		{
			return InsertEmptyQuoteLiteral(caret, '\'', text);
		}

		private bool InsertEmptyQuoteLiteral(TextCaret caret, char quote, string text)
		{
			// An odd count of this quote character on the line means the caret is probably inside
			// an open literal, so no pair is inserted and the method returns false.
			int quotes = Text.CountInstances(Document[caret.Location.Line].ToString(), quote.ToString());

			if (quotes % 2 == 0)
			{
				// With selected text the caret goes after the closing quote; with none it sits
				// between the two quotes.
				int newPosition = InsertLineSegment(caret.Location, quote + text + quote, TriState.True, TriState.True);
				if (text.Length > 0)
					caret.Location = new TextLocation(newPosition + 1 + text.Length + 1, caret.Location.Line);
				else
					caret.Location = new TextLocation(newPosition + 1, caret.Location.Line);
				return true;
			}

			return false;
		}

		private bool InsertNormalBrackets(TextCaret caret, string content)
		{
			// The nearest token comes first in the list. After an identifier, `this` or `super`
			// the bracket opens a call, so the spaces before it are removed (`foo(`); after
			// anything else exactly one space is kept (`if (`). At the start of a line no space is
			// wanted.
			List<Token> lastTokens = LastTokensBefore(caret.Location);
			TriState preSpace;

			if (lastTokens.Count == 0)
				preSpace = TriState.False;
			else
			{
				Token token = lastTokens[0];
				if (token.Is(SourceTokenType.Identifier) || token.Is(SourceTokenType.ReservedWord, "this") || token.Is(SourceTokenType.ReservedWord, "super"))
					preSpace = TriState.Default;
				else
					preSpace = TriState.True;
			}

			int newPosition = InsertLineSegment(caret.Location, "( " + content + " )", preSpace, TriState.True);

			// The pair is padded as `(  )`. With no content the caret lands between the two inner
			// spaces at newPosition + 2; with content it goes after ` )`.
			if (content.Length > 0)
				caret.Location = new TextLocation(newPosition + 2 + content.Length + 2, caret.Location.Line);
			else
				caret.Location = new TextLocation(newPosition + 2, caret.Location.Line);

			return true;
		}

		private bool EmptyBracketsAndPlaceAfter_Old(TextCaret caret)
		{
			List<Token> lastTokens = LastTokensBefore(caret.Location);

			if (lastTokens.Count > 0 && lastTokens.First().Is(TokenType.Delimiter, "("))
			{
				List<Token> nextTokens = FirstTokensAfter(caret.Location);

				if (nextTokens.Count > 0 && nextTokens.First().Is(TokenType.Delimiter, ")"))
				{
					int start = lastTokens.First().SourceInterval.End.Column + 1;
					int end = nextTokens.First().SourceInterval.Start.Column - 1;

					if (start < end)
						DeleteText(new TextLocation(start, caret.Location.Line), new TextLocation(end, caret.Location.Line), "empty brackets");

					caret.Location = new TextLocation(start + 1, caret.Location.Line);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Looks for the nearest non-whitespace character on each side of the caret. Both must
		/// exist, lie on one line and be the given pair. Example: `(  )` with the caret inside has
		/// the two spaces deleted, and the caret lands after `)`.
		/// </summary>
		private bool EmptyBracketsAndPlaceAfter(char openChar, char closeChar, TextCaret caret)
		{
			TextLocation openLocation = caret.Location;
			TextLocation closeLocation = caret.Location;

			bool retval = true;

			retval &= Document.MoveToPreviousNoneWhiteSpace(ref openLocation);

			retval &= Document.MoveToNextNoneWhiteSpace(ref closeLocation);

			if (retval && openLocation.Line == closeLocation.Line)
			{
				char openCharacter = Document[openLocation];
				char closeCharacter = Document[closeLocation];

				if (openCharacter == openChar && closeCharacter == closeChar)
				{
					int start = openLocation.Column + 1;
					int end = closeLocation.Column - 1;

					if (start < end)
						DeleteText(new TextLocation(start, caret.Location.Line), new TextLocation(end, caret.Location.Line), "empty brackets");

					caret.Location = new TextLocation(start + 1, caret.Location.Line);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// No padding directly after a primitive type name or an adjacent `[]`, so `int` then `[`
		/// gives `int[]` and `int[][`. Otherwise `[  ]` is used. Spaces before are removed and
		/// spaces after are left alone.
		/// </summary>
		private bool InsertSquareBrackets(TextCaret caret, string content)
		{
			List<Token> lastTokens = LastTokensBefore(caret.Location);
			bool padding = true;

			if (lastTokens.Count > 0)
			{
				if (TypeUtils.IsPrimitiveType(lastTokens[0].Value))
					padding = false;
				else if (lastTokens.Count >= 2 && lastTokens[1].Is(TokenType.Delimiter, "[") &&
						lastTokens[0].Is(TokenType.Delimiter, "]") && lastTokens[1].SourceInterval.End.Column + 1 == lastTokens[0].SourceInterval.Start.Column)
					padding = false;
			}

			string insert = padding ? "[ " + content + " ]" : "[" + content + "]";
			int newPosition = InsertLineSegment(caret.Location, insert, TriState.Default, TriState.False);

			// With content the caret goes past the whole insert. Without it, newPosition + 2 is
			// inside a padded `[  ]` but after an unpadded `[]`.
			if (content.Length > 0)
				caret.Location = new TextLocation(newPosition + insert.Length, caret.Location.Line);
			else
				caret.Location = new TextLocation(newPosition + 2, caret.Location.Line);

			return true;
		}

		private List<Token> LastTokensBefore(TextLocation location)
		{
			// Collects the tokens on the caret's line that end before the caret column, nearest to
			// the caret first.
			AbstractTokenIterator tokenList = Document.GetLineTokenIterator(caret.Location.Line);
			List<Token> lastTokens = new List<Token>();
			while (tokenList.HasCurrent())
			{
				if (tokenList.Current.SourceInterval.End.Column >= caret.Location.Column)
					break;
				lastTokens.InsertFirst(tokenList.Current);
				tokenList.Next();
			}
			return lastTokens;
		}

		private List<Token> FirstTokensAfter(TextLocation location)
		{
			AbstractTokenIterator tokenList = Document.GetLineTokenIterator(caret.Location.Line);
			List<Token> firstTokens = new List<Token>();
			while (tokenList.HasCurrent())
			{
				if (caret.Location.Column <= tokenList.Current.SourceInterval.Start.Column)
					firstTokens.InsertLast(tokenList.Current);
				tokenList.Next();
			}
			return firstTokens;
		}

		private bool InsertCurlyBrackets(TextCaret caret)
		{
			bool insertedEquals = false;

			// Counts as end of line when the caret is at or past the line's text or the line is
			// blank.
			bool endOfLine = caret.Location.Column >= Document[caret.Location.Line].LengthWithoutNewLine || Document[caret.Location.Line].TrimmedLength == 0;

			if (endOfLine)
			{
				TextLocation previousLocation = caret.Location;
				Document.MoveToPreviousNoneWhiteSpace(ref previousLocation);
				// After `=` or `{` the brace starts an initializer or a nested literal rather than
				// a block, so it stays inline; after `=` a `;` is appended. For example, `int[] a
				// =` becomes `int[] a = {  };` with the caret inside the braces.
				if (Document[previousLocation] == '=' || Document[previousLocation] == '{')
					endOfLine = false;

				insertedEquals = Document[previousLocation] == '=';
			}

			if (endOfLine)
				InsertBlock(caret);
			else
			{
				int newColumn = InsertLineSegment(caret.Location, "{  }" + (insertedEquals ? ";" : ""), TriState.True, TriState.True);
				caret.Location = new TextLocation(newColumn + 2, caret.Location.Line);
			}

			return true;
		}

		/// <summary>
		/// Inserts a segment on the location's line and adjusts the spaces around it. Before the
		/// segment: Default removes all spaces, True keeps exactly one (none at column 0 or at end
		/// of line), and any other value leaves them. Returns the column where the segment's own
		/// text starts.
		/// </summary>
		private int InsertLineSegment(TextLocation location, string segment, TriState preSpace, TriState postSpace)
		{
			string line = Document[caret.Location.Line].ToString();
			int spacesBeforeCaretPosition = 0;
			for (int i = location.Column - 1; i >= 0; i--)
			{
				if (line[i] != ' ')
					break;
				spacesBeforeCaretPosition++;
			}

			int spacesAfterCaretPosition = 0;
			for (int i = location.Column; i < line.Length; i++)
			{
				if (line[i] != ' ')
					break;
				spacesAfterCaretPosition++;
			}

			int spacesBeforeRequired;
			switch (preSpace)
			{
				case TriState.Default: spacesBeforeRequired = -spacesBeforeCaretPosition; break;
				case TriState.True:
					if (location.Column > 0)
						spacesBeforeRequired = 1 - spacesBeforeCaretPosition;
					else
						spacesBeforeRequired = -spacesBeforeCaretPosition;
					break;
				default: spacesBeforeRequired = 0; break;
			}

			int spacesAfterRequired;
			switch (postSpace)
			{
				case TriState.Default: spacesAfterRequired = -spacesAfterCaretPosition; break;
				case TriState.True:
					if (location.Column < Document[location.Line].LengthWithoutNewLine)
						spacesAfterRequired = 1 - spacesAfterCaretPosition;
					else
						spacesAfterRequired = -spacesAfterCaretPosition;
					break;
				default: spacesAfterRequired = 0; break;
			}

			int newPosition = location.Column;
			for (; spacesBeforeRequired > 0; spacesBeforeRequired--)
			{
				segment = " " + segment;
				newPosition++;
			}

			for (; spacesAfterRequired > 0; spacesAfterRequired--)
				segment += " ";

			// Positive counts have been added to the segment and are now zero, so the replace path
			// runs only when existing spaces must be removed. Example: `foo  ` with the caret at
			// column 5 and Default before gives -2, replacing columns 3 to 4 and returning 3 for
			// `foo(  )`.
			if (spacesBeforeRequired == 0 && spacesAfterRequired == 0)
				InsertText(location, segment, "Insert Line Segment");
			else
			{
				ReplaceText(new TextLocation(location.Column + spacesBeforeRequired, location.Line),
					new TextLocation(location.Column - spacesAfterRequired - 1, location.Line),
					segment, "Replace Line Segment");

				newPosition += spacesBeforeRequired;
			}

			return newPosition;
		}

		/// <summary>
		/// Wraps the lines after the current one into a new block if they are indented deeper than
		/// it or are blank, with trailing blank lines excluded. The opening brace goes at the
		/// caret, the absorbed lines are rewritten inside, and `}` is placed at the current line's
		/// indentation. Example: after `    if (a)` followed by `      b();` and `    c();`, only
		/// `b();` is absorbed.
		/// </summary>
		private void InsertBlock(TextCaret caret)
		{
			TextDocument document = Document;

			TextLocation location = caret.Location;
			int startOfLine;

			if (document[caret.Location.Line].TrimmedLength > 0)
				startOfLine = document[caret.Location.Line].IndexOfStartOfText();
			else
				startOfLine = caret.Location.Column;

			// Records whether the current line ends with a newline, so one is written after `}`.
			// Absorbing a final line that has no newline clears this flag, because a newline is
			// added after that line instead.
			bool trimmedEnd = document[caret.Location.Line].EndsWithNewline;

			int afterPosition = caret.Location.Line + 1;
			int firstAfterPosition = afterPosition;

			TextBuilder builder = new TextBuilder("\n");

			if (caret.Location.Column > 0 && document[caret.Location.Column - 1, caret.Location.Line] != ' ')
				builder.Write(" ");

			builder.WriteLine("{");

			// Count the lines to be fixed
			int count = 0;
			while (afterPosition + count < document.Count && (startOfLine < document[afterPosition + count].IndexOfStartOfText() || document[afterPosition + count].TrimmedLength == 0))
				count++;

			// Ignore trailing empty lines
			for (; count > 0 && document[afterPosition + count - 1].TrimmedLength == 0; count--)
			{ }

			// Write the current following lines
			for (int c = 0; c < count; c++)
			{
				if (document[afterPosition].EndsWithNewline)
					builder.Write(document[afterPosition++]);
				else
				{
					builder.WriteLine(document[afterPosition++]);
					trimmedEnd = false;
				}
			}

			// With nothing to absorb, an empty body line is written, indented one TabSize further
			// than the block.
			if (count == 0)
			{
				// Indent to caret position (default tabbing)
				for (int i = 0; i < startOfLine + TabSize; i++)
					builder.Write(" ");
				builder.WriteLine();
			}

			// Add in the end bracket of the block
			for (int i = 0; i < startOfLine; i++)
				builder.Write(" ");

			builder.Write("}");

			if (trimmedEnd)
				builder.WriteLine();

			TextLocation endlocation;

			// Replaces from the caret to the end of the last absorbed line. With nothing absorbed,
			// a line without a newline (the document's last line) gets a plain insert instead.
			if (count > 0)
			{
				endlocation = new TextLocation(document[afterPosition - 1].LengthWithoutNewLine, afterPosition - 1);
				if (!document[endlocation.Line].EndsWithNewline)
					endlocation = new TextLocation(endlocation.Column - 1, endlocation.Line);
			}
			else
			{
				endlocation = location;
				if (!document[endlocation.Line].EndsWithNewline)
					endlocation = null;
			}

			if (endlocation != null)
				ReplaceText(location, endlocation, builder.Text, "Make block");
			else
				InsertText(location, builder.Text, "Insert block");

			// Move the caret to immediately after the start bracket
			if (count > 0)
				caret.Location = new TextLocation(document[afterPosition].LengthWithoutNewLine, afterPosition);
			else
				caret.Location = new TextLocation(document[firstAfterPosition].LengthWithoutNewLine, firstAfterPosition);
		}

		private int DistanceToPreviousText(TextCaret caret)
		{
			string line = Document[caret.Location.Line] + "";
			line = line.Substring(0, caret.Location.Column);

			int spaces = 0;
			for (int i = line.Length - 1; i >= 0; i--)
			{
				if (line[i] != ' ')
					break;
				spaces++;
			}

			return spaces;
		}

		/// <summary>
		/// Completion opens only after a letter, and not when the prefix is a primitive type name.
		/// </summary>
		protected override bool ActivateTextCompletionHook(string prefix)
		{
			if (char.IsLetter(Document[caret.Location.Column - 1, caret.Location.Line]))
			{
				if (TypeUtils.IsPrimitiveType(prefix))
					return false;
				return true;
			}

			return false;
		}

		static SourcePane()
		{
			// Sorted before being appended, so these simple words follow the procedure, method and
			// structure entries in alphabetical order. Some carry a trailing space or semicolon
			// that is inserted with them.
			completeWords = new string[] { "else", "break;", "continue;", "return;",
				"length", "PI", "true", "false", "null", "int ", "long ", "double ", "boolean ", "String ",
				"final ", "abstract ", "class ", "interface ", "super", "this", "static ", "public ", "private ", "protected ", "extends ", "implements ", "instanceof " };

			codeCompletionEntries = new List<AbstractTextCompletionEntry>();

			codeCompletionEntries.Add(new ProcedureCodeCompletionEntry("println", 1));
			codeCompletionEntries.Add(new ProcedureCodeCompletionEntry("println", 0));
			codeCompletionEntries.Add(new ProcedureCodeCompletionEntry("print", 1));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("abs", 1));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("sign", 1));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("min", 2));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("max", 2));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("sqr", 1));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("sqrt", 1));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("sin", 1));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("asin", 1));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("sinh", 1));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("cos", 1));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("acos", 1));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("cosh", 1));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("tan", 1));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("atan", 1));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("atan2", 2));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("tanh", 1));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("exp", 1));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("log", 1));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("log10", 1));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("pow", 2));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("ceil", 1));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("floor", 1));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("round", 1));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("round", 2));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("format", 2));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("format", 3));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("format", 4));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("random", 0));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("random", 1));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("random", 2));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("seed", 1));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("toDegrees", 1));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("toRadians", 1));
			codeCompletionEntries.Add(new ProcedureCodeCompletionEntry("terminate", 0));
			codeCompletionEntries.Add(new ProcedureCodeCompletionEntry("clear", 0));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("runtime", 0));
			codeCompletionEntries.Add(new MethodCodeCompletionEntry("currentTimeMillis", 0));
			codeCompletionEntries.Add(new StructureTextCompletionEntry("if (...)", "if (  )", 5, 0));
			codeCompletionEntries.Add(new StructureTextCompletionEntry("if (...) else ...", "if (  )\n  ;\nelse\n  ;", 5, 0));
			codeCompletionEntries.Add(new StructureTextCompletionEntry("if (...) {} else {}", "if (  ) {\n  \n} else {\n  \n}", 5, 0));
			codeCompletionEntries.Add(new StructureTextCompletionEntry("while (...)", "while (  )", 8, 0));
			codeCompletionEntries.Add(new StructureTextCompletionEntry("for (...)", "for (  )", 6, 0));
			codeCompletionEntries.Add(new StructureTextCompletionEntry("for ( i ) ...", "for ( int i=0; i<; i++ )", 17, 0));
			codeCompletionEntries.Add(new StructureTextCompletionEntry("for ( j ) ...", "for ( int j=0; j<; j++ )", 17, 0));
			codeCompletionEntries.Add(new StructureTextCompletionEntry("for ( x ) ...", "for ( int x=0; x<; x++ )", 17, 0));
			codeCompletionEntries.Add(new StructureTextCompletionEntry("for ( y ) ...", "for ( int y=0; y<; y++ )", 17, 0));
			codeCompletionEntries.Add(new StructureTextCompletionEntry("do ... while (...);", "do {\n  \n} while (  );", 10, 2));
			codeCompletionEntries.Add(new StructureTextCompletionEntry("switch (...) ...", "switch (  ) {\n  case :\n    \n    break;\n\n  case :\n    \n    break;\n}", 9, 0));
			codeCompletionEntries.Add(new StructureTextCompletionEntry("case ...:", "case :\n  \n  break;", 5, 0));
			codeCompletionEntries.Add(new StructureTextCompletionEntry("default:", "default:\n  \n  break;", 2, 1));
			codeCompletionEntries.Add(new StructureTextCompletionEntry("new ...()", "new ()", 4, 0));
			codeCompletionEntries.Add(new StructureTextCompletionEntry("new ...(...)", "new (  )", 4, 0));
			codeCompletionEntries.Add(new StructureTextCompletionEntry("new ...[...]", "new [  ]", 4, 0));
			codeCompletionEntries.Add(new StructureTextCompletionEntry("public String toString() ...", "public String toString() {\n  return ;\n}", 9, 1));
			codeCompletionEntries.Add(new StructureTextCompletionEntry("return ...;", "return ;", 7, 0));

			Array.Sort(completeWords);
			foreach (string word in completeWords)
				codeCompletionEntries.Add(new SimpleTextCompletionEntry(word));
		}

		protected override List<AbstractTextCompletionEntry> GetTextCompletionEntries(string prefix, bool forced)
		{
			List<AbstractTextCompletionEntry> results = new List<AbstractTextCompletionEntry>();

			// Matching is case-insensitive on the trimmed entry text, and an entry equal to the
			// prefix is left out, so nothing is offered once a word is fully typed. Example: `ro`
			// matches both `round` entries. An empty prefix matches every entry.
			prefix = prefix.ToLower();

			foreach (AbstractTextCompletionEntry entry in codeCompletionEntries)
			{
				string value = entry.Text.ToLower().Trim();
				if (value.StartsWith(prefix) && prefix != value)
					results.Add(entry);
			}

			// A forced request with no match returns the whole shared list rather than a copy.
			if (results.Count > 0)
				return results;
			else if (forced)
				return codeCompletionEntries;

			return results;
		}

		protected override TextLineView CreateLine(TextLine textLine)
		{
			// The cast requires every line of this pane's document to be a SourceLine.
			return new SourceLineView(mediator, this, (SourceLine)textLine);
		}

		protected override TextDocumentViewDecoration CreateDecoration(TextDocumentAnnotation annotation)
		{
			if (annotation is StructureAnnotation)
			{
				// Structure annotations are drawn as a rectangle with a mostly transparent blue
				// fill (alpha 40 of 255) and a dark blue second brush. It is placed two below
				// TEXT_BASE_Z, under the text layer.
				TextRectangleDecoration decoration = new TextRectangleDecoration((annotation as StructureAnnotation).Area, new SolidColorBrush(Color.FromArgb(40, 100, 100, 255)), new SolidColorBrush(Color.FromRgb(0, 0, 100)));
				decoration.Z = TEXT_BASE_Z - 2;
				return decoration;
			}
			return base.CreateDecoration(annotation);
		}

		/// <summary>
		/// Result of SmartIndent: the spaces before the suffix, the suffix itself, and the spaces
		/// after it. Format uses only Indentation.
		/// </summary>
		private class SmartIndentInfo
		{
			public int Indentation { get; set; }
			public int SuffixSpaces { get; set; }
			public String Suffix { get; set; }

			public SmartIndentInfo()
			{
				Indentation = 0;
				SuffixSpaces = 0;
				Suffix = "";
			}

			public override string ToString()
			{
				return "[Indentation=" + Indentation + ", Suffix=\"" + Suffix + "\", SuffixSpaces=" + SuffixSpaces + "]";
			}
		}
	}
}
