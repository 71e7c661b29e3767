using System;
using System.Windows;
using System.Reflection;
using System.Windows.Browser;

namespace ComponentArt.Silverlight.DataVisualization.Data
{
	public class MethodParameter : DependencyObject
    {
         

        /// <summary>  
        ///     Specifies the current value of the MethodParameter.  
        /// </summary>  
        public static readonly DependencyProperty ValueProperty = 
                DependencyProperty.Register( "Value", typeof(object),  typeof(MethodParameter), 
                       new PropertyMetadata( new PropertyChangedCallback(OnValueChanged))); 
  

        /// <summary>  
        ///     Gets or sets the value of the MethodParameter.  
        /// </summary>  
        public object Value      
        { 
            get     
            {  
               return this.GetValue( ValueProperty );  
            }  
           set {  
                this.SetValue( ValueProperty, value );  
            }  
        }

        /// <summary> 
        ///     Intercepts and handles notifications that the 
        ///     property Value has been changed. 
        /// </summary>
        private static void OnValueChanged( DependencyObject o, DependencyPropertyChangedEventArgs e ) 
        { 
            // Recast the DependencyObject back to its actual type. 
            MethodParameter control = (MethodParameter)(o as MethodParameter); 
            // Call the instance-level change handler. 
            control.OnValueChanged(e.OldValue, e.NewValue); 
        } 
         /// <summary> 
         ///     Callback that is invoked when the Value property 
         ///     has been changed on a MethodParameter. 
         ///     This is invoked from the static 
         ///     OnValueChanged method above. 
         /// </summary> 
        private void OnValueChanged( object oldValue, object newValue ) 
        { 
           
        }

        /// <summary>  
        ///     Specifies the name of the type the value is converted to.  
        /// </summary>  
        public static readonly DependencyProperty TypeProperty = 
                DependencyProperty.Register( "Type", typeof(string),  typeof(MethodParameter), 
                       new PropertyMetadata( new PropertyChangedCallback(OnTypeChanged))); 
  

        /// <summary>  
        ///     Gets or sets the name of the type the value is converted to.  
        /// </summary>  
        public string Type      
        { 
            get     
            {  
               return (string)this.GetValue( TypeProperty );  
            }  
           set {  
                this.SetValue( TypeProperty, value );  
            }  
        }

        /// <summary> 
        ///     Intercepts and handles notifications that the 
        ///     property Type has been changed. 
        /// </summary>
        private static void OnTypeChanged( DependencyObject o, DependencyPropertyChangedEventArgs e ) 
        { 
            // Recast the DependencyObject back to its actual type. 
            MethodParameter control = (MethodParameter)(o as MethodParameter); 
            // Call the instance-level change handler. 
            control.OnTypeChanged((string)e.OldValue, (string)e.NewValue); 
        } 
         /// <summary> 
         ///     Callback that is invoked when the Type property 
         ///     has been changed on a MethodParameter. 
         ///     This is invoked from the static 
         ///     OnTypeChanged method above. 
         /// </summary> 
        private void OnTypeChanged( string oldValue, string newValue ) 
        { 
           
        }
        /// <summary>
        /// Conversion only happens when Value is a non-null string and Type is set. A null Value
        /// gives null, and a non-string Value or a null Type gives Value unchanged.
        /// </summary>
        internal object GetTypedValue()
        {
            if (Value == null)
                return null;

            if (Type == null)
            {
                return Value;
            }

            if (!(Value is string))
                return Value;

            object o = null; 
 
            // Type is a Convert method suffix. For example, "Int32" with "42" looks up
            // Convert.ToInt32 and returns the int 42.
            string methodName = string.Format("To{0}", Type); 
 
   
 
            Type convertType = typeof(Convert); 
 
            MethodInfo[] aTypes = convertType.GetMethods(); 
 
            // Convert has several overloads with the same name. Each one is tried in turn. An
            // overload that rejects the argument or throws is skipped, and the first one that
            // succeeds wins.
            foreach (MethodInfo aType in aTypes) 
            { 
                if (aType.Name == methodName) 
                { 
                    try 
                    { 
                        o = aType.Invoke(null, new object[] { Value }); 
                    } 
                    catch 
                    { 
                        continue; 
                    } 
                    break; 
                } 
            } 
            // The result is null when Type names no Convert method or every overload failed. The
            // bad input is not reported, so it reaches the target method as a null argument.
            return o; 
        } 
    }
}
