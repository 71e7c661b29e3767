/*
 * Shows a busy overlay above a target element by swapping the two opacities and raising this
 * control's Canvas z-index, with a message and an animation that runs only while processing is on.
 */
using System.Windows;
using System.Windows.Controls;

namespace NORVATEC.AIMS.DigitalDashboard.Controls
{
    public partial class OverlayWindow : UserControl
    {
        private string m_sMessage = string.Empty;
        private bool m_bIsProcessing = true;

        public OverlayWindow()
        {
            // Both fields are written to the UI together on each change, so IsProcessing and
            // SetMessage may be called in any order.
            InitializeComponent();
        }

        public void IsProcessing(bool bIsProcessing)
        {
            m_bIsProcessing = bIsProcessing;
            DispatchUpdate();
        }

        public void SetMessage(string sMessage)
        {
            m_sMessage = sMessage;
            DispatchUpdate();
        }

        public void Show(FrameworkElement oElement)
        {
            DispatchShow(oElement);
        }

        public void Hide(FrameworkElement oElement)
        {
            DispatchHide(oElement);
        }

        private void DispatchShow(FrameworkElement oElement)
        {
            oElement.Opacity = 0;
            this.Opacity = 1;
            // A z-index of 9999 puts the overlay above sibling elements in a Canvas, and Hide
            // drops it to -1 behind them.
            this.SetValue(Canvas.ZIndexProperty, 9999);
        }

        private void DispatchHide(FrameworkElement oElement)
        {
            oElement.Opacity = 1;
            this.Opacity = 0;
            this.SetValue(Canvas.ZIndexProperty, -1);
        }

        private void DispatchUpdate()
        {
            this.Message.Text = m_sMessage;
            if (m_bIsProcessing)
            {
                this.Animation.Opacity = 1;
                this.Animation.Start();
            }
            else
            {
                this.Animation.Opacity = 0;
                this.Animation.Stop();
            }
        }
    }
}
