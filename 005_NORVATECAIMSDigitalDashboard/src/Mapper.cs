/*
 * Copies values by reflection between one object's public instance fields and another object's
 * public instance properties that share a name, in the direction a flag selects. A static list of
 * names, filled once by the static constructor, excludes matching members from the copy. Fields
 * with no same-named property on the other side are skipped.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public static class Mapper
    {
        /// <summary>
        /// Public and mutable; names added here apply to every later Map call.
        /// </summary>
        public static List<string> PropertiesToIgnore;

        static Mapper()
        {
            PropertiesToIgnore = new List<string>();
            PropertiesToIgnore.Add("IsOrientationVertical");
            PropertiesToIgnore.Add("IsOrientationHorizontal");
            PropertiesToIgnore.Add("TargetLineStrokeDashArray");
            PropertiesToIgnore.Add("TargetLineVisibility");
            PropertiesToIgnore.Add("Alert");
            PropertiesToIgnore.Add("WorkOrderChart");
            PropertiesToIgnore.Add("NumericChart");
            PropertiesToIgnore.Add("PredefinedChart");
        }

        /// <summary>
        /// Copies values between the model's public fields and the view's public properties of the same name.
        /// </summary>
        public static void Map(ref object oModel, ref object oView, bool bModelToView)
        {
            var oModelFields = oModel.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);
            var oViewProperties = oView.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (var oModelField in oModelFields)
            {
                if (!PropertiesToIgnore.Contains(oModelField.Name))
                {
                    // SingleOrDefault yields null when no property has the field's name, and the
                    // field is then skipped.
                    var oViewProperty = oViewProperties.SingleOrDefault(row => row.Name == oModelField.Name);
                    if (oViewProperty != null)
                    {
                        // Set the value of the destination.
                        if (bModelToView)
                        {
                            // Reflection SetValue throws if the value's type cannot be assigned to
                            // the property or the property has no setter.
                            oViewProperty.SetValue(oView, oModelField.GetValue(oModel), null);
                        }
                        else
                        {
                            oModelField.SetValue(oModel, oViewProperty.GetValue(oView, null));
                        }
                    }
                }
            }
        }
    }
}
