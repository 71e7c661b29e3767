using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace NORVATEC.AIMS.DigitalDashboard
{
    /// <summary>
    /// What Load and Save carry for a user: the settings, the palettes, the dashboards with their
    /// pages and charts, and the dashboards, pages and charts deleted since the last save.
    /// </summary>
    [DataContract()]
    public class UserModel
    {
        [DataMember()]
        public string LogonName = string.Empty;

        [DataMember()]
        public Guid DefaultDashboardID = Guid.Empty;

        [DataMember()]
        public Guid DefaultPageID = Guid.Empty;

        [DataMember()]
        public int SlideshowFrequency = 30;

        [DataMember()]
        public string SlideshowFrequencyText = string.Empty;

        [DataMember()]
        public bool IsSlideshow = false;

        [DataMember()]
        public bool IsSlideshowDashboards = false;

        [DataMember()]
        public bool IsShowingVersion = false;

        [DataMember()]
        public bool IsShowingTitle = false;

        [DataMember()]
        public PropertiesModel Properties = new PropertiesModel();

        [DataMember()]
        public ObservableCollection<DashboardModel> Dashboards = new ObservableCollection<DashboardModel>();

        [DataMember()]
        public ObservableCollection<Guid> DeleteDashboards = new ObservableCollection<Guid>();

        [DataMember()]
        public ObservableCollection<Guid> DeletePages = new ObservableCollection<Guid>();

        [DataMember()]
        public ObservableCollection<Guid> DeleteCharts = new ObservableCollection<Guid>();
    }
}
