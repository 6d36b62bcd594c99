/*
 * Describes the editor's settings dialog. CreateTree returns a one-element list holding an editor
 * root with five child pages. Each child carries a delegate to one of the private Build methods
 * instead of a finished panel. Each Build method creates a SettingsListPanel and fills it with
 * controls tied to a setting name and a translation key for the label; sliders also get a range.
 * Separators only split groups visually. The directory page reads the currently stored home
 * directories from SettingsService while it is being built.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Common;
using Common.Languages;
using Common.Settings;
using Common.Settings.Dialog;
using Common.Settings.Dialog.Controls;
using Common.Services;
using Common.Validation;

namespace ProgrammingStudio.SettingsUtils
{
  internal class SettingsDialogFactory : ISettingsDialogFactory
  {
    /// <summary>
    /// The returned list has exactly one item, and all pages hang below it.
    /// </summary>
    public List<TreeViewItem> CreateTree()
    {
      List<TreeViewItem> tree = new List<TreeViewItem>();
      
      SettingsDialogTreeItem root = new SettingsDialogTreeItem();
      // The binding object is not stored; only the work its constructor does on root's Header with
      // the key "settings.editor" is used.
      new LDependencyPropertyBinding(root, HeaderedItemsControl.HeaderProperty, "settings.editor");
      tree.Add(root);
      
      // Children are added in the order General, Margins, Brackets, Mark control structures,
      // Directories, and this is their order under root.
      SettingsDialogTreeItem editorGeneral = new SettingsDialogTreeItem();
      new LDependencyPropertyBinding(editorGeneral, HeaderedItemsControl.HeaderProperty, "settings.general");
      // The builder is handed over as a delegate and is not called here, so no panel is built
      // while the tree is created.
      editorGeneral.FactoryMethod = new SettingsPanelFactoryMethod(this.BuildEditorGeneralSettingsPanel);
      root.Items.Add(editorGeneral);
      
      SettingsDialogTreeItem editorMargins = new SettingsDialogTreeItem();
      new LDependencyPropertyBinding(editorMargins, HeaderedItemsControl.HeaderProperty, "settings.margins");
      editorMargins.FactoryMethod = new SettingsPanelFactoryMethod(this.BuildEditorMarginsSettingsPanel);
      root.Items.Add(editorMargins);

      SettingsDialogTreeItem brackets = new SettingsDialogTreeItem();
      new LDependencyPropertyBinding(brackets, HeaderedItemsControl.HeaderProperty, "settings.brackets");
      brackets.FactoryMethod = new SettingsPanelFactoryMethod(this.BuildBracketsSettingsPanel);
      root.Items.Add(brackets);

      SettingsDialogTreeItem markControlStructures = new SettingsDialogTreeItem();
      new LDependencyPropertyBinding(markControlStructures, HeaderedItemsControl.HeaderProperty, "settings.mark-control-structures");
      markControlStructures.FactoryMethod = new SettingsPanelFactoryMethod(this.BuildMarkControlStructuresSettingsPanel);
      root.Items.Add(markControlStructures);

      SettingsDialogTreeItem directories = new SettingsDialogTreeItem();
      new LDependencyPropertyBinding(directories, HeaderedItemsControl.HeaderProperty, "settings.directories");
      directories.FactoryMethod = new SettingsPanelFactoryMethod(this.BuildDirectorySettingsPanel);
      root.Items.Add(directories);

      return tree;
    }

    /// <summary>
    /// Builds the general page in this order: two on/off settings, the interface language picker,
    /// the color theme picker and the font size slider.
    /// </summary>
    private SettingsPanel BuildEditorGeneralSettingsPanel()
    {
      SettingsListPanel panel = new SettingsListPanel();
      
      BooleanSetting rects = new BooleanSetting("TextDocumentBackgroundRectangles");
      rects.TextBuilder = new LTextBuilder("settings.alternating-line-background-color");
      panel.Add(rects);
      
      panel.Add(new Separator());

      BooleanSetting showNewLines = new BooleanSetting("ShowNewLines");
      showNewLines.TextBuilder = new LTextBuilder("settings.show-newlines");
      panel.Add(showNewLines);

      panel.Add(new Separator());

      // Each language name is both the stored value and, with a "languages." prefix, the
      // translation key of its label; for example "en" is stored as "en" and labelled via
      // "languages.en". An empty list gives two empty arrays.
      List<string> languages = LanguageBase.I.Languages;
      string[] langSettings = new string[languages.Count];
      string[] langTranslations = new string[languages.Count];
      
      // Loops to langSettings.Length, which equals languages.Count, so both arrays are filled
      // index for index.
      for (int i = 0; i < langSettings.Length; i++)
      {
        langSettings[i] = languages[i];
        langTranslations[i] = "languages." + languages[i];
      }

      ComboBoxSetting language = new ComboBoxSetting("InterfaceLanguage", langSettings, langTranslations);
      language.TextBuilder = new LTextBuilder("settings.interface-language");
      panel.Add(language);
      
      panel.Add(new Separator());

      // These are parallel arrays: colorKeys[i] is labelled by colorTranslations[i]. The entries
      // must stay in the same order, and the size of 3 must match the number of entries.
      string[] colorKeys = new string[3];
      string[] colorTranslations = new string[3];
      colorKeys[0] = "white";
      colorTranslations[0] = "colors.white";
      colorKeys[1] = "blue";
      colorTranslations[1] = "colors.blue";
      colorKeys[2] = "green";
      colorTranslations[2] = "colors.green";

      ComboBoxSetting color = new ComboBoxSetting("TextDocumentColorTheme", colorKeys, colorTranslations);
      color.TextBuilder = new LTextBuilder("settings.color-theme");
      panel.Add(color);

      panel.Add(new Separator());
      
      // The slider's Minimum and Maximum limit the font size to 1 to 100. AutoApply is set, as it
      // is for every slider in this factory.
      SliderSetting fontSize = new SliderSetting("TextDocumentFontSize");
      fontSize.Minimum = 1;
      fontSize.Maximum = 100;
      fontSize.TextBuilder = new LTextBuilder("settings.font-size");
      fontSize.AutoApply = true;
      panel.Add(fontSize);

      return panel;
    }

    /// <summary>
    /// Builds the brackets page as four groups split by separators: pair highlighting, auto-closing
    /// of round, square and curly brackets, auto-closing of string and character literals, then
    /// automatic code completion.
    /// </summary>
    private SettingsPanel BuildBracketsSettingsPanel()
    {
      SettingsListPanel panel = new SettingsListPanel();

      BooleanSetting highlightBracketPairs = new BooleanSetting("HighlightBracketPairs");
      highlightBracketPairs.TextBuilder = new LTextBuilder("settings.highlight-bracket-pairs");
      panel.Add(highlightBracketPairs);

      panel.Add(new Separator());
      
      BooleanSetting autoCompleteNormalBrackets = new BooleanSetting("AutoCompleteNormalBrackets");
      autoCompleteNormalBrackets.TextBuilder = new LTextBuilder("settings.auto-complete-normal-brackets");
      panel.Add(autoCompleteNormalBrackets);
      
      BooleanSetting autoCompleteSquareBrackets = new BooleanSetting("AutoCompleteSquareBrackets");
      autoCompleteSquareBrackets.TextBuilder = new LTextBuilder("settings.auto-complete-square-brackets");
      panel.Add(autoCompleteSquareBrackets);
      
      BooleanSetting autoCompleteCurlyBrackets = new BooleanSetting("AutoCompleteCurlyBrackets");
      autoCompleteCurlyBrackets.TextBuilder = new LTextBuilder("settings.auto-complete-curly-brackets");
      panel.Add(autoCompleteCurlyBrackets);

      panel.Add(new Separator());
      
      BooleanSetting autoCompleteStringLiterals = new BooleanSetting("AutoCompleteStringLiterals");
      autoCompleteStringLiterals.TextBuilder = new LTextBuilder("settings.auto-complete-string-literals");
      panel.Add(autoCompleteStringLiterals);

      BooleanSetting autoCompleteCharLiterals = new BooleanSetting("AutoCompleteCharacterLiterals");
      autoCompleteCharLiterals.TextBuilder = new LTextBuilder("settings.auto-complete-character-literals");
      panel.Add(autoCompleteCharLiterals);

      panel.Add(new Separator());

      BooleanSetting autoCodeCompletion = new BooleanSetting("AutoCodeCompletion");
      autoCodeCompletion.TextBuilder = new LTextBuilder("settings.auto-completion");
      panel.Add(autoCodeCompletion);

      return panel;
    }

    /// <summary>
    /// Builds the margins page: the text-document left margin 0 to 5 and top margin 0 to 2, then,
    /// after a separator, the two line-number margins, each 0 to 4.
    /// </summary>
    private SettingsPanel BuildEditorMarginsSettingsPanel()
    {
      SettingsListPanel panel = new SettingsListPanel();
      
      SliderSetting leftMargin = new SliderSetting("TextDocumentLeftMargin");
      leftMargin.Minimum = 0;
      leftMargin.Maximum = 5;
      leftMargin.TextBuilder = new LTextBuilder("settings.text-document-left-margin");
      leftMargin.AutoApply = true;
      panel.Add(leftMargin);
      
      SliderSetting topMargin = new SliderSetting("TextDocumentTopMargin");
      topMargin.Minimum = 0;
      topMargin.Maximum = 2;
      topMargin.TextBuilder = new LTextBuilder("settings.text-document-top-margin");
      topMargin.AutoApply = true;
      panel.Add(topMargin);

      panel.Add(new Separator());
      
      SliderSetting lineNumberLeftMargin = new SliderSetting("LineNumberLeftMargin");
      lineNumberLeftMargin.Minimum = 0;
      lineNumberLeftMargin.Maximum = 4;
      lineNumberLeftMargin.TextBuilder = new LTextBuilder("settings.line-number-left-margin");
      lineNumberLeftMargin.AutoApply = true;
      panel.Add(lineNumberLeftMargin);
      
      SliderSetting lineNumberRightMargin = new SliderSetting("LineNumberRightMargin");
      lineNumberRightMargin.Minimum = 0;
      lineNumberRightMargin.Maximum = 4;
      lineNumberRightMargin.TextBuilder = new LTextBuilder("settings.line-number-right-margin");
      lineNumberRightMargin.AutoApply = true;
      panel.Add(lineNumberRightMargin);

      return panel;
    }

    /// <summary>
    /// Builds a page of six on/off settings, one each for if, switch, case, while, for and
    /// do-while, with no separators between them.
    /// </summary>
    private SettingsPanel BuildMarkControlStructuresSettingsPanel()
    {
      SettingsListPanel panel = new SettingsListPanel();
      
      BooleanSetting markIf = new BooleanSetting("MarkIfStatements");
      markIf.TextBuilder = new LTextBuilder("settings.mark-if-statements");
      panel.Add(markIf);

      BooleanSetting markSwitch = new BooleanSetting("MarkSwitchStatements");
      markSwitch.TextBuilder = new LTextBuilder("settings.mark-switch-statements");
      panel.Add(markSwitch);

      BooleanSetting markCases = new BooleanSetting("MarkCases");
      markCases.TextBuilder = new LTextBuilder("settings.mark-cases");
      panel.Add(markCases);

      BooleanSetting markWhile = new BooleanSetting("MarkWhileStatements");
      markWhile.TextBuilder = new LTextBuilder("settings.mark-while-statements");
      panel.Add(markWhile);

      BooleanSetting markFor = new BooleanSetting("MarkForStatements");
      markFor.TextBuilder = new LTextBuilder("settings.mark-for-statements");
      panel.Add(markFor);

      BooleanSetting markDoWhile = new BooleanSetting("MarkDoWhileStatements");
      markDoWhile.TextBuilder = new LTextBuilder("settings.mark-do-while-statements");
      panel.Add(markDoWhile);

      return panel;
    }

    /// <summary>
    /// Builds the directory page with two path settings; each one gets a validator built from the
    /// other setting's stored value.
    /// </summary>
    private SettingsPanel BuildDirectorySettingsPanel()
    {
      SettingsListPanel panel = new SettingsListPanel();

      DirectoryPathSetting singleFilesHome = new DirectoryPathSetting("SingleFilesHome");
      singleFilesHome.TextBuilder = new LTextBuilder("settings.single-files-home");
      // ProjectsHome is read once, when this panel is built. Changing it in the same open panel
      // does not alter the string this validator already holds.
      singleFilesHome.Validators.Add(new IsNotValidator<string>(ServiceLocator.I.Get<SettingsService>().Get<string>("ProjectsHome")));
      panel.Add(singleFilesHome);

      DirectoryPathSetting projectsHome = new DirectoryPathSetting("ProjectsHome");
      projectsHome.TextBuilder = new LTextBuilder("settings.projects-home");
      // Mirrors the check above, with SingleFilesHome read at build time.
      projectsHome.Validators.Add(new IsNotValidator<string>(ServiceLocator.I.Get<SettingsService>().Get<string>("SingleFilesHome")));
      panel.Add(projectsHome);

      return panel;
    }
  }
}
