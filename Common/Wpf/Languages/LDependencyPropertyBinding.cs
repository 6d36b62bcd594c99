using System.Windows;

namespace Common.Languages {

    /// <summary>
    /// Sets the property of the target to the text under the language key.
    /// </summary>
    public class LDependencyPropertyBinding {

        public LDependencyPropertyBinding(DependencyObject target, DependencyProperty property, string key) {
            target.SetValue(property, LanguageBase.I[key]);
        }

    }

}
