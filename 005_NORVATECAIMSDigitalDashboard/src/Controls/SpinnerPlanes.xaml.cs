/*
 * User control that starts its spinner storyboard in the constructor, right after its markup is
 * loaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace NORVATEC.AIMS.DigitalDashboard.Controls
{
    public partial class SpinnerPlanes : UserControl
    {
        public SpinnerPlanes() :
            base()
        {
            InitializeComponent();
            spinner.Begin();
        }
    }
}
