/*
 * Builds a class at runtime with one read-write property per dictionary key, and returns an
 * instance whose properties hold the dictionary's values. ToObject defines a new dynamic assembly
 * and type named from the hash of typeid. It adds a backing field with an emitted getter and
 * setter for each key, creates the type, and passes it with the same dictionary to
 * GenerateEnumerable. GenerateEnumerable builds the instance through the default constructor and
 * assigns each value by reflection. Each property's type is its value's runtime type, or object
 * when the value is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Collections;

namespace ComponentArt.Silverlight.DataVisualization.Utils
{

    /// <summary>
    /// It provides functions to convert a Dictionary to an object with one property per key
    /// </summary>
    public static class DictionaryToObject
    {
        /// <summary>
        /// Accepts keys made of one or more ASCII letters followed by letters, digits or
        /// underscores, e.g. "Total_1"; "1st" and "first-name" fail.
        /// </summary>
        private static readonly Regex PropertNameRegex = new Regex(@"^[A-Za-z]+[A-Za-z0-9_]*$", RegexOptions.Singleline);

        /// <summary>
        /// Converts .NET dictionary to an object of a type generated at runtime
        /// </summary>
        /// <param name="list">Dictionary to be converted</param>
        /// <param name="typeid">Identifier used to name the generated type</param>
        /// <returns>Object holding the dictionary values as properties</returns>
        public static object ToObject(this System.Collections.IDictionary list, string typeid)
        {
            System.Collections.IDictionary dict = list;
            Type objectType = null;
            // Names come from typeid.GetHashCode(), so ids with equal hash codes get the same
            // assembly and type names, though each call still defines a new assembly.
            TypeBuilder tb = GetTypeBuilder(typeid.GetHashCode());

            // The public parameterless constructor is what lets Activator.CreateInstance build the
            // instance later.
            tb.DefineDefaultConstructor(MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.RTSpecialName);

            foreach (DictionaryEntry d in dict)
            {
                if (PropertNameRegex.IsMatch(Convert.ToString(d.Key)))
                {
                    // Keys are turned into text with Convert.ToString, so a non-string key passes
                    // only if its text matches; an all-digit key never does.
                    CreateProperty(tb, Convert.ToString(d.Key), d.Value == null ? typeof(object) : d.Value.GetType());
                }
                else
                {
                    // The first bad key aborts the whole conversion before any type is created.
                    throw new ArgumentException(@"Each key of Dictionary must be 
                                alphanumeric and start with character.");
                }
            }

            // After CreateType no further members can be added to this builder.
            objectType = tb.CreateType();

            return GenerateEnumerable(objectType, dict);

        }

        /// <summary>
        /// Creates an instance of the given type and fills its properties from the Dictionary
        /// </summary>
        /// <param name="objectType">Type of the object</param>
        /// <param name="firstDict">Dictionary with the property values</param>
        /// <returns>Filled object</returns>
        public static object GenerateEnumerable(Type objectType, System.Collections.IDictionary firstDict)
        {
            // Only a null dictionary is rejected; an empty one gives an instance with no
            // properties set.
            System.Collections.IDictionary fDict = firstDict;
            if (fDict == null)
                throw new ArgumentException("Dictionary entry cannot be null");
            //Create Object
            object temp = Activator.CreateInstance(objectType);

            //assign properties
            foreach (DictionaryEntry d in firstDict)
            {
                // Each key comes from enumerating this same dictionary, so this test holds for
                // each of them.
                if (fDict.Contains(d.Key))
                {
                    PropertyInfo pInfo = objectType.GetProperty(Convert.ToString(d.Key));
                    // Convert.ChangeType turns the value into the property's type, which for a
                    // type from ToObject is already the value's own type. A key with no matching
                    // property on objectType makes pInfo null and the call throw.
                    pInfo.SetValue(temp, Convert.ChangeType(fDict[d.Key], pInfo.PropertyType, null), null);
                }
            }
            return temp;
        }

        private static TypeBuilder GetTypeBuilder(int code)
        {
            AssemblyName an = new AssemblyName("TempAssembly" + code);
            // The assembly is run-only and lives in the current AppDomain; it is not saved to
            // disk.
            AssemblyBuilder assemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(an, AssemblyBuilderAccess.Run);
            ModuleBuilder moduleBuilder = assemblyBuilder.DefineDynamicModule("MainModule");
            TypeBuilder tb = moduleBuilder.DefineType("TempType" + code,
                TypeAttributes.Public | TypeAttributes.Class | TypeAttributes.AutoClass | TypeAttributes.AnsiClass | TypeAttributes.BeforeFieldInit | TypeAttributes.AutoLayout, typeof(object));
            return tb;
        }

        private static void CreateProperty(TypeBuilder tb, string propertyName, Type propertyType)
        {
            // Each property gets a private field named with a leading underscore, so key Total is
            // stored in _Total.
            FieldBuilder fieldBuilder = tb.DefineField("_" + propertyName, propertyType, FieldAttributes.Private);

            PropertyBuilder propertyBuilder = tb.DefineProperty(propertyName, PropertyAttributes.HasDefault, propertyType, null);
            MethodBuilder getPropMthdBldr = tb.DefineMethod("get_" + propertyName, MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig, propertyType, Type.EmptyTypes);
            ILGenerator getIL = getPropMthdBldr.GetILGenerator();

            // Getter IL: load this, read the field, return it.
            getIL.Emit(OpCodes.Ldarg_0);
            getIL.Emit(OpCodes.Ldfld, fieldBuilder);
            getIL.Emit(OpCodes.Ret);

            MethodBuilder setPropMthdBldr = tb.DefineMethod("set_" + propertyName,
                  MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig, null, new[] { propertyType });

            ILGenerator setIL = setPropMthdBldr.GetILGenerator();
            // Setter IL: load this and the incoming value, store the value in the field, return.
            setIL.Emit(OpCodes.Ldarg_0);
            setIL.Emit(OpCodes.Ldarg_1);
            setIL.Emit(OpCodes.Stfld, fieldBuilder);
            setIL.Emit(OpCodes.Ret);

            propertyBuilder.SetGetMethod(getPropMthdBldr);
            propertyBuilder.SetSetMethod(setPropMthdBldr);
        }
    }
}
