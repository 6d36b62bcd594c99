namespace ProgrammingStudio.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("800,600")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Windows.Size WindowSize {
            get {
                return ((global::System.Windows.Size)(this["WindowSize"]));
            }
            set {
                this["WindowSize"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20,20")]
        public global::System.Windows.Point WindowLocation {
            get {
                return ((global::System.Windows.Point)(this["WindowLocation"]));
            }
            set {
                this["WindowLocation"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public global::System.Windows.WindowState WindowState {
            get {
                return ((global::System.Windows.WindowState)(this["WindowState"]));
            }
            set {
                this["WindowState"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("blue")]
        public string TextDocumentColorTheme {
            get {
                return ((string)(this["TextDocumentColorTheme"]));
            }
            set {
                this["TextDocumentColorTheme"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool TextDocumentBackgroundRectangles {
            get {
                return ((bool)(this["TextDocumentBackgroundRectangles"]));
            }
            set {
                this["TextDocumentBackgroundRectangles"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("18")]
        public double TextDocumentFontSize {
            get {
                return ((double)(this["TextDocumentFontSize"]));
            }
            set {
                this["TextDocumentFontSize"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Courier new")]
        public string TextDocumentFontFamilyName {
            get {
                return ((string)(this["TextDocumentFontFamilyName"]));
            }
            set {
                this["TextDocumentFontFamilyName"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SemiBold")]
        public global::System.Windows.FontWeight TextDocumentFontWeight {
            get {
                return ((global::System.Windows.FontWeight)(this["TextDocumentFontWeight"]));
            }
            set {
                this["TextDocumentFontWeight"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FFF0F8FF")]
        public global::System.Windows.Media.Color TextDocumentBackgroundColor {
            get {
                return ((global::System.Windows.Media.Color)(this["TextDocumentBackgroundColor"]));
            }
            set {
                this["TextDocumentBackgroundColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FFEAF1FF")]
        public global::System.Windows.Media.Color TextDocumentBackgroundRectangleColor {
            get {
                return ((global::System.Windows.Media.Color)(this["TextDocumentBackgroundRectangleColor"]));
            }
            set {
                this["TextDocumentBackgroundRectangleColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.5")]
        public double TextDocumentLeftMargin {
            get {
                return ((double)(this["TextDocumentLeftMargin"]));
            }
            set {
                this["TextDocumentLeftMargin"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.2")]
        public double TextDocumentTopMargin {
            get {
                return ((double)(this["TextDocumentTopMargin"]));
            }
            set {
                this["TextDocumentTopMargin"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FFE6EEF5")]
        public global::System.Windows.Media.Color LineNumberBackgroundColor {
            get {
                return ((global::System.Windows.Media.Color)(this["LineNumberBackgroundColor"]));
            }
            set {
                this["LineNumberBackgroundColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FFDEE6F5")]
        public global::System.Windows.Media.Color LineNumberBackgroundRectangleColor {
            get {
                return ((global::System.Windows.Media.Color)(this["LineNumberBackgroundRectangleColor"]));
            }
            set {
                this["LineNumberBackgroundRectangleColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Courier new")]
        public string LineNumberFontFamilyName {
            get {
                return ((string)(this["LineNumberFontFamilyName"]));
            }
            set {
                this["LineNumberFontFamilyName"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double LineNumberLeftMargin {
            get {
                return ((double)(this["LineNumberLeftMargin"]));
            }
            set {
                this["LineNumberLeftMargin"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double LineNumberRightMargin {
            get {
                return ((double)(this["LineNumberRightMargin"]));
            }
            set {
                this["LineNumberRightMargin"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastOpenFile {
            get {
                return ((string)(this["LastOpenFile"]));
            }
            set {
                this["LastOpenFile"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Collections.Specialized.StringCollection ResentFiles {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["ResentFiles"]));
            }
            set {
                this["ResentFiles"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("english")]
        public string InterfaceLanguage {
            get {
                return ((string)(this["InterfaceLanguage"]));
            }
            set {
                this["InterfaceLanguage"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowNewLines {
            get {
                return ((bool)(this["ShowNewLines"]));
            }
            set {
                this["ShowNewLines"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int MaximumRecentFiles {
            get {
                return ((int)(this["MaximumRecentFiles"]));
            }
            set {
                this["MaximumRecentFiles"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MarkIfStatements {
            get {
                return ((bool)(this["MarkIfStatements"]));
            }
            set {
                this["MarkIfStatements"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MarkSwitchStatements {
            get {
                return ((bool)(this["MarkSwitchStatements"]));
            }
            set {
                this["MarkSwitchStatements"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MarkCases {
            get {
                return ((bool)(this["MarkCases"]));
            }
            set {
                this["MarkCases"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MarkWhileStatements {
            get {
                return ((bool)(this["MarkWhileStatements"]));
            }
            set {
                this["MarkWhileStatements"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MarkForStatements {
            get {
                return ((bool)(this["MarkForStatements"]));
            }
            set {
                this["MarkForStatements"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MarkDoWhileStatements {
            get {
                return ((bool)(this["MarkDoWhileStatements"]));
            }
            set {
                this["MarkDoWhileStatements"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SingleFilesHome {
            get {
                return ((string)(this["SingleFilesHome"]));
            }
            set {
                this["SingleFilesHome"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AutoCompleteCurlyBrackets {
            get {
                return ((bool)(this["AutoCompleteCurlyBrackets"]));
            }
            set {
                this["AutoCompleteCurlyBrackets"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AutoCompleteSquareBrackets {
            get {
                return ((bool)(this["AutoCompleteSquareBrackets"]));
            }
            set {
                this["AutoCompleteSquareBrackets"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AutoCompleteNormalBrackets {
            get {
                return ((bool)(this["AutoCompleteNormalBrackets"]));
            }
            set {
                this["AutoCompleteNormalBrackets"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool HighlightBracketPairs {
            get {
                return ((bool)(this["HighlightBracketPairs"]));
            }
            set {
                this["HighlightBracketPairs"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AutoCompleteStringLiterals {
            get {
                return ((bool)(this["AutoCompleteStringLiterals"]));
            }
            set {
                this["AutoCompleteStringLiterals"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AutoCodeCompletion {
            get {
                return ((bool)(this["AutoCodeCompletion"]));
            }
            set {
                this["AutoCodeCompletion"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProjectsHome {
            get {
                return ((string)(this["ProjectsHome"]));
            }
            set {
                this["ProjectsHome"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AutoCompleteCharacterLiterals {
            get {
                return ((bool)(this["AutoCompleteCharacterLiterals"]));
            }
            set {
                this["AutoCompleteCharacterLiterals"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#00000000")]
        public global::System.Windows.Media.Color LineChangedBeforeColor {
            get {
                return ((global::System.Windows.Media.Color)(this["LineChangedBeforeColor"]));
            }
            set {
                this["LineChangedBeforeColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#00000000")]
        public global::System.Windows.Media.Color LineChangedAfterColor {
            get {
                return ((global::System.Windows.Media.Color)(this["LineChangedAfterColor"]));
            }
            set {
                this["LineChangedAfterColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FilesViewSelectedTab {
            get {
                return ((string)(this["FilesViewSelectedTab"]));
            }
            set {
                this["FilesViewSelectedTab"] = value;
            }
        }
    }
}
