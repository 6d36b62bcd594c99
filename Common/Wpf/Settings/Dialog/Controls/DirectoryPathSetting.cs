using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Common.Validation;
using Microsoft.Win32;

namespace Common.Settings.Dialog.Controls {

    /// <summary>
    /// A directory path, typed or chosen with "...". The text box has a red border while a
    /// validator rejects its text.
    /// </summary>
    public class DirectoryPathSetting : SettingControl {

        private readonly TextBox textBox = new TextBox();
        private readonly Brush normalBorder;

        public DirectoryPathSetting(string key)
            : base(key) {
            Validators = new List<IValidator<string>>();
            textBox.Text = Settings.Get<string>(key);
            normalBorder = textBox.BorderBrush;
            textBox.TextChanged += (sender, e) => textBox.BorderBrush = IsValid ? normalBorder : Brushes.Red;
            var browse = new Button { Content = "...", Width = 30, Margin = new Thickness(4, 0, 0, 0) };
            browse.Click += OnBrowse;
            var row = new DockPanel();
            DockPanel.SetDock(browse, Dock.Right);
            row.Children.Add(browse);
            row.Children.Add(textBox);
            Children.Add(label);
            Children.Add(row);
        }

        public List<IValidator<string>> Validators { get; private set; }

        public override bool IsValid {
            get { return Validators.TrueForAll(validator => validator.Validate(textBox.Text)); }
        }

        public override void Apply() {
            ApplyValue(textBox.Text);
        }

        private void OnBrowse(object sender, RoutedEventArgs e) {
            var dialog = new OpenFolderDialog { InitialDirectory = textBox.Text };
            if (dialog.ShowDialog() == true) {
                textBox.Text = dialog.FolderName;
            }
        }

    }

}
