using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Common.Settings.Dialog.Controls {

    /// <summary>
    /// A number setting on a slider. With AutoApply the value is stored while the slider moves.
    /// </summary>
    public class SliderSetting : SettingControl {

        private readonly Slider slider = new Slider();

        public SliderSetting(string key)
            : base(key) {
            // A value outside the slider's first range (0 to 10) is kept and shows once Minimum
            // and Maximum are set.
            slider.Value = Settings.Get<double>(key);
            slider.AutoToolTipPlacement = AutoToolTipPlacement.TopLeft;
            slider.AutoToolTipPrecision = 1;
            slider.ValueChanged += OnValueChanged;
            Children.Add(label);
            Children.Add(slider);
        }

        public double Minimum {
            get { return slider.Minimum; }
            set { slider.Minimum = value; }
        }

        public double Maximum {
            get { return slider.Maximum; }
            set { slider.Maximum = value; }
        }

        public bool AutoApply { get; set; }

        public override void Apply() {
            ApplyValue(slider.Value);
        }

        private void OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            if (AutoApply) {
                Apply();
            }
        }

    }

}
