/*
 * Holds the settings of one alert as bindable properties: a threshold and operator, a repeat
 * frequency in milliseconds with its display text, a background color string, an e-mail address,
 * subject and body, and flags for flashing, e-mail and opacity. Each setter stores a value only
 * when it differs from the current one, then raises PropertyChanged followed by ViewChanged. The
 * copy constructor gives an independent duplicate.
 */
using System;
using System.ComponentModel;
using System.Windows;
using ComponentArt.Silverlight;
using ComponentArt.Silverlight.DataVisualization.Charting;

namespace NORVATEC.AIMS.DigitalDashboard
{
	public class AlertView :INotifyPropertyChanged
	{
		private int m_iThreshold = 0;
		private int m_iFrequency = 0;
		/// <summary>
		/// The constructors and the Frequency setter keep this as the frequency followed by "ms",
		/// so 1000 gives "1000ms"; only a direct FrequencyText assignment makes it differ.
		/// </summary>
		private string m_sFrequencyText = string.Empty;
		private string m_sOperator = string.Empty;
		private string m_sBackground = ColorConstants.Red.ToString();

		private string m_sAddress = string.Empty;
		private string m_sSubject = string.Empty;
		private string m_sBody = string.Empty;

		private bool m_bIsFlash = false;
		private bool m_bIsEmail = false;
		private bool m_bIsVisualizeOpacity = false;

		public event PropertyChangedEventHandler PropertyChanged;
		public event EventHandler ViewChanged;
		
		/// <summary>
		/// Frequency is set to 1000, unlike its initializer of 0, so a new alert starts with the
		/// text "1000ms" and operator "None".
		/// </summary>
		public AlertView()
		{
			m_sOperator = "None";
			m_iThreshold = 0;
			m_iFrequency = 1000;
			m_sFrequencyText = string.Format( "{0}ms", m_iFrequency );
			m_sBackground = ColorConstants.Red.ToString();
			m_sAddress = string.Empty;
			m_sSubject = string.Empty;
			m_sBody = string.Empty;
			m_bIsFlash = false;
			m_bIsEmail = false;
			m_bIsVisualizeOpacity = false;
		}

		/// <summary>
		/// Fields are written directly, so no events fire during the copy, and the new instance
		/// starts with no PropertyChanged or ViewChanged subscribers. The frequency text is rebuilt
		/// from the frequency, so a custom FrequencyText on the source is not carried over.
		/// </summary>
		public AlertView( AlertView oView )
		{
			m_iThreshold = oView.Threshold;
			m_iFrequency = oView.m_iFrequency;
			m_sFrequencyText = string.Format( "{0}ms", m_iFrequency );
			m_sOperator = oView.Operator;
			m_sBackground = oView.Background;
			m_sAddress = oView.Address;
			m_sSubject = oView.Subject;
			m_sBody = oView.Body;
			m_bIsFlash = oView.IsFlash;
			m_bIsEmail = oView.IsEmail;
			m_bIsVisualizeOpacity = oView.IsVisualizeOpacity;
		}

		/// <summary>
		/// Each event is raised only if it has subscribers, so a ViewChanged handler runs once per
		/// changed property, not once per edit.
		/// </summary>
		private void NotifyPropertyChanged( string sProperty )
		{
			if ( PropertyChanged != null )
			{
				PropertyChanged( this, new PropertyChangedEventArgs( sProperty ) );
			}

			if ( ViewChanged != null )
			{
				ViewChanged( this, new EventArgs() );
			}
		}

		public int Threshold
		{
			get { return m_iThreshold; }
			set 
			{ 
				if ( m_iThreshold != value )
				{
					m_iThreshold = value;
					NotifyPropertyChanged( "Threshold" );
				}
			}
		}

		public string Operator
		{
			get { return m_sOperator; }
			set
			{
				if ( m_sOperator != value )
				{
					m_sOperator = value;
					NotifyPropertyChanged( "Operator" );
				}
			}
		}

		public string Background
		{
			get { return m_sBackground; }
			set
			{
				if ( m_sBackground != value )
				{
					m_sBackground = value;
					NotifyPropertyChanged( "Background" );
				}
			}
		}

		public int Frequency
		{
			get { return m_iFrequency; }
			set 
			{ 
				// One new value raises two notifications, Frequency then FrequencyText, so
				// ViewChanged handlers run twice.
				if ( m_iFrequency != value )
				{
					m_iFrequency = value;
					m_sFrequencyText = string.Format( "{0}ms", m_iFrequency );
					NotifyPropertyChanged( "Frequency" );
					NotifyPropertyChanged( "FrequencyText" );
				}
			}
		}

		public string FrequencyText
		{
			get { return m_sFrequencyText; }
			set
			{
				// Frequency is left as it is; the next Frequency change overwrites this text with
				// the derived form.
				if ( m_sFrequencyText != value )
				{
					m_sFrequencyText = value;
					NotifyPropertyChanged( "FrequencyText" );
				}
			}
		}

		public string Address
		{
			get { return m_sAddress; }
			set
			{
				if ( m_sAddress != value )
				{
					m_sAddress = value;
					NotifyPropertyChanged( "Address" );
				}
			}
		}

		public string Subject
		{
			get { return m_sSubject; }
			set
			{
				if ( m_sSubject != value )
				{
					m_sSubject = value;
					NotifyPropertyChanged( "Subject" );
				}
			}
		}

		public string Body
		{
			get { return m_sBody; }
			set
			{
				if ( m_sBody != value )
				{
					m_sBody = value;
					NotifyPropertyChanged( "Body" );
				}
			}
		}

		public bool IsEmail
		{
			get { return m_bIsEmail; }
			set
			{
				if ( m_bIsEmail != value )
				{
					m_bIsEmail = value;
					NotifyPropertyChanged( "IsEmail" );
				}
			}
		}

		public bool IsFlash
		{
			get { return m_bIsFlash; }
			set
			{
				if ( m_bIsFlash != value )
				{
					m_bIsFlash = value;
					NotifyPropertyChanged( "IsFlash" );
				}
			}
		}

		public bool IsVisualizeOpacity
		{
			get { return m_bIsVisualizeOpacity; }
			set
			{
				if ( m_bIsVisualizeOpacity != value )
				{
					m_bIsVisualizeOpacity = value;
					NotifyPropertyChanged( "IsVisualizeOpacity" );
				}
			}
		}
	}
}
