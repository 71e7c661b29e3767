/*
 * Builds sample records for design-time views. It finds the element type behind a data source and
 * creates the requested number of instances. GenerateDesignTimeData picks a number for each record
 * with one of four algorithms and hands it to TypeToObject. TypeToObject returns simple types as
 * values and otherwise fills each writable property by its type, recursing into nested types. The
 * fractal curve comes from NextY, which builds on f and f0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Data;

using ComponentArt.Silverlight.DataVisualization.Data;

namespace ComponentArt.Silverlight.DataVisualization
{
  public static class DesignTimeData
  {
    public enum DataGenerationAlgorithm { Fractal = 0, Incremental, Sine, Random };

    /// <summary>
    /// Holds the types under construction on the current thread, so a property whose type is
    /// already in the set is left unset instead of recursing forever. The outermost type is never
    /// added, so a property of its own type is built once before the nested copy skips it.
    /// </summary>
    [ThreadStatic]
    private static HashSet<Type> _typesInProgress;

    public static IEnumerable<Object> GenerateDesignTimeData(object DataSource, int Records, DataGenerationAlgorithm alg)
    {
      var lRetVal = new List<Object>();
      Type lType = null;

      // The source kind is matched on its runtime type name. For a domain source, the element type
      // is the return type of the DomainContext method named by QueryName, unwrapped when it has
      // one generic argument. A source matching no branch gives an empty list.
      if (DataSource.GetType().ToString().Contains("DomainDataSource"))
      {
        var lDomainContext = DataSource.GetType().GetProperty("DomainContext").GetValue(DataSource, null).GetType();

        var lMethod = lDomainContext.GetMethod(DataSource.GetType().GetProperty("QueryName").GetValue(DataSource, null).ToString());

        lType = lMethod.ReturnType;
        if (lType.IsGenericType && lType.GetGenericArguments().Length == 1)
        {
          lType = lMethod.ReturnType.GetGenericArguments()[0];
        }
      }
      else if (DataSource.GetType().ToString().Contains("CollectionViewSource"))
      {
        // A view source uses the runtime type of its Source, so a List<Order> yields Order.
        var lCVS = (CollectionViewSource)DataSource;

        var lSource =lCVS.Source;

        lType = lSource.GetType();
        if (lType.IsGenericType && lType.GetGenericArguments().Length == 1)
        {
          lType = lSource.GetType().GetGenericArguments()[0];
        }                  
      }
      else if (DataSource.GetType().ToString().Contains("Type"))
      {
        lType = (Type)DataSource;
      }

      if (lType != null)
      {
        var random = new Random();

        for (int i = 0; i < Records; i++)
          {
            switch (alg)
            {
              case DataGenerationAlgorithm.Incremental:
                lRetVal.Add(TypeToObject(lType, i, i, Records));
                break;

              case DataGenerationAlgorithm.Sine:
                // Multiplying the sine by itself keeps each value between 0 and 170 squared;
                // record 0 gives 0.
                lRetVal.Add(TypeToObject(lType, i, (NextSine(i) * NextSine(i)), Records));
                break;

              case DataGenerationAlgorithm.Random:
                lRetVal.Add(TypeToObject(lType, i, random.Next(1000), Records));
                break;

              case DataGenerationAlgorithm.Fractal:
                // x runs from 0 to just under 1. NextY moves from 25 toward 100 and adds 37.5
                // times the fractal jitter, and the extra 100 shifts the whole curve up.
                double x = (double)i / Records;
                double y = NextY(x, 25, 100) + 100;
                lRetVal.Add(TypeToObject(lType, i, y, Records));
                break;
            }
          } 
      }
      return lRetVal;
    }

    internal static object TypeToObject(Type objType, double count, double adjustedcount, int total)
    {
      try
      {
        // Simple types are returned as values. An exception here is swallowed and falls through to
        // creating an instance. A string with adjustedcount 3 gives "Sample_03.00".
        if (objType == typeof(string) || objType == typeof(string))
        {
          return "Sample_" + adjustedcount.ToString("00.00");
        }
        else if (objType == typeof(int) || objType == typeof(short) || objType == typeof(Int32) || objType == typeof(Int16) || objType == typeof(Int64) || objType == typeof(double) || objType == typeof(float) || objType == typeof(UInt32))
        {
          return Math.Ceiling(adjustedcount);
        }
        else if (objType == typeof(decimal))
        {
            return Convert.ToDecimal(Math.Ceiling(adjustedcount));
        }
        else if (objType == typeof(bool))
        {

           // Odd record indices give true and even ones give false.
           return Convert.ToBoolean(count % 2);
        }
        else if (objType == typeof(DateTime))
        {
            // 80/total is integer division: with 20 records the step is 4, so record 5 lands 20 -
            // 60 = 40 months before now.
            var xiCount = 80/total;
            DateTime dDate = DateTime.Now;

          return dDate.AddMonths(Convert.ToInt16(count * xiCount) - 60);
         }
      }
      catch
      {
      }

      // Needs a public parameterless constructor. Each writable property is then set from its own
      // type, and a failing property is skipped without stopping the rest.
      object objLocal = Activator.CreateInstance(objType);

      PropertyInfo[] pis = objType.GetProperties();

      foreach (PropertyInfo PI in pis)
      {
        if (PI.CanWrite)
        {
          objType = PI.PropertyType;
          try
          {
            if (objType == typeof(string) || objType == typeof(string))
            {
              PI.SetValue(objLocal, "Sample_" + adjustedcount.ToString("00.00"), null);
            }
            else if (objType == typeof(double) || objType == typeof(float) || objType == typeof(UInt32))
            {
              PI.SetValue(objLocal, Math.Ceiling(adjustedcount), null);
            }
            else if (objType == typeof(short))
            {
              PI.SetValue(objLocal, Convert.ToInt16(Math.Ceiling(adjustedcount).ToString()), null);
            }
            else if (objType == typeof(int))
            {
              // The ceiling passes through its string form, so 12.3 becomes 13.
              PI.SetValue(objLocal, Convert.ToInt32(Math.Ceiling(adjustedcount).ToString()), null);
            }
            else if (objType == typeof(Int64))
            {
              PI.SetValue(objLocal, Convert.ToInt64(Math.Ceiling(adjustedcount).ToString()), null);
            }
             else if (objType == typeof(decimal))
            {
              PI.SetValue(objLocal, Convert.ToDecimal(Math.Ceiling(adjustedcount)), null);
            }
            else if (objType == typeof(bool))
            {
              PI.SetValue(objLocal, Convert.ToBoolean(count % 2), null);
            }
            else if (objType == typeof(DateTime))
            {
              var xiCount = 80 / total;
              PI.SetValue(objLocal, DateTime.Now.AddMonths(Convert.ToInt16(count * xiCount) - 60), null);
            }
            else
            {
              if (_typesInProgress == null) _typesInProgress = new HashSet<Type>();
              // Recurses only when the type was newly added. The finally block removes it so that
              // later sibling properties of the same type are still filled.
              if (_typesInProgress.Add(objType))
              {
                try
                {
                  PI.SetValue(objLocal, TypeToObject(objType, count, adjustedcount, total), null);
                }
                finally
                {
                  _typesInProgress.Remove(objType);
                }
              }
            }
          }
          catch { }
        }
      }

      return objLocal;
    }

    /// <summary>
    /// Sums f0 at x, 4x, 16x and so on, for degree plus one terms, each weighted half as much as
    /// the one before. NextY passes degree 5, so six terms.
    /// </summary>
    private static double f(double x, int degree)
    {
      double y = f0(x);
      if (degree > 0)
      {
        y += 0.5f * f(4.0f * x, degree - 1);
      }
      return y;
    }

    private static double f0(double x)
    {
      // The remainder puts x between -0.5 and 0.5 before scaling by 4: 0.1 returns 0.4, 0.4
      // becomes 1.6 and returns 0.4, and 0.8 returns -0.8.
      x = System.Math.IEEERemainder(x, 1.0f) * 4.0f;
      if (x < 1.0f) return x;
      if (x < 3.0f) return 2.0f - x;
      return x - 4.0f;
    }

    // a sine curve
    private static double NextSine(double i)
    {
      var range = 170d;
      return range * Math.Sin(2.0 * Math.PI * 60.0 * i * 0.00004);
    }

    private static double NextY(double x, double startValue, double endValue)
    {
      // Blends linearly from startValue at x 0 to endValue at x 1 and adds jitter scaled by half
      // the gap; with 25 and 100 the scale is 37.5.
      double range = Math.Abs(startValue - endValue) * 0.5;
      double jitter = f(x, 5);

      return x * endValue + (1.0f - x) * startValue + range * jitter;
    }
  }
}
