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

    [DataContract()]
    public class PropertiesModel
    {
        [DataMember()]
        public ObservableCollection<PaletteModel> Palettes = new ObservableCollection<PaletteModel>();
    }

    /// <summary>
    /// A palette of twelve colors, each a color text such as "#FF3C78B4".
    /// </summary>
    [DataContract()]
    public class PaletteModel
    {
        [DataMember()]
        public string Name = string.Empty;
        [DataMember()]
        public string Color1 = string.Empty;
        [DataMember()]
        public string Color2 = string.Empty;
        [DataMember()]
        public string Color3 = string.Empty;
        [DataMember()]
        public string Color4 = string.Empty;
        [DataMember()]
        public string Color5 = string.Empty;
        [DataMember()]
        public string Color6 = string.Empty;
        [DataMember()]
        public string Color7 = string.Empty;
        [DataMember()]
        public string Color8 = string.Empty;
        [DataMember()]
        public string Color9 = string.Empty;
        [DataMember()]
        public string Color10 = string.Empty;
        [DataMember()]
        public string Color11 = string.Empty;
        [DataMember()]
        public string Color12 = string.Empty;
    }

    /// <summary>
    /// A facility a user can log in to; the login's list shows its Name and gives its Code.
    /// </summary>
    [DataContract()]
    public class FacilityModel
    {
        [DataMember()]
        public string Code { get; set; }
        [DataMember()]
        public string Name { get; set; }
    }
}
