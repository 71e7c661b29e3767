/*
 * Reports design mode whenever the Silverlight HTML bridge (HtmlPage.IsEnabled) is off, so callers
 * can skip browser-only work there.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Browser;

namespace ComponentArt.Silverlight.DataVisualization.Utils
{
    public static class DesignMode
    {
        public static bool Active
        {
            get
            {
                return (!HtmlPage.IsEnabled);
            }
        }
    }
}
