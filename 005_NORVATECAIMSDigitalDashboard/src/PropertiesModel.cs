/*
 * Wraps the user's palettes in one serializable object, which is the type of UserModel's
 * Properties member.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace NORVATEC.AIMS.DigitalDashboard
{
    [DataContract()]
    public class PropertiesModel
    {
        [DataMember()]
        public ObservableCollection<PaletteModel> Palettes = new ObservableCollection<PaletteModel>();
    }
}
