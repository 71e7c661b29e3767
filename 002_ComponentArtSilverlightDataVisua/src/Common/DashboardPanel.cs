/*
 * Defines a dashboard panel that shows its content together with a loading indicator. The
 * IsContentLoaded property drives a template Spinner and two independent visual-state groups:
 * enabled or disabled, and content loaded or not loaded. Property changes, IsEnabled changes and
 * template application all pass through OnIsContentLoadedChanged or ChangeVisualState, so the
 * spinner and states stay in step whichever happens first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;


namespace ComponentArt.Silverlight.DataVisualization.Common
{
    public class DashboardPanelContext : DashboardPanelBaseContext
    {
        public DashboardPanelContext() { }
    }

    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "ContentNotLoaded", GroupName = "ContentLoadStates")]
    [TemplateVisualState(Name = "ContentLoaded", GroupName = "ContentLoadStates")]
    [ContentProperty("Content")]
    public class DashboardPanel : DashboardPanelBase
    {

        #region Dependency Properties

        /// <summary>
        /// Defaults to true, so a new panel starts in the ContentLoaded state with its spinner
        /// paused.
        /// </summary>
        public static readonly DependencyProperty IsContentLoadedProperty = DependencyProperty.Register(
            "IsContentLoaded",
            typeof(bool),
            typeof(DashboardPanel),
            new PropertyMetadata(true, OnIsContentLoadedChanged)
            );

        #region PropertyWrappers
        public bool IsContentLoaded
        {
            get { return (bool)base.GetValue(IsContentLoadedProperty); }
            set { base.SetValue(IsContentLoadedProperty, value); }
        }

        #endregion PropertyWrappers

        static void OnIsContentLoadedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DashboardPanel dp = (DashboardPanel)o;
            dp.OnIsContentLoadedChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Reads only newValue. When content is not loaded, it starts the spinner unless it is
        /// already running. When content is loaded, it pauses the spinner. With no template applied
        /// yet, the spinner is null, so only the visual states are updated.
        /// </summary>
        void OnIsContentLoadedChanged(bool oldValue, bool newValue)
        {
            if (this.spinner != null)
            {
                if (!newValue)
                {
                    if (!this.spinner.IsRunning)
                    {
                        this.spinner.Start();
                    }
                }
                else
                {
                    this.spinner.Pause();
                }

            }
            ChangeVisualState(true);
        }

        #endregion Dependency Properties

        #region Construction and Initialization
        public DashboardPanel()
        {
            this.DefaultStyleKey = typeof(DashboardPanel);
            base.IsEnabledChanged += OnIsEnabledChanged;
            this.context = new DashboardPanelContext();
            // Runs before any template exists, so the initial states are requested early and are
            // set again when OnApplyTemplate calls the change handler.
            ChangeVisualState(true);
        }


        #endregion Construction and Initialization

        #region Helpers


        private DashboardPanelContext Context
        {
            get { return this.context as DashboardPanelContext; }
        }

        #endregion Helpers

        #region Base Class Overrides

        Spinner spinner;

        /// <summary>
        /// True until the first OnApplyTemplate finishes. It only alters the oldValue argument
        /// passed there.
        /// </summary>
        bool firstTemplate = true;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.spinner = base.GetTemplateChild("Spinner") as Spinner;

            // Replays the current load state against the spinner just fetched from the new
            // template, so the spinner runs or pauses to match and the visual states are
            // refreshed.
            this.OnIsContentLoadedChanged( this.firstTemplate ? !this.IsContentLoaded : this.IsContentLoaded, this.IsContentLoaded );

            this.firstTemplate = false;
        }

        #endregion Base Class Overrides

        #region VisualStates

        /// <summary>
        /// Sets one state in each of the two groups on every call, so enabled and load states never
        /// overwrite each other.
        /// </summary>
        private void ChangeVisualState(bool useTransitions)
        {
            if (base.IsEnabled)
            {
                VisualStateManager.GoToState(this, "Normal", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "Disabled", useTransitions);
            }

            if (this.IsContentLoaded)
            {
                VisualStateManager.GoToState(this, "ContentLoaded", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "ContentNotLoaded", useTransitions);
            }            
        }

        private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ChangeVisualState(true);
        }

        #region IDisposable Members

        public override void Dispose()
        {
        }

        #endregion

        #endregion VisualStates
    }
}
