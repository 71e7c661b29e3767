/*
 * Holds one named palette as twelve serializable text fields, each starting empty. The data
 * contract carries them as public fields, since the class has no properties.
 */
using System.Runtime.Serialization;

namespace NORVATEC.AIMS.DigitalDashboard
{
    /// <summary>
    /// A palette of twelve colors, each a color text such as "#FF3C78B4".
    /// </summary>
    [DataContract()]
    public class PaletteModel
    {
        /// <summary>
        /// These are plain fields, so changing one raises no notification. DataContractSerializer
        /// does not run field initializers, so a member missing from the data is null, not empty.
        /// </summary>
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
}
