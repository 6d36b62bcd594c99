/*
 * Walks a token stream and finds control structures: if, while, for, switch, do, and case or
 * default labels. For each one whose marking setting is on, it adds a StructureAnnotation covering
 * the structure. SkipToNextStructureStart moves to the next starting keyword, and NextStatement
 * then consumes one whole statement. The Handle methods set FirstToken at the keyword and set
 * LastToken to the token before where the iterator stops. NextStatement recurses into bodies and
 * blocks, so nested structures are collected too, each listed after the structure that encloses
 * it. The list is rebuilt and the settings are reread on every Annotate call.
 */
using System;
using System.Collections.Generic;
using Common;
using Common.Documents.Annotations;
using Common.Documents;
using Common.Documents.Tokens;
using Common.Services;
using Common.Settings;
using Interpreter.Tokens;

namespace ProgrammingStudio.Annotations {
	class StructureAnnotator : ITokenAnnotator {
		/// <summary>
		/// Filled in the order keywords are met, outer structures before the ones nested in them,
		/// and cleared at the start of each Annotate.
		/// </summary>
		private List<Structure> structures;
		/// <summary>
		/// These flags cache the Mark settings and are refreshed on each Annotate call before the
		/// found structures are filtered.
		/// </summary>
		private bool doIf;
		private bool doSwitch;
		private bool doCase;
		private bool doWhile;
		private bool doFor;
		private bool doDoWhile;

		/// <summary>
		/// Keywords at which the top-level scan may stop. NextStatement also accepts "loop", but
		/// because it is absent here, the top-level scan never starts at it.
		/// </summary>
		private static List<string> startNames = new List<string> { "if", "while", "for", "switch", "do", "case", "default" };

		public StructureAnnotator() {
			this.structures = new List<Structure>();
		}

		public void Annotate(AnnotationModel model, SourceTokenIterator iterator, int setting) {
			this.structures.Clear();

			// NextStatement consumes the whole structure, including any nested ones, so the next
			// scan resumes after it.
			while (this.SkipToNextStructureStart(iterator)) {
				this.NextStatement(iterator);
			}

			// Make sure that last-in-line structures have a last token.
			foreach (Structure structure in this.structures) {
				// LastToken stays null only when a handler ran out of tokens, for example a
				// keyword at the very end or a case with no colon. This loop ends only when the
				// iterator is exhausted, so Previous is then the last token of the stream.
				if (structure.LastToken == null) {
					structure.LastToken = iterator.Previous;
				}
			}

			this.doIf = ServiceLocator.I.Get<SettingsService>().Get<bool>("MarkIfStatements");
			this.doSwitch = ServiceLocator.I.Get<SettingsService>().Get<bool>("MarkSwitchStatements");
			this.doCase = ServiceLocator.I.Get<SettingsService>().Get<bool>("MarkCases");
			this.doWhile = ServiceLocator.I.Get<SettingsService>().Get<bool>("MarkWhileStatements");
			this.doFor = ServiceLocator.I.Get<SettingsService>().Get<bool>("MarkForStatements");
			this.doDoWhile = ServiceLocator.I.Get<SettingsService>().Get<bool>("MarkDoWhileStatements");

			foreach (Structure structure in this.structures) {
				var process = false;
				// A "loop" structure matches no case here, so process stays false and it is never
				// annotated.
				switch (structure.FirstToken.Value) {
					case "if":
						process = this.doIf;
						break;
					case "while":
						process = this.doWhile;
						break;
					case "for":
						process = this.doFor;
						break;
					case "switch":
						process = this.doSwitch;
						break;
					case "do":
						process = this.doDoWhile;
						break;
					case "case":
					case "default":
						process = this.doCase;
						break;
				}
        if (process)
        {
          model.DocumentAnnotations.Add(new StructureAnnotation(structure.FirstToken, iterator.Bounds(structure.FirstToken, structure.LastToken)));
        }
			}

		}

		private Boolean SkipToNextStructureStart(SourceTokenIterator iterator) {
			// The token type must be ReservedWord, so a matching text of any other token type does
			// not start a structure. The method returns false only at the end of the stream.
			while (iterator.HasCurrent() && (!iterator.IsCurrent(SourceTokenType.ReservedWord) || !startNames.Contains(iterator.Current.Value))) {
				iterator.Next();
			}

			return iterator.HasCurrent();
		}


		/// <summary>
		/// Consumes exactly one statement: a structure, a braced block, or any other tokens up to
		/// and including the next ";". Leading comments are skipped first.
		/// </summary>
		private void NextStatement(SourceTokenIterator iterator) {
			// Skip comments.
			while (iterator.HasCurrent() && (iterator.IsCurrent(SourceTokenType.LineComment) || iterator.IsCurrent(SourceTokenType.BlockComment))) {
				iterator.Next();
			}

			if (iterator.HasCurrent()) {
				if (iterator.IsCurrent(SourceTokenType.ReservedWord)) { // Check names
					switch (iterator.Current.Value) {
					case "if": {
							Structure structure = new Structure();
							this.structures.Add(structure);
							this.HandleIfElseStructure(iterator, structure);
							break;
						}
					case "while":
					case "for":
					case "loop":
					case "switch": {
							Structure structure = new Structure();
							this.structures.Add(structure);
							this.HandleNormalStructure(iterator, structure);
							break;
						}
					case "do": {
							Structure structure = new Structure();
							this.structures.Add(structure);
							this.HandleDoStructure(iterator, structure);
							break;
						}
					case "case":
					case "default": {
							Structure structure = new Structure();
							this.structures.Add(structure);
							this.HandleCaseDefaultStructure(iterator, structure);
							break;
						}
					default:
						// A reserved word that opens no structure, such as a plain keyword
						// statement, is skipped through its ";".
						while (iterator.HasCurrent() && !iterator.IsCurrent(TokenType.Delimiter, ";")) {
							iterator.Next();
						}

						if (iterator.HasCurrent()) {
							iterator.Next();
						}
						break;
					}
				} else if (iterator.IsCurrent(TokenType.Delimiter, "{")) { // check block
					iterator.Next();
					// Each inner statement is consumed in turn, so nested blocks and structures
					// are handled. The closing "}" is consumed if present; an unclosed block runs
					// to the end of the stream.
					while (iterator.HasCurrent() && !iterator.Current.Is(TokenType.Delimiter, "}")) {
						this.NextStatement(iterator);
					}

					if (iterator.HasCurrent()) {
						iterator.Next();
					}
				} else {
					while (iterator.HasCurrent() && !iterator.IsCurrent(TokenType.Delimiter, ";")) {
						iterator.Next();
					}

					if (iterator.HasCurrent()) {
						iterator.Next();
					}
				}
			}
		}


		/// <summary>
		/// Handles a keyword, then a bracketed header, then one body statement. For `while (a(b))
		/// x;` the matcher opens at the first "(" and registers a, (, b, ), ). It closes after the
		/// last ")", the body consumes `x;`, and LastToken becomes that ";". A switch body is the
		/// braced block, so its case labels are picked up as structures inside it.
		/// </summary>
		private void HandleNormalStructure(SourceTokenIterator iterator, Structure structure) {
			structure.FirstToken = iterator.Current;
			iterator.Next();

			if (iterator.HasCurrent()) {
				// Check until parantes is balanced.
				BracketMatcher bracketMatcher = new BracketMatcher(iterator.Current, true);
				iterator.Next();
				while (iterator.HasCurrent() && !bracketMatcher.BracketsClosed) {
					bracketMatcher.Register(iterator.Current);
					iterator.Next();
				}

				this.NextStatement(iterator);
					
				structure.LastToken = iterator.Previous;
			}
		}
	
		/// <summary>
		/// Like HandleNormalStructure, plus an optional else. In `if (a) x; else if (b) y; else z;`
		/// the inner if runs from the second "if" to the final ";". The outer if ends at that same
		/// ";", so it spans the whole chain.
		/// </summary>
		private void HandleIfElseStructure(SourceTokenIterator iterator, Structure structure) {
			structure.FirstToken = iterator.Current;
			iterator.Next();

			if (iterator.HasCurrent()) {
				// Check until parantes is balanced.
				BracketMatcher bracketMatcher = new BracketMatcher(iterator.Current, true);
				iterator.Next();
				while (iterator.HasCurrent() && !bracketMatcher.BracketsClosed) {
					bracketMatcher.Register(iterator.Current);
					iterator.Next();
				}

				this.NextStatement(iterator);

				// Check else.
				if (iterator.HasCurrent() && iterator.IsCurrent(SourceTokenType.ReservedWord, "else")) {
					iterator.Next();
					this.NextStatement(iterator);
				}

				structure.LastToken = iterator.Previous;
			}
		}
	
		/// <summary>
		/// Handles do, its body, then an optional `while (...)` header and ";". If no while
		/// follows, the structure ends after the body.
		/// </summary>
		private void HandleDoStructure(SourceTokenIterator iterator, Structure structure) {
			structure.FirstToken = iterator.Current;
			iterator.Next();

			if (iterator.HasCurrent()) {
				this.NextStatement(iterator);

				if (iterator.HasCurrent() && iterator.IsCurrent(SourceTokenType.ReservedWord, "while")) {
					iterator.Next();

					if (iterator.HasCurrent()) {
						// Check until parantes is balanced.
						BracketMatcher bracketMatcher = new BracketMatcher(iterator.Current, true);
						iterator.Next();
						while (iterator.HasCurrent() && !bracketMatcher.BracketsClosed) {
							bracketMatcher.Register(iterator.Current);
							iterator.Next();
						}
					}
						
					if (iterator.HasCurrent() && iterator.IsCurrent(TokenType.Delimiter, ";")) {
						iterator.Next();
					}
				}

				structure.LastToken = iterator.Previous;
			}
		}

		/// <summary>
		/// The matcher starts empty, so the label ends only at a ":" met with no brackets open. A
		/// colon inside parentheses therefore does not end it.
		/// </summary>
		private void HandleCaseDefaultStructure(SourceTokenIterator iterator, Structure structure) {
			structure.FirstToken = iterator.Current;
			iterator.Next();

			// Check until colon is read or paranthese are closed.
			BracketMatcher bracketMatcher = new BracketMatcher(true);
			while (iterator.HasCurrent() && (!iterator.IsCurrent(TokenType.Delimiter, ":") || !bracketMatcher.BracketsClosed)) {
				bracketMatcher.Register(iterator.Current);
				iterator.Next();
			}

			// Check case.
			if (iterator.HasCurrent() && iterator.IsCurrent(TokenType.Delimiter, ":")) {
				iterator.Next();

				// Statements belong to this label until the next case, default or "}". The "}" is
				// not consumed, so the enclosing switch block can close itself. A braced block is
				// consumed whole, so only labels at this level stop the loop. For `case 1: a;
				// break; case 2:` the structure spans from "case" to the ";" after break.
				while (iterator.HasCurrent() && !iterator.IsCurrent(SourceTokenType.ReservedWord, "case") && !iterator.IsCurrent(SourceTokenType.ReservedWord, "default") && !iterator.IsCurrent(TokenType.Delimiter, "}")) {
					this.NextStatement(iterator);
				}

				structure.LastToken = iterator.Previous;
			}
		}
	}
}
