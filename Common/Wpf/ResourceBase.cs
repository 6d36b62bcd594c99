using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Common {

    /// <summary>
    /// The IDE's shared resources. The icon art is missing, so every icon is a blank 16x16 image.
    /// </summary>
    public class ResourceBase {

        private const string TreeViewTemplate =
            "<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' TargetType='TreeView'>"
            + "<Border Background='{TemplateBinding Background}' BorderBrush='{TemplateBinding BorderBrush}'"
            + " BorderThickness='{TemplateBinding BorderThickness}' Padding='{TemplateBinding Padding}'>"
            + "<ItemsPresenter/></Border></ControlTemplate>";

        private static ResourceBase instance;

        private ResourceBase() {
            Resources = new ResourceDictionary();
            BitmapSource blank = BitmapSource.Create(16, 16, 96, 96, PixelFormats.Bgra32, null, new byte[16 * 16 * 4], 16 * 4);
            blank.Freeze();
            foreach (string key in new[] { "saveIcon", "textIcon", "folderIcon", "projectIcon", "psIcon" }) {
                Resources[key] = new Image { Source = blank, Width = 16, Height = 16 };
            }
            // A tree view without its own scroll viewer, for one that sits in a scroll viewer.
            Resources["SimpleTreeViewControlTemplate"] = XamlReader.Parse(TreeViewTemplate);
        }

        /// <summary>
        /// Made on first use, which must be on the GUI thread.
        /// </summary>
        public static ResourceBase I {
            get {
                if (instance == null) {
                    instance = new ResourceBase();
                }
                return instance;
            }
        }

        public ResourceDictionary Resources { get; private set; }

    }

}
