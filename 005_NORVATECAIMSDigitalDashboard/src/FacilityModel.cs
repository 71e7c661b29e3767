using System.Runtime.Serialization;

namespace NORVATEC.AIMS.DigitalDashboard
{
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
