/*
 * Holds the dashboard's plain data types and a color conversion helper. HotLine and TabHotPoint
 * pair an index with a Line shape or a Point, while ListFilter, Request and Response carry only
 * public fields. BudgetChartView holds one budget chart's settings and raises PropertyChanged and
 * ViewChanged whenever a property takes a new value. Its copy constructor clones another view
 * without raising either event. ColorItem keeps one color as a string, an RGB Color and an
 * HSBColor, and HSBColor converts between RGB and hue, saturation and brightness.
 */
using System;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using ComponentArt.Silverlight.DataVisualization.Charting;
using Newtonsoft.Json;
using Ionic.Zip;

namespace NORVATEC.AIMS.DigitalDashboard
{
    /// <summary>
    /// Each new HotLine gets its own Line shape and index 0.
    /// </summary>
    public class HotLine
    {
        int iIndex;
        Line sLine;

        public HotLine()
        {
            Index = 0;
            Line = new Line();
        }

        public int Index
        {
            get { return iIndex; }
            set { iIndex = value; }
        }

        public Line Line
        {
            get { return sLine; }
            set { sLine = value; }
        }
    }

    /// <summary>
    /// A new TabHotPoint starts at index 0 with the point (0,0).
    /// </summary>
    public class TabHotPoint
    {
        int iIndex;
        Point sPoint;

        public TabHotPoint()
        {
            Index = 0;
            Point = new Point();
        }

        public int Index
        {
            get { return iIndex; }
            set { iIndex = value; }
        }

        public Point Point
        {
            get { return sPoint; }
            set { sPoint = value; }
        }
    }

    /// <summary>
    /// Every string field starts empty rather than null, and Codes starts as an empty collection of
    /// its own.
    /// </summary>
    public class ListFilter
    {
        public string Name = string.Empty;
        public string Facility = string.Empty;
        public string Query = string.Empty;
        public ObservableCollection<string> Codes = new ObservableCollection<string>();
        public bool IsLoading = false;

        public ListFilter()
        {

        }
    }

    public class Request
    {
        public string ID = string.Empty;
        public string Command = string.Empty;
        /// <summary>
        /// Being a Dictionary, Parameters throws on Add with a key that is already present, while
        /// the indexer overwrites the earlier value.
        /// </summary>
        public Dictionary<string, string> Parameters = new Dictionary<string, string>();

        public Request()
        {

        }
    }

    /// <summary>
    /// All four fields start as empty strings, so they can be read without null checks until
    /// something assigns null.
    /// </summary>
    public class Response
    {
        public string ID = string.Empty;
        public string Command = string.Empty;
        public string Result = string.Empty;
        public string Error = string.Empty;

        public Response()
        {

        }
    }

    /// <summary>
    /// Each setter raises PropertyChanged with its property name, followed by ViewChanged. A
    /// listener can therefore refresh on any setting change through the one ViewChanged handler.
    /// </summary>
    public class BudgetChartView : INotifyPropertyChanged 
    {
        /// <summary>
        /// Both events stay null until a handler subscribes, and NotifyPropertyChanged checks each
        /// one before raising it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = null;
        public event EventHandler ViewChanged = null;

        #region properties
        #region member variables ----------------------------------------------
        private string m_sFacility = string.Empty;
        private string m_sFilter1 = string.Empty; 
        private string m_sFilter2 = string.Empty; 
        private string m_sFilter3 = string.Empty; 
        private string m_sFilter4 = string.Empty;

        /// <summary>
        /// Each view owns four separate list instances, so the copy constructor fills this view's
        /// lists and never shares the source's.
        /// </summary>
        private ObservableCollection<string> m_sFilter1List = new ObservableCollection<string>();
        private ObservableCollection<string> m_sFilter2List = new ObservableCollection<string>();
        private ObservableCollection<string> m_sFilter3List = new ObservableCollection<string>();
        private ObservableCollection<string> m_sFilter4List = new ObservableCollection<string>();
        private string m_sPeriod = string.Empty;
        /// <summary>
        /// The three comparison modes are independent flags. The default constructor sets only
        /// budget-vs-actual, and nothing in this class clears one flag when another is set.
        /// </summary>
        private bool m_bIsBudgetVsActual = false;
        private bool m_bIsActualVsActual = false;
        private bool m_bIsLastYearActualVsCurrentActual = false;
        private string m_sTargetField = string.Empty; 
        private string m_sTargetCode = string.Empty;
        private string m_sGroupBy = string.Empty; 
        private string m_sGroupByOption = string.Empty; 
        /// <summary>
        /// The amount is kept as text, with "10" as its default.
        /// </summary>
        private string m_sGroupByOptionAmount = string.Empty; 
        #endregion

        #region get/set methods -----------------------------------------------
        public string Facility
        {
            get
            {
                return m_sFacility;
            }
            set
            {
                // For strings, != compares content, so assigning the same text raises no events.
                if (m_sFacility != value)
                {
                    m_sFacility = value;
                    NotifyPropertyChanged("Facility");
                }
            }
        }

        public string Filter1
        {
            get
            {
                return m_sFilter1;
            }
            set
            {
                if (m_sFilter1 != value)
                {
                    m_sFilter1 = value;
                    NotifyPropertyChanged("Filter1");
                }
            }
        }

        public string Filter2
        {
            get
            {
                return m_sFilter2;
            }
            set
            {
                if (m_sFilter2 != value)
                {
                    m_sFilter2 = value;
                    NotifyPropertyChanged("Filter2");
                }
            }
        }

        public string Filter3
        {
            get
            {
                return m_sFilter3;
            }
            set
            {
                if (m_sFilter3 != value)
                {
                    m_sFilter3 = value;
                    NotifyPropertyChanged("Filter3");
                }
            }
        }

        public string Filter4
        {
            get
            {
                return m_sFilter4;
            }
            set
            {
                if (m_sFilter4 != value)
                {
                    m_sFilter4 = value;
                    NotifyPropertyChanged("Filter4");
                }
            }
        }

        public ObservableCollection<string> Filter1List
        {
            get
            {
                return m_sFilter1List;
            }
            set
            {
                // For collections, != compares references, so assigning a different collection
                // raises events even if its items are equal. Adding to or removing from the
                // current collection raises nothing through this class.
                if (m_sFilter1List != value)
                {
                    m_sFilter1List = value;
                    NotifyPropertyChanged("Filter1List");
                }
            }
        }

        public ObservableCollection<string> Filter2List
        {
            get
            {
                return m_sFilter2List;
            }
            set
            {
                if (m_sFilter2List != value)
                {
                    m_sFilter2List = value;
                    NotifyPropertyChanged("Filter2List");
                }
            }
        }

        public ObservableCollection<string> Filter3List
        {
            get
            {
                return m_sFilter3List;
            }
            set
            {
                if (m_sFilter3List != value)
                {
                    m_sFilter3List = value;
                    NotifyPropertyChanged("Filter3List");
                }
            }
        }

        public ObservableCollection<string> Filter4List
        {
            get
            {
                return m_sFilter4List;
            }
            set
            {
                if (m_sFilter4List != value)
                {
                    m_sFilter4List = value;
                    NotifyPropertyChanged("Filter4List");
                }
            }
        }

        public string Period
        {
            get
            {
                return m_sPeriod;
            }
            set
            {
                if (m_sPeriod != value)
                {
                    m_sPeriod = value;
                    NotifyPropertyChanged("Period");
                }
            }
        }

        public bool IsBudgetVsActual
        {
            get
            {
                return m_bIsBudgetVsActual;
            }
            set
            {
                if (m_bIsBudgetVsActual != value)
                {
                    m_bIsBudgetVsActual = value;
                    NotifyPropertyChanged("IsBudgetVsActual");
                }
            }
        }

        public bool IsActualVsActual
        {
            get
            {
                return m_bIsActualVsActual;
            }
            set
            {
                if (m_bIsActualVsActual != value)
                {
                    m_bIsActualVsActual = value;
                    NotifyPropertyChanged("IsActualVsActual");
                }
            }
        }

        public bool IsLastYearActualVsCurrentActual
        {
            get
            {
                return m_bIsLastYearActualVsCurrentActual;
            }
            set
            {
                if (m_bIsLastYearActualVsCurrentActual != value)
                {
                    m_bIsLastYearActualVsCurrentActual = value;
                    NotifyPropertyChanged("IsLastYearActualVsCurrentActual");
                }
            }
        }

        public string TargetField
        {
            get
            {
                return m_sTargetField;
            }
            set
            {
                if (m_sTargetField != value)
                {
                    m_sTargetField = value;
                    NotifyPropertyChanged("TargetField");
                }
            }
        }

        public string TargetCode
        {
            get
            {
                return m_sTargetCode;
            }
            set
            {
                if (m_sTargetCode != value)
                {
                    m_sTargetCode = value;
                    NotifyPropertyChanged("TargetCode");
                }
            }
        }

        public string GroupBy
        {
            get
            {
                return m_sGroupBy;
            }
            set
            {
                if (m_sGroupBy != value)
                {
                    m_sGroupBy = value;
                    NotifyPropertyChanged("GroupBy");
                }
            }
        }

        public string GroupByOption
        {
            get
            {
                return m_sGroupByOption;
            }
            set
            {
                if (m_sGroupByOption != value)
                {
                    m_sGroupByOption = value;
                    NotifyPropertyChanged("GroupByOption");
                }
            }
        }

        public string GroupByOptionAmount
        {
            get
            {
                return m_sGroupByOptionAmount;
            }
            set
            {
                if (m_sGroupByOptionAmount != value)
                {
                    m_sGroupByOptionAmount = value;
                    NotifyPropertyChanged("GroupByOptionAmount");
                }
            }
        }
        #endregion
        #endregion

        #region constructors
        /// <summary>
        /// Fields are written directly rather than through the setters, so constructing a view
        /// raises no events. TargetCode stays empty and the other two comparison flags stay false.
        /// </summary>
        public BudgetChartView()
        {
            // The facility is read from App.CurrentFacility when the view is created. Later
            // changes there do not update this view.
            m_sFacility = App.CurrentFacility;
            m_sFilter1 = "Employee";
            m_sFilter2 = "Service Department";
            m_sFilter3 = "Facility";
            m_sFilter4 = "Cost Center";
            m_sPeriod = "Current Month";
            m_bIsBudgetVsActual = true;
            m_sTargetField = "Cost Center";
            m_sGroupBy = "Cost Center";
            m_sGroupByOption = "All";
            m_sGroupByOptionAmount = "10";
        }

        /// <summary>
        /// Copies every setting from oView through its getters, which throws NullReferenceException
        /// if oView is null. Because the fields are written directly, no events fire even if oView
        /// has subscribers, and those subscribers are not carried over.
        /// </summary>
        public BudgetChartView(BudgetChartView oView)
        {
            m_sFacility = oView.Facility;
            m_sFilter1 = oView.Filter1;
            m_sFilter2 = oView.Filter2;
            m_sFilter3 = oView.Filter3;
            m_sFilter4 = oView.Filter4;
            m_sPeriod = oView.Period;
            m_bIsBudgetVsActual = oView.IsBudgetVsActual;
            m_bIsActualVsActual = oView.IsActualVsActual;
            m_bIsLastYearActualVsCurrentActual = oView.IsLastYearActualVsCurrentActual;
            m_sTargetField = oView.TargetField;
            m_sTargetCode = oView.TargetCode;
            m_sGroupBy = oView.GroupBy;
            m_sGroupByOption = oView.GroupByOption;
            m_sGroupByOptionAmount = oView.GroupByOptionAmount;

            m_sFilter1List.Clear();
            m_sFilter2List.Clear();
            m_sFilter3List.Clear();
            m_sFilter4List.Clear();
            
            // The codes are copied one by one into this view's own collections, so later edits to
            // either view's lists leave the other unchanged.
            foreach (string sCode in oView.Filter1List)
            {
                m_sFilter1List.Add(sCode);
            }

            foreach (string sCode in oView.Filter2List)
            {
                m_sFilter2List.Add(sCode);
            }

            foreach (string sCode in oView.Filter3List)
            {
                m_sFilter3List.Add(sCode);
            }

            foreach (string sCode in oView.Filter4List)
            {
                m_sFilter4List.Add(sCode);
            }
        }
        #endregion

        #region implementations
        /// <summary>
        /// Called only from setters that saw a real change. PropertyChanged comes first, then
        /// ViewChanged with an empty EventArgs.
        /// </summary>
        private void NotifyPropertyChanged(string sProperty) 
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(sProperty));
            if (ViewChanged != null) ViewChanged(this, new EventArgs());
        }
        #endregion
    }

    /// <summary>
    /// The name, the color string, RGB and HSB are independent fields. Setting one does not update
    /// the others, so whoever fills an item must keep them consistent.
    /// </summary>
    public class ColorItem
    {
        string sName;
        string sColor;
        Color oRGB;
        HSBColor oHSB;

        public string Name
        {
            get { return sName; }
            set { sName = value; }
        }

        public string Color
        {
            get { return sColor; }
            set { sColor = value; }
        }

        public Color RGB
        {
            get { return oRGB; }
            set { oRGB = value; }
        }

        public HSBColor HSB
        {
            get { return oHSB; }
            set { oHSB = value; }
        }

        public ColorItem()
        {

        }
    }

    /// <summary>
    /// FromColor yields H in degrees from 0 up to 360 and S and B between 0 and 1. ToColor expects
    /// the same ranges, and A carries the alpha byte unchanged.
    /// </summary>
    public class HSBColor
    {
        double dHue;
        double dSaturation;
        double dBrightness;
        byte bAlpha;

        public double H
        {
            get { return dHue; }
            set { dHue = value; }
        }

        public double S
        {
            get { return dSaturation; }
            set { dSaturation = value; }
        }

        public double B
        {
            get { return dBrightness; }
            set { dBrightness = value; }
        }

        public byte A
        {
            get { return bAlpha; }
            set { bAlpha = value; }
        }

        /// <summary>
        /// Converts RGB to hue, saturation and brightness by comparing the largest and smallest of
        /// the three channels.
        /// </summary>
        public static HSBColor FromColor(Color oColor)
        {
            HSBColor oHSB = new HSBColor();
            oHSB.A = oColor.A;

            // Each channel is scaled from 0–255 to 0–1, so B and S come out in the 0–1 range.
            double dRed = oColor.R / 255d;
            double dGreen = oColor.G / 255d;
            double dBlue = oColor.B / 255d;
            double dMax = Math.Max(dRed, Math.Max(dGreen, dBlue));
            double dMin = Math.Min(dRed, Math.Min(dGreen, dBlue));

            // When all channels are equal (a gray, black or white), hue has no meaning and is set
            // to 0.
            if (dMax == dMin)
            {
                oHSB.H = 0;
            }
            else if (dMax == dRed)
            {
                // Adding 360 and taking % 360 keeps hue positive when blue exceeds green. For
                // (255,0,128): 60 * (0 - 0.502) / 1 = -30.1, and adding 360 gives 329.9.
                oHSB.H = (60 * (dGreen - dBlue) / (dMax - dMin) + 360) % 360;
            }
            else if (dMax == dGreen)
            {
                // Green-dominant colors land between 60 and 180, centered on 120.
                oHSB.H = 60 * (dBlue - dRed) / (dMax - dMin) + 120;
            }
            else
            {
                // Blue-dominant colors land between 180 and 300, centered on 240.
                oHSB.H = 60 * (dRed - dGreen) / (dMax - dMin) + 240;
            }

            // Black has a maximum of 0, so saturation is fixed at 0 to avoid dividing by zero.
            if (dMax == 0)
            {
                oHSB.S = 0;
            }
            else
            {
                // Equivalent to (max - min) / max. For (255,128,0) this is 1 - 0 / 1 = 1.
                oHSB.S = 1 - dMin / dMax;
            }

            oHSB.B = dMax;
            return oHSB;
        }

        /// <summary>
        /// Inverse of FromColor. The hue picks one of six 60-degree sectors, and within each sector
        /// one channel is at B, one at the low level, and the third moves between them.
        /// </summary>
        public Color ToColor()
        {
            Color oColor = new Color();
            oColor.A = A;

            // For H = 90 the sector is 1 and the fraction is 0.5. With S = 1 and B = 1 this gives
            // low 0, falling 0.5 and rising 0.5, so case 1 yields R 127, G 255, B 0.
            double dSector = Math.Floor(H / 60);
            // The % 6 wraps H = 360 back to sector 0, which is red. A negative H gives a negative
            // sector that matches no case, leaving R, G and B at 0.
            int iSector = (int)dSector % 6;
            double dFraction = H / 60 - dSector;
            double dLow = B * (1 - S);
            // Falling drops from B to the low level as the fraction goes from 0 to 1, and rising
            // climbs from the low level to B.
            double dFalling = B * (1 - dFraction * S);
            double dRising = B * (1 - (1 - dFraction) * S);

            switch (iSector)
            {
                case 0:
                    // Byte casts truncate rather than round, so a channel can come back one lower
                    // than it was before a round trip through FromColor.
                    oColor.R = (byte)(B * 255);
                    oColor.G = (byte)(dRising * 255);
                    oColor.B = (byte)(dLow * 255);
                    break;
                case 1:
                    oColor.R = (byte)(dFalling * 255);
                    oColor.G = (byte)(B * 255);
                    oColor.B = (byte)(dLow * 255);
                    break;
                case 2:
                    oColor.R = (byte)(dLow * 255);
                    oColor.G = (byte)(B * 255);
                    oColor.B = (byte)(dRising * 255);
                    break;
                case 3:
                    oColor.R = (byte)(dLow * 255);
                    oColor.G = (byte)(dFalling * 255);
                    oColor.B = (byte)(B * 255);
                    break;
                case 4:
                    oColor.R = (byte)(dRising * 255);
                    oColor.G = (byte)(dLow * 255);
                    oColor.B = (byte)(B * 255);
                    break;
                case 5:
                    oColor.R = (byte)(B * 255);
                    oColor.G = (byte)(dLow * 255);
                    oColor.B = (byte)(dFalling * 255);
                    break;
            }
            return oColor;
        }

        /// <summary>
        /// A new HSBColor has H, S, B and A all 0, which ToColor turns into fully transparent
        /// black.
        /// </summary>
        public HSBColor()
        {

        }
    }
}
