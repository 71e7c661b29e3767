using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Browser;
using System.Collections.Generic;

namespace NORVATEC.AIMS.DigitalDashboard
{
	/*
	The AimsApi class takes care of marshalling the http post with a command payload
	and holds the API configuration
	*/
	public class AimsAPI
	{
		private string m_sErrorConnection = "API connection could not be established please verify API and application configurations.";
		private string m_sErrorTimeout = "The operation has timed out, consider increasing the timeout value in the client application.";

		private ApiResponse m_oResponse = null;
		private ApiConfiguration m_oConfiguration = null;
		
		/// <summary>
		/// Reused on every Command call and cleared at its start, so one instance should not send
		/// overlapping commands.
		/// </summary>
		protected Dictionary<string, string> m_oFormValues = new Dictionary<string, string>();
		
		/*
		The constructor takes the API configuration to  be used for all command marshaling
		*/
		public AimsAPI( ApiConfiguration oApiConfiguration )
		{
			m_oConfiguration = oApiConfiguration;
		}

		/*
		The CreateFormPost method marshals the client id from the API configuration
		and the form values into a url encoded form post
		*/
		protected byte[] CreateFormPost()
		{
			StringBuilder oValues = new StringBuilder();

			// ClientID is always the first field and is not URI-escaped. A Guid contains only hex
			// digits and dashes, so it needs no escaping.
			oValues.Append( string.Format( "ClientID={0}&", m_oConfiguration.ClientID ) );

			foreach ( KeyValuePair<string, string> oFormField in m_oFormValues )
			{
				// Only values are escaped; keys are written as given, so they must already be safe
				// in a form body.
				oValues.Append( string.Format( "{0}={1}&", oFormField.Key, UriEncode( oFormField.Value ) ) );
			}
			// Drops the trailing '&'. ClientID always adds one first, so the builder is never
			// empty at this point.
			oValues.Remove( oValues.Length - 1, 1 );
			
			return Encoding.UTF8.GetBytes( oValues.ToString() );
		}
		
		/* 
		Uri encoding breaks the string into chunks of 32K due to issues with the default encoders 
		in silverlight
		*/
		protected string UriEncode( string sValue )
		{
			// Values are escaped in slices of 32766 characters. For example, a 70000-character
			// value is escaped as slices of 32766, 32766 and 4468 characters, and the escaped
			// slices are joined. When the length is an exact multiple of the limit, the final pass
			// escapes an empty tail.
			const int iLimit = 32766;
			
			StringBuilder sBuilder = new StringBuilder();
		
			for ( int iLoop = 0; iLoop <= sValue.Length / iLimit; iLoop++ )
			{
				if ( iLoop < sValue.Length / iLimit )
				{
					sBuilder.Append( Uri.EscapeDataString( sValue.Substring( iLimit * iLoop, iLimit ) ) );
				}
				else
				{
					sBuilder.Append( Uri.EscapeDataString( sValue.Substring( iLimit * iLoop ) ) );
				}
			}

			return sBuilder.ToString();
		}
		
		/*
		The Command method creates an http post from the parameters and then sends
		an http post with a timeout window
		*/
		public void Command( string sResource, string sAction, Dictionary<string, string> oProperties, Action<RequestPayload> OnGetResponse, object oUserState )
		{
			// Caller properties are added first, then the configuration properties. A key that
			// appears in both sets makes Dictionary.Add throw before any request is sent.
			m_oFormValues.Clear();

			foreach ( KeyValuePair<string,string> oProperty in oProperties )
			{
				m_oFormValues.Add( oProperty.Key, oProperty.Value );
			}

			foreach ( KeyValuePair<string, string> oProperty in m_oConfiguration.Properties )
			{
				m_oFormValues.Add( oProperty.Key, oProperty.Value );
			}
					

			byte[] sFormData = CreateFormPost();

			// The target address is URL/resource/action, with no escaping of the resource or
			// action.
			HttpWebRequest oRequest =
				 (HttpWebRequest)HttpWebRequest.Create( m_oConfiguration.URL + "/" + sResource + "/" + sAction );

			oRequest.Method = "POST";
			oRequest.ContentType = "application/x-www-form-urlencoded";
			oRequest.Accept = "text/text";
			oRequest.ContentLength = sFormData.Length;

			PostData<RequestPayload> oPostData = new PostData<RequestPayload>();
			oPostData.Request = oRequest;
			oPostData.Data = sFormData;
			oPostData.ResponseCallback = OnGetResponse;
			oPostData.UserState = oUserState;
			// A one-shot timer fires once after the configuration's timeout; a period of -1 ms
			// means it never repeats.
			oPostData.Timer = new System.Threading.Timer( OnTimeout, oPostData, new TimeSpan( 0, 0, 0, 0, m_oConfiguration.Timeout ), new TimeSpan( 0, 0, 0, 0, -1 ) );

			oRequest.BeginGetRequestStream( new AsyncCallback( CreatePostCallback ), oPostData );
		}

		/// <summary>
		/// Runs on a thread-pool thread. It aborts the request and reports "Request Timeout" to the
		/// caller. The aborted request can also finish through CreatePostCallback or OnFinalCallback
		/// with an error, so the caller may be called twice for one command.
		/// </summary>
		private void OnTimeout( object oState )
		{
			PostData<RequestPayload> oPost = oState as PostData<RequestPayload>;
			oPost.Request.Abort();
			oPost.Timer.Dispose();
			
			RequestPayload oRequestPayload = new RequestPayload();
			oRequestPayload.UserState = oPost.UserState;
			oRequestPayload.Response = new ApiResponse();
			oRequestPayload.Response.Errors.Add( "Request Timeout" );
			
			// The callback is not marshalled to the UI thread, so the caller must dispatch before
			// it touches any controls.
			oPost.ResponseCallback( oRequestPayload );
		}

		/*
		Silverlight doesn't do syncronous calls so all these calls must work in conjunction
		serially by way of callbacks
		*/
		private void CreatePostCallback( IAsyncResult oResult )
		{
			// The body can only be written once the request stream is obtained asynchronously. The
			// stream must be closed before BeginGetResponse is called.
			PostData<RequestPayload> oPost = oResult.AsyncState as PostData<RequestPayload>;

			try
			{
				//Get the parameter buffer
				Stream oPostBuffer = oPost.Request.EndGetRequestStream( oResult );
				oPostBuffer.Write( oPost.Data, 0, oPost.Data.Length );
				oPostBuffer.Flush();
				oPostBuffer.Close();

				oPost.Request.BeginGetResponse( new AsyncCallback( OnFinalCallback ), oPost );
			}
			catch ( Exception oPostException )
			{
				// A service that cannot be reached fails here rather than at EndGetResponse, and
				// reaches the caller as an error in the same way.
				oPost.Timer.Dispose();

				RequestPayload oRequestPayload = new RequestPayload();
				oRequestPayload.UserState = oPost.UserState;
				oRequestPayload.Response = new ApiResponse();
				oRequestPayload.Response.Errors.Add( oPostException.Message );
				oPost.ResponseCallback( oRequestPayload );
			}

		}

		private void OnFinalCallback( IAsyncResult oResult )
		{
			ApiResponse oApiResponse = new ApiResponse();

			PostData<RequestPayload> oPost = oResult.AsyncState as PostData<RequestPayload>;
			// Stopping the timer first narrows the window in which OnTimeout can also report on
			// this request.
			oPost.Timer.Dispose();

			RequestPayload oRequestPayload = new RequestPayload();
			oRequestPayload.UserState = oPost.UserState;

			try
			{
				//Get the response
				var response = (HttpWebResponse)oPost.Request.EndGetResponse( oResult );
                var stream = new StreamReader( response.GetResponseStream() );
				// The whole body is read as a string and parsed as JSON. A parse failure, or an
				// HTTP error status raised by EndGetResponse, ends up in Errors as the exception
				// message.
				oApiResponse = new ApiResponse( stream.ReadToEnd() );
			}
			catch ( Exception oPostException )
			{
				// Every outcome reaches the callback, each carrying either a parsed response or at
				// least one error.
				oApiResponse.Errors.Add( oPostException.Message ); 
			}

			oRequestPayload.Response = oApiResponse;
			oPost.ResponseCallback( oRequestPayload );
		}

		public ApiConfiguration Configuration
		{
			get { return m_oConfiguration; }
		}
	}

	public class ApiConfiguration
	{
		Guid m_oClientID = Guid.Empty;
		string m_sUrl = "";
		int m_iTimeout = 300000;
		Dictionary<string, string> m_oProperties = new Dictionary<string,string>();

		public ApiConfiguration( Guid oClientID, string sUrl )
		{
			m_oClientID = oClientID;
			m_sUrl = sUrl;
		}

		public void SetTimeout( int iMilliseconds )
		{
			m_iTimeout = iMilliseconds;
		}

		public void AddProperty( string sKey, string sValue )
		{
			// The first value added for a key wins; later additions with the same key are ignored
			// without notice.
			if ( !m_oProperties.ContainsKey( sKey ) )
			{
				m_oProperties.Add( sKey, sValue );
			}
		}

		public Guid ClientID
		{
			get { return m_oClientID; }
		}

		public string URL
		{
			get { return m_sUrl; }
		}

		public int Timeout
		{
			get { return m_iTimeout; }
		}

		public Dictionary<string, string> Properties
		{
			get { return m_oProperties; }
		}

	}

	public class ApiResponse
	{
		bool m_bIsSuccessful = false;
		List<string> m_oErrors = new List<string>();
		string m_sRawData = string.Empty;
		string m_sJson = string.Empty;
		Dictionary<string, object> m_oData = new Dictionary<string, object>();
		List<Dictionary<string, object>> m_oRecords = new List<Dictionary<string, object>>();

		public ApiResponse()
		{
		}

		/// <summary>
		/// Expects an object with a string "IsSuccessful" field. On success, Data must hold a JSON
		/// string, which is kept unparsed in Json. Otherwise every entry of "Errors" is copied.
		/// Data and Records are never filled here and stay empty.
		/// </summary>
		public ApiResponse( string sJson )
		{
			m_sRawData = sJson;
			var oResponse = Newtonsoft.Json.Linq.JObject.Parse( sJson );
			// A missing or non-boolean value makes bool.Parse throw. OnFinalCallback then records
			// that as an error.
			if ( bool.Parse( (string)oResponse["IsSuccessful"] ) )
			{
				m_bIsSuccessful = true;
				m_sJson = (string)oResponse["Data"];
			}
			else
			{
				foreach( string sError in oResponse["Errors"] )
				{
					m_oErrors.Add( sError );
				}
			}
		}

		public bool IsSuccessful
		{
			get { return m_bIsSuccessful; }
		}

		public List<string> Errors
		{
			get { return m_oErrors; }
		}

		public Dictionary<string, object> Data
		{
			get { return m_oData; }
		}

		public string RawData
		{
			get { return m_sRawData; }
		}

		public string Json
		{
			get { return m_sJson; }
		}

		public List<Dictionary<string, object>> Records
		{
			get { return m_oRecords; }
		}
	}

	/// <summary>
	/// Carries per-request state through the asynchronous callbacks: the request, the body bytes,
	/// the caller's callback, the user state and the timeout timer.
	/// </summary>
	public class PostData<T>
	{
		HttpWebRequest m_oRequest;
		byte[] m_oData;
		Action<T> m_oResponseCallback;
		object m_oUserState;
		System.Threading.Timer m_oTimer;

		public PostData()
		{
		}

		public HttpWebRequest Request
		{
			get { return m_oRequest; }
			set { m_oRequest = value; }
		}

		public byte[] Data
		{
			get { return m_oData; }
			set { m_oData = value; }
		}

		public Action<T> ResponseCallback
		{
			get { return m_oResponseCallback; }
			set { m_oResponseCallback = value; }
		}

		public object UserState
		{
			get { return m_oUserState; }
			set { m_oUserState = value; }
		}

		public System.Threading.Timer Timer
		{
			get { return m_oTimer; }
			set { m_oTimer = value; }
		}
	}

	/// <summary>
	/// What the caller receives: the response and the user state it passed into Command.
	/// </summary>
	public class RequestPayload
	{
		ApiResponse m_oResponse;
		object m_oUserState;

		public RequestPayload()
		{
		}

		public ApiResponse Response
		{
			get { return m_oResponse; }
			set { m_oResponse = value; }
		}

		public object UserState
		{
			get { return m_oUserState; }
			set { m_oUserState = value; }
		}
	}
}
