using System.Windows;

namespace TalroVel.MiForms.Client {
    /// <summary>
    /// Interaction logic for MenuTrigger.xaml
    /// </summary>
    public partial class MenuTrigger : Window {
        /// <summary>
        /// Window with no behaviour of its own; layout comes from menutrigger.xaml.
        /// </summary>
        public MenuTrigger() {
            // Must run first so the XAML layout and root name exist.
            InitializeComponent();
        }
    }
}
