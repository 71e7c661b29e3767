/*
 * Holds a named palette of twelve color strings and reports edits to it. Each setter stores a
 * value only when it differs from the current one, then raises PropertyChanged followed by
 * ViewChanged. The default constructor leaves the name and every color as empty strings. The copy
 * constructor copies all thirteen strings from another palette without raising events. Colors are
 * kept as plain text, and nothing here checks their format.
 */
using System;
using System.ComponentModel;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public class PaletteView
        : System.ComponentModel.INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// Every field keeps its empty-string initializer, so a fresh palette has no name or colors
        /// until they are set.
        /// </summary>
        public PaletteView()
        {
        }
        /// <summary>
        /// Copies the name and all twelve colors from oView; a null oView throws
        /// NullReferenceException. Strings are immutable, so sharing them does not tie the two
        /// palettes together, and later edits to one do not affect the other. Subscribers to
        /// oView's events are not carried over.
        /// </summary>
        public PaletteView(PaletteView oView)
        {
            m_sName = oView.Name;
            m_sColor1 = oView.Color1;
            m_sColor2 = oView.Color2;
            m_sColor3 = oView.Color3;
            m_sColor4 = oView.Color4;
            m_sColor5 = oView.Color5;
            m_sColor6 = oView.Color6;
            m_sColor7 = oView.Color7;
            m_sColor8 = oView.Color8;
            m_sColor9 = oView.Color9;
            m_sColor10 = oView.Color10;
            m_sColor11 = oView.Color11;
            m_sColor12 = oView.Color12;
        }

        #endregion Constructors

        #region Attributes

        /// <summary>
        /// Every field starts as string.Empty rather than null, so a getter returns an empty string
        /// until a value is assigned.
        /// </summary>
        private string m_sName = string.Empty;
        private string m_sColor1 = string.Empty;
        private string m_sColor2 = string.Empty;
        private string m_sColor3 = string.Empty;
        private string m_sColor4 = string.Empty;
        private string m_sColor5 = string.Empty;
        private string m_sColor6 = string.Empty;
        private string m_sColor7 = string.Empty;
        private string m_sColor8 = string.Empty;
        private string m_sColor9 = string.Empty;
        private string m_sColor10 = string.Empty;
        private string m_sColor11 = string.Empty;
        private string m_sColor12 = string.Empty;


        #endregion Attributes

        #region Events/Handlers

        /// <summary>
        /// ViewChanged follows each PropertyChanged and carries no property name, so a subscriber
        /// learns only that the palette changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = null;
        public event EventHandler ViewChanged = null;

        /// <summary>
        /// Setters call this only after a real change; PropertyChanged comes first, then
        /// ViewChanged. Setting all twelve colors one after another raises each event once for
        /// every color that actually changed, up to twelve times.
        /// </summary>
        private void NotifyPropertyChanged(string sProperty)
        {
            if (PropertyChanged != null)
                PropertyChanged(this
                    , new System.ComponentModel.PropertyChangedEventArgs(sProperty));

            if (ViewChanged != null)
                ViewChanged(this, new EventArgs());
        }

        #endregion Events/Handlers

        #region Properties

        public string Name
        {
            get { return m_sName; }
            set
            {
                // The comparison is by string contents. Assigning an equal name raises nothing,
                // while a case difference such as "Blue" versus "blue" counts as a change.
                if (m_sName != value)
                {
                    m_sName = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Color1 to Color12 are separate properties, not an indexed list. Adding a thirteenth
        /// color needs a new field, a new property and a new line in the copy constructor.
        /// </summary>
        public string Color1
        {
            get { return m_sColor1; }
            set
            {
                if (m_sColor1 != value)
                {
                    m_sColor1 = value;
                    NotifyPropertyChanged("Color1");
                }
            }
        }
        public string Color2
        {
            get { return m_sColor2; }
            set
            {
                if (m_sColor2 != value)
                {
                    m_sColor2 = value;
                    NotifyPropertyChanged("Color2");
                }
            }
        }
        public string Color3
        {
            get { return m_sColor3; }
            set
            {
                if (m_sColor3 != value)
                {
                    m_sColor3 = value;
                    NotifyPropertyChanged("Color3");
                }
            }
        }
        public string Color4
        {
            get { return m_sColor4; }
            set
            {
                if (m_sColor4 != value)
                {
                    m_sColor4 = value;
                    NotifyPropertyChanged("Color4");
                }
            }
        }
        public string Color5
        {
            get { return m_sColor5; }
            set
            {
                if (m_sColor5 != value)
                {
                    m_sColor5 = value;
                    NotifyPropertyChanged("Color5");
                }
            }
        }
        public string Color6
        {
            get { return m_sColor6; }
            set
            {
                if (m_sColor6 != value)
                {
                    m_sColor6 = value;
                    NotifyPropertyChanged("Color6");
                }
            }
        }
        public string Color7
        {
            get { return m_sColor7; }
            set
            {
                if (m_sColor7 != value)
                {
                    m_sColor7 = value;
                    NotifyPropertyChanged("Color7");
                }
            }
        }
        public string Color8
        {
            get { return m_sColor8; }
            set
            {
                if (m_sColor8 != value)
                {
                    m_sColor8 = value;
                    NotifyPropertyChanged("Color8");
                }
            }
        }
        public string Color9
        {
            get { return m_sColor9; }
            set
            {
                if (m_sColor9 != value)
                {
                    m_sColor9 = value;
                    NotifyPropertyChanged("Color9");
                }
            }
        }
        public string Color10
        {
            get { return m_sColor10; }
            set
            {
                if (m_sColor10 != value)
                {
                    m_sColor10 = value;
                    NotifyPropertyChanged("Color10");
                }
            }
        }
        public string Color11
        {
            get { return m_sColor11; }
            set
            {
                if (m_sColor11 != value)
                {
                    m_sColor11 = value;
                    NotifyPropertyChanged("Color11");
                }
            }
        }
        public string Color12
        {
            get { return m_sColor12; }
            set
            {
                if (m_sColor12 != value)
                {
                    m_sColor12 = value;
                    NotifyPropertyChanged("Color12");
                }
            }
        }


        #endregion Properties
    }
}
