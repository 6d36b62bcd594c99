/*
 * Highlights the bracket at the caret and its matching partner. Each caret move asks the source to
 * redo its annotation. During that pass VisitHook collects every delimiter token that is one of
 * the six bracket characters. Terminate then runs only when the HighlightBracketPairs setting is
 * on: it picks the bracket touching the caret and walks the collected list with a BracketMatcher
 * until the brackets close. If a partner is found, both brackets are marked okay; otherwise only
 * the caret bracket is marked failed.
 */
using System.Collections.Generic;
using Common;
using Common.Documents;
using Common.Documents.Annotations;
using Common.Documents.Tokens;
using Common.Gui.Documents;
using Common.Services;
using Common.Settings;
using ProgrammingStudio.Gui.Sources;
using Interpreter.Sources;

namespace ProgrammingStudio.Annotations.Visitors
{
  internal class BracketPairAnnotatorVisitor : AbstractAnnotatorVisitor
  {
    private ReferenceMediator mediator;
    /// <summary>
    /// Bracket tokens in visit order, filled by VisitHook and read by Terminate; Init empties it so
    /// a reused instance does not keep tokens from an earlier pass.
    /// </summary>
    private List<Token> bracketTokens;

    internal BracketPairAnnotatorVisitor(ReferenceMediator mediator)
    {
      this.mediator = mediator;
      bracketTokens = new List<Token>();
      // Without this handler the highlight would not follow the caret, because the caret position
      // is read only in Terminate.
      mediator.Get<SourcePane>().Caret.Moved += OnCaretMoved;
    }

    private void OnCaretMoved()
    {
      mediator.Get<Source>().UpdateAnnotation();
    }

    public override void Init()
    {
      bracketTokens.Clear();
    }

    protected override void VisitHook(
      AnnotationModel model,
      Token token)
    {
      if (!token.Is(TokenType.Delimiter))
        return;
      switch (token.Value)
      {
        case "(":
        case ")":
        case "[":
        case "]":
        case "{":
        case "}":
          bracketTokens.Add(token);
          break;
        default:
          break;
      }
    }

    public override void Terminate(AnnotationModel model)
    {
      if (!ServiceLocator.I.Get<SettingsService>().Get<bool>("HighlightBracketPairs"))
        return;
      TextLocation location = mediator.Get<SourcePane>().Caret.Location;
      Token first = null;
      foreach (Token bracketToken in bracketTokens)
      {
        TextLocation start = bracketToken.SourceInterval.Start;
        // The position just past a one-character bracket, so a bracket at column 5 gives column 6.
        TextLocation afterStart = new TextLocation(start.Column + 1, start.Line);
        // An opening bracket wins when the caret is directly before it, a closing one when the
        // caret is directly after it; such a hit stops the loop, while a hit on the other side is
        // only a candidate a later token can replace. Example "()" with the caret at column 1: "("
        // records a candidate through afterStart, then ")" replaces it through start, so ")" is
        // chosen.
        if ("([{".Contains(bracketToken.Value))
        {
          if (start == location)
          {
            first = bracketToken;
            break;
          }
          if (afterStart == location)
            first = bracketToken;
        }
        else
        {
          if (afterStart == location)
          {
            first = bracketToken;
            break;
          }
          if (start == location)
            first = bracketToken;
        }
      }
      if (first == null)
        return;
      int firstIndex = bracketTokens.IndexOf(first);
      Token partner = null;
      // Opening brackets search forward from the next token and closing ones backward from the
      // previous one; the matcher gets true for the forward search and false for the backward one.
      if ("([{".Contains(first.Value))
      {
        BracketMatcher bracketMatcher = new BracketMatcher(first, true);
        for (int index = firstIndex + 1; index < bracketTokens.Count; ++index)
        {
          bracketMatcher.Register(bracketTokens[index]);
          if (bracketMatcher.BracketsClosed)
          {
            partner = bracketTokens[index];
            break;
          }
        }
      }
      else
      {
        BracketMatcher bracketMatcher = new BracketMatcher(first, false);
        for (int index = firstIndex - 1; index >= 0; --index)
        {
          bracketMatcher.Register(bracketTokens[index]);
          if (bracketMatcher.BracketsClosed)
          {
            partner = bracketTokens[index];
            break;
          }
        }
      }
      // No partner means the search ran off either end of the list without BracketMatcher
      // reporting closed.
      if (partner != null)
      {
        model.Annotate(first.SourceInterval.Start, first.SourceInterval.End, "bracket-pair-okay", true);
        model.Annotate(partner.SourceInterval.Start, partner.SourceInterval.End, "bracket-pair-okay", true);
      }
      else
        model.Annotate(first.SourceInterval.Start, first.SourceInterval.End, "bracket-pair-failed", false);
    }
  }
}
