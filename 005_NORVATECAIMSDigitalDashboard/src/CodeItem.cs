/*
 * Holds one code with its display name and tooltip for data binding; only the enabled flag raises
 * PropertyChanged.
 */
using System.ComponentModel;

namespace NORVATEC.AIMS.DigitalDashboard
{
	public class CodeItem : INotifyPropertyChanged
	{
		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Event Handling

		private void NotifyPropertyChanged(string sProperty)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(sProperty));
			}
		}

		#endregion

		public string Code
		{
			set
			{
				m_sCode = value;
			}
			get
			{
				return m_sCode;
			}
		}

		public string Name
		{
			set
			{
				m_sName = value;
			}
			get
			{
				return m_sName;
			}
		}

		public string Tooltip
		{
			set
			{
				m_sTooltip = value;
			}
			get
			{
				return m_sTooltip;
			}
		}

		/// <summary>
		/// The event fires only when the value actually changes. Code, Name and Tooltip set their
		/// fields without notifying, so bindings won't see later changes to them.
		/// </summary>
		public bool IsEnabled
		{
			set
			{
				if (m_bIsEnabled != value)
				{
					m_bIsEnabled = value;
					NotifyPropertyChanged("IsEnabled");
				}
			}
			get
			{
				return m_bIsEnabled;
			}
		}

		#region Members

		private string m_sCode = string.Empty;
		private string m_sName = string.Empty;
		private string m_sTooltip = string.Empty;

		private bool m_bIsEnabled = false;

		#endregion
	}
}
