/*
 * Holds one result as text, its integer form and a drilldown SQL string. The three properties just
 * read and write their fields, with no validation or change notification, and Value and
 * IntegerValue are not kept in step.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace NORVATEC.AIMS.DigitalDashboard {
    public class ResultData {
        private string m_sValue;
        private string m_sDrilldownSql;
        private int m_iValue;

        public string Value {
            get { return m_sValue; }
            set { m_sValue = value; }
        }
        public string DrilldownSql {
            get { return m_sDrilldownSql; }
            set { m_sDrilldownSql = value; }
        }
        public int IntegerValue {
            get { return m_iValue; }
            set { m_iValue = value; }
        }
    }
}
