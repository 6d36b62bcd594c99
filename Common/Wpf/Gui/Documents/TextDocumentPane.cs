/*
 * Shows a TextDocument taken from the mediator as one TextLineView per line on this canvas, with
 * the caret, marking rectangles and annotation decorations layered by z-index around TEXT_BASE_Z.
 * Each change to the text goes through Edit, which clamps the range, replaces it in the document
 * and pushes a TextEdit on the command stack; Undo and Redo replay those records straight on the
 * document. Refresh derives the marked area from the anchor and the caret, and runs on every caret
 * move and after edits. ApplySettings computes CharWidth and LineHeight, which every pixel
 * position here depends on, before it lays out the line views.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Common.Documents;
using Common.Documents.Annotations;
using Common.Gui.Documents.TextCompletion;
using Common.Gui.Documents.TextDocumentDecorations;
using Common.Services;
using Common.Settings;

namespace Common.Gui.Documents {

    /// <summary>
    /// Shows the TextDocument of the mediator and edits it: typing, caret and marked area,
    /// clipboard, undo and redo, text completion, and the annotations of the document drawn by
    /// the line views and decorations. Registers itself in the mediator. Every edit goes through
    /// the command stack; ends of ranges given to the public methods are included in the range.
    /// </summary>
    public class TextDocumentPane : Canvas {

        /// <summary>
        /// Line views sit at this z-index, the caret one above and the marking rectangles one
        /// below, so the marking shows behind the text and the caret in front of it.
        /// </summary>
        public const int TEXT_BASE_Z = 10;

        /// <summary>
        /// The settings that the pane and its line numbers are drawn with.
        /// </summary>
        private static readonly string[] SETTINGS = {
            "TextDocumentFontSize", "TextDocumentFontFamilyName", "TextDocumentFontWeight", "TextDocumentColorTheme",
            "TextDocumentBackgroundColor", "TextDocumentBackgroundRectangles", "TextDocumentBackgroundRectangleColor",
            "TextDocumentLeftMargin", "TextDocumentTopMargin", "ShowNewLines", "AutoCodeCompletion",
            "LineNumberFontFamilyName", "LineNumberBackgroundColor", "LineNumberBackgroundRectangleColor",
            "LineNumberLeftMargin", "LineNumberRightMargin"
        };

        /// <summary>
        /// Handed to every TextLineView made by CreateLine.
        /// </summary>
        protected ReferenceMediator mediator;
        /// <summary>
        /// Its Moved event runs Refresh, so setting Location redraws the caret and the marking.
        /// </summary>
        protected TextCaret caret;
        /// <summary>
        /// Written only by Refresh, from anchor and caret; its End is the last marked character,
        /// not the place after it.
        /// </summary>
        protected MarkedArea markedArea;

        private readonly TextDocument document;
        /// <summary>
        /// Advanced by Type for each input and cleared by MoveCaret, so OnTextInputHook can tell
        /// consecutive inputs from inputs after a caret move.
        /// </summary>
        private readonly Chord chord = new Chord();
        private readonly CommandStack commandStack = new CommandStack();
        /// <summary>
        /// One view per document line, in line order; SyncLineViews replaces the whole list.
        /// </summary>
        private List<TextLineView> lineViews = new List<TextLineView>();
        /// <summary>
        /// The elements built by ShowAnnotation, kept so the next call can take them off the
        /// canvas.
        /// </summary>
        private readonly List<UIElement> decorations = new List<UIElement>();
        /// <summary>
        /// The rectangles Refresh draws for the marked area, one per line, rebuilt on each call.
        /// </summary>
        private readonly List<UIElement> markings = new List<UIElement>();
        private readonly Rectangle caretView;
        private readonly Popup completionPopup;
        private readonly ListBox completionList;
        /// <summary>
        /// The fixed end of the marked area while the caret is the moving end; null means nothing
        /// is marked. Every edit method sets it to null.
        /// </summary>
        private TextLocation anchor;
        /// <summary>
        /// Null when the alternating line backgrounds are off; OnRender then draws none.
        /// </summary>
        private Brush rectangleBrush;
        private bool autoCodeCompletion;

        public TextDocumentPane(ReferenceMediator mediator) {
            this.mediator = mediator;
            // The pane registers itself first, then takes the document, which is used at once
            // below, so the mediator must already hold a TextDocument.
            mediator.Set(this);
            document = mediator.Get<TextDocument>();
            caret = new TextCaret(document);
            markedArea = new MarkedArea();

            Focusable = true;
            FocusVisualStyle = null;
            Cursor = Cursors.IBeam;
            // Hidden until the pane has keyboard focus; OnKeyboardFocusChanged shows it.
            caretView = new Rectangle { Width = 1.5, Fill = Brushes.Black, Visibility = Visibility.Hidden };
            SetZIndex(caretView, TEXT_BASE_Z + 1);
            Children.Add(caretView);

            // Neither the list nor its items can take focus, so keys keep reaching this pane and
            // HandleCompletionKey moves the selection.
            var itemStyle = new Style(typeof(ListBoxItem));
            itemStyle.Setters.Add(new Setter(FocusableProperty, false));
            completionList = new ListBox { DisplayMemberPath = "Header", MaxHeight = 200, Focusable = false, ItemContainerStyle = itemStyle };
            completionList.MouseDoubleClick += delegate { AcceptCompletion(); };
            // Relative placement makes the offsets set in UpdateCompletion pane coordinates.
            completionPopup = new Popup { Child = completionList, PlacementTarget = this, Placement = PlacementMode.Relative };

            document.Changed += OnDocumentChanged;
            document.AnnotationUpdated += ShowAnnotation;
            caret.Moved += Refresh;
            GotFocus += OnGotFocus;
            IsKeyboardFocusedChanged += OnKeyboardFocusChanged;
            Loaded += OnLoaded;
            // Runs last because it sets caretView's height and lays out line views for the
            // document set above.
            ApplySettings();
        }

        /// <summary>
        /// Raised when the pane has read the settings again, for the line numbers and the layout.
        /// </summary>
        public event SenderlessEventHandler SettingsApplied;

        public TextDocument Document {
            get { return document; }
        }

        public TextCaret Caret {
            get { return caret; }
        }

        public MarkedArea MarkedArea {
            get { return markedArea; }
        }

        public CommandStack CommandStack {
            get { return commandStack; }
        }

        /// <summary>
        /// Fixed at 2 columns; Indent uses it for tab stops and for how far lines move.
        /// </summary>
        public int TabSize {
            get { return 2; }
        }

        /// <summary>
        /// Set by whoever checks the brackets of the document.
        /// </summary>
        public bool HasBracketProblem { get; set; }

        internal Typeface Typeface { get; private set; }

        internal double FontSize { get; private set; }

        /// <summary>
        /// The room left of and above the text.
        /// </summary>
        internal double LeftMargin { get; private set; }

        internal double TopMargin { get; private set; }

        internal bool ShowNewLines { get; private set; }

        /// <summary>
        /// The measured width of "M", taken as the width of every column.
        /// </summary>
        internal double CharWidth { get; private set; }

        /// <summary>
        /// Set by ApplySettings; a line's top is TopMargin plus its index times this value.
        /// </summary>
        internal double LineHeight { get; private set; }

        internal double ExtentWidth {
            get {
                int longest = 0;
                for (int i = 0; i < document.Count; i++) {
                    longest = Math.Max(longest, document[i].LengthWithoutNewLine);
                }
                return LeftMargin + (longest + 2) * CharWidth;
            }
        }

        /// <summary>
        /// Leaves one spare line below the last; 10 lines, LineHeight 16 and TopMargin 0 give 176.
        /// </summary>
        internal double ExtentHeight {
            get { return TopMargin + (document.Count + 1) * LineHeight; }
        }

        /// <summary>
        /// Keys outside SETTINGS are ignored. SettingsApplied is raised after ApplySettings, so
        /// listeners read the new metrics.
        /// </summary>
        public virtual void OnSettingsChanged(string key, object value) {
            if (Array.IndexOf(SETTINGS, key) >= 0) {
                ApplySettings();
                if (SettingsApplied != null) {
                    SettingsApplied();
                }
            }
        }

        /// <summary>
        /// Reads the font, the colours, the margins (in characters and lines), the alternating line
        /// backgrounds, the newline marks and automatic completion, and draws the lines anew.
        /// </summary>
        private void ApplySettings() {
            // Each Get falls back to the default given here when the setting is absent.
            SettingsService settings = ServiceLocator.I.Get<SettingsService>();
            FontSize = settings.Get("TextDocumentFontSize", 13.0);
            Typeface = new Typeface(new FontFamily(settings.Get("TextDocumentFontFamilyName", "Consolas")), FontStyles.Normal,
                settings.Get("TextDocumentFontWeight", FontWeights.Normal), FontStretches.Normal);
            // A one-letter sample measured with its trailing space width gives the column width in
            // pixels.
            var sample = new FormattedText("M", CultureInfo.InvariantCulture, FlowDirection.LeftToRight, Typeface, FontSize, Brushes.Black, 1.0);
            CharWidth = sample.WidthIncludingTrailingWhitespace;
            // Rounded up to whole pixels; a line spacing of 1.17 at size 13 gives 15.21, so 16.
            LineHeight = Math.Ceiling(Typeface.FontFamily.LineSpacing * FontSize);
            // The margin settings count characters and lines; 2 with CharWidth 7 gives 14 pixels.
            LeftMargin = settings.Get("TextDocumentLeftMargin", 0.0) * CharWidth;
            TopMargin = settings.Get("TextDocumentTopMargin", 0.0) * LineHeight;
            Background = new SolidColorBrush(ThemeColor(settings.Get("TextDocumentBackgroundColor", Colors.White)));
            rectangleBrush = settings.Get("TextDocumentBackgroundRectangles", false)
                ? new SolidColorBrush(ThemeColor(settings.Get("TextDocumentBackgroundRectangleColor", Colors.WhiteSmoke))) : null;
            ShowNewLines = settings.Get("ShowNewLines", false);
            autoCodeCompletion = settings.Get("AutoCodeCompletion", true);
            caretView.Height = LineHeight;
            // SyncLineViews would keep views it finds in lineViews, so they are dropped here to
            // make new ones with the new font.
            foreach (TextLineView view in lineViews) {
                Children.Remove(view);
            }
            lineViews.Clear();
            SyncLineViews();
            // The new line views have no annotations yet, and the decorations must be rebuilt with
            // the new CharWidth and LineHeight.
            ShowAnnotation();
            Refresh();
        }

        /// <summary>
        /// The colour settings hold the colours of the blue theme; the white theme takes their
        /// lightness in grey, and the green theme swaps their green and blue.
        /// </summary>
        internal static Color ThemeColor(Color color) {
            // An unknown theme name leaves the colour as it is.
            switch (ServiceLocator.I.Get<SettingsService>().Get("TextDocumentColorTheme", "blue")) {
                case "white":
                    // The sum is taken as an int, so white (255, 255, 255) gives 765 / 3 = 255
                    // without overflow; (30, 60, 90) gives grey 60.
                    byte grey = (byte)((color.R + color.G + color.B) / 3);
                    return Color.FromArgb(color.A, grey, grey, grey);
                case "green":
                    // Green and blue trade places: (30, 60, 90) becomes (30, 90, 60).
                    return Color.FromArgb(color.A, color.R, color.B, color.G);
            }
            return color;
        }

        /// <summary>
        /// Every other line is drawn on the rectangle colour, when the settings ask for it.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext) {
            // base.OnRender draws the background first; the stripes go on top of it and under the
            // children.
            base.OnRender(drawingContext);
            if (rectangleBrush != null) {
                for (int line = 1; line < document.Count; line += 2) {
                    drawingContext.DrawRectangle(rectangleBrush, null, new Rect(0, TopMargin + line * LineHeight, ActualWidth, LineHeight));
                }
            }
        }

        /// <summary>
        /// Does nothing here; it is a hook for derived panes.
        /// </summary>
        protected virtual void OnGotFocus(object sender, RoutedEventArgs e) {
        }

        /// <summary>
        /// Keeps the line views in step with the lines of the document.
        /// </summary>
        protected virtual void OnDocumentChanged(TextDocument textDocument, ITextChangedEvent e) {
            // An override that skips this call leaves the line views out of step with the lines.
            SyncLineViews();
        }

        /// <summary>
        /// Gets each typed text before it is inserted, and returns the text to insert, or null
        /// when it has dealt with the input itself. The chord tells what the previous input did.
        /// </summary>
        protected virtual string OnTextInputHook(TextCaret caret, string text, Chord chord) {
            // Returns the text unchanged, so plain typing inserts it as it came.
            return text;
        }

        /// <summary>
        /// Whether typing the word before the caret opens the completion list.
        /// </summary>
        protected virtual bool ActivateTextCompletionHook(string prefix) {
            // Always allows the list; the entries below still decide whether it opens.
            return true;
        }

        /// <summary>
        /// The entries for the word before the caret; forced when asked for with Ctrl+Space.
        /// </summary>
        protected virtual List<AbstractTextCompletionEntry> GetTextCompletionEntries(string prefix, bool forced) {
            // An empty list keeps the completion popup closed in this class.
            return new List<AbstractTextCompletionEntry>();
        }

        protected virtual TextLineView CreateLine(TextLine textLine) {
            return new TextLineView(mediator, this, textLine);
        }

        /// <summary>
        /// The decoration drawn for an annotation of the whole document, or null for none.
        /// </summary>
        protected virtual TextDocumentViewDecoration CreateDecoration(TextDocumentAnnotation annotation) {
            // Null means that annotation gets no decoration.
            return null;
        }

        /// <summary>
        /// GetText stops before its end, so end is moved one character on; start (0, 0) and end (2,
        /// 0) copy three characters.
        /// </summary>
        public string CopyText(TextLocation start, TextLocation end) {
            return document.GetText(start, After(end));
        }

        /// <summary>
        /// Puts the caret after the inserted text.
        /// </summary>
        public void InsertText(TextLocation location, string text, string description) {
            // Refresh is called as well, since the marking must disappear even when the caret does
            // not move.
            anchor = null;
            caret.Location = Edit(location, location, text, description, null);
            Refresh();
        }

        /// <summary>
        /// The end is included, so DeleteText(location, location) removes the single character
        /// there, as Backspace and Delete use it.
        /// </summary>
        public void DeleteText(TextLocation start, TextLocation end, string description) {
            anchor = null;
            Edit(start, After(end), "", description, null);
            caret.Location = start;
            Refresh();
        }

        /// <summary>
        /// Puts the caret after the new text.
        /// </summary>
        public void ReplaceText(TextLocation start, TextLocation end, string text, string description) {
            anchor = null;
            caret.Location = Edit(start, After(end), text, description, null);
            Refresh();
        }

        /// <summary>
        /// Puts the caret where the marked area started.
        /// </summary>
        public void DeleteMarkedArea(string description) {
            if (markedArea.IsValid) {
                TextLocation start = markedArea.Start;
                DeleteText(start, markedArea.End, description);
            }
        }

        /// <summary>
        /// Replaces the text of the lines from start on by the given texts; a null text leaves its
        /// line as it is.
        /// </summary>
        public void ReplaceLines(int start, string[] lines, string description) {
            // With no lines, start + Length - 1 would end before start, so nothing is done.
            if (lines.Length == 0) {
                return;
            }
            TransformLines(start, start + lines.Length - 1, delegate(string text) {
                string[] texts = text.Split('\n');
                for (int i = 0; i < lines.Length && i < texts.Length; i++) {
                    if (lines[i] != null) {
                        texts[i] = lines[i];
                    }
                }
                return string.Join("\n", texts);
            }, description, null);
        }

        /// <summary>
        /// Replaces the text of the line by what transform makes of it.
        /// </summary>
        public void TransformLine(Func<string, string> transform, int line) {
            // The description "Transform line" names this step in the command stack.
            TransformLines(line, line, transform, "Transform line", null);
        }

        /// <summary>
        /// Replaces the lines of the marked area, joined by "\n", by what transform makes of them.
        /// </summary>
        public void TransformSelectedLines(Func<string, string> transform) {
            if (markedArea.IsValid) {
                // Whole lines are used even when the marking starts or ends inside a line.
                TransformLines(markedArea.Start.Line, markedArea.End.Line, transform, "Transform lines", null);
            }
        }

        public void MoveCaretTo(TextLocation location) {
            // Drops any marking and closes the completion list, then takes focus so the caret
            // shows.
            MoveCaret(location, false);
            Focus();
        }

        public void SaveToFile() {
            // Saves to the path the document already has.
            SaveToFile(document.Path);
        }

        public void SaveToFile(string path) {
            document.SaveToFile(path);
            // Runs only after the document has written without throwing, so a failed save leaves
            // the stack as it was.
            commandStack.MarkSaved();
        }

        /// <summary>
        /// Replaces from start up to end, end not included, as one undoable edit, and returns the
        /// place after the new text.
        /// </summary>
        private TextLocation Edit(TextLocation start, TextLocation end, string text, string description, ITextChangedEvent change) {
            // Both ends are clamped into the document and a reversed range becomes empty at start,
            // so any input gives a valid replace.
            start = document.Clamp(start);
            end = document.Clamp(end);
            if (end.CompareTo(start) < 0) {
                end = start;
            }
            // Read before the replace, since the undo record needs the old text.
            string removed = document.GetText(start, end);
            TextLocation after = document.Replace(start, end, text, change);
            // An edit that removes and inserts nothing is not pushed, so undo skips no empty
            // steps.
            if (removed.Length > 0 || text.Length > 0) {
                // The record keeps the start, the removed text and the inserted text as read back
                // from the document between start and after.
                commandStack.Push(new TextEdit(start, removed, document.GetText(start, after), description));
            }
            return after;
        }

        private void TransformLines(int first, int last, Func<string, string> transform, string description, ITextChangedEvent change) {
            // From column 0 of the first line to the place LocationIfCaretAtEndOfLine gives for
            // the last.
            TextLocation start = new TextLocation(0, first);
            TextLocation end = document.LocationIfCaretAtEndOfLine(last);
            string text = document.GetText(start, end);
            string result = transform(text);
            // An unchanged result makes no edit and no undo step.
            if (result != text) {
                Edit(start, end, result, description, change);
                // Reassigning the caret runs its setter again against the changed lines.
                caret.Location = caret.Location;
                Refresh();
            }
        }

        /// <summary>
        /// The place after the character at the location.
        /// </summary>
        private TextLocation After(TextLocation location) {
            document.AdvanceLocation(ref location, false);
            return location;
        }

        /// <summary>
        /// The place after the text when it starts at start.
        /// </summary>
        private static TextLocation EndOf(TextLocation start, string text) {
            int newline = text.LastIndexOf('\n');
            if (newline < 0) {
                return new TextLocation(start.Column + text.Length, start.Line);
            }
            return new TextLocation(text.Length - newline - 1, start.Line + text.Split('\n').Length - 1);
        }

        private void Undo() {
            // Returns null when nothing is left to undo.
            TextEdit edit = commandStack.Undo();
            if (edit != null) {
                anchor = null;
                // The span the edit inserted runs from its start to EndOf its inserted text and is
                // put back to the removed text. It goes straight to the document, not through
                // Edit, so nothing new is pushed.
                caret.Location = document.Replace(edit.Start, EndOf(edit.Start, edit.Inserted), edit.Removed);
                Refresh();
            }
        }

        private void Redo() {
            TextEdit edit = commandStack.Redo();
            if (edit != null) {
                anchor = null;
                // The span that holds the removed text gets the inserted text again, with the
                // caret after it.
                caret.Location = document.Replace(edit.Start, EndOf(edit.Start, edit.Removed), edit.Inserted);
                Refresh();
            }
        }

        /// <summary>
        /// Views are looked up by TextLine, so lines that survive an edit keep their view and only
        /// new lines get a new one; each view is then placed by its index.
        /// </summary>
        private void SyncLineViews() {
            var oldViews = new Dictionary<TextLine, TextLineView>();
            foreach (TextLineView view in lineViews) {
                oldViews[view.Line] = view;
            }
            var views = new List<TextLineView>();
            for (int i = 0; i < document.Count; i++) {
                TextLineView view;
                if (oldViews.TryGetValue(document[i], out view)) {
                    oldViews.Remove(document[i]);
                } else {
                    view = CreateLine(document[i]);
                    SetZIndex(view, TEXT_BASE_Z);
                    Children.Add(view);
                }
                SetLeft(view, LeftMargin);
                SetTop(view, TopMargin + i * LineHeight);
                views.Add(view);
            }
            // Views left over belong to lines no longer in the document.
            foreach (TextLineView view in oldViews.Values) {
                Children.Remove(view);
            }
            lineViews = views;
            // The alternating stripes in OnRender depend on the line count, so the canvas is
            // redrawn.
            InvalidateVisual();
        }

        /// <summary>
        /// Each line view gets the annotation of the same index, or null when the document has no
        /// annotation model.
        /// </summary>
        private void ShowAnnotation() {
            AnnotationModel model = document.Annotation;
            for (int i = 0; i < lineViews.Count; i++) {
                lineViews[i].Annotation = model != null ? model.GetLineAnnotation(i) : null;
            }
            foreach (UIElement decoration in decorations) {
                Children.Remove(decoration);
            }
            decorations.Clear();
            if (model != null) {
                foreach (TextDocumentAnnotation annotation in model.DocumentAnnotations) {
                    TextDocumentViewDecoration decoration = CreateDecoration(annotation);
                    if (decoration != null) {
                        UIElement element = decoration.CreateElement(CharWidth, LineHeight);
                        // CreateElement places elements relative to the text, so the margins are
                        // added here; left 14 with LeftMargin 14 ends at 28.
                        SetLeft(element, LeftMargin + GetLeft(element));
                        SetTop(element, TopMargin + GetTop(element));
                        SetZIndex(element, decoration.Z);
                        Children.Add(element);
                        decorations.Add(element);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the caret and the marked area where they are now.
        /// </summary>
        private void Refresh() {
            // Column 5 with CharWidth 7 and LeftMargin 14 puts the caret at x 49.
            SetLeft(caretView, LeftMargin + caret.Location.Column * CharWidth);
            SetTop(caretView, TopMargin + caret.Location.Line * LineHeight);
            foreach (UIElement marking in markings) {
                Children.Remove(marking);
            }
            markings.Clear();
            if (anchor != null) {
                // Edits may have shortened the document, so the anchor is kept inside it.
                anchor = document.Clamp(anchor);
            }
            if (anchor == null || anchor == caret.Location) {
                markedArea.Clear();
                return;
            }
            // Whichever of anchor and caret comes first starts the marking, whichever way the user
            // dragged.
            TextLocation start = anchor.CompareTo(caret.Location) < 0 ? anchor : caret.Location;
            TextLocation end = start == anchor ? caret.Location : anchor;
            // The marked area stores its last character, so the end is moved back one; anchor (2,
            // 0) and caret (5, 0) mark (2, 0) to (4, 0).
            TextLocation last = end;
            document.BackLocation(ref last);
            markedArea.Set(start, last);
            for (int line = start.Line; line <= end.Line; line++) {
                int from = line == start.Line ? start.Column : 0;
                // Lines before the end line are marked one column past their text to show that
                // their newline is marked too; a 10-character line gets columns 0 to 11.
                int to = line == end.Line ? end.Column : document[line].LengthWithoutNewLine + 1;
                var marking = new Rectangle { Width = (to - from) * CharWidth, Height = LineHeight, Fill = Brushes.LightSkyBlue };
                SetLeft(marking, LeftMargin + from * CharWidth);
                SetTop(marking, TopMargin + line * LineHeight);
                SetZIndex(marking, TEXT_BASE_Z - 1);
                Children.Add(marking);
                markings.Add(marking);
            }
        }

        /// <summary>
        /// Moves the caret, extending the marked area from where it was, or dropping it.
        /// </summary>
        private void MoveCaret(TextLocation location, bool extend) {
            // Any caret move ends the current chord and closes the completion list.
            chord.Clear();
            CloseCompletion();
            if (!extend) {
                anchor = null;
            } else if (anchor == null) {
                // With extend, an anchor already set stays, so Shift+Right twice from (3, 0) marks
                // from (3, 0) to (5, 0).
                anchor = caret.Location;
            }
            caret.Location = location;
            Refresh();
        }

        private void OnLoaded(object sender, RoutedEventArgs e) {
            // The annotation is worked out only if the document has none yet.
            if (document.Annotation == null) {
                document.UpdateAnnotation();
            }
        }

        private void OnKeyboardFocusChanged(object sender, DependencyPropertyChangedEventArgs e) {
            // The caret shows only while the pane has keyboard focus; losing it also closes the
            // completion list.
            caretView.Visibility = IsKeyboardFocused ? Visibility.Visible : Visibility.Hidden;
            if (!IsKeyboardFocused) {
                CloseCompletion();
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
            base.OnMouseLeftButtonDown(e);
            Focus();
            // Capturing the mouse keeps drag moves coming while the pointer leaves the pane; Shift
            // extends the marking from the caret.
            CaptureMouse();
            MoveCaret(LocationAt(e.GetPosition(this)), (Keyboard.Modifiers & ModifierKeys.Shift) != 0);
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            if (IsMouseCaptured && e.LeftButton == MouseButtonState.Pressed) {
                // Dragging extends from the anchor set when the button went down.
                MoveCaret(LocationAt(e.GetPosition(this)), true);
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e) {
            base.OnMouseLeftButtonUp(e);
            ReleaseMouseCapture();
        }

        private TextLocation LocationAt(Point point) {
            // The column is rounded, so a click on the right half of a character puts the caret
            // after it: x 17 past the margin with CharWidth 7 gives 2.43, so 2. The line is cut
            // down by the cast and never below 0.
            return document.Clamp(new TextLocation((int)Math.Round((point.X - LeftMargin) / CharWidth), (int)Math.Max(0, (point.Y - TopMargin) / LineHeight)));
        }

        protected override void OnTextInput(TextCompositionEventArgs e) {
            base.OnTextInput(e);
            // Control without Alt is a shortcut and types nothing; Ctrl+Alt, which AltGr sends,
            // still types.
            bool controlOnly = (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Alt)) == ModifierKeys.Control;
            // Control characters such as backspace are left to OnKeyDown.
            if (!e.Handled && !controlOnly && !string.IsNullOrEmpty(e.Text) && !char.IsControl(e.Text[0])) {
                e.Handled = true;
                Type(e.Text);
            }
        }

        private void Type(string text) {
            // The chord moves on before the hook sees it.
            chord.Next();
            text = OnTextInputHook(caret, text, chord);
            // Null means the hook dealt with the input, so nothing is inserted.
            if (text == null) {
                CloseCompletion();
                return;
            }
            // Deleting the marking and inserting the text are two separate undo steps.
            DeleteMarkedArea("Delete marked area");
            InsertText(caret.Location, text.NormalizeNewlines("\n"), "Typing");
            UpdateCompletion(false);
        }

        protected override void OnKeyDown(KeyEventArgs e) {
            base.OnKeyDown(e);
            ModifierKeys modifiers = Keyboard.Modifiers;
            // Alt combinations are left to others.
            if (e.Handled || (modifiers & ModifierKeys.Alt) != 0) {
                return;
            }
            bool control = (modifiers & ModifierKeys.Control) != 0;
            bool shift = (modifiers & ModifierKeys.Shift) != 0;
            // With the list open its keys come first; a key it does not take, such as Enter with
            // nothing chosen, goes on to the ordinary handling.
            e.Handled = completionPopup.IsOpen && HandleCompletionKey(e.Key)
                || (control ? HandleControlKey(e.Key, shift) : HandleKey(e.Key, shift));
        }

        private bool HandleKey(Key key, bool shift) {
            TextLocation location = caret.Location;
            switch (key) {
                case Key.Left:
                    document.BackLocation(ref location);
                    MoveCaret(location, shift);
                    return true;
                case Key.Right:
                    document.AdvanceLocation(ref location, false);
                    MoveCaret(location, shift);
                    return true;
                case Key.Up:
                    // Up and Down keep the column and change only the line.
                    MoveCaret(new TextLocation(location.Column, Math.Max(0, location.Line - 1)), shift);
                    return true;
                case Key.Down:
                    MoveCaret(new TextLocation(location.Column, location.Line + 1), shift);
                    return true;
                case Key.PageUp:
                    MoveCaret(new TextLocation(location.Column, Math.Max(0, location.Line - LinesPerPage())), shift);
                    return true;
                case Key.PageDown:
                    MoveCaret(new TextLocation(location.Column, location.Line + LinesPerPage()), shift);
                    return true;
                case Key.Home:
                    MoveCaret(new TextLocation(0, location.Line), shift);
                    return true;
                case Key.End:
                    MoveCaret(document.LocationIfCaretAtEndOfLine(location.Line), shift);
                    return true;
                case Key.Back:
                    // A marking is deleted as a whole; otherwise the character before the caret is
                    // deleted when BackLocation reports it moved back, so nothing happens at the
                    // start of the document.
                    if (markedArea.IsValid) {
                        DeleteMarkedArea("Delete marked area");
                    } else if (document.BackLocation(ref location)) {
                        DeleteText(location, location, "Backspace");
                    }
                    if (completionPopup.IsOpen) {
                        UpdateCompletion(false);
                    }
                    return true;
                case Key.Delete:
                    if (markedArea.IsValid) {
                        DeleteMarkedArea("Delete marked area");
                    } else if (document[location] != '\0') {
                        DeleteText(location, location, "Delete");
                    }
                    return true;
                case Key.Tab:
                    Indent(shift);
                    return true;
                case Key.Enter:
                    // Enter goes through Type, so the hook and the completion list see it like
                    // typed text.
                    Type("\r");
                    return true;
            }
            return false;
        }

        private bool HandleControlKey(Key key, bool shift) {
            switch (key) {
                case Key.Z:
                    if (shift) {
                        Redo();
                    } else {
                        Undo();
                    }
                    return true;
                case Key.Y:
                    Redo();
                    return true;
                case Key.A:
                    // The first move drops the anchor at the start; the second extends from there
                    // to the end, marking everything.
                    MoveCaret(new TextLocation(0, 0), false);
                    MoveCaret(document.LastLocation, true);
                    return true;
                case Key.C:
                    Copy();
                    return true;
                case Key.X:
                    // Cut deletes only when copying worked, so a failed clipboard loses no text.
                    if (Copy()) {
                        DeleteMarkedArea("Cut");
                    }
                    return true;
                case Key.V:
                    Paste();
                    return true;
                case Key.Home:
                    MoveCaret(new TextLocation(0, 0), shift);
                    return true;
                case Key.End:
                    MoveCaret(document.LastLocation, shift);
                    return true;
                case Key.Space:
                    // Forced, so the list opens even with no word before the caret.
                    UpdateCompletion(true);
                    return true;
            }
            return false;
        }

        private int LinesPerPage() {
            var viewport = Parent as FrameworkElement;
            // The parent's height in lines, less one; 480 pixels at LineHeight 16 give 29. Without
            // a FrameworkElement parent the page is 20 lines.
            return viewport != null ? Math.Max(1, (int)(viewport.ActualHeight / LineHeight) - 1) : 20;
        }

        /// <summary>
        /// With lines marked, or with shift, moves whole lines in or out by TabSize; else inserts
        /// spaces up to the next tab stop.
        /// </summary>
        private void Indent(bool outwards) {
            // Tab with nothing or one line marked replaces the marking with spaces to the next
            // stop: column 3 gets 1 space, column 4 gets 2.
            if (!outwards && (!markedArea.IsValid || markedArea.IsSingleLine)) {
                DeleteMarkedArea("Delete marked area");
                InsertText(caret.Location, new string(' ', TabSize - caret.Location.Column % TabSize), "Tab");
                return;
            }
            // Otherwise the marked lines, or the caret's line, move as a whole.
            int first = markedArea.IsValid ? markedArea.Start.Line : caret.Location.Line;
            int last = markedArea.IsValid ? markedArea.End.Line : first;
            string spaces = new string(' ', TabSize);
            TransformLines(first, last, delegate(string text) {
                string[] lines = text.Split('\n');
                for (int i = 0; i < lines.Length; i++) {
                    if (!outwards) {
                        lines[i] = spaces + lines[i];
                    } else {
                        // Only leading spaces are removed, at most TabSize: "   x" becomes " x", "
                        // x" becomes "x", and a line without leading spaces stays as it is.
                        lines[i] = lines[i].Substring(Math.Min(TabSize, lines[i].Length - lines[i].TrimStart(' ').Length));
                    }
                }
                return string.Join("\n", lines);
            }, outwards ? "Unindent" : "Indent", new TextIndentedEvent());
        }

        private bool Copy() {
            if (!markedArea.IsValid) {
                return false;
            }
            try {
                // Lines are joined with the platform newline on the clipboard; a clipboard failure
                // returns false.
                Clipboard.SetText(CopyText(markedArea.Start, markedArea.End).Replace("\n", Environment.NewLine));
                return true;
            } catch (System.Runtime.InteropServices.ExternalException) {
                return false;
            }
        }

        private void Paste() {
            string text;
            try {
                // A clipboard failure counts as no text, and no text leaves the document and the
                // marking alone.
                text = Clipboard.ContainsText() ? Clipboard.GetText() : null;
            } catch (System.Runtime.InteropServices.ExternalException) {
                text = null;
            }
            if (!string.IsNullOrEmpty(text)) {
                DeleteMarkedArea("Delete marked area");
                InsertText(caret.Location, text.NormalizeNewlines("\n"), "Paste");
            }
        }

        /// <summary>
        /// The letters, digits and underscores just before the caret.
        /// </summary>
        private string PrefixBeforeCaret() {
            string text = document[caret.Location.Line].Text;
            // The walk starts no further right than the line's text.
            int start = Math.Min(caret.Location.Column, text.Length);
            // For "foo.bar_1" with the caret at 9 this gives "bar_1".
            while (start > 0 && (char.IsLetterOrDigit(text[start - 1]) || text[start - 1] == '_')) {
                start--;
            }
            return text.Substring(start, caret.Location.Column - start);
        }

        /// <summary>
        /// Opens, refreshes or closes the completion list for the word before the caret. Forced, it
        /// opens even without a word, with the first entry chosen; else it opens only with
        /// automatic completion on.
        /// </summary>
        private void UpdateCompletion(bool forced) {
            string prefix = PrefixBeforeCaret();
            // Unforced, the list closes without a word, when automatic completion is off and the
            // list is not already open, or when the hook refuses. A list opened by Ctrl+Space thus
            // keeps updating while typing.
            if (!forced && (prefix.Length == 0 || !(autoCodeCompletion || completionPopup.IsOpen) || !ActivateTextCompletionHook(prefix))) {
                CloseCompletion();
                return;
            }
            List<AbstractTextCompletionEntry> entries = GetTextCompletionEntries(prefix, forced);
            if (entries == null || entries.Count == 0) {
                CloseCompletion();
                return;
            }
            completionList.ItemsSource = entries;
            // Forced, the first entry is chosen so Enter takes it; otherwise nothing is chosen and
            // Enter and Tab act as usual.
            completionList.SelectedIndex = forced ? 0 : -1;
            // The list sits under the word's start: column 7 with a 3-letter word and CharWidth 7
            // gives LeftMargin + 28, one line below the caret.
            completionPopup.HorizontalOffset = LeftMargin + (caret.Location.Column - prefix.Length) * CharWidth;
            completionPopup.VerticalOffset = TopMargin + (caret.Location.Line + 1) * LineHeight;
            completionPopup.IsOpen = true;
        }

        private void CloseCompletion() {
            completionPopup.IsOpen = false;
        }

        /// <summary>
        /// Up and Down choose an entry, Enter and Tab take the chosen one, Escape closes.
        /// </summary>
        private bool HandleCompletionKey(Key key) {
            int index = completionList.SelectedIndex;
            switch (key) {
                case Key.Escape:
                    CloseCompletion();
                    return true;
                case Key.Down:
                    // Down from no choice (-1) picks entry 0 and stops at the last entry.
                    completionList.SelectedIndex = Math.Min(index + 1, completionList.Items.Count - 1);
                    completionList.ScrollIntoView(completionList.SelectedItem);
                    return true;
                case Key.Up:
                    // Up also picks entry 0 from no choice, since -2 becomes 0.
                    completionList.SelectedIndex = Math.Max(index - 1, 0);
                    completionList.ScrollIntoView(completionList.SelectedItem);
                    return true;
                case Key.Enter:
                case Key.Tab:
                    if (index >= 0) {
                        AcceptCompletion();
                        return true;
                    }
                    CloseCompletion();
                    return false;
            }
            // Any other key, such as Left, goes on to normal handling, whose MoveCaret closes the
            // list.
            return false;
        }

        /// <summary>
        /// Replaces the word before the caret by the chosen entry, its further lines indented as
        /// the line, and puts the caret at the offset of the entry.
        /// </summary>
        private void AcceptCompletion() {
            var entry = completionList.SelectedItem as AbstractTextCompletionEntry;
            // Closed before the edit, so the refresh after it cannot show the list again.
            CloseCompletion();
            if (entry == null) {
                return;
            }
            string prefix = PrefixBeforeCaret();
            var start = new TextLocation(caret.Location.Column - prefix.Length, caret.Location.Line);
            // The further lines of the entry get this many spaces, the line's IndexOfStartOfText
            // capped at the word's start column.
            int indent = Math.Min(start.Column, document[start.Line].IndexOfStartOfText());
            anchor = null;
            // With indent 4, "if (x) {\n}" is inserted as "if (x) {\n    }".
            Edit(start, caret.Location, entry.Text.Replace("\n", "\n" + new string(' ', indent)), "Text completion", null);
            TextLocation offset = entry.CaretOffsetInText;
            if (offset.Line == 0) {
                // On the entry's first line the offset counts from the word's start: start column
                // 4 with offset (4, 0) puts the caret at column 8.
                caret.Location = new TextLocation(start.Column + offset.Column, start.Line);
            } else {
                // On later lines the offset column counts from the added indent: offset (2, 1)
                // with indent 4 gives column 6 on the next line.
                caret.Location = new TextLocation(indent + offset.Column, start.Line + offset.Line);
            }
            Refresh();
            // Focus returns to the pane after a double-click in the list.
            Focus();
        }

    }

}
