using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace TalroVel.MiForms.Client.Controls
{
    /// <summary>
    /// Interaction logic for TouchSwipe.xaml
    /// </summary>
    public partial class TouchSwipe : UserControl
    {
        public TouchSwipe()
        {
            InitializeComponent();
        }

        private void TouchSwipe_TouchMove(object sender, TouchEventArgs e)
        {

        }

        /// <summary>
        /// Runs for every manipulation delta, not once per gesture. Only the sign of vertical
        /// velocity is checked, and zero takes the second branch.
        /// </summary>
        private void TouchSwipe_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            if (e.Velocities.LinearVelocity.Y > 0)
            {
                MessageBox.Show("Swipe up");
            }else
                MessageBox.Show("Swipe down");
        }
    }
}
