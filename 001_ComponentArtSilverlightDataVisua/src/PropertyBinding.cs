/*
 * Reads a value from a data item through a path. Assigning DataContext first looks for a public
 * property of that name on the item's runtime type and reads it into Value. If there is no such
 * property, the path is parsed once as an expression and evaluated against the item. Callers then
 * read Value through the typed accessors, which convert it to a double, string, Marker or Color.
 * The cached PropertyInfo and evaluator let one instance serve many items, with DataContext
 * reassigned for each item.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ComponentArt.Silverlight.DataVisualization.Utils;
using ComponentArt.Silverlight.DataVisualization.Common;
using System.Reflection;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// A binding from a property of a data item, or an expression
    /// evaluated on it, to a value.
    /// </summary>
    internal class PropertyBinding  //Note: no fallback
    {
        string bindingPath;
        ComponentArt.Silverlight.DataVisualization.CalcEngine.ExpressionEvaluator evaluator;
        object dataContext;
        bool expressionSyntaxEror;
        System.Reflection.PropertyInfo pi;

        internal PropertyBinding(string bindingPath)
        {
            this.bindingPath = bindingPath;
        }

        public PropertyBinding(string bindingPath, object source) : this(bindingPath)
        {
            if (source != null)
            {
                this.DataContext = source;
            }
        }

        internal bool IsValid { get { return !string.IsNullOrEmpty(bindingPath); } }

        internal ChartBase Chart { get; set; }

        internal object DataContext
        {
            get { return this.dataContext; }
            set
            {
                dataContext = value;
                // An empty or null path always yields a null Value. The properties IsValid and
                // DataContext show this case.
                if (string.IsNullOrEmpty(bindingPath))
                {
                    this.Value = null;
                }
                else
                {
                    if (this.dataContext != null)
                    {
                        // The cached PropertyInfo is reused only while the item's runtime type
                        // equals the property's declaring type. Otherwise the property is looked
                        // up again by reflection.
                        if (pi == null || pi.DeclaringType != this.dataContext.GetType())
                        {
                            pi = this.dataContext.GetType().GetProperty(bindingPath);                        
                        }
                    }
                    // With a null item and a previously found property, Value becomes null. The
                    // expression path is not tried in that case.
                    if (pi != null)
                    {
                        this.Value = this.dataContext != null ? pi.GetValue(this.dataContext, null) : null;
                    }
                    else if(!SetVauleUsinCalc())
                    {
                        this.Value = null;
                    }
                }
            }
        }

        /// <summary>
        /// Convert gives 0 for a null Value here, and an empty string for GetString.
        /// </summary>
        internal double GetDouble { get { return Convert.ToDouble(Value); } }
        internal string GetString { get { return Convert.ToString(Value); } }
        internal Marker GetMarker
        {
            get
            {
                if (Value is Marker)
                {
                    return Value as Marker;
                }
                else
                {
                    return new Marker(Value.ToString());
                }
            }
        }
        internal Color GetColor
        {
            get
            {
                string sc = Value.ToString().Trim().ToLower();
                // A string starting with "p" is treated as a palette entry, but only when Chart is
                // set. Otherwise a Color value is returned as is, and any other value is converted
                // from its string form.
                if (sc.StartsWith("p") && Chart != null)
                {   // palette color
                    return Utils.PaletteColorFromString(sc, Chart);
                }
                if (Value is Color)
                {
                    return (Color)Value;
                }
                else
                {   // try to convert a string 

                    return (Color)new ComponentArt.Silverlight.DataVisualization.Utils.StringToColor().Convert(Value.ToString(), typeof(Color), null, null);
                }
            }
        }

        public Object Value { get; set; }

        /// <summary>
        /// The evaluator is created and given the path only on the first call. A parse failure is
        /// remembered in the flag, so later calls return false without parsing again. An exception
        /// during evaluation, or a null result, also returns false, and the caller then sets Value
        /// to null.
        /// </summary>
        private bool SetVauleUsinCalc()
        {
            if (evaluator == null)
            {
                evaluator = new ComponentArt.Silverlight.DataVisualization.CalcEngine.ExpressionEvaluator();
                try
                {
                    evaluator.Code = bindingPath;
                    expressionSyntaxEror = false;
                }
                catch
                {
                    expressionSyntaxEror = true;
                }
            }
            if (expressionSyntaxEror)
            {
                return false;
            }
            else
            {
                try
                {
                    this.Value = evaluator.Evaluate(new ComponentArt.Silverlight.DataVisualization.CalcEngine.ExpressionEvaluationContext(dataContext));
                    return (this.Value != null);
                }
                catch
                {
                }
            }
            return false;
        }
    }


}
