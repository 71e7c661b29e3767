using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace NORVATEC.AIMS.DigitalDashboard
{
    /// <summary>
    /// This class holds all the common methods used throughout the toolkit.
    /// </summary>
    public class SqlSubs
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="oComboBox"></param>
        /// <param name="oListBox"></param>
        /// <returns></returns>
        public string CreateListFilter(ComboBox oComboBox, ListBox oListBox)
        {
            string sReturn = string.Empty;

            // When every item or none is selected, no filter is returned;
            // selecting all means no restriction.
            if (oListBox.SelectedItems.Count > 0 && oListBox.SelectedItems.Count != oListBox.Items.Count)
            {
                // Get the filter criteria from the combo box.
                string sCriteria = oComboBox.SelectedValue as string;
                // Get the filter clause from the list box.
                string sClause = string.Empty;
                foreach (CodeItem oCode in oListBox.SelectedItems)
                {
                    sClause += string.Format("'{0}',", EscapeSqlLiteral(oCode.Code));
                }
                // Drops the trailing comma, e.g. "'A','B'," becomes "'A','B'". The loop ran at
                // least once because some but not all items are selected.
                sClause = sClause.Substring(0, sClause.Length - 1);
                // ...now create the filter...
                sReturn = string.Format(" and {0} in({1}) ", sCriteria, sClause);
            }

            return sReturn;
        }

        /// <summary>
        /// Doubles the single quotes of a value placed inside an SQL string literal.
        /// </summary>
        /// <param name="sValue"></param>
        /// <returns></returns>
        private static string EscapeSqlLiteral(string sValue)
        {
            // A null code becomes an empty literal ('') rather than failing.
            if (sValue == null)
            {
                return string.Empty;
            }

            // Doubling quotes keeps the value inside its literal, e.g. O'Neil becomes 'O''Neil'.
            return sValue.Replace("'", "''");
        }
    }
}
