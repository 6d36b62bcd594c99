/*
 * Source-editor line view that colours each text piece from its syntax annotation and registers
 * decorations for error and bracket-matching annotations. The decoration prototypes are static and
 * so shared by every line view. UpdateVisualAnnotation first sets a brush per piece, then binds
 * annotation names to those prototypes through AddLineAnnotation.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Common;
using Common.Documents;
using Common.Documents.Annotations;
using Common.Gui.Documents;
using Common.Gui.Documents.TextLineViewDecorations;
using Interpreter.Sources;
using ProgrammingStudio.Annotations.Visitors;
using Interpreter.Tokens;


namespace ProgrammingStudio.Gui.Sources
{
	class SourceLineView : TextLineView
	{
		static TextLineUnderlineDecoration redUnderlinePrototype
			= new TextLineUnderlineDecoration(0, 0, Brushes.Red, 0.8);

		static TextLineBackgroundDecoration errorBackgroundPrototype
			= new TextLineBackgroundDecoration(0, 0,
				new SolidColorBrush(Color.FromArgb(20, 255, 0, 0)));

		static TextLineBackgroundDecoration missingBracketBackgroundPrototype
			= new TextLineBackgroundDecoration(0, 0,
				new SolidColorBrush(Color.FromArgb(120, 255, 0, 0)));

		static TextLineBackgroundDecoration bracketsFailedBoxPrototype
			= new TextLineBackgroundDecoration(0, 0, null, Brushes.Red);

		static TextLineBackgroundDecoration highlightBackground
			= new TextLineBackgroundDecoration(0, 0, Brushes.Yellow);

		
		internal SourceLineView(ReferenceMediator mediator, SourcePane sourcePane, SourceLine sourceLine)
			: base(mediator, sourcePane, sourceLine)
		{
		}

		protected override void UpdateVisualAnnotation(TextLineAnnotation annotation)
		{
			// A null annotation skips only the colouring; the decoration registrations below still
			// run.
			if (annotation != null)
			{
				foreach (TextPieceView pieceView in textViews)
				{
					// SYNTAX ***********************************************************
					SyntaxAnnotation syntax = (SyntaxAnnotation)annotation[pieceView.Column, "syntax"];
					// Pieces whose column lies at or beyond the annotation length keep their
					// current brush, as do pieces without a syntax annotation.
					if (syntax != null && pieceView.Column < annotation.Length)
					{
						// Reserved words turn blue, comments green, and all literal kinds red;
						// other token types keep their brush unless handled below.
						if (syntax.TokenType.Equals(SourceTokenType.ReservedWord))
							pieceView.NormalBrush = Brushes.Blue;
						else if (syntax.TokenType.EqualsAnyOf(SourceTokenType.LineComment, SourceTokenType.BlockComment))
							pieceView.NormalBrush = Brushes.Green;
						else if (syntax.TokenType.EqualsAnyOf(SourceTokenType.IntegerLiteral, SourceTokenType.LongLiteral, SourceTokenType.DoubleLiteral, SourceTokenType.BooleanLiteral, SourceTokenType.CharacterLiteral, SourceTokenType.StringLiteral))
							pieceView.NormalBrush = Brushes.Red;
						else if (syntax.Token.Type.Equals(SourceTokenType.Identifier))
						{
							// The identifier null is coloured red like a literal; every other
							// identifier is left unchanged.
							if (syntax.Token.Value == "null")
								pieceView.NormalBrush = Brushes.Red;
						}
						else if (syntax.Token.Type.Equals(SourceTokenType.Operator))
						{
							// The operators instanceof and is are coloured blue like reserved
							// words.
							if (syntax.Token.Value == "instanceof" || syntax.Token.Value == "is")
								pieceView.NormalBrush = Brushes.Blue;
						}
					}
				}
			}

			// The "error" name is registered twice, so an error line gets both a red underline and
			// the faint red background.
			AddLineAnnotation("error", 1, redUnderlinePrototype);
			AddLineAnnotation("error", -2, errorBackgroundPrototype);
 			AddLineAnnotation("bracket-pair-okay", -1, highlightBackground);
 			AddLineAnnotation("bracket-pair-failed", -1, missingBracketBackgroundPrototype);
 			AddLineAnnotation("brackets-failed", -1, bracketsFailedBoxPrototype);
		}
	}
}
