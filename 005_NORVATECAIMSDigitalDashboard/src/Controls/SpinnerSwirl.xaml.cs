/*
 * A swirl-style busy indicator that starts its spinner animation in the constructor and exposes no
 * way to stop it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;


namespace NORVATEC.AIMS.DigitalDashboard.Controls
{
    public partial class SpinnerSwirl : UserControl
    {
        public SpinnerSwirl()
        {
            // Required to initialize variables
            InitializeComponent();

            spinner.Begin();
        }
    }
}
