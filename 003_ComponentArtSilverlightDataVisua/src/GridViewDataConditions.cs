/*
 * Builds SQL-style filter text from grid filter conditions. The collection puts each condition in
 * parentheses and joins them with AND. Each condition brackets its field name, formats its value
 * by runtime type and writes the operator for its Operand. A compound condition then adds AND or
 * OR and the text of its chained condition, recursively, so a chain becomes one parenthesized term
 * of the collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
    public class GridViewDataConditionCollection : Collection<GridViewDataCondition>
    {
        public bool IsEmpty
        {
            get { return this.Items.Count == 0; }
        }

        public string ToSqlString()
        {
            // Two conditions give "(a) AND (b)". An empty collection gives "1", so the result can
            // still stand where a predicate is expected.
            if (!IsEmpty)
            {
                string sResult = "";
                for (int i = 0; i < this.Items.Count; i++)
                {
                    if (i > 0)
                    {
                        sResult += " AND ";
                    }
                    sResult += "(" + this.Items[i].ToSqlString() + ")";
                }

                return sResult;
            }
            else
            {
                return "1";
            }
        }
    }

    public class GridViewDataCondition
    {

        public string DataFieldName;
        public object DataFieldValue;
        public GridViewDataConditionOperand Operand;

        public GridViewDataCondition(string sName, object oValue)
        {
            this.DataFieldName = sName;
            this.DataFieldValue = oValue;
            this.Operand = GridViewDataConditionOperand.Equals;
        }

        public GridViewDataCondition(string sName, object oValue, GridViewDataConditionOperand oOperand)
        {
            this.DataFieldName = sName;
            this.DataFieldValue = oValue;
            this.Operand = oOperand;
        }

        public string ToSqlString()
        {
            // The field name goes in square brackets, with any "]" doubled: "a]b" becomes
            // "[a]]b]", and a null name becomes "[]".
            string dataFieldName = "[" + (DataFieldName ?? "").Replace("]", "]]") + "]", dataFieldValue;
            // Only int and double are written unquoted, with invariant culture, so 2.5 becomes
            // "2.5" and never "2,5". Other numeric types, such as long or decimal, fall through to
            // the quoted branch.
            if(this.DataFieldValue is int || this.DataFieldValue is double)
                dataFieldValue = Convert.ToString(this.DataFieldValue, CultureInfo.InvariantCulture);
            else if (this.DataFieldValue is DateTime)
                dataFieldValue = '\'' + this.DataFieldValue.ToString() + '\'';
            else if (this.DataFieldValue is object[])
            {
                // An object array becomes a quoted list: { 1, "O'Brien" } becomes
                // ('1','O''Brien'), and an empty array becomes "()".
                dataFieldValue = "(";
                foreach(object q in (object[])this.DataFieldValue)
                {
                    // A length above 1 means an element is already written after "(", so a comma
                    // goes before every element but the first.
                    if(dataFieldValue.Length > 1)
                        dataFieldValue += ",";
                    dataFieldValue += '\'' + Convert.ToString(q, CultureInfo.InvariantCulture).Replace("'", "''") + '\'';
                }
                dataFieldValue += ")";
            } else if (this.DataFieldValue != null)
                dataFieldValue = '\'' + Convert.ToString(this.DataFieldValue, CultureInfo.InvariantCulture).Replace("'", "''") + '\'';
            else
                dataFieldValue = "NULL";

            string sResult = "";
            switch (Operand)
            {
                case GridViewDataConditionOperand.Equals:
                    if(this.DataFieldValue != null)
                        sResult = dataFieldName + " = " + dataFieldValue;
                    else
                        sResult = dataFieldName + " IS NULL";
                    break;
                case GridViewDataConditionOperand.NotEqualTo:
                    if (this.DataFieldValue != null)
                        sResult = dataFieldName + " <> " + dataFieldValue;
                    else
                        sResult = dataFieldName + " IS NOT NULL";
                    break;
                case GridViewDataConditionOperand.GreaterThan:
                    sResult = dataFieldName + " > " + dataFieldValue;
                    break;
                case GridViewDataConditionOperand.LessThan:
                    sResult = dataFieldName + " < " + dataFieldValue;
                    break;
                case GridViewDataConditionOperand.GreaterThanOrEqual:
                    sResult = dataFieldName + " >= " + dataFieldValue;
                    break;
                case GridViewDataConditionOperand.LessThanOrEqual:
                    sResult = dataFieldName + " <= " + dataFieldValue;
                    break;
                // Contains and StartsWith ignore the formatted value. They build a LIKE pattern
                // from the raw value converted with the current culture: "ab" gives [Name] LIKE
                // '%ab%'. A null value converts to an empty string.
                case GridViewDataConditionOperand.Contains:
                    sResult = dataFieldName + " LIKE '%" + Convert.ToString(this.DataFieldValue).Replace("'", "''") + "%'";
                    break;
                case GridViewDataConditionOperand.StartsWith:
                    sResult = dataFieldName + " LIKE '" + Convert.ToString(this.DataFieldValue).Replace("'", "''") + "%'";
                    break;
                // The In operand expects the object-array form, which gives for example [Id] IN
                // ('1','2').
                case GridViewDataConditionOperand.In:
                    sResult = dataFieldName + " IN " + dataFieldValue;
                    break;
                // Any operand not handled above throws.
                default:
                    throw new NotImplementedException("Filtering with operand " + Operand + " is not yet supported.");
            }
            // The chained condition is appended without its own parentheses: "[A] = 1 OR [B] = 2".
            // It may itself be compound, which extends the chain further.
            if (this is GridViewCompoundDataCondition && (this as GridViewCompoundDataCondition).CompoundCondition != null)
            {
                sResult += ((this as GridViewCompoundDataCondition).CompoundOperator == GridViewDataConditionLogicalOperator.And) ? " AND " : " OR ";
                sResult = sResult + (this as GridViewCompoundDataCondition).CompoundCondition.ToSqlString();
            }
            return sResult;
        }
    }

    /// <summary>
    /// A condition that links a second condition through CompoundOperator.
    /// GridViewDataCondition.ToSqlString appends the link when CompoundCondition is set.
    /// </summary>
    public class GridViewCompoundDataCondition : GridViewDataCondition
    {
        public GridViewDataCondition CompoundCondition;
        public GridViewDataConditionLogicalOperator CompoundOperator;

        public GridViewCompoundDataCondition(string sName, object oValue) : base(sName, oValue)
        {
        }

        public GridViewCompoundDataCondition(string sName, object oValue, GridViewDataConditionOperand oOperand)
            : base(sName, oValue, oOperand)
        {
        }
    }
}
