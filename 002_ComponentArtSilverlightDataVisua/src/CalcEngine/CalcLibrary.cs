/*
 * Builds a dictionary of named ASNode values by running a script: setting Source evaluates it in a
 * fresh context and keeps every resulting entry whose value is an ASNode. CreateFromResource finds
 * such a script among an assembly's manifest resources, and GetProperty looks entries up by name.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Text;

using System.Reflection;
using System.IO;

namespace ComponentArt.Silverlight.DataVisualization.CalcEngine
{
   /// <summary>
   /// Text written inside the element in XAML becomes the script in Source.
   /// </summary>
   [System.Windows.Markup.ContentPropertyAttribute("Source")]
	public class CalcLibrary : Dictionary<string, ASNode>, IPropertyProvider
	{
		private string source;

		public string Source
		{
			get
			{
				return source;
			}
			set
			{
				// Assigning the same text again does not recompile.
				if (value != source)
				{
					source = value;
					Compile();
				}
			}
		}
		private void Compile()
		{
			// Each compile uses a new evaluator and context, so nothing carries over from the
			// previous source.
			ExpressionEvaluator compiler = new ExpressionEvaluator();
			ExpressionEvaluationContext context = new ExpressionEvaluationContext(null);
			compiler.Evaluate(source, context);
			Dictionary<string,object>.Enumerator iter = context.GetEnumerator();
			// Clearing comes after Evaluate, so a script that throws leaves the previous entries
			// in place.
			this.Clear();
			while(iter.MoveNext())
			{
				KeyValuePair<string,object> kvp = iter.Current;
				// Entries with non-ASNode values are dropped.
				if (kvp.Value is ASNode)
				{
					this.Add(iter.Current.Key, iter.Current.Value as ASNode);
				}
			}
		}

		public static CalcLibrary CreateFromResource(string resourceName, Assembly assembly)
		{
			// The first resource whose name ends with the given name or with name + ".calc" wins,
			// e.g. "Finance" matches "App.Scripts.Finance.calc".
			string nameToMatch = resourceName + ".calc";
			if (assembly == null)
			{
				assembly = Assembly.GetCallingAssembly();
			}
			var resourceNames = assembly.GetManifestResourceNames();
			string actualResourceName = null;
			foreach (var name in resourceNames)
			{
				if (name.EndsWith(resourceName) || name.EndsWith(nameToMatch))
				{
					actualResourceName = name;
					break;
				}
			}
			// No matching resource gives null rather than an exception.
			if (actualResourceName == null)
				return null;

			using (Stream stream = assembly.GetManifestResourceStream(actualResourceName))
			{
				var sb = new StringBuilder();
				var sr = new StreamReader(stream);
				var content = sr.ReadToEnd();

				CalcLibrary src = new CalcLibrary() {  Source = content  };
				return src;
			}
		}

		public object GetProperty(string name)
		{
			ASNode n = null;
			// An unknown name leaves n null, so null is returned.
			this.TryGetValue(name, out n);
			return n;
		}

	}

}
