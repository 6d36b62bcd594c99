namespace ProgrammingStudio.Data.Graphics {
    
    public partial class StartCompile : System.Windows.Controls.UserControl {
        
        private System.Windows.UIElement element;
        
        private bool enabled;
        
        public StartCompile() {
            this.InitializeComponent();
        }
        
        public System.Windows.UIElement IsEnabledBoundTo
        {
            set
            {
                if(element!=null) {
                    element.IsEnabledChanged -= this.OnEnabledChanged;
                }
                element = value;
                enabled = element.IsEnabled;
                element.IsEnabledChanged += this.OnEnabledChanged;
                Update();
            }
        }
        
        public void OnEnabledChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            enabled = (bool)e.NewValue;
            Update();
        }
        
        private void Update()
        {
            if(enabled) {
                lightGradient.Color = System.Windows.Media.Color.FromRgb(150,150,255);
                darkGradient.Color  = System.Windows.Media.Color.FromRgb(100,100,255);
            } else {
                lightGradient.Color = System.Windows.Media.Color.FromRgb(220,220,220);
                darkGradient.Color  = System.Windows.Media.Color.FromRgb(150,150,150);
            }
        }
    }
}
