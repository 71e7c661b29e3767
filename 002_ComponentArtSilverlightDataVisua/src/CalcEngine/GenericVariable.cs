using System;
using System.Reflection;
using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.CalcEngine {
    /// <summary>
    /// An object we can set properties on.  The containter is IPropertyProvider.
    /// </summary>
    public class GenericVariable : IPropertyProvider {
        /// <summary>
        /// A new variable starts with an empty member collection as its value, so members can be
        /// added at once.
        /// </summary>
        public GenericVariable(string name) {
            Name = name;
            Value = new GenericVariableCollection();
        }

        /// <summary>
        /// The name of the variable
        /// </summary>
        public string Name {
            get;
            private set;
        }

        /// <summary>
        /// The value of the variable
        /// </summary>
        public object Value {
            get;
            set;
        }

        private GenericVariableCollection Members {
            get {
                return Value as GenericVariableCollection;
            }
        }

        /// <summary>
        /// Gets a member if the value is GenericVariableCollection
        /// </summary>
        /// <param name="name">Name of the member</param>
        /// <returns>The member found as GenericVariable; null if no value.</returns>
        public GenericVariable GetMember(string name) {
            if(Members != null) {
                return Members.GetVariable(name);
            }
            return null;
        }

        /// <summary>
        /// Add a member if the value is a GenericVariableCollection
        /// </summary>
        /// <param name="name">Name of the member</param>
        /// <returns>The member added.  If the value was not a GenericVariableCollection it is replaced by a new one.</returns>
        public GenericVariable AddMember(string name) {
            // Replacing a non-collection value discards it.
            if(Members == null) {
                Value = new GenericVariableCollection();
            }
            GenericVariable member = new GenericVariable(name);
            Members.Add(member);
            return member;
        }

        #region IPropertyProvider Members
        /// <summary>
        /// Gets a property from the value.
        /// </summary>
        /// <param name="propertyName">The name of the property</param>
        /// <returns>The property as ExpressionValueProperty; throws if the member doesn't exist.</returns>
        public object GetProperty(string propertyName) {
            GenericVariable member = GetMember(propertyName);
            if (member == null) {
                throw new Exception("'" + Name + "." + propertyName + "' doesn't exist.");
            }
            // The property is read and written through the member's Value, so writing the result
            // changes the stored variable.
            return new ExpressionValueProperty(member, "Value");
        }

        /// <summary>
        /// Get the property or add it if necessary
        /// </summary>
        /// <param name="propertyName">the name of the property</param>
        /// <returns>The propertyInfo of the GenericVariable.Value property where we can write to it.  If the value is not a
        /// GenericVariableCollection it's replaced by a new one.</returns>
        public PropertyInfo GetPropertyInfo(string propertyName) {
            // Creates the member when it is missing, so that a later write succeeds.
            GenericVariable member = GetMember(propertyName);
            if (member == null) {
                member = AddMember(propertyName);
            }
            //typeof(GenericVariable) makes sure we don't go the property "Value" of the value itself.
            return typeof(GenericVariable).GetProperty("Value");
        }
        #endregion
    }

    /// <summary>
    /// Collection of GenericVariable
    /// </summary>
    internal class GenericVariableCollection : Collection<GenericVariable>, IPropertyProvider {
        /// <summary>
        /// A read of a missing name gives null; a write to a missing name adds it. Lookup is a
        /// linear, case-sensitive scan, and the first match wins on duplicates.
        /// </summary>
        public object this[string name] {
            get {
                GenericVariable member = GetVariable(name);
                if (member != null) {
                    return member.Value;
                }
                return null;
            }
            set {
                GenericVariable member = GetVariable(name);
                if (member == null) {
                    member = new GenericVariable(name);
                    Add(member);
                }
                member.Value = value;
            }
        }
        #region IPropertyProvider
        public object GetProperty(string propertyName) {
            GenericVariable member = GetVariable(propertyName);
            if (member != null) {
                return new ExpressionValueProperty(member, "Value");
            }
            // Unlike GenericVariable.GetProperty, a missing name returns null instead of throwing.
            return null;
        }

        #endregion

        public GenericVariable GetVariable(string name) {
            foreach (GenericVariable member in this) {
                if (member.Name == name) {
                    return member;
                }
            }
            return null;
        }


    }

}
