/*
 * Evaluates an expression string against a set of named input values and publishes the result
 * through the Output dependency property, staying hidden at run time unless it has an error to
 * show. Changes to Inputs, Expression, DataContext or any input's value lead to _refresh, but only
 * DataContext changes ignore AutoRefresh. _refresh sets the evaluator's code, fills the shared
 * _context with each input under its Id (or generated sample data in the designer), evaluates,
 * then stores the result and the context's variable values. Failures go to Error, and
 * RegisterError shows them in the template's MessageTextBlock by switching visibility and opacity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Resources;
using System.Reflection;
namespace ComponentArt.Silverlight.DataVisualization.CalcEngine
{
	/// <summary>
	/// Child elements written inside the control in XAML are added to the Inputs collection.
	/// </summary>
	[System.Windows.Markup.ContentPropertyAttribute("Inputs")]
	public class CalcEngine : Control , INotifyPropertyChanged
	{
		#region Constructor

        /// <summary>
        /// When true, changes to Expression, Inputs and input values trigger a refresh; DataContext
        /// changes refresh whether or not it is set.
        /// </summary>
        private bool _autoRefresh = true;
        /// <summary>
        /// Comma-separated extension names; the empty default makes RegisterExtensions return at
        /// once.
        /// </summary>
        private string _extensions = "";

        /// <summary>
        /// One context is reused by every refresh, and _refresh clears it before each evaluation.
        /// </summary>
        private ExpressionEvaluationContext _context = new ExpressionEvaluationContext(null);
        private ExpressionEvaluator _expressionEvaluator = new ExpressionEvaluator();

		public CalcEngine()
		{
            DefaultStyleKey = typeof(CalcEngine);

	        // Each instance gets its own collection. A default placed in the property metadata
	        // would be shared by every instance. Inputs_PropertyChanged hooks its CollectionChanged.
	        this.SetValue(CalcEngine.InputsProperty, new ObservableCollection<CalcEngineInput>());

            // At run time the control starts fully transparent; RegisterError sets Opacity to 1
            // only while an error is shown.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                Opacity = 0;

            // Mirrors this control's own DataContext into _DataContext, so a new DataContext
            // reaches On_DataContextChanged and causes a refresh.
            BindingOperations.SetBinding(this, CalcEngine._DataContextProperty, new Binding("DataContext") { Source = this });
		}

		#endregion

        /// <summary>
        /// Refreshes with null inputs disallowed, the same as On_DataContextChanged.
        /// </summary>
        private void CalcEngine_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Refresh();
        }
        
		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, e);
			}
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Holds the bound copy of DataContext set up in the constructor; its value is never read,
		/// only its change callback matters.
		/// </summary>
		internal object _DataContext
        {
            get { return (object)GetValue(_DataContextProperty); }
            set { SetValue(_DataContextProperty, value); }
        }
        public static readonly DependencyProperty _DataContextProperty =
            DependencyProperty.Register(   "_DataContext",
                                        typeof(object),
                                        typeof(CalcEngine),
                                        new PropertyMetadata(new PropertyChangedCallback(On_DataContextChanged)));
        /// <summary>
        /// Refreshes on every DataContext change, even when AutoRefresh is false.
        /// </summary>
        private static void On_DataContextChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            CalcEngine calcEngine = (CalcEngine) o;
            calcEngine.Refresh();
        }

        public ObservableCollection<CalcEngineInput> Inputs
        {
			get { return this.GetValue(InputsProperty) as ObservableCollection<CalcEngineInput>; }
			set { SetValue(InputsProperty, value); }
        }

		/// <summary>
		/// Registered without a default; the constructor gives each instance its own collection.
		/// </summary>
		public static readonly DependencyProperty InputsProperty =
			DependencyProperty.Register("Inputs",
										typeof(ObservableCollection<CalcEngineInput>),
										typeof(CalcEngine),
										new PropertyMetadata(new PropertyChangedCallback(Inputs_PropertyChanged)));

		/// <summary>
		/// The change callback also raises PropertyChanged("Output"), so both binding and
		/// INotifyPropertyChanged listeners see new results.
		/// </summary>
		public static readonly DependencyProperty OutputProperty =
			DependencyProperty.Register("Output",
										typeof(object),
										typeof(CalcEngine),
										new PropertyMetadata(new PropertyChangedCallback(OnOutputPropertyChanged)));

		public static readonly DependencyProperty ExpressionProperty =
			DependencyProperty.Register("Expression",
										typeof(string),
										typeof(CalcEngine),
										new PropertyMetadata(new PropertyChangedCallback(Expression_PropertyChanged)));

		private static void OnOutputPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CalcEngine ctl = d as CalcEngine;
			ctl.OnOutputPropertyChanged(e.OldValue, e.NewValue);
		}

		private void OnOutputPropertyChanged(object oldValue, object newValue)
		{
			OnPropertyChanged(new PropertyChangedEventArgs("Output"));
		}

		public object Output
		{
			get { return GetValue(OutputProperty); }
			set { SetValue(OutputProperty, value); }
		}
				
		public string Expression
		{
			get { return this.GetValue(ExpressionProperty) as string; }
			set { SetValue(ExpressionProperty, value); }
        }

        /// <summary>
        /// Taken from the template in OnApplyTemplate; until then it is null and RegisterError does
        /// nothing.
        /// </summary>
        private System.Windows.Controls.TextBlock MessageTextBlock;

        /// <summary>
        /// With an error, shows its message and makes the control visible and opaque; without one,
        /// clears the text and hides the control again.
        /// </summary>
        private void RegisterError()
        {
            if (MessageTextBlock != null)
            {
                if (Error != null)
                {
                    Visibility=System.Windows.Visibility.Visible;
                    MessageTextBlock.Text = Error.Message;
                    Opacity = 1;
                }
                else
                {
                    MessageTextBlock.Text = "";
                    Opacity = 0;
                    Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// The setter raises PropertyChanged("Error"), but _refresh also clears the backing field
        /// directly, which raises no notification.
        /// </summary>
        public Exception Error
		{
			get { return this._error; }
			private set 
			{
				_error = value;
				OnPropertyChanged(new PropertyChangedEventArgs("Error"));
			}
		}

		public bool AutoRefresh
		{
			get { return _autoRefresh; }
			set { _autoRefresh = value; }
		}

        public string Extensions
		{
			get { return _extensions; }
			set { _extensions = value; }
        }

        private Exception _error;
        /// <summary>
        /// Set to the context's variable values after each evaluation that completes, and to null
        /// when the expression cannot be assigned to the evaluator.
        /// </summary>
        public static readonly DependencyProperty VariablesProperty =
			DependencyProperty.Register("Variables",
										typeof(Dictionary<String,Object>),
										typeof(CalcEngine),
										new PropertyMetadata(new PropertyChangedCallback(OnVariablesChanged)));

		private static void OnVariablesChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
            var engine = (CalcEngine)o;
		}

        public Dictionary<string, object> Variables
        {
            get { return (Dictionary<string,object>)GetValue(VariablesProperty); }
            set { SetValue(VariablesProperty, value); }
        }
		#endregion

		#region Public Methods
		
		/// <summary>
		/// Same as Refresh(false): any input that is not Nullable and has a null Value stops
		/// evaluation.
		/// </summary>
		public void Refresh()
		{
            _refresh(false);
        }
        /// <summary>
        /// Passing true evaluates even when non-nullable inputs are still null.
        /// </summary>
        public void Refresh(bool AllowNullableInputs)
        {
            _refresh(AllowNullableInputs);
        }
        /// <summary>
        /// Runs one evaluation; Expression and the Inputs' values feed it, and Output, Variables
        /// and Error receive its results.
        /// </summary>
        private void _refresh(bool allowNullableInputs)
		{
            // A null or empty expression returns before Output, Error or the displayed message are
            // touched.
            if (string.IsNullOrEmpty(Expression))
				return;

            // The old error is dropped without notification and RegisterError then hides any
            // message still shown.
            this._error = null;
            String newError = "";
			object result = null;

            RegisterError();
			try
			{
				// Assigning Code is the step that can fail on a bad expression; that case ends the
				// refresh before any input is read.
				_expressionEvaluator.Code = Expression;
            }
			catch (Exception ex)
			{
                // Fatal error
				Error = ex;
                RegisterError();
				result = null;
                // Output keeps its previous value here; only Variables is reset.
                Variables = null;
				return;
			}

			try
			{
                // On this early exit Output and Variables keep their previous values while Error
                // stays cleared.
                if (!allowNullableInputs)
                {
                    // Early exit if there is a null argument
                    foreach (var input in Inputs)
                        if (!input.Nullable && input.Value == null)
                            return;
                }

                // Custom operators from Extensions are registered again on every refresh, after
                // the context is cleared.
                _context.Clear();
                RegisterExtensions(_context);
                // The engine's DataContext is given to the context as Self.
                if (DataContext != null)
                    _context.Self = DataContext;
                
				// Supply the expression evaluation context with up-to-date input values
				foreach (var input in Inputs)
				{
                    // In the designer each input gets sample data from DesignTimeData, and any
                    // failure silently leaves that input out of the context; at run time the
                    // input's Value is added under its Id.
                    if(DesignerProperties.GetIsInDesignMode(this))
                    {
                        try{
                            // A DesignTimeDataType that Type.GetType can resolve takes priority
                            // over the binding's data item.
                            if ((input.DesignTimeDataType != null) && (input.DesignTimeDataType != string.Empty) && (Type.GetType(input.DesignTimeDataType) != null))
                            {
                                _context.Add(input.Id, DesignTimeData.GenerateDesignTimeData(Type.GetType(input.DesignTimeDataType), input.DesignTimeDataRecords, input.DesignTimeDataAlgorithm));
                            }
                            else
                            {
                                // Re-applying the input's own ParentBinding makes the binding
                                // resolve again before DataItem is read.
                                BindingExpression be = input.GetBindingExpression(CalcEngineInput.ValueProperty);
                                Binding bi = be.ParentBinding;
                                input.SetBinding(CalcEngineInput.ValueProperty, bi);

                                Type type = input.GetBindingExpression(CalcEngineInput.ValueProperty).DataItem.GetType();

                                //Need to explictly get the type before binding, because in the case of crosstabs the excel data grid is not loaded
                                //Before binding is done, so  the bindingexpression's dataitem will always be null, and the binding will fail

                                if (type.ToString().Contains("ListCollectionView"))
                                {
                                    // A ListCollectionView whose binding names an explicit Source
                                    // generates data from that Source rather than from the view.
                                    if ((input.GetBindingExpression(CalcEngineInput.ValueProperty).ParentBinding != null) && (input.GetBindingExpression(CalcEngineInput.ValueProperty).ParentBinding.Source != null))
                                    {
                                        _context.Add(input.Id, DesignTimeData.GenerateDesignTimeData(input.GetBindingExpression(CalcEngineInput.ValueProperty).ParentBinding.Source, input.DesignTimeDataRecords, input.DesignTimeDataAlgorithm));
                                    }
                                    else
                                    {
                                        _context.Add(input.Id, DesignTimeData.GenerateDesignTimeData(input.GetBindingExpression(CalcEngineInput.ValueProperty).DataItem, input.DesignTimeDataRecords, input.DesignTimeDataAlgorithm));
                                    }
                                }
                                else
                                    _context.Add(input.Id, DesignTimeData.GenerateDesignTimeData(input.GetBindingExpression(CalcEngineInput.ValueProperty).DataItem, input.DesignTimeDataRecords, input.DesignTimeDataAlgorithm));
                            }
                        }
                        catch
                        {

                        }
                    }
                    else
                        _context.Add(input.Id, input.Value);
					
				}

                // Evaluate expression		
                result = _expressionEvaluator.Evaluate(_context);
                // Only reached when Evaluate returns without throwing.
                Variables = _context.GetVariableValues();
            }
			catch (Exception ex)
			{
                // Designer errors are swallowed, so sample data never puts the control into its
                // error display.
                if(!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                {
				    newError = ex.Message;
				    Error = ex;
                    RegisterError();
                }
            }

            // Output is set even after a failed evaluation, in which case result is still null.
            try
            {
                Output = result;
            }
            catch (Exception ex)
            {
                // Setting Output can throw from a listener; its message is appended, e.g.
                // evaluation message "A" and output message "B" give "A\nB".
                Output = null;
                if (newError != "")
                {
                    newError += "\n";
                }
                newError += ex.Message;
            }
            
            // Error ends up a plain Exception carrying the collected text rather than the
            // exception originally caught.
            if (newError != "")
            {
                Error = new Exception(newError);
            }			
		}

        
        /// <summary>
        /// Moves the CollectionChanged subscription from the old collection to the new one.
        /// Removing before adding keeps a single handler if the same collection is assigned again.
        /// During the constructor Expression is still empty, so this refresh returns at once.
        /// </summary>
        private static void Inputs_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CalcEngine ctl = d as CalcEngine;
			var oldInputs = e.OldValue as ObservableCollection<CalcEngineInput>;
			if (oldInputs != null)
				oldInputs.CollectionChanged -= ctl.Inputs_CollectionChanged;
			var newInputs = e.NewValue as ObservableCollection<CalcEngineInput>;
			if (newInputs != null)
			{
				newInputs.CollectionChanged -= ctl.Inputs_CollectionChanged;
				newInputs.CollectionChanged += ctl.Inputs_CollectionChanged;
			}
			if (ctl.AutoRefresh)
				ctl._refresh(false);
		}

		/// <summary>
		/// Refreshes with null inputs allowed, so a new expression is evaluated even before every
		/// input has a value.
		/// </summary>
		private static void Expression_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CalcEngine ctl = d as CalcEngine;
			if (ctl.AutoRefresh)
                ctl._refresh(true);
        }

		#endregion

		#region Private methods
		
        //Resolves the assembly names specified in Extensions into the Assemblies in the xap and registers them with the evaluator
        private void RegisterExtensions(ExpressionEvaluationContext context)
        {
            if (_extensions == "")
                return;
            // Loads every assembly part of the deployment from its resource stream, then checks it
            // against each listed extension.
            foreach (AssemblyPart currentAssemblyPart in Deployment.Current.Parts)
            {
                StreamResourceInfo streamInfo = Application.GetResourceStream(new Uri(currentAssemblyPart.Source, UriKind.Relative));
                Assembly currentAssembly = new AssemblyPart().Load(streamInfo.Stream);//The call back method is always null, So added to explicitly load the assemblies.

                // Names are not trimmed: "Stats, Finance" looks for an assembly name containing
                // "CalcExtensions. Finance" with a space.
                string[] extensions = _extensions.Split(',');
                foreach (string extension in extensions)
                {
                    if (currentAssembly.ToString().Contains(("ComponentArt.Silverlight.DataVisualization.CalcExtensions." + extension)))
                    {
                        foreach (Type currentType in currentAssembly.GetTypes())
                        {
                            // Every type in a matching assembly whose full name contains
                            // "CustomOperators" is registered.
                            if (currentType.ToString().Contains("CustomOperators"))
                            {
                                context.RegisterCustomOperator(currentType);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Places the input elements inside the template grid. At run time the control collapses
        /// once it is templated unless an error is already shown, and RegisterError makes it
        /// visible again when an error occurs.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            Grid inputContainer;

            // Both template parts are optional; either missing simply disables its feature.
            inputContainer = GetTemplateChild("InputsContainer") as Grid;
            MessageTextBlock = GetTemplateChild("MessageTextBlock") as System.Windows.Controls.TextBlock;

            // Shows an error that occurred before the template was applied.
            RegisterError();

            if (inputContainer != null)
            {
                foreach (CalcEngineInput currentInput in Inputs)
                {
                    inputContainer.Children.Add(currentInput);
                }
            }

            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this) && Error == null)
                Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Only events carrying new items are handled; a Remove or Reset event returns here without
        /// unhooking, rebuilding or refreshing.
        /// </summary>
        private void Inputs_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null)
                return;
            if (e.OldItems != null)
            {
                foreach (CalcEngineInput item in e.OldItems)
                {
                    if (item != null)
                    {
                        item.ValueChanged -= Input_ValueChanged;
                    }
                }
            }
            foreach (CalcEngineInput item in e.NewItems)
            {
                if (item != null)
                {
                    item.ValueChanged += Input_ValueChanged;
                    // Gives the input a way back to this engine for its designer-time refreshes.
                    item.ParentCalcEngine = this;
                }
            }
            var inputContainer = GetTemplateChild("InputsContainer") as Grid;
            if (inputContainer != null)
            {
                // The container is rebuilt from the whole Inputs list rather than only the added
                // items.
                inputContainer.Children.Clear();
                foreach (CalcEngineInput currentInput in Inputs)
                {
                    inputContainer.Children.Add(currentInput);
                }
            }
            if (_autoRefresh)
            {
                this.Refresh(false);
            }  
           
        }


        /// <summary>
        /// CalcEngineInput passes its ParentCalcEngine as sender; a null sender falls back to this
        /// engine, and a non-null sender that is not a CalcEngine does nothing.
        /// </summary>
        private void Input_ValueChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CalcEngine calcEngine;
            if (sender!=null)
                calcEngine = sender as CalcEngine;
            else
                calcEngine = this;

            if (calcEngine!=null && calcEngine.AutoRefresh)
                calcEngine._refresh(false);
        }
		#endregion

	}
}
