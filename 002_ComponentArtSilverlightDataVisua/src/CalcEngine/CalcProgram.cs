/*
 * Program-kind ASNode whose only child is the parse tree of its Source; assigning a different
 * Source reparses at once. Parse failures, whether reported by the parser or thrown, are stored in
 * Error instead of propagating.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Markup;

using System.ComponentModel;

namespace ComponentArt.Silverlight.DataVisualization.CalcEngine

{
	/// <summary>
	/// Lets XAML create a program from a plain string attribute through CalcProgramConverter.
	/// </summary>
	[TypeConverter(typeof(CalcProgramConverter))]
	[System.Windows.Markup.ContentProperty("Source")]
	public class CalcProgram : ASNode
	{
		public CalcProgram()
			: base()
		{
			this.OpKind = OpKind.Program;
		}

		private string source;
		private string errorMessage;

		public string Source
		{
			get
			{
				return source;
			}
			set
			{
				if (source != value)
				{
					source = value;
					Compile();
				}
			}
		}

		public string Error
		{
			get { return errorMessage; }
		}

		private void Compile()
		{
			// Children are cleared before parsing, so a failed parse leaves the program with no
			// child.
			errorMessage = null;
			this.Children.Clear();
			Parser parser = new Parser();
			try
			{
				ASNode node = parser.Parse(source);
				// The parser can report an error and still return a node; both are kept.
				errorMessage = parser.ErrorMessage;
				if (node != null)
				{
					this.Children.Add(node);
				}
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
			}
		}
	}
}
