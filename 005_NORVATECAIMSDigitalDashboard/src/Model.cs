/*
 * Defines data-contract classes that describe a dashboard as a tree. A DashboardModel owns its
 * pages and each PageModel owns its chart models, while each of these two levels carries a
 * user-settings object with an edit flag, an order and an owner. Only fields marked DataMember are
 * serialized. Macro pairs a query string with its column names and has no data-contract
 * attributes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace NORVATEC.AIMS.DigitalDashboard
{
    [DataContract()]
    public class DashboardModel
    {
        [DataMember()]
        public Guid ID = Guid.Empty;

        [DataMember()]
        public string Name = string.Empty;

        [DataMember()]
        public ObservableCollection<PageModel> Pages = new ObservableCollection<PageModel>();

        [DataMember()]
        public UserDashboardModel UserDashboard= new UserDashboardModel();

        /// <summary>
        /// DataContractSerializer runs no constructors or field initializers when it deserializes,
        /// so these defaults apply only to objects created with new. Members missing from the
        /// stored data come back null or zero.
        /// </summary>
        public DashboardModel()
        {
            this.Name = "Dashboard";
            this.UserDashboard.CanEdit = true;
        }
    }

    [DataContract()]
    public class PageModel
    {
        [DataMember()]
        public Guid ID = Guid.Empty;
        [DataMember()]
        public string Name = string.Empty;
        [DataMember()]
        public ObservableCollection<ChartModel> Charts = new ObservableCollection<ChartModel>();
        [DataMember()]
        public UserPageModel UserPage = new UserPageModel();
        [DataMember()]
        public string Background1 = string.Empty;
        [DataMember()]
        public string Background2 = string.Empty;
        [DataMember()]
        public bool IsBackgroundTwoTone = false;
        public PageModel()
        {
          // Every page built with new gets a fresh Guid. Both backgrounds start with the same
          // value, so the page looks single-toned even if IsBackgroundTwoTone is later set.
          this.ID = System.Guid.NewGuid();
          this.Name = "Page";
          this.Background1 = "#FFD3D3D3";
          this.Background2 = "#FFD3D3D3";
        }
    }

    /// <summary>
    /// This is the class that is in charge of Page roles.
    /// </summary>
    [DataContract()]
    public class UserPageModel
    {
        [DataMember()]
        public bool CanEdit = false;
        /// <summary>
        /// Members without an explicit Order are serialized first, in alphabetical order, and
        /// members with Order = 0 come after them.
        /// </summary>
        [DataMember(Order=0)]
        public int Order = 0;
        [DataMember()]
        public string Owner = string.Empty;
        [DataMember()]
        public bool IsLocked = false;

        /// <summary>
        /// This overrides the false initializer, so a new page is editable, but a deserialized page
        /// keeps whatever value was stored.
        /// </summary>
        public UserPageModel()
        {
            this.CanEdit = true;
        }
    }

    /// <summary>
    /// This is the class that is in charge of Dashboard roles.
    /// </summary>
    [DataContract()]
    public class UserDashboardModel
    {
        [DataMember()]
        public bool CanEdit = false;
        [DataMember(Order = 0)]
        public int Order = 0;
        [DataMember()]
        public string Owner = string.Empty;

        public UserDashboardModel()
        {
            this.CanEdit = true;
        }
    }

    /// <summary>
    /// A query with its columns.
    /// </summary>
    public class Macro
    {
        /// <summary>
        /// Columns starts as an empty list, so it can be added to without a null check.
        /// </summary>
        public string Query = string.Empty;
        public List<string> Columns = new List<string>();
    }
}
