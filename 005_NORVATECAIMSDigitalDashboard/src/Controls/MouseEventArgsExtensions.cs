using System;
using System.Windows;
using System.Windows.Input;

namespace NORVATEC.AIMS.DigitalDashboard.Controls
{
    public static class MouseEventArgsExtensions
    {
        /// <summary>
        /// The mouse position relative to the element, or the origin when the element cannot give
        /// one, as when it has left the visual tree during the drag.
        /// </summary>
        public static Point GetSafePosition(this MouseEventArgs e, UIElement oRelativeTo)
        {
            try
            {
                return e.GetPosition(oRelativeTo);
            }
            catch (ArgumentException)
            {
                return new Point();
            }
            catch (InvalidOperationException)
            {
                return new Point();
            }
        }
    }
}
