/*
 * Defines a dashboard layout control and its context type. The constructor selects the control's
 * own default style and stores a DashboardLayoutContext in the inherited context field, which the
 * private Context property reads back typed.
 */
using System.Windows;
using System.Windows.Controls;


namespace ComponentArt.Silverlight.DataVisualization.Common
{
    public class DashboardLayoutContext : DashboardPanelBaseContext
    {
        public DashboardLayoutContext() { }



    }
	
    public class DashboardLayout : DashboardPanelBase
    {

        #region Construction and Initialization
        public DashboardLayout()
        {
            this.DefaultStyleKey = typeof(DashboardLayout);
            this.context = new DashboardLayoutContext();
        }

        #endregion Construction and Initialization

        #region Methods

        #region Helpers


        /// <summary>
        /// Uses an as cast, so this returns null if the inherited field holds any other context
        /// type.
        /// </summary>
        private DashboardLayoutContext Context
        {
            get { return this.context as DashboardLayoutContext; }
        }

        #endregion Helpers

        #endregion Methods

    }
}
