/*
 * A vertical page of setting controls that is valid only while every SettingControl child is
 * valid, and that applies all of them at once. Other children, such as separators, are skipped by
 * both checks.
 */
using System.Windows;
using System.Windows.Controls;
using Common.Settings.Dialog.Controls;

namespace Common.Settings.Dialog {

    /// <summary>
    /// A page of setting controls.
    /// </summary>
    public abstract class SettingsPanel : StackPanel {

        protected SettingsPanel() {
            Margin = new Thickness(8);
        }

        /// <summary>
        /// An empty panel, or one with no SettingControl, counts as valid, and the loop stops at
        /// the first invalid control.
        /// </summary>
        internal bool IsValid {
            get {
                foreach (object child in Children) {
                    if (child is SettingControl && !((SettingControl)child).IsValid) {
                        return false;
                    }
                }
                return true;
            }
        }

        internal void Apply() {
            foreach (object child in Children) {
                if (child is SettingControl) {
                    ((SettingControl)child).Apply();
                }
            }
        }

    }

}
