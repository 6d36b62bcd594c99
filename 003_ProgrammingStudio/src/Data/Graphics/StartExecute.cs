/*
 * Mirrors another element's enabled state in this control's gradient colors. Setting the bound
 * element subscribes to its IsEnabledChanged event, copies its current value and repaints. Each
 * later change repaints the gradient green when enabled and grey when not.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ProgrammingStudio.Data.Graphics {
    
    
    /// <summary>
    /// StartExecute
    /// </summary>
    public partial class StartExecute : UserControl {

        private UIElement element;

        private bool enabled;

        public StartExecute() {
            InitializeComponent();
        }

        public UIElement IsEnabledBoundTo {
            set {
                if (element != null) {
                    // Detaching from the previous element stops it from repainting this control
                    // after rebinding.
                    element.IsEnabledChanged -= OnEnabledChanged;
                }
                element = value;
                enabled = element.IsEnabled;
                element.IsEnabledChanged += OnEnabledChanged;
                // Repaints at once, because no change event fires for the state the element
                // already has.
                Update();
            }
        }

        public void OnEnabledChanged(object sender, DependencyPropertyChangedEventArgs e) {
            enabled = (bool)e.NewValue;
            Update();
        }

        private void Update() {
            if (enabled) {
                lightGradient.Color = Color.FromRgb(150, 255, 150);
                darkGradient.Color = Color.FromRgb(100, 150, 100);
                return;
            }
            lightGradient.Color = Color.FromRgb(220, 220, 220);
            darkGradient.Color = Color.FromRgb(150, 150, 150);
        }
    }
}
