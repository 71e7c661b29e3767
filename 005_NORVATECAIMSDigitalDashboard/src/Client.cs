/*
 * Sends dashboard commands through an AimsAPI instance and keeps a console log of each call.
 * Process serializes the parameters, records a pending ConsoleRecord, adds to the running totals
 * and issues the call with OnGetResponse as the callback. OnGetResponse notifies the main page,
 * then finds the record by request ID and stamps its finish time, response size and any error. The
 * record list holds at most 100 entries under a lock that also guards the error list.
 * ConsoleRecord turns raw times and sizes into display text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

using Newtonsoft.Json;

using Ionic.Zlib;

namespace NORVATEC.AIMS.DigitalDashboard
{
	public class Client
	{
		public Client()
		{
			ApiConfiguration oApiConfiguration = new ApiConfiguration(App.ClientID, App.ServiceUrl);

			m_oApi = new AimsAPI(oApiConfiguration);
		}

		/// <summary>
		/// Each call gets a fresh GUID as its ID, which keys both the console record and the later
		/// lookup when the response arrives.
		/// </summary>
		public void Process(string sCommand, Dictionary<string, object> oParameters = null, object oSource = null, object oUserData = null)
		{
			// Request...

			Request oRequest = new Request();

			oRequest.ID = Guid.NewGuid().ToString();
			oRequest.Command = sCommand;

			Dictionary<string, string> oWebRequestParameters = new Dictionary<string, string>();

			if (oParameters == null)
			{
				oParameters = new Dictionary<string, object>();
			}

			// These keys are added to the caller's dictionary itself, so a dictionary already used
			// in an earlier call still holds them and Dictionary.Add throws; pass a new dictionary
			// each time.
			oParameters.Add("!RequestID", oRequest.ID);
			oParameters.Add("!Command", sCommand);

			foreach (KeyValuePair<string, object> oPair in oParameters)
			{
				// Every value, strings included, goes out as JSON text, so a string abc is sent
				// with its surrounding quotes.
				string sValue = JsonConvert.SerializeObject(oPair.Value);

				// Only the UserModel value is also zlib-compressed and Base64-encoded after
				// serialization.
				if (oPair.Key == "UserModel")
				{
					byte[] oData = ZlibStream.CompressString(sValue);

					oWebRequestParameters.Add(oPair.Key, Convert.ToBase64String(oData));
				}
				else
				{
					oWebRequestParameters.Add(oPair.Key, sValue);
				}
			}

			oRequest.Parameters = oWebRequestParameters;

			string sRequestText = JsonConvert.SerializeObject(oRequest);

			// Console...

			ConsoleRecord oConsoleItem = new ConsoleRecord();
			oConsoleItem.ID = oRequest.ID;
			oConsoleItem.Request = sCommand;
			oConsoleItem.Start = DateTime.Now;
			// The default DateTime marks the record as pending; TextFinish and TextElapsed test
			// for exactly this value.
			oConsoleItem.Finish = new DateTime();
			// The size counts characters of the serialized request, not bytes.
			oConsoleItem.RequestSize = sRequestText.Length;

			AddToLog(oConsoleItem);

			m_iTotalSizeRequested += sRequestText.Length;
			m_iTotalRequests++;

			// API...

			oParameters.Add("!Source", oSource);
			oParameters.Add("!UserData", oUserData);

			m_oApi.Command("DigitalDashboard", sCommand, oWebRequestParameters, OnGetResponse, oParameters);
		}

		public void ClearDetails()
		{
			lock (m_oRecords)
			{
				m_oRecords.Clear();
			}
		}

		private void OnGetResponse(RequestPayload oRequestPayload)
		{
			// The main page is notified first, before the log is updated, whatever the outcome.
			SmartDispatcher.BeginInvoke(() => App.GetMainPage().OnGetResponse(oRequestPayload));
			
			Dictionary<string, object> oUserData = (Dictionary<string, object>)oRequestPayload.UserState;

			string sRequestID = (string)oUserData["!RequestID"];
			string sException = string.Empty;

			foreach (string sError in oRequestPayload.Response.Errors)
			{
				sException = sException + sError + System.Environment.NewLine;
			}

			// A successful call with no errors counts as completed. A successful call with errors
			// counts as failed, but its received size is still added. An unsuccessful call counts
			// as failed with a response size of -1, which ToFileSize shows as "-".
			if (oRequestPayload.Response.IsSuccessful)
			{
				if (oRequestPayload.Response.Errors.Count == 0)
				{
					m_iTotalSizeReceived += oRequestPayload.Response.RawData.Length;
					m_iTotalRequestsCompleted++;

					UpdateToLog(sRequestID, oRequestPayload.Response.RawData.Length, null);
				}
				else
				{
					m_iTotalSizeReceived += oRequestPayload.Response.RawData.Length;
					m_iTotalRequestsFailed++;

					UpdateToLog(sRequestID, oRequestPayload.Response.RawData.Length, new Exception(sException));
				}
			}
			else
			{
				m_iTotalRequestsFailed++;

				UpdateToLog(sRequestID.ToString(), -1, new Exception(sException));
			}
		}

		private void AddToLog(ConsoleRecord oRecord)
		{
			lock (m_oRecords)
			{
				// Drops the oldest entries at index 0 so that at most 100 records are kept.
				while (m_oRecords.Count >= 100)
				{
					m_oRecords.RemoveAt(0);
				}

				m_oRecords.Add(oRecord);
			}
		}

		private void UpdateToLog(string sID, int iResponseSize, Exception e)
		{
			lock (m_oRecords)
			{
				// If the record was already evicted by the cap or cleared, the response is not
				// logged and its error is not added to the error list.
				ConsoleRecord oConsoleItem = m_oRecords.SingleOrDefault(a => a.ID == sID);

				if (oConsoleItem != null)
				{
					oConsoleItem.Finish = DateTime.Now;
					oConsoleItem.ResponseSize = iResponseSize;

					oConsoleItem.Exception = e;

					if (e != null)
					{
						m_oErrors.Add(oConsoleItem);
					}
				}
			}
		}

		#region Properties

		/// <summary>
		/// Returns a copy taken under the lock, reversed so that the newest record comes first.
		/// </summary>
		public List<ConsoleRecord> Details
		{
			get
			{
				List<ConsoleRecord> oList = new List<ConsoleRecord>();

				lock (m_oRecords)
				{
					foreach (ConsoleRecord oRecord in m_oRecords)
					{
						oList.Add(oRecord);
					}
				}

				oList.Reverse();

				return oList;
			}
		}

		/// <summary>
		/// Reads the error list under the records lock, which also guards its writes in
		/// UpdateToLog; ClearDetails leaves this list as it is.
		/// </summary>
		public List<ConsoleRecord> Errors
		{
			get
			{
				List<ConsoleRecord> oList = new List<ConsoleRecord>();

				lock (m_oRecords)
				{
					foreach (ConsoleRecord oRecord in m_oErrors)
					{
						oList.Add(oRecord);
					}
				}

				oList.Reverse();

				return oList;
			}
		}

		public string TotalRequests
		{
			get
			{
				return m_iTotalRequests.ToString();
			}
		}

		public string TotalRequestsCompleted
		{
			get
			{
				return m_iTotalRequestsCompleted.ToString();
			}
		}

		public string TotalRequestsFailed
		{
			get
			{
				return m_iTotalRequestsFailed.ToString();
			}
		}

		public string TotalSizeRequested
		{
			get
			{
				return ConsoleRecord.ToFileSize(m_iTotalSizeRequested);
			}
		}

		public string TotalSizeReceived
		{
			get
			{
				return ConsoleRecord.ToFileSize(m_iTotalSizeReceived);
			}
		}

		#endregion

		#region Members

		private AimsAPI m_oApi = null;

		private int m_iTotalRequests = 0;
		private int m_iTotalRequestsCompleted = 0;
		private int m_iTotalRequestsFailed = 0;
		private long m_iTotalSizeRequested = 0;
		private long m_iTotalSizeReceived = 0;

		private List<ConsoleRecord> m_oRecords = new List<ConsoleRecord>();
		private List<ConsoleRecord> m_oErrors = new List<ConsoleRecord>();

		#endregion
	}

	public class ConsoleRecord
	{
		public string ID = string.Empty;

		public string Request = string.Empty;

		public DateTime Start = DateTime.Now;
		/// <summary>
		/// Finish defaults to now, but Process resets it to the default DateTime to show that the
		/// call is pending.
		/// </summary>
		public DateTime Finish = DateTime.Now;

		public int RequestSize = 0;
		public int ResponseSize = 0;

		public Exception Exception = null;

		/// <summary>
		/// Kilobytes use integer division and truncate, so 2047 gives "1 KB". Larger units divide
		/// as double and round with F0, so 1835008 gives "2 MB". Zero or negative sizes, such as
		/// the -1 of a failed call, give "-".
		/// </summary>
		public static string ToFileSize(long size)
		{
			if (size <= 0)
			{
				return "-";
			}
			else if (size < 1024)
			{
				return size.ToString("F0") + " bytes";
			}
			else if (size < Math.Pow(1024, 2))
			{
				return (size / 1024).ToString("F0") + " KB";
			}
			else if (size < Math.Pow(1024, 3))
			{
				return (size / Math.Pow(1024, 2)).ToString("F0") + " MB";
			}
			else if (size < Math.Pow(1024, 4))
			{
				return (size / Math.Pow(1024, 3)).ToString("F0") + " GB";
			}
			else if (size < Math.Pow(1024, 5))
			{
				return (size / Math.Pow(1024, 4)).ToString("F0") + " TB";
			}
			else if (size < Math.Pow(1024, 6))
			{
				return (size / Math.Pow(1024, 5)).ToString("F0") + " PB";
			}
			else
			{
				return (size / Math.Pow(1024, 6)).ToString("F0") + " EB";
			}
		}

		#region Properties

		public string TextRequest
		{
			get
			{
				return Request;
			}
		}

		public string TextStart
		{
			get
			{
				return Start.ToString("HH:mm:ss.fff");
			}
		}

		public string TextFinish
		{
			get
			{
				if (Finish == new DateTime())
				{
					return "Pending";
				}
				else
				{
					return Finish.ToString("HH:mm:ss.fff");
				}
			}
		}

		public string TextElapsed
		{
			get
			{
				if (Finish != new DateTime())
				{
					// Hours are dropped and the parts are not padded, so 1 min 2 s 5 ms reads
					// "1.2.5".
					TimeSpan n = Finish.Subtract(Start);
					return string.Format("{0}.{1}.{2}", n.Minutes, n.Seconds, n.Milliseconds);
				}
				else
				{
					return "-";
				}
			}
		}

		public string TextRequestSize
		{
			get
			{
				return ConsoleRecord.ToFileSize(RequestSize);
			}
		}

		public string TextResponseSize
		{
			get
			{
				return ToFileSize(ResponseSize);
			}
		}

		public string TextException
		{
			get
			{
				if (Exception != null)
				{
					return Exception.Message + System.Environment.NewLine + System.Environment.NewLine + Exception.StackTrace;
				}
				else
				{
					return string.Empty;
				}
			}
		}

		#endregion
	}

	public class Box
	{
		public int X1 = 0;
		public int X2 = 0;
		public int Y1 = 0;
		public int Y2 = 0;
	}
}
