/*
 * Carries one named value into a CalcEngine and raises ValueChanged, with its ParentCalcEngine as
 * sender, when Value is replaced or when a collection held in Value reports changes. Collection
 * changes are relayed by a private InputCollectionListener per collection, kept in
 * InputCollectionListeners so it can be unhooked when Value is replaced. In the designer a
 * one-second timer waits until the Value binding has a data item, reapplies the binding and
 * refreshes the parent engine, and changing any design-time property also refreshes the parent
 * with null inputs allowed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Collections.Specialized;
using System.Windows.Threading;
using System.Windows.Data;
namespace ComponentArt.Silverlight.DataVisualization.CalcEngine
{
	public class CalcEngineInput : FrameworkElement
	{
		public static readonly DependencyProperty ValueProperty =
			DependencyProperty.Register("Value",
										typeof(object),
										typeof(CalcEngineInput),
										new PropertyMetadata(new PropertyChangedCallback(Value_PropertyChanged)));
		
		/// <summary>
		/// The constructor sets this to 15 records; the generated-data count used on collection
		/// changes is fixed at 50 instead.
		/// </summary>
		public static readonly DependencyProperty DesignTimeDataRecordsProperty =
			DependencyProperty.Register("DesignTimeDataRecords", 
										typeof(int),
										typeof(CalcEngineInput),
										new PropertyMetadata(new PropertyChangedCallback(DesignTimeDataRecords_PropertyChanged)));

		public static readonly DependencyProperty DesignTimeDataAlgorithmProperty = 
			DependencyProperty.Register("DesignTimeDataAlgorithm", 
										typeof(DesignTimeData.DataGenerationAlgorithm),
										typeof(CalcEngineInput),
										new PropertyMetadata(new PropertyChangedCallback(DesignTimeDataAlgorithm_PropertyChanged)));

		public static readonly DependencyProperty DesignTimeDataTypeProperty = 
			DependencyProperty.Register("DesignTimeDataType", 
										typeof(string),
										typeof(CalcEngineInput),
										new PropertyMetadata(new PropertyChangedCallback(DesignTimeDataType_PropertyChanged)));
        /// <summary>
        /// Runs CheckValue while Value is still null, so in the designer the polling timer starts
        /// at construction.
        /// </summary>
        public CalcEngineInput()
        {
            DesignTimeDataRecords = 15;
            CheckValue();
        }

        /// <summary>
        /// One listener per collection held in Value; Value_PropertyChanged finds and removes the
        /// old collection's listener by reference.
        /// </summary>
        private Collection<InputCollectionListener> InputCollectionListeners = new Collection<InputCollectionListener>();
        
        private DispatcherTimer _designDataTimer = new DispatcherTimer();
        /// <summary>
        /// Only in the designer and only while Value is null. Stopping and removing the Tick
        /// handler before adding it keeps a single handler when this runs again, and restarts the
        /// one-second interval.
        /// </summary>
        private void CheckValue()
        {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                if (Value == null)
                {
                    _designDataTimer.Stop();
                    _designDataTimer.Interval = new TimeSpan(0, 0, 0, 1, 0);
                    _designDataTimer.Tick -= DesignDataTimerTick;
                    _designDataTimer.Tick += DesignDataTimerTick;
                    _designDataTimer.Start();
                }
        }

        private void DesignDataTimerTick(object sender, EventArgs e)
        {
            if (this == null)
            {
                DispatcherTimer t = (DispatcherTimer)sender;
                t.Stop();
                return;
            }

            // Until the binding has a data item the timer keeps ticking every second; once it
            // does, the binding is reapplied, the parent refreshes with null inputs allowed and
            // the timer stops.
            if (Value != null || GetBindingExpression(CalcEngineInput.ValueProperty) != null)
            {
                var bindingExpression = GetBindingExpression(CalcEngineInput.ValueProperty);
                if (bindingExpression != null && bindingExpression.DataItem != null)
                {
                    Binding b = bindingExpression.ParentBinding;
                    SetBinding(CalcEngineInput.ValueProperty, b);
                    
                    this.ParentCalcEngine.Refresh(true);

                    _designDataTimer.Stop();
                    _designDataTimer.Tick -= DesignDataTimerTick;
                }
            }
        }

        /// <summary>
        /// Name under which the value is added to the evaluation context.
        /// </summary>
        public string Id { get; set; }

        private bool _nullable;
        /// <summary>
        /// When false, a null Value stops CalcEngine.Refresh(false) before evaluation.
        /// </summary>
        public bool Nullable
        {
            get { return _nullable; }
            set { _nullable = value; }
        }

        /// <summary>
        /// Set by CalcEngine when the input is added to its Inputs; null before that.
        /// </summary>
        public CalcEngine ParentCalcEngine { get; set; }
                
        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public int DesignTimeDataRecords
        {
            // Convert.ToInt32 handles the boxed stored value; the registered default is used until
            // the constructor assigns 15.
            get { return Convert.ToInt32(GetValue(DesignTimeDataRecordsProperty)); }
            set { SetValue(DesignTimeDataRecordsProperty, value); }
        }

        public DesignTimeData.DataGenerationAlgorithm DesignTimeDataAlgorithm
        {
            get { return (DesignTimeData.DataGenerationAlgorithm)GetValue(DesignTimeDataAlgorithmProperty); }
            set { SetValue(DesignTimeDataAlgorithmProperty, value);  }
        }

        public string DesignTimeDataType
        {
            get { return (string)GetValue(DesignTimeDataTypeProperty); }
            set { SetValue(DesignTimeDataTypeProperty, value); }
        }

        /// <summary>
        /// Does nothing while ParentCalcEngine is null, as during the constructor's assignment of
        /// 15.
        /// </summary>
        private static void DesignTimeDataRecords_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CalcEngineInput inputElement = d as CalcEngineInput;
            if (inputElement != null && inputElement.ParentCalcEngine!=null)
            {
                inputElement.ParentCalcEngine.Refresh(true);   
            }
        }

        private static void DesignTimeDataType_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CalcEngineInput inputElement = d as CalcEngineInput;
            if (inputElement != null && inputElement.ParentCalcEngine != null)
            {
                inputElement.ParentCalcEngine.Refresh(true);
            }
        }

        private static void DesignTimeDataAlgorithm_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CalcEngineInput inputElement = d as CalcEngineInput;
            if (inputElement != null && inputElement.ParentCalcEngine != null)
            {
                inputElement.ParentCalcEngine.Refresh(true);
            }
        }

        

		private static void OnDataProxyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}


		/// <summary>
		/// Moves collection tracking from the old value to the new one, then raises ValueChanged
		/// and rechecks the designer timer.
		/// </summary>
		private static void Value_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CalcEngineInput ctl = d as CalcEngineInput;
			INotifyCollectionChanged oldCollection = e.OldValue as INotifyCollectionChanged;

			if (oldCollection != null)
			{
				foreach (InputCollectionListener currentListener in ctl.InputCollectionListeners)
				{
					if (currentListener.Collection == oldCollection)
					{
						currentListener.Unhook();
						ctl.InputCollectionListeners.Remove(currentListener);
						// Leaving the loop right after Remove avoids continuing to enumerate a
						// collection that was just modified.
						break;
					}
				}
				// The static handler is attached to listeners rather than collections, so this
				// removal only matters if it was attached directly.
				oldCollection.CollectionChanged -= notifyCollectionChanged_CollectionChanged;
			}

			INotifyCollectionChanged newCollection = e.NewValue as INotifyCollectionChanged;
			
			if (newCollection != null)
			{
				InputCollectionListener listener = new InputCollectionListener(ctl, newCollection);
				listener.CollectionChanged += notifyCollectionChanged_CollectionChanged;
                ctl.InputCollectionListeners.Add(listener);
				
			}

			// The parent engine is passed as sender so CalcEngine.Input_ValueChanged can refresh
			// it.
			if (ctl != null && ctl.ValueChanged != null)
			{
                ctl.ValueChanged(ctl.ParentCalcEngine, e);
			}
            // A Value set back to null in the designer restarts the polling timer.
            ctl.CheckValue();
		}

		/// <summary>
		/// Subscribes to a collection in its constructor and re-raises each change with itself as
		/// sender, so the static handler can reach the owning input.
		/// </summary>
		class InputCollectionListener : INotifyCollectionChanged
		{
			public CalcEngineInput Input;
			public INotifyCollectionChanged Collection;

			public InputCollectionListener(CalcEngineInput input, INotifyCollectionChanged collection)
			{
				Input = input;
				Collection = collection;
                collection.CollectionChanged += Collection_CollectionChanged;
			}

			void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
			{
                // In the designer, Value is replaced with 50 generated records based on the
                // binding's data item; any failure is ignored and the change is still relayed.
                if (DesignerProperties.GetIsInDesignMode(Input))
                {
                    try{
                        Input.Value = DesignTimeData.GenerateDesignTimeData(Input.GetBindingExpression(CalcEngineInput.ValueProperty).DataItem, 50, Input.DesignTimeDataAlgorithm);
                    }
                    catch
                    {

                    }
                }
                                
                if (CollectionChanged != null)
				{
					CollectionChanged(this, e);
				}
			}

            /// <summary>
            /// Detaches from the collection so it no longer relays that collection's changes.
            /// </summary>
            public void Unhook()
            {
                if (Collection != null)
                {
                    Collection.CollectionChanged -= Collection_CollectionChanged;
                }
            }

		   

			public event NotifyCollectionChangedEventHandler CollectionChanged;
		}
		
		/// <summary>
		/// Raises the owning input's ValueChanged with default event arguments, whose old and new
		/// values are null.
		/// </summary>
		private static void notifyCollectionChanged_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			var listener = sender as InputCollectionListener;

			if (listener != null)
			{
				if (listener.Input.ValueChanged != null)
				{
					listener.Input.ValueChanged(listener.Input.ParentCalcEngine, new DependencyPropertyChangedEventArgs());
				}
			}
		}
		
		public event DependencyPropertyChangedEventHandler ValueChanged;
	}
}
