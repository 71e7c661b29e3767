namespace NORVATEC.AIMS.DigitalDashboard
{
    /// <summary>
    /// The user's settings of a dashboard, which are those of a page: where it comes in the
    /// user's list.
    /// </summary>
    public class UserDashboardView : UserDashboardPageView
    {
    }
}
