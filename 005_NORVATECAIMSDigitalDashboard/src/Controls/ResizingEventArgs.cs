/*
 * Carries a resize Direction together with the mouse event behind it; both are fixed by the
 * constructor and can only be read afterwards.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace NORVATEC.AIMS.DigitalDashboard.Controls
{
    public class ResizingEventArgs : EventArgs
    {
        private Direction m_oDirection = Direction.None;
        private MouseEventArgs m_oMouseEventArgs = null;

        public ResizingEventArgs(Direction oDirection, MouseEventArgs e)
        {
            m_oDirection = oDirection;
            m_oMouseEventArgs = e;
        }

        public Direction Direction
        {
            get { return m_oDirection; }
        }

        public MouseEventArgs MouseEventArgs
        {
            get { return m_oMouseEventArgs; }
        }
    }
}
