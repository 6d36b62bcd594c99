using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ProgrammingStudio.Data.Graphics
{
    /// <summary>
    /// Interaction logic for StopExecute.xaml
    /// </summary> 
    [GeneratedCode ("PresentationBuildTasks", "4.0.0.0")]
    public partial class StopExecute : UserControl
    {
        private UIElement element;
        private bool enabled;

        public StopExecute( )
        {
            this.InitializeComponent( );
        }

        public UIElement IsEnabledBoundTo
        {
            set
            {
                if(this.element != null)
                {
                    this.element.IsEnabledChanged -= this.OnEnabledChanged;
                }
                this.element = value;
                this.enabled = this.element.IsEnabled;
                this.element.IsEnabledChanged += this.OnEnabledChanged;

                Update( );
            }
        }

        public void OnEnabledChanged( object sender, DependencyPropertyChangedEventArgs e )
        {
            this.enabled = ( bool )e.NewValue;
            Update( );
        }

        private void Update( )
        {
            if(this.enabled)
            {
                this.lightGradient.Color = Color.FromRgb( 255, 110, 110 );
                this.darkGradient.Color = Color.FromRgb( 150, 70, 70 );
            }
            else
            {
                this.lightGradient.Color = Color.FromRgb( 220, 220, 220 );
                this.darkGradient.Color = Color.FromRgb( 150, 150, 150 );
            }
        }
    }
}
