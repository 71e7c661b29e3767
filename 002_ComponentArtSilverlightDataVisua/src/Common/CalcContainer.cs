/*
 * Hosts one FrameworkElement inside a templated Grid and runs an expression program against it.
 * The program comes either from the Computing text, compiled on demand by assigning it to the
 * evaluator's Code, or from a ready-made CalcProgram placed directly in the evaluator's RootNode.
 * A change to the data context, the child, the code, the program or the template calls Compute.
 * Compute compiles if needed, builds a fresh evaluation context rooted at the child, optionally
 * layered over the data object, and evaluates it. Errors are shown in the template's error display
 * and the child is hidden.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using ComponentArt.Silverlight.DataVisualization.CalcEngine;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
  /// <summary>
  /// A wrapper for a framework element that provides computation ability.
  /// </summary>
  [ContentProperty("Child")]
  public class CalcContainer : Control
  {
    /// <summary>
    /// Context is bound to this control's DataContext in the constructor, so a data-context change
    /// recomputes.
    /// </summary>
    internal static readonly DependencyProperty ContextProperty = DependencyProperty.Register("Context", typeof(object), typeof(CalcContainer), new PropertyMetadata(null, OnContextChanged));
    /// <summary>
    /// The actual computation code.
    /// </summary>
    public static readonly DependencyProperty ComputingProperty = DependencyProperty.Register("Computing", typeof(string), typeof(CalcContainer), new PropertyMetadata(OnComputingChanged));
    /// <summary>
    /// A compiled program to evaluate.
    /// </summary>
    public static readonly DependencyProperty CalcProgramProperty = DependencyProperty.Register("CalcProgram", typeof(CalcProgram), typeof(CalcContainer), new PropertyMetadata(OnCalcProgramChanged));
    /// <summary>
    /// The framework element contained in this container.
    /// </summary>
    public static readonly DependencyProperty ChildProperty = DependencyProperty.Register("Child", typeof(FrameworkElement), typeof(CalcContainer), new PropertyMetadata(OnChildChanged));

    /// <summary>
    /// evaluator.RootNode holds the tree to run. Null means Computing must be compiled before the
    /// next evaluation.
    /// </summary>
    private ExpressionEvaluator evaluator;
    private ExpressionEvaluationContext evaluationContext;

    /// <summary>
    /// Template parts stay null until OnApplyTemplate runs. Until then Compute stops early, and
    /// OnChildChanged only stores the element.
    /// </summary>
    private Grid ChildContainer;
    private TextBlock MessageTextBlock;
    private FrameworkElement ChildFrameworkElement;
    private FrameworkElement ErrorDisplay;

    public CalcContainer()
    {
      this.DefaultStyleKey = typeof(CalcContainer);
      evaluator = new ExpressionEvaluator();
      // The binding source is this control, so Context follows whatever DataContext the control
      // ends up with.
      BindingOperations.SetBinding(this, CalcContainer.ContextProperty, new Binding("DataContext") { Source = this });

    }

    /// <summary>
    /// Context object that is the root of bound symbols.
    /// </summary>
    public object Context
    {
      get { return GetValue(ContextProperty); }
      set { SetValue(ContextProperty, value); }
    }

    public static void OnContextChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      var me = (CalcContainer)o;

      me.Compute();
    }

    /// <summary>
    /// Holds any FrameworkElement to add on and compute over.
    /// </summary>
    public FrameworkElement Child
    {
      get { return (FrameworkElement)GetValue(ChildProperty); }
      set { SetValue(ChildProperty, value); }
    }

    private static void OnChildChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      var me = (CalcContainer)o;
      me.ChildFrameworkElement = e.NewValue as FrameworkElement;
      if (me.ChildContainer != null)
      {
        // Clearing first keeps at most one element in the container when Child is replaced.
        me.ChildContainer.Children.Clear();
        if (me.ChildFrameworkElement != null)
        {
          me.ChildContainer.Children.Add(me.ChildFrameworkElement);
        }

        me.Compute();
      }
    }

    /// <summary>
    /// The computation code to compile and evaluate over the child element.
    /// </summary>
    public string Computing
    {
      get { return (string)GetValue(ComputingProperty); }
      set { SetValue(ComputingProperty, value); }
    }

    private static void OnComputingChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      var me = (CalcContainer)o;
      // Dropping the tree forces Compute to compile the new text. This also discards any
      // CalcProgram assigned earlier.
      me.evaluator.RootNode = null;
      me.Compute();
    }

    /// <summary>
    /// Takes a compiled CalcProgram.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(CalcProgramConverter))]
    public CalcProgram CalcProgram
    {
      get { return (CalcProgram)GetValue(CalcProgramProperty); }
      set { SetValue(CalcProgramProperty, value); }
    }

    private static void OnCalcProgramChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      var me = (CalcContainer)o;
      // If the new value is not an ASNode, RootNode becomes null and Compute falls back to
      // compiling Computing.
      me.evaluator.RootNode = e.NewValue as ASNode;
      me.Compute();
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // Parts missing from the template leave these fields null, and the error display then never
      // appears.
      ChildContainer = GetTemplateChild("ChildContainer") as Grid;
      MessageTextBlock = GetTemplateChild("MessageTextBlock") as TextBlock;
      ErrorDisplay = GetTemplateChild("ErrorDisplay") as FrameworkElement;

      Compute();
    }

    private void ClearErrorMessage()
    {
      if (ErrorDisplay != null)
      {
        ErrorDisplay.Visibility = Visibility.Collapsed;
        ChildContainer.Visibility = Visibility.Visible;
      }
    }

    /// <summary>
    /// The message goes into MessageTextBlock and the child is hidden, but only when the template
    /// supplies ErrorDisplay.
    /// </summary>
    private void SetErrorMessage(string errorType, string message)
    {
      if (ErrorDisplay != null)
      {
        MessageTextBlock.Text = message;
        ErrorDisplay.Visibility = Visibility.Visible;
        ChildContainer.Visibility = Visibility.Collapsed;
      }
    }

    private void Compile()
    {
      // Clearing first means a stale error does not stay on screen when the code is empty or now
      // compiles.
      this.ClearErrorMessage();

      if (string.IsNullOrEmpty(Computing))
      {
        return;
      }

      try
      {
        // Assigning Code is expected to set RootNode. Compute checks RootNode afterwards to decide
        // whether to go on.
        this.evaluator.Code = Computing;
      }
      catch (Exception ex)
      {
        this.SetErrorMessage("Syntax error", ex.Message);
      }
    }

    private void Compute()
    {
      if (evaluator.RootNode == null)
      {
        if (string.IsNullOrEmpty(Computing)) return;
        Compile();
        if (evaluator.RootNode == null) return;
      }

      // Evaluation needs both the child and the template container, and it runs again from
      // OnApplyTemplate or OnChildChanged once both exist.
      if (ChildFrameworkElement == null || ChildContainer == null)
      {
        return;
      }

      // A child set before the template was applied is attached here the first time, and the Count
      // check stops it being added twice.
      if (ChildContainer.Children.Count == 0)
      {
        ChildContainer.Children.Add(ChildFrameworkElement);
      }

      try
      {
        // Each run builds a new context rooted at the child element. A non-null Context is wrapped
        // as a child context over it.
        this.evaluationContext = new ExpressionEvaluationContext(ChildFrameworkElement);
        if (Context != null)
        {
          this.evaluationContext = this.evaluationContext.CreateChildContext(Context);
        }

        this.evaluator.Evaluate(this.evaluationContext);
        // Success removes any error left by an earlier run.
        this.ClearErrorMessage();
      }
      catch (Exception ex)
      {
        // Evaluation exceptions are shown in the error display rather than passed on to the
        // caller.
        this.SetErrorMessage("Script Evaluation Error", ex.Message);
      }
    }
  }
}
