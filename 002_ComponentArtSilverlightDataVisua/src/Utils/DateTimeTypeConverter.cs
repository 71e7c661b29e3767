/*
 * Converts strings to DateTime, first through a TryParse helper and then, if that fails, by
 * evaluating the text as an expression. In that expression, named day, month and year boundaries
 * relative to today are defined. An evaluation that yields a DateTime is used directly, one that
 * yields a string is parsed again, and anything else ends in a FormatException. Conversion back to
 * string uses the DateTime's default formatting.
 */
using System;
using System.Globalization;
using System.ComponentModel;

namespace ComponentArt.Silverlight.DataVisualization.Utils
{
    public partial class DateTimeTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value.GetType() == typeof(string))
            {
                string s = value as string;
                if (s == null)
                {
                    throw new ArgumentNullException("value");
                }

                DateTime date = DateTime.MinValue;
                // TryParse comes from another part of this partial class and receives the caller's
                // culture.
                bool success = TryParse(s, culture, out date);
                if (!success)
                {
                    object result = null;
                    // A fresh evaluator and context are built on every fallback, so names such as
                    // StartOfMonth reflect the date at the moment of conversion.
                    CalcEngine.ExpressionEvaluator ev = new CalcEngine.ExpressionEvaluator();
                    try
                    {
                        // Evaluation errors are swallowed and treated like a null result, which
                        // leads to the FormatException below.
                        result = ev.Evaluate(s, GetExpressionEvaluationContext());
                    }
                    catch { }

                    if (result != null)
                    {
                        if (result is DateTime)
                        {
                            date = (DateTime)result;
                            success = true;
                        }
                        else
                        {
                            if (result is string)
                            {
                                // A string result gets a second parse with the same culture; a
                                // result of any other type leaves success false.
                                success = TryParse(result as string, culture, out date);
                            }
                        }
                    }
                    if (!success)
                    {
                        throw new FormatException("value");
                    }
                }

                return date;
            }

            return base.ConvertFrom(context, culture, value);
        }

        ComponentArt.Silverlight.DataVisualization.CalcEngine.ExpressionEvaluationContext GetExpressionEvaluationContext()
        {            
            // Each name is bound to a value computed from DateTime.Today by a DateTime extension
            // method, fixed when this context is built.
            CalcEngine.ExpressionEvaluationContext context = new CalcEngine.ExpressionEvaluationContext(null);
            DateTime today = DateTime.Today;
            context.Add("StartOfDay", today.StartOfDay());
            context.Add("EndOfDay", today.EndOfDay());
            context.Add("StartOfPreviousDay", today.StartOfPreviousDay());
            context.Add("EndOfPreviousDay", today.EndOfPreviousDay());
            context.Add("StartOfNextDay", today.StartOfNextDay());
            context.Add("EndOfNextDay", today.EndOfNextDay());
            
            context.Add("StartOfMonth", today.StartOfMonth());
            context.Add("EndOfMonth", today.EndOfMonth());
            context.Add("StartOfPreviousMonth", today.StartOfPreviousMonth());
            context.Add("EndOfPreviousMonth", today.EndOfPreviousMonth());
            context.Add("StartOfNextMonth", today.StartOfNextMonth());
            context.Add("EndOfNextMonth", today.EndOfNextMonth());

            context.Add("StartOfYear", today.StartOfYear());
            context.Add("EndOfYear", today.EndOfYear());
            context.Add("StartOfPreviousYear", today.StartOfPreviousYear());
            context.Add("EndOfPreviousYear", today.EndOfPreviousYear());
            context.Add("StartOfNextYear", today.StartOfNextYear());
            context.Add("EndOfNextYear", today.EndOfNextYear());

            return context;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // Any value that is not a DateTime, including null, leaves the nullable empty and
                // makes the conversion throw NotSupportedException.
                DateTime? date = value as DateTime?;
                if (!date.HasValue)
                {
                    throw new NotSupportedException();
                }

                // Formats with the current culture's default pattern; the culture argument is not
                // applied here.
                return date.ToString();
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }  
    }
}
