/*
 * Lets calculation code look up a named property's value as an object.
 */
using System;
using System.Windows;


namespace ComponentArt.Silverlight.DataVisualization.CalcEngine
{
       public interface IPropertyProvider
       {
             object GetProperty (String name);
       }
}
