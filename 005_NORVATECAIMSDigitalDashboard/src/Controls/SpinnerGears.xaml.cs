/*
 * Wraps a gear-style busy indicator whose animation comes from the XAML-defined spinner; Start and
 * Stop let the caller run it only while work is pending.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace NORVATEC.AIMS.DigitalDashboard.Controls
{
    public partial class SpinnerGears : UserControl
    {
        public SpinnerGears()
        {
            // Required to initialize variables
            InitializeComponent();
        }

        public void Start()
        {
            spinner.Begin();
        }

        public void Stop()
        {
            spinner.Stop();
        }
        
    }
}
