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
        /// The first manipulation delta completes the gesture, so it is reported once. Only the
        /// sign of vertical velocity is checked (positive is downward), and zero takes the second
        /// branch.
        /// </summary>
        private void TouchSwipe_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            e.Complete();
            if (e.Velocities.LinearVelocity.Y > 0)
            {
                MessageBox.Show("Swipe down");
            }else
                MessageBox.Show("Swipe up");
        }
    }
}
