/*
 * Drives the main dashboard screen. It checks that the server is up, logs the user in, loads their
 * dashboards, pages and charts into view objects, and shows the current dashboard as a strip of
 * closeable tabs, one tab per page. Every server reply comes back through OnGetResponse, which
 * picks the page, chart, editor or dialog waiting for it by the request's command name. Layout
 * changes all lead to NeedsToBeSaved, which rebuilds a complete UserModel from the views and sends
 * it; if a save is still in flight, it queues exactly one more. Startup runs in a fixed chain:
 * IsAvailable, GetGlobals, login, Load, then LoadEnvironmentCompleted and LoadDashboard. Two
 * dispatcher timers step through the tabs for the slideshow and for multi-page PDF capture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;

using Newtonsoft.Json;
using Ionic.Zip;
using Ionic.Zlib;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

using ComponentArt.Silverlight.DataVisualization.Charting;
using ComponentArt.Silverlight.DataVisualization.Gauges;

using NORVATEC.AIMS.DigitalDashboard.Controls;
using NORVATEC.AIMS.DigitalDashboard.PredefinedCharts;

namespace NORVATEC.AIMS.DigitalDashboard
{
	public partial class MainPage : UserControl
	{
		#region Private Members
		/// <summary>
		/// Counts key-up events with platform key code 192. OnKeyUp opens the console on the third
		/// one and resets the count to zero.
		/// </summary>
		private int m_iTildeCount = 0;

		/// <summary>
		/// True from the moment NeedsToBeSaved sends a "Save" request until OnGetResponse gets the
		/// Save reply, a failed reply or an unhandled one. While it is true, no second save request
		/// is sent.
		/// </summary>
		private bool m_bIsSaving = false;
		/// <summary>
		/// Set when NeedsToBeSaved runs while a save is in flight. The Save reply clears it and
		/// calls NeedsToBeSaved once more, so changes made during a save are sent afterwards. Any
		/// number of changes during one save still lead to only one follow-up save.
		/// </summary>
		private bool m_bSaveAgainAfterSaveComplete = false;

		/// <summary>
		/// Gateway to the server. Every request goes through its Process method, and every reply
		/// arrives in OnGetResponse. It is created in the constructor, so it exists before OnLoaded
		/// sends the first request.
		/// </summary>
		private Client                         m_oClient              = null;
		/// <summary>
		/// Target picker for single PNG screenshots, set up in the constructor.
		/// </summary>
		private SaveFileDialog                 m_oSaveFileDialog      = new SaveFileDialog();
		/// <summary>
		/// Target picker for PDF exports. Its DefaultFileName switches between the page and
		/// dashboard names before each show. For a dashboard export, the chosen file is opened only
		/// after every tab has been captured.
		/// </summary>
		private SaveFileDialog                 m_oSaveFilePdfDialog   = new SaveFileDialog();
		/// <summary>
		/// One picker shared by every export. The user picks the file before the request is sent,
		/// and the ExportPage, ExportDashboard and ExportChart replies later open that same chosen
		/// file to write the bytes.
		/// </summary>
		private SaveFileDialog                 m_oExportDialog        = new SaveFileDialog();
		/// <summary>
		/// Shared by page import and dashboard import; its Filter is reset before each show.
		/// </summary>
		private OpenFileDialog                 m_oImportDialog        = new OpenFileDialog();
		/// <summary>
		/// The in-memory settings, palettes and dashboards of the logged-in user.
		/// LoadEnvironmentCompleted fills it from the server, and NeedsToBeSaved turns it back into
		/// a UserModel.
		/// </summary>
		private UserView                       m_oUserView            = new UserView();
		/// <summary>
		/// Null until the first LoadEnvironmentCompleted, and replaced on each reload.
		/// OnSlideshowTimerTick stops it before each step, and OnSelectionChanged starts it again.
		/// </summary>
		private System.Windows.Threading.DispatcherTimer m_oSlideshowTimer = null;

		/// <summary>
		/// Created together with the slideshow timer. Its ticks do nothing unless
		/// m_bIsTakingScreenshots is set; a dashboard PDF capture sets its interval to one second.
		/// </summary>
		private System.Windows.Threading.DispatcherTimer m_oScreenshotsTimer = null;

		/// <summary>
		/// Size in bytes of the last UserModel serialised to XML. NeedsToBeSaved measures it, and
		/// only the debug tooltip in FinishSaveUI shows it.
		/// </summary>
		private long m_iBytes = 0;
		/// <summary>
		/// Reset on every NeedsToBeSaved call. FinishSaveUI subtracts it from the current time to
		/// report how long the save took.
		/// </summary>
		private DateTime m_oDateTimeBeginSave = DateTime.Now;

		/// <summary>
		/// Red vertical marker drawn on GhostCanvas during a tab drag. Its Index holds the drop
		/// slot picked in OnMouseMoveTabs, which OnMouseLeftButtonUpTabs then reads.
		/// </summary>
		private HotLine           m_oHotLine           = new HotLine();
		/// <summary>
		/// Set by a tab's Dragging event. While it is non-null, mouse moves over the tabs draw the
		/// ghost tab and the hot line. It is cleared on mouse up and on a title change.
		/// </summary>
		private CloseableTabItem  m_oTabItemBeingDragged    = null;
		/// <summary>
		/// Turns true only once the mouse actually moves while a tab is held. A press and release
		/// without movement therefore never reorders tabs.
		/// </summary>
		private bool              m_bIsDraggingTab      = false;
		private bool              m_bIsReordering      = false;

		/// <summary>
		/// While true, the screenshot timer steps through the tabs and OnSelectionChanged skips
		/// chart refreshes.
		/// </summary>
		private bool m_bIsTakingScreenshots = false;
		/// <summary>
		/// Screenshots for a dashboard PDF, kept in tab order; cleared whenever a new capture
		/// starts.
		/// </summary>
		private List<EditableImage> m_oScreenshots      = new List<EditableImage>();
		/// <summary>
		/// Replaced by a fresh document before each PDF export, so pages from an earlier export are
		/// not carried into the next one.
		/// </summary>
		private PdfDocument         m_oPdfDocument      = new PdfDocument();

		/// <summary>
		/// Root right-click menu. CreateContextMenu rebuilds it on every dashboard load.
		/// </summary>
		private ContextMenu m_oContextMenu    = new ContextMenu();
		/// <summary>
		/// Second menu level (the capture choices), filled on demand by OnClickMenuItem.
		/// </summary>
		private ContextMenu m_oContextSubMenu = new ContextMenu();
		/// <summary>
		/// Third menu level (page orientation), filled on demand by OnClickMenuItem.
		/// </summary>
		private ContextMenu m_oContextSubSubMenu = new ContextMenu();
		/// <summary>
		/// Either "Page" or "Dashboard". The PDF Page and PDF Dashboard items set it, and it is
		/// read when Portrait or Landscape is chosen.
		/// </summary>
		private string      m_sPDfMode        = string.Empty;
		/// <summary>
		/// Either "Portrait" or "Landscape". SaveScreenshotToPDF picks the target rectangle and the
		/// page rotation from it; any other value leaves the rectangle at its default.
		/// </summary>
		private string      m_sPDFFormat      = string.Empty;

		/// <summary>
		/// Login dialog, shown by the GetGlobals reply unless the user name and facility come from
		/// resources.
		/// </summary>
		private Login             m_oLogin             = new Login();
		/// <summary>
		/// Application settings dialog; OnClickMenuItem gives it a copy of the user view each time
		/// it opens.
		/// </summary>
		private ApplicationEditor m_oApplicationEditor = new ApplicationEditor();
		/// <summary>
		/// Dashboard name dialog; it works on a copy of the current dashboard.
		/// </summary>
		private DashboardEditor   m_oDashboardEditor   = new DashboardEditor();

		/// <summary>
		/// User picker shared by Copy To and Share With; its Mode tells the closing handler which
		/// request to send.
		/// </summary>
		private SelectUser        m_oSelectUser = new SelectUser();

		/// <summary>
		/// These stay null until a successful GetGlobals reply creates them. Chart replies, palette
		/// editing and the console all need startup to have reached that point.
		/// </summary>
		private ChartEditor         m_oChartEditor         = null;
		private AlertEditor         m_oAlertEditor         = null;
		private ChartReport         m_oChartReport         = null;
		private PaletteEditor       m_oPaletteEditor       = null;
		private ChangeLog           m_oChangeLog           = null;
		private Console             m_oConsole             = null;

		/// <summary>
		/// True while LoadDashboard or LoadEnvironmentCompleted rebuilds the tabs. While it is set,
		/// OnSelectionChanged skips chart refreshes, so rebuilding the tabs sends no chart
		/// requests.
		/// </summary>
		private bool                m_bIsLoadingEnvironment= false;

		/// <summary>
		/// Set when the pointer enters the dashboard name and cleared when it leaves the dashboard
		/// list. OnMouseEnterDashboards shows the list only while it is set.
		/// </summary>
		private bool m_bIsDashboardsVisible = false;
		#endregion

		#region Events
		/// <summary>
		/// Raised by the Export Dashboard menu item after the user has picked a target file. The
		/// constructor wires it to OnExportedDashboard, which sends the request.
		/// </summary>
		public event ExportedEventHandler ExportedDashboard;
		#endregion

		#region Constructors and Destructors
		/// <summary>
		/// Builds the XAML tree, shows the assembly version and wires the dialog handlers. No
		/// server request is sent until OnLoaded.
		/// </summary>
		public MainPage()
		{
			InitializeComponent();

			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
			// An assembly's full name is a comma-separated list whose second part has the form
			// "Version=...". Splitting on ',' and then on '=' leaves just the version number. If
			// the name had another shape, the [1] index would throw.
			string sVersion = assembly.FullName.Split(",".ToCharArray())[1];
			sVersion = sVersion.Split("=".ToCharArray())[1];
			Version.Text = string.Format("v{0}", sVersion);

			this.Loaded += new RoutedEventHandler(this.OnLoaded);
			this.ExportedDashboard += new ExportedEventHandler(this.OnExportedDashboard);

			// Each closing handler checks DialogResult, so a dialog acts only when it was closed
			// with OK.
			m_oLogin.Closing             += new EventHandler<System.ComponentModel.CancelEventArgs>(this.OnClosingLogin);
			m_oApplicationEditor.Closing += new EventHandler<System.ComponentModel.CancelEventArgs>(this.OnClosingApplicationEditor);
			m_oDashboardEditor.Closing   += new EventHandler<System.ComponentModel.CancelEventArgs>(this.OnClosingDashboardEditor);
			m_oSelectUser.Closing        += new EventHandler<System.ComponentModel.CancelEventArgs>(this.OnClosingSelectUser);

			// Set screenshot parameters
			m_oSaveFileDialog.DefaultFileName = "Screenshot.png";
			// The screenshot dialog offers PNG only, matching the stream that TakeScreenshot
			// produces.
			m_oSaveFileDialog.DefaultExt      = "png";
			m_oSaveFileDialog.Filter          = "Images | *.png";

			m_oSaveFilePdfDialog.DefaultFileName = "DigitalDashDashboard.pdf";
			m_oSaveFilePdfDialog.DefaultExt      = "pdf";
			m_oSaveFilePdfDialog.Filter          = "Adobe PDF | *.pdf";

			// The client is created last. The first request is sent only once the page has loaded.
			m_oClient = new Client();
		}
		#endregion

		#region Public Handlers
		// OnGetResponse: Results from the Client
		// Note: Do not assume a success
		public void OnGetResponse(RequestPayload oRequest)
		{
			// Every request carries a dictionary user state holding the command name, the object
			// that asked, and extra data for that object. All three keys are read directly, so
			// each request must supply them.
			Dictionary<string, object> oData = oRequest.UserState as Dictionary<string, object>;
			string                     sCmd  = (string)oData["!Command"];
			object                     oSrc  = oData["!Source"];
			object                     oData2 = oData["!UserData"];

			// Is there a response?
			if (oRequest.Response != null)
			{
				// Is the response a success?
				if (oRequest.Response.IsSuccessful)
				{
					// Is this from the server after a startup?
					if (sCmd == "IsAvailable")
					{
						// IsAvailable only confirms the server answers; startup continues with
						// GetGlobals.
						m_oClient.Process("GetGlobals", null, null, null);
					}
					else if (sCmd == "GetGlobals")
					{
						// The reply is a JSON string of fields separated by '|'. Positions 0-5 and
						// 9-11 are "Y" flags and positions 6-8 are labels, so at least 12 fields
						// are needed or the indexing throws. This code only ever sets the flags to
						// true, never back to false.
						string sString = JsonConvert.DeserializeObject<string>(oRequest.Response.Json);
						string[] aGlobal = sString.Split("|".ToCharArray());

						if (aGlobal[0] == "Y")
						{ App.HasLaborAvailability = true; }
						if (aGlobal[1] == "Y")
						{ App.IsSYTETO = true; }
						if (aGlobal[2] == "Y")
						{ App.IsPhoenix = true; }
						if (aGlobal[3] == "Y")
						{ App.IsElvevan = true; }
						if (aGlobal[4] == "Y")
						{ App.HasDispatchCenter = true; }
						if (aGlobal[5] == "Y")
						{ App.HasNumericDashboard = true; }

						// The three labels are copied as sent, with no check.
						App.LabelMedicalEquipment = aGlobal[6];
						App.LabelUtilitiesManagement = aGlobal[7];
						App.LabelLifeSafety = aGlobal[8];

						if (aGlobal[9] == "Y")
						{ App.HasContracts = true; }
						if (aGlobal[10] == "Y")
						{ App.AreContractsGlobal = true; }
						if (aGlobal[11] == "Y")
						{ App.AreVendorsGlobal = true; }

						// Instantiate these classes upon receipt of a successful server startup
						m_oChartEditor     = new ChartEditor();
						m_oAlertEditor     = new AlertEditor();
						m_oChartReport     = new ChartReport();
						m_oPaletteEditor   = new PaletteEditor();
						// Only the palette editor gets a Closing handler here.
						// OnClosingPaletteEditor handles its OK and cancel results.
						m_oPaletteEditor.Closing += new EventHandler<System.ComponentModel.CancelEventArgs>(this.OnClosingPaletteEditor);
						m_oChangeLog       = new ChangeLog();
						m_oConsole         = new Console();

						// Display the login unless the url parameters exist
						if (GetParameter("Username") != string.Empty && GetParameter("Facility") != string.Empty)
						{
							// The login dialog is skipped only when both the Username and Facility
							// resources are non-empty. The dialog path reaches the same Login
							// method through OnClosingLogin.
							Login(GetParameter("Username"), GetParameter("Facility"));
						}
						else
						{ m_oLogin.Show();  }
					}
					else if (sCmd == "Load")
					{
						// Decompress the base-64 encoded payload
						byte[] aConverted = Convert.FromBase64String(oRequest.Response.Json);
						// A Load reply is base-64 text of zlib-compressed JSON. Decoding,
						// inflating and deserialising it gives the UserModel that
						// LoadEnvironmentCompleted turns into views.
						string sJson      = ZlibStream.UncompressString(aConverted);
						UserModel oUser   = JsonConvert.DeserializeObject<UserModel>(sJson);

						LoadEnvironmentCompleted(oUser);
					}
					else if (sCmd == "Save")
					{
						// The flag is cleared before the follow-up check, so the NeedsToBeSaved
						// call below sends at once instead of queuing again.
						m_bIsSaving = false;
						FinishSaveUI();

						if (m_bSaveAgainAfterSaveComplete)
						{
							m_bSaveAgainAfterSaveComplete = false;
							NeedsToBeSaved();
						}
					}
					else if (sCmd == "CopyPage")
					{
						Guid oNewPageID = JsonConvert.DeserializeObject<Guid>(oRequest.Response.Json);
						// Works on whichever tab is selected when the reply arrives. If the user
						// switched tabs after the request, the new page ID goes to a different
						// page.
						NORVATEC.AIMS.DigitalDashboard.Controls.Page oPage = (this.CurrentTab.Content as NORVATEC.AIMS.DigitalDashboard.Controls.Page);
						oPage.CopyPageCompleted(oNewPageID);
					}
					else if (sCmd == "SharePage")
					{
						Guid oNewPageID = JsonConvert.DeserializeObject<Guid>(oRequest.Response.Json);
						NORVATEC.AIMS.DigitalDashboard.Controls.Page oPage = (this.CurrentTab.Content as NORVATEC.AIMS.DigitalDashboard.Controls.Page);
						oPage.SharePageCompleted(oNewPageID);
					}
					else if (sCmd == "CopyDashboard")
					{
						Guid oDashboardID = JsonConvert.DeserializeObject<Guid>(oRequest.Response.Json);
						// The target user is read back from the picker dialog, so its selection
						// must still hold the user the request was made for. A Guid.Empty reply
						// means the copy failed.
						CodeItem oUser = m_oSelectUser.Users.SelectedValue as CodeItem;

						if (oDashboardID != Guid.Empty)
						{
							MessageBox.Show(string.Format("The dashboard has been copied to '{0}'.", oUser.Name), "Dashboard Copied Successfully", MessageBoxButton.OK);

							if (oUser.Name == App.CurrentUser)
							{
							    // The environment is reloaded only when the dashboard was copied
							    // to the current user, because only then does their own dashboard
							    // list change.
							    LoadEnvironment();
							}
						}
						else
						{ MessageBox.Show(string.Format("There was an error copying the dashboard to '{0}'.", oUser.Name), "Dashboard Copy Error", MessageBoxButton.OK); }
					}
					else if (sCmd == "ShareDashboard")
					{
						Guid oDashboardID = JsonConvert.DeserializeObject<Guid>(oRequest.Response.Json);
						CodeItem oUser = m_oSelectUser.Users.SelectedValue as CodeItem;

						if (oDashboardID != Guid.Empty)
						{
							// Apart from Guid.Empty for failure, the server sends this fixed GUID
							// to mean the dashboard was already shared. Any other GUID counts as a
							// new share.
							if (oDashboardID == new Guid("00000000-0000-0000-0000-000000000001"))
							{
								MessageBox.Show(string.Format("The dashboard has already been shared with '{0}'.", oUser.Name), "Dashboard Already Shared", MessageBoxButton.OK);
							}
							else
							{
								MessageBox.Show(string.Format("The dashboard has been shared with '{0}'.", oUser.Name), "Dashboard Shared Successfully", MessageBoxButton.OK);
							}
						}
						else
						{ MessageBox.Show(string.Format("There was an error sharing the dashboard with '{0}'.", oUser.Name), "Dashboard Share Error", MessageBoxButton.OK); }
					}
					else if (sCmd == "ExportPage")
					{
						// Open up a stream with the user from the DialogBox
						BinaryWriter oStream = new BinaryWriter(App.GetMainPage().ExportDialog.OpenFile());

						// Write data out to the stream
						try
						{
							// Json.NET reads the byte array from its JSON string form. The bytes
							// go into the file picked earlier in ExportDialog, so that dialog must
							// have been shown and confirmed before this reply arrives.
							byte[] aCompressed = JsonConvert.DeserializeObject<byte[]>(oRequest.Response.Json);

							oStream.Write(aCompressed);
							oStream.Flush();
							oStream.Close();
						}
						finally
						{
							if (oStream != null) (oStream as IDisposable).Dispose();
						}
					}
					else if (sCmd == "ExportDashboard")
					{
						// Open up a stream with the user from the DialogBox
						BinaryWriter oStream = new BinaryWriter(App.GetMainPage().ExportDialog.OpenFile());

						// Write data out to the stream
						try
						{
							// Same as page export: the dashboard bytes go into the file already
							// chosen in ExportDialog.
							byte[] aCompressed = JsonConvert.DeserializeObject<byte[]>(oRequest.Response.Json);

							oStream.Write(aCompressed);
							oStream.Flush();
							oStream.Close();
						}
						finally
						{
							if (oStream != null) (oStream as IDisposable).Dispose();
						}
					}
					else if (sCmd == "ExportChart")
					{
						// Open up a stream with the user from the DialogBox
						BinaryWriter oStream = new BinaryWriter(App.GetMainPage().ExportDialog.OpenFile());

						// Write data out to the stream
						try
						{
							// Chart export writes to the same shared dialog's file as the other
							// exports.
							byte[] aCompressed = JsonConvert.DeserializeObject<byte[]>(oRequest.Response.Json);

							oStream.Write(aCompressed);
							oStream.Flush();
							oStream.Close();
						}
						finally
						{
							if (oStream != null) (oStream as IDisposable).Dispose();
						}
					}
					else if (sCmd == "ImportPage")
					{
						// Retrieve the page model's data
						PageModel oModel = JsonConvert.DeserializeObject<PageModel>(oRequest.Response.Json);
						// The server returns a full PageModel with its charts, so the views are
						// built here rather than by the page, unlike CopyPage, which only gets an
						// ID back.
						PageView oCanvasModel = this.LoadPage(oModel);

						// Open up the page freshly imported
						foreach (ChartModel oChart in oModel.Charts)
						{
							oCanvasModel.AddChart(LoadChart(oChart));
						}

						NORVATEC.AIMS.DigitalDashboard.Controls.Page oPage = new NORVATEC.AIMS.DigitalDashboard.Controls.Page();
						oPage.View = oCanvasModel;
						oPage.Duplicated += new System.EventHandler(this.OnDuplicatedPage);
						oPage.Exported += new ExportedEventHandler(this.OnExportedPage);

						// The new tab is inserted at Count - 1. With three tabs it lands at index
						// 2, and the previous last tab moves to index 3.
						CloseableTabItem oItem    = new CloseableTabItem();
						oItem.DataContext = oPage.View;
						// Edit rights come from the current dashboard, not from the imported page
						// model.
						oItem.CanEdit     = m_oUserView.GetCurrentDashboard().CanEdit;
						oItem.Content     = oPage;
						oItem.Closed        += new RoutedEventHandler(this.OnClosedTab);
						oItem.ClickedLeft   += new EventHandler(this.OnClickedLeftTab);
						oItem.ClickedRight  += new EventHandler(this.OnClickedRightTab);
						oItem.Dragging      += new EventHandler(this.OnDraggingTab);
						oItem.ChangedTitle  += new EventHandler(this.OnChangedTitleTab);

						// Place the new tab before the last element but first making sure there are elements in the tabs
						if (Tabs.Items.Count > 0)
						{ Tabs.Items.Insert(Tabs.Items.Count - 1, oItem); }
						else
						{ Tabs.Items.Add(oItem); }

						// Once added into UI start loading charts
						oPage.LoadCharts();

						// Update the view
						m_oUserView.GetCurrentDashboard().AddPage(oPage.View);
						// Adding the view to the dashboard and saving makes the import persist.
						// NeedsToBeSaved also sets every page's order from its tab position,
						// including the inserted one.
						NeedsToBeSaved();
					}
					else if (sCmd == "ImportDashboard")
					{
						// Reload the environment
						Reload();
					}
					else if (sCmd == "ImportChart")
					{
						// Retrieve the chart model's data
						ChartModel oModel = JsonConvert.DeserializeObject<ChartModel>(oRequest.Response.Json);
						// Like the other page replies, this goes to the page selected at the time
						// the reply arrives.
						NORVATEC.AIMS.DigitalDashboard.Controls.Page oPage = (this.CurrentTab.Content as NORVATEC.AIMS.DigitalDashboard.Controls.Page);

						// Send the data to the page
						oPage.ImportChartCompleted(oModel);
					}
					else if (sCmd == "EmailAlert")
					{
					}
					else if (sCmd == "ExecuteSQLInteger")
					{
						// A null source means the chart report asked. Otherwise the source is the
						// predefined chart that asked, and it gets the raw response together with
						// its own user data.
						if (oSrc == null)
						{
							// GridChart
							Dictionary<string, object> oObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(oRequest.Response.Json);
							// Values inside the reply dictionary are themselves JSON strings,
							// hence the second deserialise; for example, a Count of "42" becomes
							// the integer 42.
							int iCount = JsonConvert.DeserializeObject<int>((string)oObject["Count"]);
							string sComponent = (string)oObject["Component"];

							this.ChartReport.Goto(iCount, sComponent);
						}
						else
						{
							// Retrieve the chart from the stored Source
							PredefinedChart oChart = oSrc as PredefinedChart;
							oChart.ExecuteSQLIntegerCompleted(oRequest.Response, oData2);
						}
					}
					else if (sCmd == "ExecuteSQLRecords")
					{
						// The ID names the chart the records belong to. Data stays a JSON string,
						// and the receiving chart parses it.
						Dictionary<string, object> oObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(oRequest.Response.Json);
						Guid  oID   = Guid.Parse((string)oObject["ID"]);
						string sJson = (string)oObject["Data"];

						if (oSrc == null)
						{
							// Only charts on the selected page can be found; records for a chart
							// on any other page are dropped.
							GridChart oChart = FindGridChartOnCurrentPage(oID);
							if (oChart != null)
							{
								oChart.ExecuteSQLRecords(sJson);

								// The chart editor holds its own chart. When that chart has a
								// non-empty ChartType and the same ID, it gets the same data so
								// both stay in step. m_oChartEditor is used without a null check,
								// so it must already exist, which is true after GetGlobals.
								if (m_oChartEditor.oChart.View.ChartType != string.Empty)
								{
									if (m_oChartEditor.oChart.View.ID == oID)
									{
										m_oChartEditor.oChart.Chart.ExecuteSQLRecords(sJson);
									}
								}
							}
						}
						else
						{
							// BaseType matches only direct subclasses of PredefinedChart.
							// WorkOrderChart and NumericChart must match exactly, and a source of
							// any other type receives nothing.
							if (oSrc.GetType().BaseType == typeof(PredefinedChart))
							{
								PredefinedChart oChart = oSrc as PredefinedChart;
								oChart.ExecuteSQLRecordsCompleted(oRequest.Response, oData2);
							}
							else if (oSrc.GetType() == typeof(WorkOrderChart))
							{
								WorkOrderChart oChart = oSrc as WorkOrderChart;
								oChart.ExecuteSQLRecordsCompleted(oRequest.Response);
							}
							else if (oSrc.GetType() == typeof(NumericChart))
							{
								NumericChart oChart = oSrc as NumericChart;
								oChart.ExecuteSQLRecordsCompleted(oRequest.Response, oData2);
							}
						}
					}
					else if (sCmd == "ExecuteMacro")
					{
						// The reply carries the chart ID and, nested as a JSON string, the
						// ChartData to show.
						Dictionary<string, object> oObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(oRequest.Response.Json);
						Guid oID = Guid.Parse((string)oObject["ID"]);
						ChartData oChartData = JsonConvert.DeserializeObject<ChartData>((string)oObject["ChartData"]);

						if (oSrc == null)
						{
							GridChart oChart = FindGridChartOnCurrentPage(oID);
							if (oChart != null)
							{
								oChart.UpdateDataSource(oChartData);

								if (m_oChartEditor.oChart.View.ChartType != string.Empty)
								{
									if (m_oChartEditor.oChart.View.ID == oID)
									{
										m_oChartEditor.oChart.Chart.UpdateDataSource(oChartData);
									}
								}
							}
						}
						else
						{
							// A non-null source here is taken to be a WorkOrderChart.
							WorkOrderChart oChart = oSrc as WorkOrderChart;
							oChart.ExecuteMacroCompleted(oRequest.Response);
						}
					}
					else if (sCmd == "ExecutePredefinedChart")
					{
						// Same routing as ExecuteMacro, but the charts receive the data through
						// their predefined-chart completion methods.
						Dictionary<string, object> oObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(oRequest.Response.Json);
						Guid oID = Guid.Parse((string)oObject["ID"]);
						ChartData oChartData = JsonConvert.DeserializeObject<ChartData>((string)oObject["ChartData"]);

						if (oSrc == null)
						{
							GridChart oChart = FindGridChartOnCurrentPage(oID);
							if (oChart != null)
							{
								oChart.UpdatePredefinedChartCompleted(oChartData);

								if (m_oChartEditor.oChart.View.ChartType != string.Empty)
								{
									if (m_oChartEditor.oChart.View.ID == oID)
									{
										m_oChartEditor.oChart.Chart.UpdatePredefinedChartCompleted(oChartData);
									}
								}
							}
						}
						else
						{
							PredefinedChart oChart = oSrc as PredefinedChart;
							oChart.ExecutePredefinedChartCompleted(oRequest.Response);
						}
					}
					else if (sCmd == "ExecuteGauge")
					{
						// A gauge reply carries two needle values, an odometer reading and a scale
						// maximum, each as a JSON string. There is no source branch, so gauge data
						// always goes to the selected page.
						Dictionary<string, object> oObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(oRequest.Response.Json);
						Guid oID = Guid.Parse((string)oObject["ID"]);
						int iNeedle1 = JsonConvert.DeserializeObject<int>((string)oObject["Needle1"]);
						int iNeedle2 = JsonConvert.DeserializeObject<int>((string)oObject["Needle2"]);
						double dOdometer = JsonConvert.DeserializeObject<double>((string)oObject["Odometer"]);
						int iMaxValue = JsonConvert.DeserializeObject<int>((string)oObject["MaxValue"]);

						GridChart oChart = FindGridChartOnCurrentPage(oID);
						if (oChart != null)
						{
							oChart.UpdateGaugeCompleted(iNeedle1, iNeedle2, dOdometer, iMaxValue);

							if (m_oChartEditor.oChart.View.ChartType != string.Empty)
							{
								if (m_oChartEditor.oChart.View.ID == oID)
								{
									m_oChartEditor.oChart.Chart.UpdateGaugeCompleted(iNeedle1, iNeedle2, dOdometer, iMaxValue);
								}
							}
						}
					}
					else if (sCmd == "ExecuteNumeric")
					{
						// Numeric charts get their ChartData through the same page-plus-editor
						// routing as the other chart replies.
						Dictionary<string, object> oObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(oRequest.Response.Json);
						Guid oID = Guid.Parse((string)oObject["ID"]);
						ChartData oChartData = JsonConvert.DeserializeObject<ChartData>((string)oObject["ChartData"]);

						GridChart oChart = FindGridChartOnCurrentPage(oID);
						if (oChart != null)
						{
							oChart.UpdateNumericCompleted(oChartData);
							if (m_oChartEditor.oChart.View.ChartType != string.Empty)
							{
								if (m_oChartEditor.oChart.View.ID == oID)
								{
									m_oChartEditor.oChart.Chart.UpdateNumericCompleted(oChartData);
								}
							}
						}
					}
					else if (sCmd == "ExecuteDrilldown")
					{
						// The drilldown reply is SQL text, which is passed to the chart report's
						// ExecuteMacroSync.
						string sSql = JsonConvert.DeserializeObject<string>(oRequest.Response.Json);
						this.ChartReport.ExecuteMacroSync(sSql);
					}
					else if (sCmd == "GetMacroSql")
					{
						string sSql = JsonConvert.DeserializeObject<string>(oRequest.Response.Json);
						this.ChartReport.GetMacroSqlCompleted(sSql);
					}
					else if (sCmd == "ExportSql")
					{
						byte[] aCompressed = JsonConvert.DeserializeObject<byte[]>(oRequest.Response.Json);
						this.ChartReport.ExportSqlCompleted(aCompressed);
					}
					else if (sCmd == "GetUsers")
					{
						// One user list feeds both the copy/share picker and the selected page's
						// dashboard picker.
						List<string> aUsers = JsonConvert.DeserializeObject<List<string>>(oRequest.Response.Json);
						m_oSelectUser.GetUsersCompleted(aUsers);

						NORVATEC.AIMS.DigitalDashboard.Controls.Page oPage = (this.CurrentTab.Content as NORVATEC.AIMS.DigitalDashboard.Controls.Page);
						oPage.SelectDashboard.GetUsersCompleted(aUsers);
					}
					else if (sCmd == "GetDashboards")
					{
						// The dashboard list goes to the picker on the selected page.
						List<DashboardModel> aDashboardsAvailable = JsonConvert.DeserializeObject<List<DashboardModel>>(oRequest.Response.Json);
						NORVATEC.AIMS.DigitalDashboard.Controls.Page oPage = (this.CurrentTab.Content as NORVATEC.AIMS.DigitalDashboard.Controls.Page);
						oPage.SelectDashboard.GetDashboardsCompleted(aDashboardsAvailable);
					}
					else if (sCmd == "GetFacilities")
					{
						// Indicate this event has been completed
						if (oSrc != null)
						{
							// Login-related replies go back to the Login instance that sent them,
							// taken from the stored source. Without a source, nothing happens.
							Login oLogin = oSrc as Login;
							oLogin.GetFacilitiesCompleted(oRequest.Response);
						}
					}
					else if (sCmd == "GetColumns")
					{
					}
					else if (sCmd == "TestSQL")
					{
					}
					else if (sCmd == "LoadMacro")
					{
						// Indicate this event has been completed
						if (oSrc != null)
						{
							WorkOrderChart oWOChart = oSrc as WorkOrderChart;
							oWOChart.LoadMacroCompleted(oRequest.Response);
						}
					}
					else if (sCmd == "Hash")
					{
						// Indicate this event has been completed
						if (oSrc != null)
						{
							// Returns the Hash result to the Login dialog that asked for it.
							Login oLogin = oSrc as Login;
							oLogin.HashCompleted(oRequest.Response);
						}
					}
					else if (sCmd == "Authenticate")
					{
						// Indicate this event has been completed
						if (oSrc != null)
						{
							// Returns the authentication result to the asking Login dialog, which
							// decides whether it closes with OK.
							Login oLogin = oSrc as Login;
							oLogin.AuthenticateCompleted(oRequest.Response);
						}
					}
					else if (sCmd == "ThrowServerError")
					{
					}
					else
					{
						// An unknown command also clears both save flags, so the next
						// NeedsToBeSaved call sends at once.
						m_bIsSaving = false;
						m_bSaveAgainAfterSaveComplete = false;
						App.ReportMessage("Unhandled Client Request", string.Format("Request '{0}' is not handled on the client.", sCmd));
					}
				}
				else
				{
					// Any failed reply, whatever its command, ends the save state. A queued
					// follow-up save is dropped rather than sent later.
					m_bIsSaving = false;
					m_bSaveAgainAfterSaveComplete = false;

					string  sMessage = string.Empty;
					// Server errors are joined with no separator between them.
					foreach (string sError in oRequest.Response.Errors)
					{
						sMessage += sError;
					}

					if (oRequest.UserState != null)
					{
						if (sCmd == "ExecuteSQLRecords")
						{
							// A failed chart request is routed by the ID stored in the request's
							// user state.
							Guid  oID = (Guid)oData["ID"];

							GridChart oChart = FindGridChartOnCurrentPage(oID);
							if (oChart != null)
							{
								oChart.ExecuteSQLRecordsException(new Exception(sMessage));

								if (m_oChartEditor.oChart.View.ChartType != string.Empty)
								{
									if (m_oChartEditor.oChart.View.ID == oID)
									{
										m_oChartEditor.oChart.Chart.ExecuteSQLRecordsException(new Exception(sMessage));
									}
								}
							}
						}
						else if (sCmd == "ExecuteMacro")
						{
							Guid  oID = (Guid)oData["ID"];
							// Macro failures reach both the page chart and the editor's copy
							// through ExecuteMacroError.
							ExecuteMacroError(oID, new Exception(sMessage));
						}
						else if (sCmd == "ExecutePredefinedChart" || sCmd == "ExecuteGauge")
						{
							Guid  oID = (Guid)oData["ID"];
							// Gauge failures use the same error path as predefined charts.
							ExecutePredefinedChartError(oID, new Exception(sMessage));
						}
						else if (sCmd == "ExecuteDrilldown")
						{
							this.ChartReport.ExecuteDrilldownError(new Exception(sMessage));
						}
						else if (sCmd == "ExportSql")
						{
							this.ChartReport.ExportSqlError(new Exception(sMessage));
						}
						else if (sCmd == "ThrowServerError")
						{
							App.ReportMessage("Unhandled Server Request", sMessage);
							// Tells the console that its deliberate server-error request has
							// finished.
							m_oConsole.ThrowServerErrorCompleted();
						}
						else
						{
							App.ReportMessage(string.Format("Unhandled Server Request ({0})", sCmd), sMessage);
						}
					}
					else
					{
						// Without user state the command is unknown, so only a generic report is
						// possible.
						App.ReportMessage("Unhandled Server Request", sMessage);
					}
				}
			}
			else
			{
				// With no response at all the problem is reported, and the save flags are left
				// unchanged.
				App.ReportMessage("Unhandled Server Request", "Response not received");
			}
		}
		#endregion

		#region Private Methods
		#region Helper Methods to reapply controls for data refresh
		/// <summary>
		/// Scans the selected page's canvas for ChartContainer children (exact type only, not
		/// subclasses) and returns the first chart whose view has the given ID, or null. It needs a
		/// selected tab whose content is a Page.
		/// </summary>
		private GridChart FindGridChartOnCurrentPage( Guid oID )
		{
			NORVATEC.AIMS.DigitalDashboard.Controls.Page oPage = (this.CurrentTab.Content as NORVATEC.AIMS.DigitalDashboard.Controls.Page);
			foreach (UIElement oElem in oPage.Canvas.Children)
			{
				if (oElem.GetType() == typeof(ChartContainer))
				{
					ChartContainer oContainer = oElem as ChartContainer;
					if (oContainer.Chart.View.ID == oID)
					{
						return oContainer.Chart;
					}
				}
			}

			return null;
		}
		/// <summary>
		/// Makes every chart on the selected page reload its data and then redraw. LoadDashboard
		/// calls it because selection changes during loading skip the usual refresh.
		/// </summary>
		private void UpdateChartsOnPage()
		{
			NORVATEC.AIMS.DigitalDashboard.Controls.Page oPage = (this.CurrentTab.Content as NORVATEC.AIMS.DigitalDashboard.Controls.Page);
			foreach ( UIElement oElem in oPage.Canvas.Children )
			{
				if ( oElem.GetType() == typeof(ChartContainer) )
				{
					ChartContainer oContainer = oElem as ChartContainer;
					oContainer.Chart.UpdateChartData();
					oContainer.Chart.UpdateChartUI();
				}
			}
		}

		/// <summary>
		/// True exactly when FindGridChartOnCurrentPage finds the chart on the selected page.
		/// </summary>
		public bool IsChartOnCurrentPage( Guid oID )
		{
			GridChart oChart = FindGridChartOnCurrentPage(oID);
			if ( oChart != null ) { return true; } else return false;
		}

		/// <summary>
		/// Passes a macro failure to the chart on the selected page and to the editor's copy with
		/// the same ID. If the chart is not on the selected page, nothing happens.
		/// </summary>
		private void ExecuteMacroError( Guid oID, Exception e )
		{
			GridChart oChart = FindGridChartOnCurrentPage(oID);
			if (oChart != null)
			{
				oChart.ExecuteMacroException(e);

				if (m_oChartEditor.oChart.View.ChartType != string.Empty)
				{
					if (m_oChartEditor.oChart.View.ID == oID)
					{
						m_oChartEditor.oChart.Chart.ExecuteMacroException(e);
					}
				}
			}
		}
		/// <summary>
		/// Same pattern as ExecuteMacroError, for predefined charts and gauges.
		/// </summary>
		private void ExecutePredefinedChartError( Guid oID, Exception e )
		{
			GridChart oChart = FindGridChartOnCurrentPage(oID);
			if (oChart != null)
			{
				oChart.ExecutePredefinedChartException(e);

				if (m_oChartEditor.oChart.View.ChartType != string.Empty)
				{
					if (m_oChartEditor.oChart.View.ID == oID)
					{
						m_oChartEditor.oChart.Chart.ExecutePredefinedChartException(e);
					}
				}
			}
		}
		#endregion
		#endregion

		#region Event Handlers
		/// <summary>
		/// Shows the navigation and starts the startup chain; the IsAvailable reply then sends
		/// GetGlobals from OnGetResponse.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			NavigationGrid.Opacity = 1.0;

			// Ensure the server is up and running
			m_oClient.Process("IsAvailable", null, null, null);
		}
		/// <summary>
		/// Hover swaps between two logo styles that must exist in the application resources.
		/// </summary>
		private void OnMouseEnterLogo( object sender, System.Windows.Input.MouseEventArgs e )
		{
			Logo.Style = Application.Current.Resources["LogoIconOrange"] as Style;
		}
		private void OnMouseLeaveLogo(object sender, System.Windows.Input.MouseEventArgs e)
		{
			Logo.Style = Application.Current.Resources["LogoIcon"] as Style;
		}
		private void OnMouseLeftButtonDownLogo(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			Logo.Style = Application.Current.Resources["LogoIcon"] as Style;

			// Display the change log
			if (App.IsDebug || App.IsPhoenix)
			{
				// The change log opens only in debug mode or when the IsPhoenix global came back
				// as "Y".
				m_oChangeLog.Show();
			}
		}

		// An external agent requested that we save the global data
		public void Save()
		{
			// Public entry point for other controls; it always saves the whole user model, never a
			// part.
			NeedsToBeSaved();
		}

		// An external agent requested that we save the chart's configuration
		public void SaveChartChanges( ChartView oUpdatedChartView )
		{
			// Only the pages of the current dashboard are searched. The break leaves only the
			// inner chart loop.
			ChartView oChartView = null;

			// Locate the chart
			foreach (PageView oPage in m_oUserView.GetCurrentDashboard().GetPages())
			{
				foreach (ChartView oChart in oPage.GetCharts())
				{
					if (oChart.ID == oUpdatedChartView.ID)
					{
						oChartView = oChart;
						break;
					}
				}
			}

			// Save it
			oChartView = oUpdatedChartView;

			// Mark for a global save
			NeedsToBeSaved();
		}

		// Handlers specific to the Page (Charts)
		public ChartView LoadChart( ChartModel oModel )
		{
			// Turns a server ChartModel into a ChartView. When the model's exact type is
			// ChartModel, the base properties are mapped with Mapper; the alert, work-order,
			// numeric and predefined settings are then copied by hand. SaveChart does the reverse
			// and has to list the same fields for a round trip to keep them.
			ChartView oView = new ChartView();

			// Map the base properties when the model is not a derived type
			if (oModel.GetType() == typeof(ChartModel))
			{
				object oSrc = oModel;
				object oDst = new ChartView();
				Mapper.Map(ref oSrc, ref oDst, true);
				oView = oDst as ChartView;
			}

			#region Alert View
			// Each sub-object is copied field by field into a new view object, so a null Alert,
			// WorkOrderChart or NumericChart on the model throws here.
			oView.Alert = new AlertView();
			oView.Alert.Threshold         = oModel.Alert.Threshold;
			oView.Alert.Frequency         = oModel.Alert.Frequency;
			oView.Alert.FrequencyText     = oModel.Alert.FrequencyText;
			oView.Alert.Operator          = oModel.Alert.Operator;
			oView.Alert.Background        = oModel.Alert.Background;
			oView.Alert.Address           = oModel.Alert.Address;
			oView.Alert.Subject           = oModel.Alert.Subject;
			oView.Alert.Body              = oModel.Alert.Body;
			oView.Alert.IsFlash           = oModel.Alert.IsFlash;
			oView.Alert.IsEmail           = oModel.Alert.IsEmail;
			oView.Alert.IsVisualizeOpacity = oModel.Alert.IsVisualizeOpacity;
			#endregion
			#region WorkOrderChart View
			oView.WorkOrderChart = new WorkOrderChartView();
			oView.WorkOrderChart.Category = oModel.WorkOrderChart.Category;
			oView.WorkOrderChart.Name     = oModel.WorkOrderChart.Name;
			oView.WorkOrderChart.ReportType = oModel.WorkOrderChart.ReportType;
			oView.WorkOrderChart.IsCount  = oModel.WorkOrderChart.IsCount;
			oView.WorkOrderChart.IsSum    = oModel.WorkOrderChart.IsSum;
			oView.WorkOrderChart.IsAverage= oModel.WorkOrderChart.IsAverage;
			oView.WorkOrderChart.Select   = oModel.WorkOrderChart.Select;
			oView.WorkOrderChart.Group    = oModel.WorkOrderChart.Group;
			oView.WorkOrderChart.GroupSub = oModel.WorkOrderChart.GroupSub;
			oView.WorkOrderChart.Order    = oModel.WorkOrderChart.Order;
			oView.WorkOrderChart.OrderDirection = oModel.WorkOrderChart.OrderDirection;

			oView.WorkOrderChart.IsNeedle1Count = oModel.WorkOrderChart.IsNeedle1Count;
			oView.WorkOrderChart.IsNeedle1Sum = oModel.WorkOrderChart.IsNeedle1Sum;
			oView.WorkOrderChart.IsNeedle1Average = oModel.WorkOrderChart.IsNeedle1Average;
			oView.WorkOrderChart.Needle1 = oModel.WorkOrderChart.Needle1;

			oView.WorkOrderChart.IsNeedle2Count = oModel.WorkOrderChart.IsNeedle2Count;
			oView.WorkOrderChart.IsNeedle2Sum = oModel.WorkOrderChart.IsNeedle2Sum;
			oView.WorkOrderChart.IsNeedle2Average = oModel.WorkOrderChart.IsNeedle2Average;
			oView.WorkOrderChart.Needle2 = oModel.WorkOrderChart.Needle2;

			oView.WorkOrderChart.IsOdometerCount = oModel.WorkOrderChart.IsOdometerCount;
			oView.WorkOrderChart.IsOdometerSum = oModel.WorkOrderChart.IsOdometerSum;
			oView.WorkOrderChart.IsOdometerAverage = oModel.WorkOrderChart.IsOdometerAverage;
			oView.WorkOrderChart.Odometer = oModel.WorkOrderChart.Odometer;
			oView.WorkOrderChart.OrderDirection = oModel.WorkOrderChart.OrderDirection;
			#endregion
			#region Numeric Chart View
			oView.NumericChart = new NumericChartView();
			oView.NumericChart.Period  = oModel.NumericChart.Period;
			oView.NumericChart.Sort    = oModel.NumericChart.Sort;
			oView.NumericChart.Columns  = oModel.NumericChart.Columns;
			oView.NumericChart.Filter1 = oModel.NumericChart.Filter1;
			oView.NumericChart.Filter2 = oModel.NumericChart.Filter2;
			oView.NumericChart.Filter3 = oModel.NumericChart.Filter3;
			oView.NumericChart.Filter4 = oModel.NumericChart.Filter4;
			oView.NumericChart.Filter5 = oModel.NumericChart.Filter5;
			oView.NumericChart.Filter6 = oModel.NumericChart.Filter6;

			oView.NumericChart.Filter1List = oModel.NumericChart.Filter1List;
			oView.NumericChart.Filter2List = oModel.NumericChart.Filter2List;
			oView.NumericChart.Filter3List = oModel.NumericChart.Filter3List;
			oView.NumericChart.Filter4List = oModel.NumericChart.Filter4List;
			oView.NumericChart.Filter5List = oModel.NumericChart.Filter5List;
			oView.NumericChart.Filter6List = oModel.NumericChart.Filter6List;
			#endregion
			#region Predefined Chart View
			// PredefinedChart arrives as a JSON string, and the literal text "null" means there
			// are no predefined settings. The chart name decides which concrete view type the
			// string is deserialised into.
			oView.PredefinedChartName = oModel.PredefinedChartName;
			if ((string)oModel.PredefinedChart != "null")
			{
				if (oView.PredefinedChartName == "Equipment Inventory")
				{
					oView.PredefinedChart = (EquipmentInventoryChartView)JsonConvert.DeserializeObject<EquipmentInventoryChartView>((string)oModel.PredefinedChart);
				}
				else if (oView.PredefinedChartName == "Equipment Uptime")
				{
					oView.PredefinedChart = (EquipmentUptimeChartView)JsonConvert.DeserializeObject<EquipmentUptimeChartView>((string)oModel.PredefinedChart);
				}
				else if (oView.PredefinedChartName == "Open Vs Completed")
				{
					oView.PredefinedChart = (OpenVsCompletedChartView)JsonConvert.DeserializeObject<OpenVsCompletedChartView>((string)oModel.PredefinedChart);
				}
				else if (oView.PredefinedChartName == "Completed Work Order")
				{
					oView.PredefinedChart = (CompletedWorkOrderChartView)JsonConvert.DeserializeObject<CompletedWorkOrderChartView>((string)oModel.PredefinedChart);
				}
				else if (oView.PredefinedChartName == "PM Completion")
				{
					oView.PredefinedChart = (PMCompletionChartView)JsonConvert.DeserializeObject<PMCompletionChartView>((string)oModel.PredefinedChart);
				}
				else if (oView.PredefinedChartName == "PM Carryover")
				{
					oView.PredefinedChart = (PMCarryoverChartView)JsonConvert.DeserializeObject<PMCarryoverChartView>((string)oModel.PredefinedChart);
				}
				else if (oView.PredefinedChartName == "Work Order Aging")
				{
					oView.PredefinedChart = (WorkOrderAgingChartView)JsonConvert.DeserializeObject<WorkOrderAgingChartView>((string)oModel.PredefinedChart);
				}
				else if (oView.PredefinedChartName == "Labor Available Vs Predicted" ||
					 oView.PredefinedChartName == "PM/CM Actual Vs Predicted" ||
					 oView.PredefinedChartName == "Daily Running Total PM Percent" ||
					 oView.PredefinedChartName == "Productivity By Employee")
				{
					// These four labor chart names share a single view type.
					oView.PredefinedChart = (LaborChartView)JsonConvert.DeserializeObject<LaborChartView>((string)oModel.PredefinedChart);
				}
				else if (oView.PredefinedChartName == "Standard Productivity By Employee")
				{
					oView.PredefinedChart = (EmployeeProductivityChartView)JsonConvert.DeserializeObject<EmployeeProductivityChartView>((string)oModel.PredefinedChart);
				}
				else if (oView.PredefinedChartName == "Service Performance Analysis")
				{
					oView.PredefinedChart = (ServicePerformanceAnalysisChartView)JsonConvert.DeserializeObject<ServicePerformanceAnalysisChartView>((string)oModel.PredefinedChart);
				}
				else if (oView.PredefinedChartName == "PM Hour Loading")
				{
					oView.PredefinedChart = (PMHourLoadingChartView)JsonConvert.DeserializeObject<PMHourLoadingChartView>((string)oModel.PredefinedChart);
				}
				else if (oView.PredefinedChartName == "Budget")
				{
					oView.PredefinedChart = (BudgetChartView)JsonConvert.DeserializeObject<BudgetChartView>((string)oModel.PredefinedChart);
				}
				else if (oView.PredefinedChartName == "Income Statement")
				{
					oView.PredefinedChart = (IncomeStatementChartView)JsonConvert.DeserializeObject<IncomeStatementChartView>((string)oModel.PredefinedChart);
				}
				else if (oView.PredefinedChartName == "PO Actual Vs Budget")
				{
					oView.PredefinedChart = (POActualVsBudgetChartView)JsonConvert.DeserializeObject<POActualVsBudgetChartView>((string)oModel.PredefinedChart);
				}
				else if (oView.PredefinedChartName == "Unacknowledged Work Orders" || oView.PredefinedChartName == "Reassignment Queue")
				{
					oView.PredefinedChart = (DispatchCenterChartView)JsonConvert.DeserializeObject<DispatchCenterChartView>((string)oModel.PredefinedChart);
				}
				else if (oView.PredefinedChartName == "Dispatch Status")
				{
					oView.PredefinedChart = (DispatchStatusChartView)JsonConvert.DeserializeObject<DispatchStatusChartView>((string)oModel.PredefinedChart);
				}
				else if (oView.PredefinedChartName == "Contract Main")
				{
					oView.PredefinedChart = (ContractMainChartView)JsonConvert.DeserializeObject<ContractMainChartView>((string)oModel.PredefinedChart);
				}
				else if (oView.PredefinedChartName == "Contract Cost Vs Budget")
				{
					oView.PredefinedChart = (ContractCostVsBudgetChartView)JsonConvert.DeserializeObject<ContractCostVsBudgetChartView>((string)oModel.PredefinedChart);
				}
				else if (oView.PredefinedChartName == "SYTETO Contracts")
				{
					oView.PredefinedChart = (SYTETOContractsChartView)JsonConvert.DeserializeObject<SYTETOContractsChartView>((string)oModel.PredefinedChart);
				}
				else
				{
					// Any name not listed here throws, so a new predefined chart needs its own
					// branch.
					throw new Exception(string.Format("View is undefined for chart '{0}'", oView.PredefinedChartName));
				}
			}
			#endregion

			return oView;
		}
		public DashboardView LoadDashboard(DashboardModel oModel)
		{
			// Builds a bare view with only the ID and name, always editable; no pages are loaded.
			DashboardView oView = new DashboardView();

			oView.ID          = oModel.ID;
			oView.Name        = oModel.Name;
			oView.CanEdit     = true;

			return oView;
		}
		public PageView LoadPage(PageModel oModel)
		{
			// Copies the page fields plus the per-user settings (edit rights, owner, order, lock)
			// from UserPage, which must not be null. The caller adds the charts.
			PageView oView = new PageView();

			oView.ID              = oModel.ID;
			oView.Name            = oModel.Name;
			oView.Background1     = oModel.Background1;
			oView.Background2     = oModel.Background2;
			oView.IsBackgroundTwoTone = oModel.IsBackgroundTwoTone;
			oView.CanEdit         = oModel.UserPage.CanEdit;
			oView.Owner           = oModel.UserPage.Owner;
			oView.SetOrder        ( oModel.UserPage.Order );
			oView.IsLocked        = oModel.UserPage.IsLocked;

			return oView;
		}

		public string CreateMacroMessage( Guid oChartID )
		{
			// Searches every dashboard, page and chart for the ID. The break leaves only the chart
			// loop, so the search goes on through later pages. If the ID is not found, all three
			// names stay empty.
			string sDashboardName = string.Empty;
			string sPageName = string.Empty;
			string sChartName = string.Empty;

			foreach ( DashboardView oDV in m_oUserView.GetDashboards() )
			{
				foreach ( PageView oPV in oDV.GetPages() )
				{
					foreach ( ChartView oCV in oPV.GetCharts() )
					{
						if ( oCV.ID == oChartID )
						{
							sDashboardName = oDV.Name;
							sPageName = oPV.Name;
							sChartName = oCV.Title;
							break;
						}
					}
				}
			}

			// The result is a heading, a blank line, then one line each for the dashboard, page
			// and chart names.
			return string.Format("Error processing Macro \r\n\r\nDashboard: {0}\r\nPage: {1}\r\nChart: {2}", sDashboardName, sPageName, sChartName);
		}

		// Provides an entry point back into this class
		public void Reload()
		{
			// Reload the environment
			LoadEnvironment();
		}

		// Navigation Events
		private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (Tabs != null)
			{
				// Don't execute graphs if the tab was just removed during initialization, or while
				// a tab being moved or closed leaves none selected
				if (m_bIsLoadingEnvironment == false && Tabs.SelectedItem != null)
				{
					// Display content from charts on the screen
					NORVATEC.AIMS.DigitalDashboard.Controls.CloseableTabItem oTab      = Tabs.SelectedItem as NORVATEC.AIMS.DigitalDashboard.Controls.CloseableTabItem;
					// Refreshing on selection means each tab loads its data when it is shown.
					// During PDF capture the refresh is skipped.
					NORVATEC.AIMS.DigitalDashboard.Controls.Page oPage = (oTab.Content as NORVATEC.AIMS.DigitalDashboard.Controls.Page);

					if (!m_bIsTakingScreenshots)
					{
						oPage.RefreshCharts();
					}
				}
			}

			// Reset the slideshow timer
			if (m_oSlideshowTimer != null)
			{
				// OnSlideshowTimerTick stops the timer before moving to the next tab. The
				// selection change this causes starts the timer again here, so the next step waits
				// a full interval.
				m_oSlideshowTimer.Start();
			}
		}
		private void OnClosedTab(object sender, RoutedEventArgs e)
		{
			// Records the page ID in App.DeletedPages so the next save deletes it on the server.
			// When the last tab is closed, a blank page is added first so the strip never becomes
			// empty. Otherwise the selection moves one tab left of the selected index: with tab 3
			// selected it becomes 2, and with tab 0 selected it stays 0.
			CloseableTabItem oTabItem = sender as CloseableTabItem;
			NORVATEC.AIMS.DigitalDashboard.Controls.Page oPage = (oTabItem.Content as NORVATEC.AIMS.DigitalDashboard.Controls.Page);

			// Indicate we deleted a page, so the next save can delete it on the server
			App.DeletedPages.Add(oPage.View.ID);

			// Set index of new tab
			int iIndex = 0;

			// Check if this is the last tab
			if ( this.Tabs.Items.Count == 1 )
			{
				// Yes, this was the last tab. Create a new one for UX
				CreateNewTab();
			}
			else
			{
				// No, this wasn't the last tab, set the index to the left of this one

				// If no left tab, use first tab
				if ( ! ( Tabs.SelectedIndex - 1 < 0 ) )
					iIndex = Tabs.SelectedIndex - 1;
			}

			// Select the new tab before this one is removed, then remove it
			Tabs.SelectedIndex = iIndex;
			Tabs.Items.Remove(oTabItem);

			// Save the change to the page
			m_oUserView.GetCurrentDashboard().RemovePage(oPage.View);
			// The page is removed from the dashboard model as well as the strip because
			// NeedsToBeSaved builds its payload from the model, not from the tabs.
			NeedsToBeSaved();
		}
		private void OnClickedLeftTab(object sender, EventArgs e)
		{
			// Moves the clicked tab one place left by removing and re-inserting it. At index 0
			// nothing moves and nothing is saved. The save then sets every page's order from the
			// new tab positions.
			m_bIsReordering = true;
			CloseableTabItem oItem = sender as CloseableTabItem;
			int         iIndex = Tabs.Items.IndexOf(oItem);
			if (iIndex > 0)
			{
				iIndex--;
				Tabs.Items.Remove(oItem);
				Tabs.Items.Insert(iIndex, oItem);

				NeedsToBeSaved();
			}
			m_bIsReordering = false;
		}
		private void OnClickedRightTab(object sender, EventArgs e)
		{
			m_bIsReordering = true;
			CloseableTabItem oItem = sender as CloseableTabItem;
			int         iIndex = Tabs.Items.IndexOf(oItem);
			// Moves the tab one place right unless it is already last; with four tabs, the tab at
			// index 3 stays put.
			if (iIndex + 1 < Tabs.Items.Count)
			{
				iIndex++;
				Tabs.Items.Remove(oItem);
				Tabs.Items.Insert(iIndex, oItem);

				NeedsToBeSaved();
			}
			m_bIsReordering = false;
		}
		private void OnDraggingTab( object sender, EventArgs e )
		{
			// Starting a drag disables every close button until OnMouseLeftButtonUpTabs restores
			// them, so releasing the mouse over an X cannot close a tab.
			m_oTabItemBeingDragged    = sender as CloseableTabItem;

			// Disable the X buttons on any tabs to prevent tabs from being deleted while dragging
			foreach (CloseableTabItem oItem in Tabs.Items)
			{
				(oItem.Header as CloseableHeader).Close.IsHitTestVisible = false;
			}
		}
		private void OnMouseMoveTabs( object sender, System.Windows.Input.MouseEventArgs e )
		{
			if ( m_oTabItemBeingDragged != null )
			{
				m_bIsDraggingTab = true;

				// The ghost tab follows the pointer, 10 pixels right of it and 10 pixels below.
				Point pt = e.GetPosition(sender as UIElement);
				GhostTab.Opacity = 1.0;
				GhostTab.SetValue(Canvas.LeftProperty, pt.X + 10);
				GhostTab.SetValue(Canvas.TopProperty, pt.Y + 10);

				// Hot points are the possible drop slots: one 7 pixels left of each tab header,
				// carrying that tab's index, plus one 7 pixels right of the last tab, carrying
				// index Count. Positions are in root-visual coordinates, and Y is set to zero
				// because only X is compared.
				List<TabHotPoint> aHotPoints = new List<TabHotPoint>();
				for (int i = 0; i < Tabs.Items.Count(); i++)
				{
					CloseableTabItem oItem    = Tabs.Items[i] as CloseableTabItem;
					int         iIndex   = Tabs.Items.IndexOf(m_oTabItemBeingDragged);
					CloseableHeader oHeader  = oItem.Header as CloseableHeader;

					// If a header's transform throws, that tab simply adds no hot point.
					try
					{
						// Left side of tab
						GeneralTransform gt     = oHeader.TransformToVisual(Application.Current.RootVisual);
						Point            offset = gt.Transform(new Point(0, 0));
						offset.X -= 7;
						offset.Y = 0;
						TabHotPoint hp = new TabHotPoint();
						hp.Index = i;
						hp.Point = offset;
						aHotPoints.Add(hp);

						// Right side of tab
						if (i == Tabs.Items.Count() - 1)
						{
							gt = oHeader.TransformToVisual(Application.Current.RootVisual);
							offset = gt.Transform(new Point(0, 0));
							offset.X += (oHeader as FrameworkElement).ActualWidth + 7;
							offset.Y = 0;
							hp = new TabHotPoint();
							hp.Index = i + 1;
							hp.Point = offset;
							aHotPoints.Add(hp);
						}
					}
					catch (Exception)
					{
						// NOP
					}
				}

				// Find the closest hot point
				double       dDelta = Int32.MaxValue;
				// The nearest slot is chosen by horizontal distance only. Starting from
				// Int32.MaxValue means the first hot point always replaces the default. With no
				// hot points at all, the default keeps index 0.
				Point        ptZero = new Point(Int32.MaxValue, Int32.MaxValue);
				TabHotPoint hpNear = new TabHotPoint() { Point = ptZero };
				foreach ( TabHotPoint hp in aHotPoints )
				{
					double dTemp = hp.Point.X - pt.X;
					if ( dTemp < 0 ) { dTemp = -dTemp; }
					if ( dTemp < dDelta )
					{
						dDelta = dTemp;
						hpNear = hp;
					}
				}

				// The line is removed and re-added on each move, so only one marker exists. Its
				// high Z index keeps it on top, and because it ignores hit tests it never catches
				// the drag's mouse events.
				if ( GhostCanvas.Children.Contains( m_oHotLine.Line ) ) GhostCanvas.Children.Remove( m_oHotLine.Line );
				m_oHotLine.Index = hpNear.Index;
				m_oHotLine.Line.X1 = hpNear.Point.X;
				m_oHotLine.Line.Y1 = 0;
				m_oHotLine.Line.X2 = m_oHotLine.Line.X1;
				m_oHotLine.Line.Y2 = 40;
				m_oHotLine.Line.Stroke = new SolidColorBrush(Colors.Red);
				m_oHotLine.Line.StrokeThickness = 2;
				m_oHotLine.Line.SetValue(Canvas.ZIndexProperty, 999);
				m_oHotLine.Line.IsHitTestVisible = false;

				GhostCanvas.Children.Add( m_oHotLine.Line );
			}
		}
		private void OnMouseLeftButtonDownTabs( object sender, System.Windows.Input.MouseButtonEventArgs e )
		{
		}
		private void OnMouseLeftButtonUpTabs( object sender, System.Windows.Input.MouseButtonEventArgs e )
		{
			// Reorders only after a real drag. A slot index means "before this tab", so a move to
			// the right subtracts one because removing the tab shifts the later tabs left.
			// Example: tab 1 dropped at slot 3 gives new index 2, and after removal, inserting at
			// 2 puts it just before the old tab 3.
			if ( m_bIsDraggingTab )
			{
				if ( m_oTabItemBeingDragged != null )
				{
					if ( GhostCanvas.Children.Contains( m_oHotLine.Line ) ) GhostCanvas.Children.Remove( m_oHotLine.Line );

					m_bIsReordering = true;
					int iOldIndex = Tabs.Items.IndexOf(m_oTabItemBeingDragged);
					int iNewIndex = m_oHotLine.Index;
					if ( iOldIndex != iNewIndex )
					{
						if (iNewIndex > iOldIndex)
						{
							iNewIndex--;
						}

						// With a single tab there is nothing to reorder.
						if (Tabs.Items.Count > 1)
						{
						    Tabs.Items.Remove(m_oTabItemBeingDragged);
						    Tabs.Items.Insert(iNewIndex, m_oTabItemBeingDragged);
						    NeedsToBeSaved();
						}
						m_bIsReordering = false;
					}
				}
			}

			// Restore X (close) buttons on tabs
			foreach (CloseableTabItem oItem in Tabs.Items)
			{
				(oItem.Header as CloseableHeader).Close.IsHitTestVisible = true;
			}

			// Reset tab drag operation params
			m_oTabItemBeingDragged = null;
			// The drag state is cleared on every mouse up, whether or not a drag happened.
			m_bIsDraggingTab       = false;
			GhostTab.Opacity = 0.0;
		}
		private void OnChangedTitleTab(object sender, EventArgs e)
		{
			// A title change also cancels any pending drag before the new title is saved.
			m_oTabItemBeingDragged = null;
			m_bIsDraggingTab = false;
			GhostTab.Opacity = 0.0;

			// Indicate the layout has changed and needs to be saved
			NeedsToBeSaved();
		}

		// PaletteEditor Events
		private void OnClosingPaletteEditor(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// On OK, copies the twelve colours of each edited palette into the App.Palettes entry
			// with the same name. It then reloads the chart editor's palette list, sets every
			// chart's palette again across all dashboards, and saves. On cancel, App.Palettes is
			// rebuilt from the user view so edits are dropped. Closing without a result does
			// nothing.
			PaletteEditor oEditor = sender as PaletteEditor;
			if (oEditor.DialogResult.HasValue)
			{
				if (oEditor.DialogResult.Value == true)
				{
					// SingleOrDefault throws if two palettes share a name, so palette names must
					// be unique. A palette with no match is skipped.
					foreach (ComponentArt.Silverlight.DataVisualization.Palette oPalette in m_oPaletteEditor.Palette.Palettes)
					{
						// Lookup the item
						PaletteView oItem = (from row in App.Palettes where row.Name == oPalette.PaletteName select row).SingleOrDefault();

						// Update values
						if (oItem != null)
						{
							// Each palette must hold at least 12 entries in ChartingDataPoints12.
							// Colours are stored in their string form.
							oItem.Color1 = oPalette.ChartingDataPoints12[0].ToString();
							oItem.Color2 = oPalette.ChartingDataPoints12[1].ToString();
							oItem.Color3 = oPalette.ChartingDataPoints12[2].ToString();
							oItem.Color4 = oPalette.ChartingDataPoints12[3].ToString();
							oItem.Color5 = oPalette.ChartingDataPoints12[4].ToString();
							oItem.Color6 = oPalette.ChartingDataPoints12[5].ToString();
							oItem.Color7 = oPalette.ChartingDataPoints12[6].ToString();
							oItem.Color8 = oPalette.ChartingDataPoints12[7].ToString();
							oItem.Color9 = oPalette.ChartingDataPoints12[8].ToString();
							oItem.Color10 = oPalette.ChartingDataPoints12[9].ToString();
							oItem.Color11 = oPalette.ChartingDataPoints12[10].ToString();
							oItem.Color12 = oPalette.ChartingDataPoints12[11].ToString();
						}
					}
					// Read through the ChartEditor property, which is null until GetGlobals has
					// succeeded.
					this.ChartEditor.Palette.LoadPalettes();

					#region update any charts using the palettes
					// Update all affected palettes
					foreach (DashboardView oDV in m_oUserView.GetDashboards())
					{
						foreach (PageView oPV in oDV.GetPages())
						{
							foreach (ChartView oCV in oPV.GetCharts())
							{
								// Do a search/replace
								string sPaletteName = oCV.Palette;
								// Each chart's palette name is cleared and then set to the
								// PaletteName of the palette that App.GetPalette returns for the
								// old name.
								oCV.Palette = string.Empty;
								ComponentArt.Silverlight.DataVisualization.Palette oPalette = App.GetPalette(sPaletteName);
								oCV.Palette = oPalette.PaletteName;
							}
						}
					}
					#endregion

					// Save the change
					NeedsToBeSaved();
				}
				else
				{
					// Reload the palettes
					App.Palettes.Clear();
					// The user view holds the palettes as last loaded or saved, because
					// NeedsToBeSaved copies App.Palettes into it only when saving. That makes it
					// the source for undoing a cancelled edit.
					foreach (PaletteView oPalette2 in m_oUserView.Properties.Palettes)
					{
						PaletteView oPalette = oPalette2;
						App.Palettes.Add(oPalette);
					}
				}
			}
		}

		// ApplicationEditor Events
		private void OnPropertyChangedDashboard( object sender, PropertyChangedEventArgs e )
		{
			// Attached to every DashboardView created in this class. A rename rebuilds the
			// dashboard list, resetting ItemsSource to null first so the list reads it again. The
			// header always shows the current dashboard's name, even when another dashboard raised
			// the event. A lock change triggers a save.
			if ( e.PropertyName == "Name" )
			{
				this.Dashboards.ItemsSource = null;
				this.Dashboards.ItemsSource = m_oUserView.CreateDashboardList();
			}

			DashboardName.Content = m_oUserView.GetCurrentDashboard().Name;

			if ( e.PropertyName == "IsLocked" )
			{
				App.GetMainPage().Save();
			}
		}

		// CloseableTabItem Handlers
		private void OnDuplicatedPage( object sender, EventArgs e )
		{
			// The page that raised Duplicated is the sender and the source of the copy.
			NORVATEC.AIMS.DigitalDashboard.Controls.Page oPage = sender as NORVATEC.AIMS.DigitalDashboard.Controls.Page;
			DuplicatePage(oPage);
		}

		// Export/Save Screenshot Support
		private void OnScreenshotTimerTick(object sender, EventArgs e)
		{
			// The screenshot timer ticks all the time; only during a capture does a tick queue the
			// next capture step.
			if (m_bIsTakingScreenshots)
			{
				System.Windows.Threading.SmartDispatcher.BeginInvoke(() => TransitionPageForScreenshot());
			}
		}
		#endregion

		#region Private Methods
		private void FinishSaveUI()
		{
			// Turns the status light green with a "Saved" tooltip. In debug mode the tooltip also
			// lists the number of dashboards, pages and charts, the payload size, and the time
			// since m_oDateTimeBeginSave.
			string sDebug = string.Empty;
			if (App.IsDebug)
			{
				TimeSpan oTimeDelta = DateTime.Now.Subtract(m_oDateTimeBeginSave);

				int iDashboards = m_oUserView.GetDashboards().Count();
				int iPages      = m_oUserView.GetDashboards().Sum(row => row.GetPages().Count());
				int iCharts     = m_oUserView.GetDashboards().Sum(row => row.GetPages().Sum(row2 => row2.GetCharts().Count()));

				string sDashboards = string.Empty;
				if (iDashboards == 1)
				{
					sDashboards = string.Format("{0} dashboard", iDashboards);
				}
				else
				{
					sDashboards = string.Format("{0} dashboards", iDashboards);
				}

				string sPages = string.Empty;
				if (iPages == 1)
				{
					sPages = string.Format("{0} page", iPages);
				}
				else
				{
					sPages = string.Format("{0} pages", iPages);
				}

				string sCharts = string.Empty;
				if (iCharts == 1)
				{
					sCharts = string.Format("{0} chart", iCharts);
				}
				else
				{
					sCharts = string.Format("{0} charts", iCharts);
				}

				string sBytes = string.Empty;
				// Sizes use integer division and strict comparisons: 3,500,000 bytes shows as
				// "3MB", 2,048 as "2Kb", and exactly 1,024 stays "1024 bytes".
				if (m_iBytes > 1024 * 1024)
				{
					sBytes = string.Format("{0}MB", m_iBytes / (1024 * 1024));
				}
				else if (m_iBytes > 1024)
				{
					sBytes = string.Format("{0}Kb", m_iBytes / 1024);
				}
				else
				{
					sBytes = string.Format("{0} bytes", m_iBytes);
				}

				string sTime = string.Empty;
				// The "0" format rounds: 90 seconds is 1.5 minutes and shows as "2m", 45 seconds
				// shows as "45s", and anything up to one second is shown in milliseconds.
				if (oTimeDelta.TotalMinutes > 1)
				{
					sTime = string.Format("{0:0}m", oTimeDelta.TotalMinutes);
				}
				else if (oTimeDelta.TotalSeconds > 1)
				{
					sTime = string.Format("{0:0}s", oTimeDelta.TotalSeconds);
				}
				else
				{
					sTime = string.Format("{0:0}ms", oTimeDelta.TotalMilliseconds);
				}

				sDebug = "Debug Information (Debug Mode Only):" + Environment.NewLine + "{0}, {1}, {2} totalling {3} saved in {4}";
				sDebug = string.Format(sDebug, new object[] { sDashboards, sPages, sCharts, sBytes, sTime });
			}

			// Update the icon again
			StatusLight.Style = Application.Current.Resources["StatusLightGreen"] as Style;
			ToolTip oPrev = new ToolTip();
			oPrev.Content = "Saved";
			if (App.IsDebug)
			{
				oPrev.Content = oPrev.Content + Environment.NewLine + Environment.NewLine + sDebug;
			}
			System.Windows.Controls.ToolTipService.SetToolTip(StatusLight, oPrev);
		}
		/// <summary>
		/// One slideshow step. It moves to the next tab; after the last tab it goes back to the
		/// first, switching first to the next dashboard (wrapping to the first) when dashboard
		/// slideshow is on. Example: with dashboards A, B and C and C current, the step after C's
		/// last tab loads A and selects its first tab.
		/// </summary>
		private void TransitionPage()
		{
			if (Tabs.SelectedIndex < Tabs.Items.Count - 1)
			{
				Tabs.SelectedIndex = Tabs.SelectedIndex + 1;
				return;
			}
			else
			{
				// Collect order by dashboard order to iterate in the right order
				if (m_oUserView.IsSlideshowDashboards)
				{
					List<DashboardView> aDashboards = m_oUserView.GetDashboards();
					for (int i = 0; i < aDashboards.Count; i++ )
					{
						DashboardView oView = aDashboards[i];
						if (oView.ID == m_oUserView.GetCurrentDashboard().ID)
						{
							// Determine the next dashboard
							if ( aDashboards.Count > i + 1 )
							{
								oView = aDashboards[i + 1];
							}
							else
							{ oView = aDashboards[0]; }

							// Do loading the dashboard
							LoadDashboard( oView.ID );

							break;
						}
					}
				}

				// Restart the slideshow
				Tabs.SelectedIndex = 0;
			}
		}
		/// <summary>
		/// Renders LayoutRoot at its current size and 96 DPI, then copies it pixel by pixel into an
		/// EditableImage, which can produce the PNG stream.
		/// </summary>
		private EditableImage TakeScreenshot()
		{
			// Create screenshot optimized for quality
			RenderTargetBitmap oRendered = new RenderTargetBitmap((int)LayoutRoot.ActualWidth, (int)LayoutRoot.ActualHeight, 96, 96, PixelFormats.Pbgra32);
			oRendered.Render(LayoutRoot);
			WriteableBitmap oBitmap = new WriteableBitmap(oRendered);
			EditableImage oImg = new EditableImage(oBitmap.PixelWidth, oBitmap.PixelHeight);
			for (int y = 0; y < oBitmap.PixelHeight; y++)
			{
				for (int x = 0; x < oBitmap.PixelWidth; x++)
				{
					// http://msdn.microsoft.com/en-us/library/system.windows.media.imaging.writeablebitmap.pixels.aspx
					int i = oBitmap.Pixels[oBitmap.PixelWidth * y + x];
					oImg.SetPixel(x, y, (byte)((i >> 16) & 0xff), (byte)((i >> 8) & 0xff), (byte)(i & 0xff), (byte)(i >> 24));
				}
			}

			return oImg;
		}
		/// <summary>
		/// One capture step, run by the screenshot timer. It captures the selected tab and moves to
		/// the next one. After the last tab it stops capturing, restores input, goes back to the
		/// first tab and writes one PDF page per screenshot. The one-second timer interval is how
		/// long each tab has to draw before its capture.
		/// </summary>
		private void TransitionPageForScreenshot()
		{
			if (Tabs.SelectedIndex < Tabs.Items.Count - 1)
			{
				// Take Screenshot
				m_oScreenshots.Add( TakeScreenshot() );

				// Move on
				Tabs.SelectedIndex = Tabs.SelectedIndex + 1;
			}
			else
			{
				// Take Screenshot
				m_oScreenshots.Add( TakeScreenshot() );

				// Disable the auto tick timer
				m_bIsTakingScreenshots = false;
				this.IsHitTestVisible  = true;
				m_oScreenshotsTimer.Interval = TimeSpan.Zero;

				// Reset slideshow
				Tabs.SelectedIndex = 0;

				// Write to the PDF
				foreach( EditableImage oScreenshot in m_oScreenshots )
				{
					PdfPage oPage = m_oPdfDocument.AddPage();
					SaveScreenshotToPDF( oScreenshot, oPage );
				}

				// The file chosen in the PDF dialog is opened only here, after every page has been
				// added.
				m_oPdfDocument.Save( m_oSaveFilePdfDialog.OpenFile(), true );
			}
		}
		/// <summary>
		/// Fits one screenshot onto one PDF page, based on m_sPDFFormat and the image's shape. For
		/// Landscape it moves the origin to the page's right edge and turns the drawing by 90
		/// degrees, so the image runs along the page's height. That is why page height serves as
		/// the width in the landscape branch.
		/// </summary>
		private void SaveScreenshotToPDF(EditableImage oEditableImage, PdfPage oPdfPage)
		{
			// Convert Image
			XImage oImage = XImage.FromStream( oEditableImage.GetStream() );

			XRect oDestRect = new XRect();
			if ( m_sPDFFormat == "Portrait" )
			{
				if ( oEditableImage.Width > oEditableImage.Height )
				{
					// Landscape image
					double dRatio = (double)oEditableImage.Height / (double)oEditableImage.Width;
					// Example, Portrait: a 1200x800 image on a 600x800 page has a ratio of 0.667
					// and fills a rectangle 600 wide and 533 high at the top left.
					oDestRect = new XRect(0, 0, (double)oPdfPage.Width, ((double)oPdfPage.Height * dRatio) );
				}
				else
				{
					// Portrait image
					double dRatio = (double)oEditableImage.Height / (double)oEditableImage.Width;
					oDestRect = new XRect(0, 0, ((double)oPdfPage.Width * dRatio), (double)oPdfPage.Height);
				}
			}
			else if ( m_sPDFFormat == "Landscape" )
			{
				if ( oEditableImage.Width > oEditableImage.Height )
				{
					// Landscape image
					double dRatio = (double)oEditableImage.Height / (double)oEditableImage.Width;
					// Example, Landscape: a 1200x800 image on a 600x800 page gets a rectangle 800
					// wide (the page height) and 400 high (600 times 0.667), before rotation.
					oDestRect = new XRect(0, 0, (double)oPdfPage.Height, ((double)oPdfPage.Width * dRatio) );
				}
				else
				{
					// Portrait image
					double dRatio = (double)oEditableImage.Height / (double)oEditableImage.Width;
					oDestRect = new XRect(0, 0, ((double)oPdfPage.Height * dRatio), (double)oPdfPage.Width );
				}
			}

			XRect oSrcRect = new XRect(0, 0, (double)oEditableImage.Width, (double)oEditableImage.Height );

			// Create blank page and gfx
			XGraphics oGfx = XGraphics.FromPdfPage( oPdfPage );		
			if ( m_sPDFFormat == "Landscape" )
			{	
				// Both transforms apply only to this page's graphics and only when the format is
				// Landscape.
				oGfx.TranslateTransform( (double)oPdfPage.Width, 0 );
				oGfx.RotateAtTransform( 90, new XPoint(0, 0) );
			}

			// Image
			oGfx.DrawImage( oImage, oDestRect, oSrcRect, XGraphicsUnit.Point );
		}
		#endregion

		#region Window Handlers
		// Window handler when closing the login
		private void OnClosingLogin( object sender, CancelEventArgs e )
		{
			// Only OK starts a session, using the typed user name and the facility's selected
			// value as a string.
			if ( m_oLogin.DialogResult.HasValue )
			{
				if ( m_oLogin.DialogResult.Value == true )
				{
					Login( m_oLogin.Username.Text, this.m_oLogin.Facility.SelectedValue as string );
				}
			}
		}

		// Window handler when closing the application editor
		private void OnClosingApplicationEditor( object sender, CancelEventArgs e )
		{
			// On OK, copies the edited settings back into m_oUserView, gives each dashboard its
			// position in the editor's ordered list, rebuilds the dashboard list, updates the
			// slideshow interval and saves.
			if ( m_oApplicationEditor.DialogResult.HasValue )
			{
				if ( m_oApplicationEditor.DialogResult.Value == true )
				{
					// Update data in the list
					m_oUserView.DefaultDashboardID     = m_oApplicationEditor.View.DefaultDashboardID;
					m_oUserView.DefaultPageID          = m_oApplicationEditor.View.DefaultPageID;
					m_oUserView.IsShowingVersion       = m_oApplicationEditor.View.IsShowingVersion;
					m_oUserView.IsShowingTitle         = m_oApplicationEditor.View.IsShowingTitle;
					m_oUserView.IsSlideshow            = m_oApplicationEditor.View.IsSlideshow;
					m_oUserView.IsSlideshowDashboards  = m_oApplicationEditor.View.IsSlideshowDashboards;
					m_oUserView.SlideshowFrequency     = m_oApplicationEditor.View.SlideshowFrequency;

					// Update Dashboard Order
					for (int i = 0; i < m_oApplicationEditor.GetOrderedDashboards().Count; i++)
					{
						// Dashboards are matched by ID, and one missing from m_oUserView is
						// skipped. If the editor lists C, A, B, they get orders 0, 1 and 2.
						DashboardView oDV = m_oApplicationEditor.GetOrderedDashboards()[i];
						foreach (DashboardView oDVTemp in m_oUserView.GetDashboards())
						{
							if (oDVTemp.ID == oDV.ID)
							{
								oDVTemp.SetOrder(i);
								break;
							}
						}
					}

					// Update the list
					this.Dashboards.ItemsSource = null;
					// The slideshow timer is used without a null check, so this needs
					// LoadEnvironmentCompleted to have run. SlideshowFrequency is in seconds, so
					// 30 gives a 30-second interval.
					this.Dashboards.ItemsSource = m_oUserView.CreateDashboardList();

					// Update the global setting
					m_oSlideshowTimer.Interval  = new TimeSpan(0, 0, m_oUserView.SlideshowFrequency);

					// Save the data
					NeedsToBeSaved();
				}
			}
		}

		// Window handler when closing the dashboard editor
		private void OnClosingDashboardEditor( object sender, CancelEventArgs e )
		{
			// The editor works on a copy made when the menu item opened it, so only the name is
			// written back, and only on OK.
			if ( m_oDashboardEditor.DialogResult.HasValue )
			{
				if ( m_oDashboardEditor.DialogResult.Value == true )
				{
					m_oUserView.GetCurrentDashboard().Name = m_oDashboardEditor.View.Name;

					// Save the data
					NeedsToBeSaved();
				}
			}
		}

		// Window handler when closing the user selector
		private void OnClosingSelectUser( object sender, CancelEventArgs e )
		{
			// Sends ShareDashboard or CopyDashboard for the current dashboard and the chosen user,
			// depending on the Mode the menu item set. The reply handlers read the same selection
			// to name the user in their messages.
			if ( m_oSelectUser.DialogResult.HasValue )
			{
				if ( m_oSelectUser.DialogResult.Value == true )
				{
					// A Mode other than "Share" or "Copy" sends nothing.
					CodeItem oUser = m_oSelectUser.Users.SelectedValue as CodeItem;

					if ( m_oSelectUser.Mode == "Share" )
					{
						Dictionary<string, object> oData = new Dictionary<string, object>();
						oData.Add("ID", m_oUserView.GetCurrentDashboard().ID);
						oData.Add("Name", oUser.Name);
						
						m_oClient.Process("ShareDashboard", oData, null, null);
					}
					else if ( m_oSelectUser.Mode == "Copy" )
					{
						Dictionary<string, object> oData = new Dictionary<string, object>();
						oData.Add("ID", m_oUserView.GetCurrentDashboard().ID);
						oData.Add("Name", oUser.Name);

						m_oClient.Process("CopyDashboard", oData, null, null);
					}
				}
			}
		}
		#endregion

		#region Helper Methods
		/// <summary>
		/// Reads a named value from the application-wide resources as text, or returns an empty
		/// string when it is absent. It is used for Username, Facility and IsViewOnly.
		/// </summary>
		private string GetParameter(string sParameter)
		{
			if (Application.Current.Resources[sParameter] != null)
			{
				return Application.Current.Resources[sParameter].ToString();
			}
			else
			{
				return string.Empty;
			}
		}
		/// <summary>
		/// Adds a blank page tab at the end, wired to the same handlers as loaded tabs, then adds
		/// its view to the current dashboard and saves. Unlike DuplicatePage and page import, it
		/// appends instead of inserting before the last tab.
		/// </summary>
		private void CreateNewTab()
		{
			NORVATEC.AIMS.DigitalDashboard.Controls.Page oPage = new NORVATEC.AIMS.DigitalDashboard.Controls.Page();
			oPage.Duplicated += new System.EventHandler(this.OnDuplicatedPage);
			oPage.Exported += new ExportedEventHandler( this.OnExportedPage );
			oPage.View.CanEdit = m_oUserView.GetCurrentDashboard().CanEdit;

			CloseableTabItem oTabItem    = new CloseableTabItem();
			oTabItem.DataContext = oPage.View;
			oTabItem.CanEdit     = m_oUserView.GetCurrentDashboard().CanEdit;
			oTabItem.Content     = oPage;
			oTabItem.Closed        += new RoutedEventHandler(this.OnClosedTab);
			oTabItem.ClickedLeft   += new EventHandler(this.OnClickedLeftTab);
			oTabItem.ClickedRight  += new EventHandler(this.OnClickedRightTab);
			oTabItem.Dragging      += new EventHandler(this.OnDraggingTab);
			oTabItem.ChangedTitle  += new EventHandler(this.OnChangedTitleTab);
			Tabs.Items.Add(oTabItem);

			// Add the page to the collection for saving
			m_oUserView.GetCurrentDashboard().AddPage( oPage.View );

			// Indicate the layout has changed and needs to be saved
			NeedsToBeSaved();
		}
		/// <summary>
		/// Only the page ID is sent; the reply writes the bytes into the file chosen in
		/// ExportDialog.
		/// </summary>
		private void OnExportedPage( Guid oPageID )
		{
			Dictionary<string, object> oData = new Dictionary<string, object>();
			oData.Add("ID", oPageID);
			m_oClient.Process("ExportPage", oData, null, null);
		}
		/// <summary>
		/// Unlike page export, the current user name is sent together with the dashboard ID.
		/// </summary>
		private void OnExportedDashboard( Guid oDashboardID )
		{
			Dictionary<string, object> oData = new Dictionary<string, object>();
			oData.Add("User", App.CurrentUser);
			oData.Add("ID", oDashboardID);
			m_oClient.Process("ExportDashboard", oData, null, null);
		}
		/// <summary>
		/// Builds a new page from a PageView copy of the source page and inserts its tab before the
		/// last tab. It then starts loading the page's charts, adds the view to the current
		/// dashboard and saves.
		/// </summary>
		private void DuplicatePage( NORVATEC.AIMS.DigitalDashboard.Controls.Page oDuplicatePage )
		{
			NORVATEC.AIMS.DigitalDashboard.Controls.Page oPage = new NORVATEC.AIMS.DigitalDashboard.Controls.Page();
			oPage.View = new PageView( oDuplicatePage.View );
			oPage.Duplicated += new System.EventHandler(this.OnDuplicatedPage);
			oPage.Exported += new ExportedEventHandler( this.OnExportedPage );

			CloseableTabItem oTabItem    = new CloseableTabItem();
			// Unlike CreateNewTab, this does not set CanEdit on the new tab.
			oTabItem.DataContext = oPage.View;
			oTabItem.Content     = oPage;
			oTabItem.Closed        += new RoutedEventHandler(this.OnClosedTab);
			oTabItem.ClickedLeft   += new EventHandler(this.OnClickedLeftTab);
			oTabItem.ClickedRight  += new EventHandler(this.OnClickedRightTab);
			oTabItem.Dragging      += new EventHandler(this.OnDraggingTab);
			oTabItem.ChangedTitle  += new EventHandler(this.OnChangedTitleTab);

			// Place the new tab before the last element but first making sure there are elements in the tabs
			if (Tabs.Items.Count > 0)
			{ Tabs.Items.Insert(Tabs.Items.Count - 1, oTabItem); }
			else
			{ Tabs.Items.Add(oTabItem); }

			// Once added into UI start loading charts
			oPage.LoadCharts();

			// Add the page to the collection for saving
			m_oUserView.GetCurrentDashboard().AddPage(oPage.View);

			// Indicate the layout has changed and needs to be saved
			NeedsToBeSaved();
		}
		/// <summary>
		/// Converts the whole user view into a UserModel and sends it as one Save request, or
		/// queues a follow-up save if one is in flight. Every layout change in this class goes
		/// through here.
		/// </summary>
		private void NeedsToBeSaved()
		{
			// Page order is rewritten from the tab positions on every save, so a tab move only
			// needs to call this method. A tab without a DataContext keeps its old order.
			foreach ( CloseableTabItem oItem in Tabs.Items )
			{
				if ( oItem.DataContext != null )
				{
					(oItem.DataContext as PageView).SetOrder( Tabs.Items.IndexOf(oItem) );
				}
			}

			// The red light and "Saving..." stay until FinishSaveUI runs when the Save reply
			// arrives.
			StatusLight.Style = Application.Current.Resources["StatusLightRed"] as Style;
			ToolTip oPrev = new ToolTip();
			oPrev.Content = "Saving...";
			System.Windows.Controls.ToolTipService.SetToolTip(StatusLight, oPrev);

			m_oDateTimeBeginSave = DateTime.Now;

			// Update server palettes before save
			m_oUserView.Properties.RemoveAllPalettes();
			// The user view's palettes are replaced by App.Palettes, so the current palettes
			// become the saved ones.
			foreach (PaletteView oPalette in App.Palettes)
			{
				m_oUserView.Properties.AddPalette(oPalette);
			}

			List<DashboardView> aDashboards = m_oUserView.GetDashboards();
			// Only the fields set below reach the server; any view field not copied here is lost
			// on save.
			UserModel       oUser       = new UserModel();
			oUser.LogonName                 = App.CurrentUser;
			oUser.Properties                = new PropertiesModel();
			oUser.Properties.Palettes       = new ObservableCollection<PaletteModel>();
			oUser.Dashboards                = new ObservableCollection<DashboardModel>();
			oUser.DefaultDashboardID        = m_oUserView.DefaultDashboardID;
			oUser.DefaultPageID             = m_oUserView.DefaultPageID;
			oUser.SlideshowFrequency        = m_oUserView.SlideshowFrequency;
			oUser.SlideshowFrequencyText    = m_oUserView.SlideshowFrequencyText;
			oUser.IsSlideshow               = m_oUserView.IsSlideshow;
			oUser.IsSlideshowDashboards     = m_oUserView.IsSlideshowDashboards;
			oUser.IsShowingVersion          = m_oUserView.IsShowingVersion;
			oUser.IsShowingTitle            = m_oUserView.IsShowingTitle;

			// Palettes
			for  ( int iPalette = 0; iPalette < m_oUserView.Properties.Palettes.Count; iPalette++ )
			{
				PaletteView oPaletteView = m_oUserView.Properties.Palettes[iPalette];
				PaletteModel        oPaletteModel    = new PaletteModel();
				oPaletteModel.Name   = oPaletteView.Name;
				oPaletteModel.Color1 = oPaletteView.Color1;
				oPaletteModel.Color2 = oPaletteView.Color2;
				oPaletteModel.Color3 = oPaletteView.Color3;
				oPaletteModel.Color4 = oPaletteView.Color4;
				oPaletteModel.Color5 = oPaletteView.Color5;
				oPaletteModel.Color6 = oPaletteView.Color6;
				oPaletteModel.Color7 = oPaletteView.Color7;
				oPaletteModel.Color8 = oPaletteView.Color8;
				oPaletteModel.Color9 = oPaletteView.Color9;
				oPaletteModel.Color10 = oPaletteView.Color10;
				oPaletteModel.Color11 = oPaletteView.Color11;
				oPaletteModel.Color12 = oPaletteView.Color12;

				oUser.Properties.Palettes.Add(oPaletteModel);
			}
			// Dashboards, pages and charts are copied level by level; each chart goes through
			// SaveChart.
			for (int iDashboard = 0; iDashboard < aDashboards.Count; iDashboard++ )
			{
				// Dashboard
				DashboardView oDV = aDashboards[iDashboard];
				List<PageView> aPages = oDV.GetPages();
				DashboardModel oModel  = new DashboardModel();
				oModel.ID = oDV.ID;
				oModel.Name = oDV.Name;
				oModel.Pages = new ObservableCollection<PageModel>();
				oModel.UserDashboard = new UserDashboardModel();
				oModel.UserDashboard.CanEdit = oDV.CanEdit;
				oModel.UserDashboard.Order = oDV.GetOrder();

				for (int iPage = 0; iPage < aPages.Count; iPage++)
				{
					// Page
					PageView        oPV        = aPages[iPage];
					List<ChartView> aCharts    = oPV.GetCharts();
					PageModel       oPageModel = new PageModel();
					oPageModel.ID                 = oPV.ID;
					oPageModel.Name               = oPV.Name;
					oPageModel.Charts             = new ObservableCollection<ChartModel>();
					oPageModel.Background1        = oPV.Background1;
					oPageModel.Background2        = oPV.Background2;
					oPageModel.IsBackgroundTwoTone= oPV.IsBackgroundTwoTone;
					oPageModel.UserPage = new UserPageModel();
					oPageModel.UserPage.CanEdit = oPV.CanEdit;
					oPageModel.UserPage.Order = oPV.GetOrder();
					oPageModel.UserPage.IsLocked = oPV.IsLocked;

					// Charts
					foreach (ChartView oCV in aCharts)
					{
						ChartModel oChartModel = SaveChart(oCV);
						oPageModel.Charts.Add(oChartModel);
					}

					oModel.Pages.Add(oPageModel);
				}

				oUser.Dashboards.Add(oModel);
			}

			lock (App.DeletedCharts)
			{
				// Add the deleted charts list
				oUser.DeleteCharts = new ObservableCollection<Guid>();
				// The IDs are copied into the payload's own collection, so clearing the App list
				// afterwards does not empty what is sent.
				foreach (Guid oID in App.DeletedCharts)
				{
					Guid oIDTemp = oID;
					oUser.DeleteCharts.Add(oIDTemp);
				}
				// While a save is in flight this model is not sent, so the IDs of all three lists
				// wait for the next one
				if (m_bIsSaving == false)
					App.DeletedCharts.Clear();
			}

			lock (App.DeletedPages)
			{
				// Add the deleted pages list
				oUser.DeletePages = new ObservableCollection<Guid>();
				foreach (Guid oID in App.DeletedPages)
				{
					Guid oIDTemp = oID;
					oUser.DeletePages.Add(oIDTemp);
				}
				if (m_bIsSaving == false)
					App.DeletedPages.Clear();
			}

			lock (App.DeletedDashboards)
			{
				// Add the deleted dashboards list
				oUser.DeleteDashboards = new ObservableCollection<Guid>();
				foreach (Guid oID in App.DeletedDashboards)
				{
					Guid oIDTemp = oID;
					oUser.DeleteDashboards.Add(oIDTemp);
				}
				if (m_bIsSaving == false)
					App.DeletedDashboards.Clear();
			}

			// Serialize to measure the payload size
			var oSerializer = new System.Xml.Serialization.XmlSerializer(oUser.GetType());
			// The model is serialised to XML only to measure its size for the debug tooltip; the
			// request itself carries the model object.
			var oStream = new System.IO.MemoryStream();
			try
			{
				oSerializer.Serialize(oStream, oUser);
				m_iBytes = oStream.Length;
			}
			finally
			{
				if (oStream != null) oStream.Dispose();
			}

			// Send relevant data out to be saved on the server
			if ( m_bIsSaving == false )
			{
				// The flag is set before sending, so any change made before the reply queues a
				// follow-up save instead of starting a second save alongside this one.
				m_bIsSaving = true;

				Dictionary<string, object> oData = new Dictionary<string, object>();
				oData.Add("UserModel", oUser);
				m_oClient.Process("Save", oData, null, null);
			}
			else
			{
				// Mark that we may possibly have to save the model again, in case more changed occured
				// while we were trying to save.
				m_bSaveAgainAfterSaveComplete = true;
			}
		}
		/// <summary>
		/// Rebuilds the right-click menu for the current dashboard. Old items first lose their
		/// click handler so the discarded items stop calling back. "Capture" is always present, and
		/// in view-only mode it is the only item. Most editing entries follow the dashboard's
		/// CanEdit, while Edit Palettes and Application Properties are always enabled. Every item
		/// goes to OnClickMenuItem, which matches on Header text, so the strings here and there
		/// must stay identical.
		/// </summary>
		private void CreateContextMenu()
		{
			// Detach events
			foreach (object oItem in m_oContextMenu.Items)
			{
				if (oItem.GetType() == typeof(MenuItem))
				{
					MenuItem oMenuItem = oItem as MenuItem;
					oMenuItem.Click -= new RoutedEventHandler(this.OnClickMenuItem);
				}
			}

			m_oContextMenu.Items.Clear();

			MenuItem oMenu = new MenuItem();
			oMenu.Header = "Capture";
			oMenu.Click += new RoutedEventHandler(OnClickMenuItem);
			m_oContextMenu.Items.Add(oMenu);

			#region We need to disable most of the context menu when in view only mode
			if (App.IsViewOnly == false)
			{
				Separator oSep = new Separator();
				m_oContextMenu.Items.Add(oSep);

				oMenu = new MenuItem();
				oMenu.Header = "New Page...";
				oMenu.IsEnabled = m_oUserView.GetCurrentDashboard().CanEdit;
				oMenu.Click += new RoutedEventHandler(OnClickMenuItem);
				m_oContextMenu.Items.Add(oMenu);

				oMenu = new MenuItem();
				oMenu.Header = "Import Page...";
				oMenu.IsEnabled = m_oUserView.GetCurrentDashboard().CanEdit;
				oMenu.Click += new RoutedEventHandler(OnClickMenuItem);
				m_oContextMenu.Items.Add(oMenu);

				oSep = new Separator();
				m_oContextMenu.Items.Add(oSep);

				oMenu = new MenuItem();
				oMenu.Header = "Import Dashboard...";
				oMenu.IsEnabled = m_oUserView.GetCurrentDashboard().CanEdit;
				oMenu.Click += new RoutedEventHandler(OnClickMenuItem);
				m_oContextMenu.Items.Add(oMenu);

				oMenu = new MenuItem();
				oMenu.Header = "Export Dashboard...";
				oMenu.IsEnabled = m_oUserView.GetCurrentDashboard().CanEdit;
				oMenu.Click += new RoutedEventHandler(OnClickMenuItem);
				m_oContextMenu.Items.Add(oMenu);

				oSep = new Separator();
				m_oContextMenu.Items.Add(oSep);

				oMenu = new MenuItem();
				oMenu.Header = "Copy To...";
				oMenu.IsEnabled = m_oUserView.GetCurrentDashboard().CanEdit;
				oMenu.Click += new RoutedEventHandler(OnClickMenuItem);
				m_oContextMenu.Items.Add(oMenu);

				oMenu = new MenuItem();
				oMenu.Header = "Share With...";
				oMenu.IsEnabled = m_oUserView.GetCurrentDashboard().CanEdit;
				oMenu.Click += new RoutedEventHandler(OnClickMenuItem);
				m_oContextMenu.Items.Add(oMenu);

				oSep = new Separator();
				m_oContextMenu.Items.Add(oSep);

				oMenu = new MenuItem();
				oMenu.Header = "Delete";
				oMenu.IsEnabled = m_oUserView.GetCurrentDashboard().CanEdit;
				oMenu.Click += new RoutedEventHandler(OnClickMenuItem);
				m_oContextMenu.Items.Add(oMenu);

				oSep = new Separator();
				m_oContextMenu.Items.Add(oSep);

				oMenu = new MenuItem();
				oMenu.Header = "Edit Palettes...";
				oMenu.Click += new RoutedEventHandler(OnClickMenuItem);
				m_oContextMenu.Items.Add(oMenu);

				oMenu = new MenuItem();
				oMenu.Header = "Dashboard Properties...";
				oMenu.IsEnabled = m_oUserView.GetCurrentDashboard().CanEdit;
				oMenu.Click += new RoutedEventHandler(OnClickMenuItem);
				m_oContextMenu.Items.Add(oMenu);

				oMenu = new MenuItem();
				oMenu.Header = "Application Properties...";
				oMenu.Click += new RoutedEventHandler(OnClickMenuItem);
				m_oContextMenu.Items.Add(oMenu);
			}
			#endregion
		}
		/// <summary>
		/// Stores the user and facility globally and switches view-only mode on when IsViewOnly is
		/// "Y"; it never switches it off. It then asks the server for the user's data.
		/// </summary>
		private void Login(string sUsername, string sFacility)
		{
			App.CurrentUser = sUsername;
			App.CurrentFacility = sFacility;
		
			// If this is in View Only mode through URL parameters
			if (GetParameter("IsViewOnly") == "Y")
			{
				App.IsViewOnly = true;
			}

			// Continue loading the global environment (title, background)
			LoadEnvironment();
		}
		/// <summary>
		/// Makes the given dashboard current and rebuilds the tab strip from its pages. If the ID
		/// is not found, it falls back to the first dashboard, and creates one with a single blank
		/// page when the user has none. The loading flag keeps the tab changes from triggering
		/// chart refreshes until the end.
		/// </summary>
		private void LoadDashboard( Guid oID )
		{
		    m_bIsLoadingEnvironment = true;			// Indicate we don't want the data to be rendered until finished loading the environment

            // Set the current dashboard
			bool bFound = false;
			foreach (DashboardView oView in m_oUserView.GetDashboards())
			{
				if (oView.ID == oID)
				{
					bFound = true;
					m_oUserView.SetCurrentDashboard(oID);
					break;
				}
			}
			// An unknown or deleted ID, such as a stale default, ends up here and selects the
			// first dashboard.
			if (!bFound)
			{
				// Create a new dashboard if none are present
				if (m_oUserView.GetDashboards().Count == 0)
				{
					DashboardView oView = new DashboardView();
					oView.AddPage(new PageView());
					oView.PropertyChanged += new PropertyChangedEventHandler(this.OnPropertyChangedDashboard);
					m_oUserView.AddDashboard(oView);
				}

				m_oUserView.SetCurrentDashboard(m_oUserView.GetDashboards()[0].ID);
			}

			// Select the appropriate tab
			int iIndex = 0;

			// Remove old pages
			for ( int iPage = Tabs.Items.Count() - 1; iPage >= 0; iPage-- )
			{
				// Detach old handlers so we don't have a memory leak
				NORVATEC.AIMS.DigitalDashboard.Controls.Page oPage = (Tabs.Items[0] as CloseableTabItem).Content as NORVATEC.AIMS.DigitalDashboard.Controls.Page;
				// Each pass removes the tab at the front; the counter only decides how many passes
				// run. Handlers are detached and the page disposed so the old page stops sending
				// events here.
				oPage.Duplicated -= new System.EventHandler(this.OnDuplicatedPage);
				oPage.Exported   -= new ExportedEventHandler( this.OnExportedPage );
				oPage.Dispose();

				CloseableTabItem oTabItem = (CloseableTabItem)Tabs.Items[0];
				oTabItem.Closed        -= new RoutedEventHandler(this.OnClosedTab);
				oTabItem.ClickedLeft   -= new EventHandler(this.OnClickedLeftTab);
				oTabItem.ClickedRight  -= new EventHandler(this.OnClickedRightTab);
				oTabItem.Dragging      -= new EventHandler(this.OnDraggingTab);
				oTabItem.ChangedTitle  -= new EventHandler(this.OnChangedTitleTab);

				Tabs.Items.RemoveAt(0);
			}

			// Create new pages
			List<PageView> aPages = m_oUserView.GetCurrentDashboard().GetPages();
			foreach ( PageView oView in aPages )
			{
				NORVATEC.AIMS.DigitalDashboard.Controls.Page oPage = new NORVATEC.AIMS.DigitalDashboard.Controls.Page();
				oPage.View = oView;
				oPage.Duplicated += new System.EventHandler(this.OnDuplicatedPage);
				oPage.Exported   += new ExportedEventHandler( this.OnExportedPage );

				CloseableTabItem oTabItem    = new CloseableTabItem();
				oTabItem.DataContext = oPage.View;
				oTabItem.Content     = oPage;
				// Every tab is marked editable; the page's own CanEdit only decides whether it is
				// shown as shared.
				oTabItem.CanEdit     = true;
				oTabItem.IsLocked    = oView.IsLocked;

				// Modify tab item presentation if they don't have permission to edit
				if ( oPage.View.CanEdit == true )
				{
					oTabItem.IsShared      = false;
				}
				else
				{
					// Pages the user cannot edit show their owner, are marked as shared, and
					// cannot be closed.
					oTabItem.Owner         = oView.Owner;
					oTabItem.IsShared      = true;
					oTabItem.IsCloseable   = false;
				}
				oTabItem.Closed        += new RoutedEventHandler(this.OnClosedTab);
				oTabItem.ClickedLeft   += new EventHandler(this.OnClickedLeftTab);
				oTabItem.ClickedRight  += new EventHandler(this.OnClickedRightTab);
				oTabItem.Dragging      += new EventHandler(this.OnDraggingTab);
				oTabItem.ChangedTitle  += new EventHandler(this.OnChangedTitleTab);

				// Add the tab
				Tabs.Items.Add(oTabItem);

				// Start loading the page's charts
				oPage.LoadCharts();

				// Remember the default page
				if (m_oUserView.DefaultPageID == oView.ID)
				{
					// Remembers the position of the default page; if no page matches, index 0
					// stays selected.
					iIndex = Tabs.Items.Count - 1;
				}
			}

			// Select the right tab
			Tabs.SelectedIndex = iIndex;

			// If the default page is not found
			if ( Tabs.SelectedIndex == -1 )
			{
				// Select the first page
				Tabs.SelectedIndex = 0;
			}

			// Load data for charts on the active tab immediately to create desired UX
			UpdateChartsOnPage();

			// Rebuild the context menu for the current dashboard
			this.CreateContextMenu();

			// Prepare UI for another rendering
			Tabs.Opacity = 1.0;

			// A dashboard the user cannot edit shows the shared icon with its owner as the
			// tooltip.
			DashboardName.Content = m_oUserView.GetCurrentDashboard().Name;

			if ( m_oUserView.GetCurrentDashboard().CanEdit == true )
			{
				this.DashboardShared.Visibility = Visibility.Collapsed;
			}
			else
			{
				ToolTip oPrev = new ToolTip();
				oPrev.Content = m_oUserView.GetCurrentDashboard().Owner;
				System.Windows.Controls.ToolTipService.SetToolTip(DashboardShared, oPrev);
				this.DashboardShared.Visibility = Visibility.Visible;
			}

            m_bIsLoadingEnvironment = false;			// Rendering the environment is complete, load charts
		}
		private void OnKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// R refreshes the selected page's charts. Three key-ups with platform code 192 open
			// the console. Other keys do not reset the count, so the three presses need not be in
			// a row.
			if (e.Key == Key.R)
			{
				// Manual refresh of data
				NORVATEC.AIMS.DigitalDashboard.Controls.CloseableTabItem oTab      = Tabs.SelectedItem as NORVATEC.AIMS.DigitalDashboard.Controls.CloseableTabItem;
				NORVATEC.AIMS.DigitalDashboard.Controls.Page oPage = (oTab.Content as NORVATEC.AIMS.DigitalDashboard.Controls.Page);
				oPage.RefreshCharts();
			}
			else if (e.PlatformKeyCode == 192)
			{
				m_iTildeCount++;
				if (m_iTildeCount >= 3)
				{
					m_iTildeCount = 0;
					m_oConsole.Show();
				}
			}
		}
		private void OnMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Marking the event handled stops the browser plug-in's own right-click menu from
			// appearing, so this menu opens instead.
			e.Handled = true;
			m_oContextMenu.IsOpen = true;
		}

		// Event is raised when the window has been resized
		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Resize the active canvas to deal with the extreme zoom in and out levels
			Tabs.Width = e.NewSize.Width;
			Tabs.Height = e.NewSize.Height;

			// Centres the dashboard list horizontally: a 1200-wide root and a 300-wide list give a
			// left margin of 450. The top margin is always 35.
			double dMargin = (LayoutRoot.ActualWidth / 2) - (Dashboards.ActualWidth / 2);
			Dashboards.Margin = new Thickness(dMargin, 35, 0, 0);
		}

		// MouseOver event executed when the mouse is over the Dashboard name
		private void OnMouseEnterDashboardName( object sender, MouseEventArgs e )
		{
			// Entering the name sets m_bIsDashboardsVisible so the pointer can move on to the
			// list. Leaving the name only fades the list and keeps it clickable.
			DashboardName.Foreground = new SolidColorBrush(ColorConstants.DarkOrange);

			Dashboards.IsHitTestVisible = true;
			Dashboards.Opacity = 1.0;
			m_bIsDashboardsVisible = true;
		}

		// MouseOver event executed when the mouse is no longer over the Dashboard name
		private void OnMouseLeaveDashboardName( object sender, MouseEventArgs e )
		{
			Dashboards.Opacity = 0.0;
			DashboardName.Foreground = new SolidColorBrush(ColorConstants.White);
		}

		// MouseOver event executed when the mouse is over the Dashboards
		private void OnMouseEnterDashboards( object sender, MouseEventArgs e )
		{
			// The list reappears only if the pointer came from the name; otherwise it stays
			// hidden.
			if ( m_bIsDashboardsVisible )
			{
				Dashboards.IsHitTestVisible = true;
				Dashboards.Opacity = 1.0;
				DashboardName.Foreground = new SolidColorBrush(ColorConstants.DarkOrange);
			}
		}

		// MouseOver event executed when the mouse is no longer over the Dashboards
		private void OnMouseLeaveDashboards( object sender, MouseEventArgs e )
		{
			// Leaving the list hides it, makes it unclickable, and clears the flag set by the
			// name.
			Dashboards.IsHitTestVisible = false;
			Dashboards.Opacity = 0.0;
			DashboardName.Foreground = new SolidColorBrush(ColorConstants.White);

			m_bIsDashboardsVisible = false;
		}

		// SelectionChanged event executed when the dashboard is selected
		private void OnSelectionChangedDashboards( object sender, SelectionChangedEventArgs e )
		{
			// A Guid.Empty value is the "new dashboard" entry: a dashboard with one blank page is
			// added, saved, the list rebuilt and the new dashboard loaded. Setting SelectedValue
			// back to null runs this handler again, and the null check stops it there.
			if ( Dashboards.SelectedValue != null )
			{
				// Load the selected dashboard
				Guid oID = (Guid)Dashboards.SelectedValue;
				if (oID == Guid.Empty) // Create new dashboard?
				{
					DashboardView oView = new DashboardView();
					oView.AddPage(new PageView());
					oView.PropertyChanged += new PropertyChangedEventHandler(this.OnPropertyChangedDashboard);
					m_oUserView.AddDashboard(oView);

					NeedsToBeSaved();

					// Update UI
					this.Dashboards.ItemsSource = null;		// Reset ItemsSource so the new item is shown
					this.Dashboards.ItemsSource = m_oUserView.CreateDashboardList();
					LoadDashboard(oView.ID);
				}
				else // Load selected dashboard?
				{
					LoadDashboard( oID );
				}

				// Allow the user to select the item again because selection event doesn't get raised
				this.Dashboards.SelectedValue = null;
			}
		}

		// General catch-all context menu item selected
		private void OnClickMenuItem( object sender, RoutedEventArgs e )
		{
			// One handler for all three menu levels, chosen by header text. Capture opens the
			// capture submenu. PDF Page or PDF Dashboard records the mode and opens the
			// orientation submenu. Portrait or Landscape records the format and runs the export in
			// that mode. The remaining headers belong to the root menu.
			MenuItem oMenuItem = sender as MenuItem;
			string sHeader = (string)oMenuItem.Header;

			// Has the user clicked on capture?
			if ( sHeader == "Capture" )
			{
				m_oContextSubMenu.Items.Clear();

				// Add the elements
				MenuItem oMenu = new MenuItem();
				oMenu.Header = "Screenshot";
				oMenu.Click += new RoutedEventHandler(OnClickMenuItem);
				m_oContextSubMenu.Items.Add(oMenu);

				oMenu = new MenuItem();
				oMenu.Header = "PDF Page";
				oMenu.Click += new RoutedEventHandler(OnClickMenuItem);
				m_oContextSubMenu.Items.Add(oMenu);

				oMenu = new MenuItem();
				oMenu.Header = "PDF Dashboard";
				oMenu.Click += new RoutedEventHandler(OnClickMenuItem);
				m_oContextSubMenu.Items.Add(oMenu);

				oMenu = new MenuItem();
				oMenu.Header = "Email...";
				oMenu.Click += new RoutedEventHandler(OnClickMenuItem);
				m_oContextSubMenu.Items.Add(oMenu);

				m_oContextSubMenu.IsOpen = true;
			}
			else
			{
				// Has the user clicked on screenshot?
				if ( sHeader == "Screenshot" )
				{
					// Save a screenshot
					Stream oStream = this.TakeScreenshot().GetStream();
					// The screenshot is taken before the save dialog opens, so the file holds the
					// screen as it was at the click. Any failure while saving is shown in a
					// message box.
					try
					{
						if (m_oSaveFileDialog.ShowDialog() == true)
						{
							BinaryWriter oFile = new BinaryWriter(m_oSaveFileDialog.OpenFile());
							try
							{
								// The whole PNG stream is read into one buffer and written in a
								// single call.
								byte[] aBuffer = new byte[oStream.Length];
								oStream.Read(aBuffer, 0, (int)oStream.Length);
								oFile.Write(aBuffer);
							}
							finally
							{
								if (oFile != null) (oFile as IDisposable).Dispose();
							}
						}
					}
					catch (Exception e2)
					{
						MessageBox.Show(e2.Message);
					}
				}
				else
				{
					// Has the user clicked on PDF Page?
					if ( sHeader == "PDF Page" )
					{
						m_sPDfMode = "Page";

						m_oContextSubSubMenu.Items.Clear();

						// Add the elements
						MenuItem oMenu = new MenuItem();
						oMenu.Header = "Portrait";
						oMenu.Click += new RoutedEventHandler(OnClickMenuItem);
						m_oContextSubSubMenu.Items.Add(oMenu);

						oMenu = new MenuItem();
						oMenu.Header = "Landscape";
						oMenu.Click += new RoutedEventHandler(OnClickMenuItem);
						m_oContextSubSubMenu.Items.Add(oMenu);

						m_oContextSubSubMenu.IsOpen = true;
					}
					else
					{
						// Has the user clicked on PDF Dashboard?
						if ( sHeader == "PDF Dashboard" )
						{
							m_sPDfMode = "Dashboard";

							m_oContextSubSubMenu.Items.Clear();

							// Add the elements
							MenuItem oMenu = new MenuItem();
							oMenu.Header = "Portrait";
							oMenu.Click += new RoutedEventHandler(OnClickMenuItem);
							m_oContextSubSubMenu.Items.Add(oMenu);

							oMenu = new MenuItem();
							oMenu.Header = "Landscape";
							oMenu.Click += new RoutedEventHandler(OnClickMenuItem);
							m_oContextSubSubMenu.Items.Add(oMenu);

							m_oContextSubSubMenu.IsOpen = true;
						}
						else
						{
							// Has the user clicked on portrait?
							if ( sHeader == "Portrait" )
							{
								m_sPDFFormat = "Portrait";

								// Dashboard mode starts from the first tab and lets the timer run
								// one capture step per second, with input blocked through
								// IsHitTestVisible. Page mode captures the visible screen at once
								// into a one-page PDF.
								if (m_sPDfMode == "Dashboard")
								{
									m_oSaveFilePdfDialog.DefaultFileName = "DigitalDashDashboard.pdf";
									if (m_oSaveFilePdfDialog.ShowDialog() == true)
									{
										// A new document every time keeps pages from earlier
										// exports out.
										m_oPdfDocument = new PdfDocument();

										m_oScreenshots.Clear();
										m_bIsTakingScreenshots = true;
										this.IsHitTestVisible  = false;
										Tabs.SelectedIndex     = 0;
										// Stopping and then starting makes the new one-second
										// interval count from now.
										m_oScreenshotsTimer.Stop();
										m_oScreenshotsTimer.Interval = new TimeSpan(0,0,1);	// 1s to wait
										m_oScreenshotsTimer.Start();
									}
								}
								else
								{
									m_oSaveFilePdfDialog.DefaultFileName = "DigitalDashPage.pdf";
									if (m_oSaveFilePdfDialog.ShowDialog() == true)
									{
										EditableImage oTemp = TakeScreenshot();
										m_oPdfDocument           = new PdfDocument();
										PdfPage       oPage         = m_oPdfDocument.AddPage();
										SaveScreenshotToPDF(oTemp, oPage);
										m_oPdfDocument.Save(m_oSaveFilePdfDialog.OpenFile(), true);
									}
								}
							}
							else
							{
								// Has the user clicked on landscape?
								if ( sHeader == "Landscape" )
								{
									// Same flow as Portrait; only the recorded format differs.
									m_sPDFFormat = "Landscape";

									if (m_sPDfMode == "Dashboard")
									{
										m_oSaveFilePdfDialog.DefaultFileName = "DigitalDashDashboard.pdf";
										if (m_oSaveFilePdfDialog.ShowDialog() == true)
										{
											m_oPdfDocument = new PdfDocument();

											m_oScreenshots.Clear();
											m_bIsTakingScreenshots = true;
											Tabs.SelectedIndex     = 0;
											m_oScreenshotsTimer.Stop();
											m_oScreenshotsTimer.Interval = new TimeSpan(0,0,1);	// 1s to wait
											m_oScreenshotsTimer.Start();
										}
									}
									else
									{
										m_oSaveFilePdfDialog.DefaultFileName = "DigitalDashPage.pdf";
										if (m_oSaveFilePdfDialog.ShowDialog() == true)
										{
											EditableImage oTemp = TakeScreenshot();
											m_oPdfDocument           = new PdfDocument();
											PdfPage       oPage         = m_oPdfDocument.AddPage();
											SaveScreenshotToPDF(oTemp, oPage);
											m_oPdfDocument.Save(m_oSaveFilePdfDialog.OpenFile(), true);
										}
									}
								}
								else
								{
									// Has the user clicked on email?
									if ( sHeader == "Email..." )
									{
										// http://www.w3.org/Addressing/mailto.html
										System.Windows.Browser.HtmlPage.Window.Eval("window.open('mailto:', '_self');");
									}
									else
									{
										// Has the user clicked on new page?
										if ( sHeader == "New Page..." )
										{
											// Add one
											CreateNewTab();

											// Immediately select it
											Tabs.SelectedIndex = Tabs.Items.Count - 1;
										}
										else
										{
											// Reads the chosen file as text and, when it is not
											// empty, sends it with the current dashboard ID. The
											// ImportPage reply builds the new tab in
											// OnGetResponse.
											if ( sHeader == "Import Page..." )
											{
												OpenFileDialog oOpenFileDialog = App.GetMainPage().ImportDialog;
												// The filter is set before each show because page
												// import and dashboard import share this dialog.
												oOpenFileDialog.Filter = "Pages | *.ddp";

												if ( oOpenFileDialog.ShowDialog() == true )
												{
													// Retrieve the file contents
													string sData = string.Empty;
													StreamReader oReader = oOpenFileDialog.File.OpenText();
													try
													{
														sData = oReader.ReadToEnd();
													}
													finally
													{
														if (oReader != null) (oReader as IDisposable).Dispose();
													}

													if (sData != string.Empty)
													{
														// Request an import of the file contents
														Dictionary<string, object> oData = new Dictionary<string,object>();
														oData.Add("ID", m_oUserView.GetCurrentDashboard().ID);
														oData.Add("Data", sData);
														m_oClient.Process("ImportPage", oData, null, null);
													}
												}
											}
											else
											{
												// Dashboard import sends the user name instead of a
												// dashboard ID, and its reply reloads the whole
												// environment.
												if ( sHeader == "Import Dashboard..." )
												{
													OpenFileDialog oOpenFileDialog = App.GetMainPage().ImportDialog;
													oOpenFileDialog.Filter = "Dashboards | *.ddd";

													if ( oOpenFileDialog.ShowDialog() == true )
													{
														// Retrieve the file contents
														string sData = string.Empty;
														StreamReader oReader = oOpenFileDialog.File.OpenText();
														try
														{
														    sData = oReader.ReadToEnd();
														}
														finally
														{
															if (oReader != null) (oReader as IDisposable).Dispose();
														}

														if (sData != string.Empty)
														{
														    // Request an import of the file contents
														    Dictionary<string, object> oData = new Dictionary<string, object>();
														    oData.Add("User", App.CurrentUser);
														    oData.Add("Data", sData);
														    m_oClient.Process("ImportDashboard", oData, null, null);
														}
													}
												}
												else
												{
													// Has the user clicked on export dashboard?
													if (sHeader == "Export Dashboard...")
													{
														// The target file is picked here, before any
														// request, because the export reply writes to
														// whatever file this dialog returned.
														SaveFileDialog oSaveFileDialog = App.GetMainPage().ExportDialog;
														oSaveFileDialog.DefaultFileName = "Dashboard.ddd";
														oSaveFileDialog.DefaultExt = "ddd";
														oSaveFileDialog.Filter = "Dashboards | *.ddd";

														if (oSaveFileDialog.ShowDialog() == true)
														{
															// Raising the event sends the request through
															// OnExportedDashboard, which the constructor wired
															// up.
															if (ExportedDashboard != null )
															{
																ExportedDashboard(m_oUserView.GetCurrentDashboard().ID);
															}
														}
													}
													else
													{
														// Has the user clicked on copy page to...
														if (sHeader == "Copy To...")
														{
															// Dispaly the copy to dialog
															m_oSelectUser.Mode = "Copy";
															// Mode tells OnClosingSelectUser whether to send a
															// copy request or a share request.
															m_oSelectUser.Show();
														}
														else
														{
															// Has the user clicked on share with?
															if (sHeader == "Share With...")
															{
																// Display the share with dialog
																m_oSelectUser.Mode = "Share";
																m_oSelectUser.Show();
															}
															else
															{
																// Has the user clicked on delete?
																if (sHeader == "Delete")
																{
																	// Confirm the delete
																	if (MessageBox.Show("Are you sure you want to delete this dashboard?", "Confirm Delete", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
																	{
																		// Indicate we deleted a dashboard, so the next save can delete it
																		App.DeletedDashboards.Add(m_oUserView.GetCurrentDashboard().ID);

																		// Remove locally
																		m_oUserView.RemoveDashboard(m_oUserView.GetCurrentDashboard());
																		// The deleted ID waits in App.DeletedDashboards for
																		// the next save. After the list is rebuilt, the
																		// default dashboard is loaded; if the default was
																		// the one deleted, LoadDashboard falls back to the
																		// first dashboard, or to a new blank one.
																		this.Dashboards.ItemsSource = m_oUserView.CreateDashboardList();

																		// Load a new one
																		this.LoadDashboard( m_oUserView.DefaultDashboardID );

																		// Utilize the global save
																		NeedsToBeSaved();
																	}
																}
																else
																{
																	// Has the user clicked on palette editor?
																	if (sHeader == "Edit Palettes...")
																	{
																		// The palette editor exists only after GetGlobals;
																		// its result is handled in OnClosingPaletteEditor.
																		this.m_oPaletteEditor.Show();
																	}
																	else
																	{
																		// Has the user clicked on dashboard properties?
																		if (sHeader == "Dashboard Properties...")
																		{
																			// The editors get copies of the views, so cancelling
																			// leaves the live views untouched. Their closing
																			// handlers copy the fields back only on OK.
																			m_oDashboardEditor.View = new DashboardView( m_oUserView.GetCurrentDashboard() );
																			m_oDashboardEditor.Show();
																		}
																		else
																		{
																			// Has the user clicked on environment properties?
																			if (sHeader == "Application Properties...")
																			{
																				m_oApplicationEditor.View = new UserView( m_oUserView );
																				m_oApplicationEditor.Show();
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		// Populates all UI and event handlers related to the User / Dashboard / Page
		private void LoadEnvironment()
		{
			// Asks the server for the user's complete model by logon name; the reply reaches
			// LoadEnvironmentCompleted through OnGetResponse.
			Dictionary<string, object> oData = new Dictionary<string, object>();
			oData.Add("LogonName", App.CurrentUser);
			m_oClient.Process("Load", oData, null, null);
		}

		// Executed when the environment has loaded
		private void LoadEnvironmentCompleted( UserModel oUser )
		{
			// Don't load charts
			m_bIsLoadingEnvironment = true;

			// Copy the user settings
			m_oUserView.DefaultDashboardID    = oUser.DefaultDashboardID;
			// Rebuilds every view from the server model and replaces all earlier ones. It loads
			// the settings first, then the palettes into both App.Palettes and the user view, then
			// the dashboards with their pages and charts.
			m_oUserView.DefaultPageID         = oUser.DefaultPageID;
			m_oUserView.SlideshowFrequency    = oUser.SlideshowFrequency;
			m_oUserView.SlideshowFrequencyText= oUser.SlideshowFrequencyText;
			m_oUserView.IsSlideshow           = oUser.IsSlideshow;
			m_oUserView.IsSlideshowDashboards = oUser.IsSlideshowDashboards;
			m_oUserView.IsShowingVersion      = oUser.IsShowingVersion;
			m_oUserView.IsShowingTitle        = oUser.IsShowingTitle;
			
			// Both palette lists are cleared first, so a reload does not duplicate palettes.
			App.Palettes.Clear();
			m_oUserView.Properties.RemoveAllPalettes();
			foreach (PaletteModel oPaletteModel in oUser.Properties.Palettes)
			{
				PaletteView oPaletteView = new PaletteView();
				oPaletteView.Name = oPaletteModel.Name;
				oPaletteView.Color1 = oPaletteModel.Color1;
				oPaletteView.Color2 = oPaletteModel.Color2;
				oPaletteView.Color3 = oPaletteModel.Color3;
				oPaletteView.Color4 = oPaletteModel.Color4;
				oPaletteView.Color5 = oPaletteModel.Color5;
				oPaletteView.Color6 = oPaletteModel.Color6;
				oPaletteView.Color7 = oPaletteModel.Color7;
				oPaletteView.Color8 = oPaletteModel.Color8;
				oPaletteView.Color9 = oPaletteModel.Color9;
				oPaletteView.Color10 = oPaletteModel.Color10;
				oPaletteView.Color11 = oPaletteModel.Color11;
				oPaletteView.Color12 = oPaletteModel.Color12;
				App.Palettes.Add(oPaletteView);
				m_oUserView.Properties.AddPalette(oPaletteView);
			}

			// Load the dashboards and related pages and charts
			m_oUserView.RemoveAllDashboards();
			foreach (DashboardModel oDV in oUser.Dashboards)
			{
				// Create the new dashboard
				DashboardView oDashboard = new DashboardView();
				oDashboard.ID         = oDV.ID;
				oDashboard.Name       = oDV.Name;
				// Edit rights, owner and order come from the user-specific part of the dashboard
				// model.
				oDashboard.CanEdit    = oDV.UserDashboard.CanEdit;				
				oDashboard.Owner      = oDV.UserDashboard.Owner;
				oDashboard.SetOrder(oDV.UserDashboard.Order);

				// Load pages designated for that dashboard
				foreach (PageModel oPageModel in oDV.Pages)
				{
					// Create the page
					PageView oPageView = LoadPage(oPageModel);

					// Load charts designated for the page
					if (oPageModel.Charts != null)
					{
						// A page whose Charts is null simply gets no charts.
						foreach ( ChartModel oChartModel in oPageModel.Charts )
						{
							ChartView oChartView = LoadChart(oChartModel);
							oPageView.AddChart(oChartView);
						}
					}

					// Add the page to the dashboard
					oDashboard.AddPage(oPageView);
				}
				// Each dashboard gets the property handler, so a rename updates the list and a
				// lock change saves.
				oDashboard.PropertyChanged += new PropertyChangedEventHandler(this.OnPropertyChangedDashboard);

				// Insert it into the collection in the right order
				m_oUserView.AddDashboard(oDashboard);
			}

			// If the default dashboard id has not been set, use the first in the list
			if (m_oUserView.DefaultDashboardID == Guid.Empty)
			{
				// When no default is stored, the first dashboard and its first page are used. That
				// dashboard must then have at least one page, because GetPages()[0] is read.
				List<DashboardView> oDashboard = m_oUserView.GetDashboards();
				if (oDashboard.Count() > 0)
				{
					m_oUserView.DefaultDashboardID = oDashboard[0].ID;
					m_oUserView.DefaultPageID      = oDashboard[0].GetPages()[0].ID;
				}
			}

			// Load the dynamic UI
			Dashboards.ItemsSource = m_oUserView.CreateDashboardList();
			// The tabs are built before the timers are replaced below.
			LoadDashboard( m_oUserView.DefaultDashboardID );

			// Setup the slideshow stuff; a reload stops the timers of the load before
			if (m_oSlideshowTimer != null)
			{
				// Both timers are created together, so a non-null slideshow timer means the
				// screenshot timer exists too.
				m_oSlideshowTimer.Stop();
				m_oScreenshotsTimer.Stop();
			}
			m_oSlideshowTimer = new System.Windows.Threading.DispatcherTimer();
			m_oSlideshowTimer.Tick += new EventHandler(this.OnSlideshowTimerTick);
			// SlideshowFrequency is in seconds; 15 gives a tick every 15 seconds.
			m_oSlideshowTimer.Interval = new TimeSpan(0,0,m_oUserView.SlideshowFrequency);
			m_oSlideshowTimer.Start();

			m_oScreenshotsTimer = new System.Windows.Threading.DispatcherTimer();
			m_oScreenshotsTimer.Tick += new EventHandler(this.OnScreenshotTimerTick);
			// The interval is zero while idle; a dashboard PDF capture raises it to one second.
			m_oScreenshotsTimer.Interval = TimeSpan.Zero;
			m_oScreenshotsTimer.Start();

			// Synchronize bindable variables with this object
			NavigationGrid.DataContext = m_oUserView;

			// Don't prevent load of charts
			m_bIsLoadingEnvironment = false;
		}
		/// <summary>
		/// Ticks always arrive but advance only when IsSlideshow is on. Dashboard switching happens
		/// inside TransitionPage, so with IsSlideshowDashboards alone nothing moves.
		/// </summary>
		private void OnSlideshowTimerTick(object sender, EventArgs e)
		{
			if (m_oUserView.IsSlideshow)
			{
				// The timer stops before the step; OnSelectionChanged starts it again when the
				// selected tab changes.
				m_oSlideshowTimer.Stop();
				System.Windows.Threading.SmartDispatcher.BeginInvoke(() => TransitionPage());
			}
		}

		// Save a chart into the backing store
		private ChartModel SaveChart( ChartView oView )
		{
			// The reverse of LoadChart. When the view's exact type is ChartView, the base
			// properties are mapped with Mapper. The alert, work-order and numeric settings are
			// then copied field by field, and the predefined settings are serialised to a JSON
			// string.
			ChartModel oModel = new ChartModel();

			// Map the base properties when the view is not a derived type
			if (oView.GetType() == typeof(ChartView))
			{
				object oDst = new ChartModel();
				object oSrc = oView;
				Mapper.Map(ref oDst, ref oSrc, false);
				oModel = oDst as ChartModel;
			}

			#region Alert Model
			oModel.Alert = new AlertModel();
			oModel.Alert.Threshold         = oView.Alert.Threshold;
			oModel.Alert.Frequency         = oView.Alert.Frequency;
			oModel.Alert.FrequencyText     = oView.Alert.FrequencyText;
			oModel.Alert.Operator          = oView.Alert.Operator;
			oModel.Alert.Background        = oView.Alert.Background;
			oModel.Alert.Address           = oView.Alert.Address;
			oModel.Alert.Subject           = oView.Alert.Subject;
			oModel.Alert.Body              = oView.Alert.Body;
			oModel.Alert.IsFlash           = oView.Alert.IsFlash;
			oModel.Alert.IsEmail           = oView.Alert.IsEmail;
			oModel.Alert.IsVisualizeOpacity= oView.Alert.IsVisualizeOpacity;
			#endregion
			#region WorkOrderChart Model
			oModel.WorkOrderChart = new WorkOrderChartModel();
			oModel.WorkOrderChart.Category = oView.WorkOrderChart.Category;
			oModel.WorkOrderChart.Name     = oView.WorkOrderChart.Name;
			oModel.WorkOrderChart.ReportType = oView.WorkOrderChart.ReportType;
			oModel.WorkOrderChart.IsCount  = oView.WorkOrderChart.IsCount;
			oModel.WorkOrderChart.IsSum    = oView.WorkOrderChart.IsSum;
			oModel.WorkOrderChart.IsAverage= oView.WorkOrderChart.IsAverage;
			oModel.WorkOrderChart.Select   = oView.WorkOrderChart.Select;
			oModel.WorkOrderChart.Group    = oView.WorkOrderChart.Group;
			oModel.WorkOrderChart.GroupSub = oView.WorkOrderChart.GroupSub;
			oModel.WorkOrderChart.Order    = oView.WorkOrderChart.Order;
			oModel.WorkOrderChart.OrderDirection = oView.WorkOrderChart.OrderDirection;

			oModel.WorkOrderChart.IsNeedle1Count = oView.WorkOrderChart.IsNeedle1Count;
			oModel.WorkOrderChart.IsNeedle1Sum = oView.WorkOrderChart.IsNeedle1Sum;
			oModel.WorkOrderChart.IsNeedle1Average = oView.WorkOrderChart.IsNeedle1Average;
			oModel.WorkOrderChart.Needle1 = oView.WorkOrderChart.Needle1;

			oModel.WorkOrderChart.IsNeedle2Count = oView.WorkOrderChart.IsNeedle2Count;
			oModel.WorkOrderChart.IsNeedle2Sum = oView.WorkOrderChart.IsNeedle2Sum;
			oModel.WorkOrderChart.IsNeedle2Average = oView.WorkOrderChart.IsNeedle2Average;
			oModel.WorkOrderChart.Needle2 = oView.WorkOrderChart.Needle2;

			oModel.WorkOrderChart.IsOdometerCount = oView.WorkOrderChart.IsOdometerCount;
			oModel.WorkOrderChart.IsOdometerSum = oView.WorkOrderChart.IsOdometerSum;
			oModel.WorkOrderChart.IsOdometerAverage = oView.WorkOrderChart.IsOdometerAverage;
			oModel.WorkOrderChart.Odometer = oView.WorkOrderChart.Odometer;
			oModel.WorkOrderChart.OrderDirection = oView.WorkOrderChart.OrderDirection;
			#endregion
			#region Numeric Chart Model
			oModel.NumericChart = new NumericChartModel();
			oModel.NumericChart.Period  = oView.NumericChart.Period;
			oModel.NumericChart.Sort    = oView.NumericChart.Sort;
			oModel.NumericChart.Columns  = oView.NumericChart.Columns;
			oModel.NumericChart.Filter1 = oView.NumericChart.Filter1;
			oModel.NumericChart.Filter2 = oView.NumericChart.Filter2;
			oModel.NumericChart.Filter3 = oView.NumericChart.Filter3;
			oModel.NumericChart.Filter4 = oView.NumericChart.Filter4;
			oModel.NumericChart.Filter5 = oView.NumericChart.Filter5;
			oModel.NumericChart.Filter6 = oView.NumericChart.Filter6;

			oModel.NumericChart.Filter1List = oView.NumericChart.Filter1List;
			oModel.NumericChart.Filter2List = oView.NumericChart.Filter2List;
			oModel.NumericChart.Filter3List = oView.NumericChart.Filter3List;
			oModel.NumericChart.Filter4List = oView.NumericChart.Filter4List;
			oModel.NumericChart.Filter5List = oView.NumericChart.Filter5List;
			oModel.NumericChart.Filter6List = oView.NumericChart.Filter6List;
			#endregion
			#region Predefined Chart Model
			oModel.PredefinedChartName = oView.PredefinedChartName;
			// When the view has no predefined settings, serialisation is skipped and the model
			// keeps the value of a new ChartModel.
			if (oView.PredefinedChart != null)
			{
				oModel.PredefinedChart = JsonConvert.SerializeObject(oView.PredefinedChart);
			}
			#endregion

			return oModel;
		}
		#endregion

		#region Public Properties
		public bool IsSlideshowMode
		{
			get
			{
				// True when either slideshow mode is on.
				return m_oUserView.IsSlideshow || m_oUserView.IsSlideshowDashboards;
			}
		}
		public Client Client
		{
			get
			{
				return m_oClient;
			}
		}
		public ChartEditor ChartEditor
		{
			get
			{
				// Null until GetGlobals has succeeded, as are AlertEditor and ChartReport.
				return m_oChartEditor;
			}
		}
		public AlertEditor AlertEditor
		{
			get
			{
				return m_oAlertEditor;
			}
		}
		public ChartReport ChartReport
		{
			get
			{
				return m_oChartReport;
			}
		}
		public CloseableTabItem CurrentTab
		{
			get
			{
				// Null when no tab is selected. The OnGetResponse branches that cast its Content
				// expect a tab to be selected.
				return Tabs.SelectedItem as CloseableTabItem;
			}
		}
		public SaveFileDialog ExportDialog
		{
			get
			{
				// The same instance is used to pick the export target and, later, to write the
				// reply into it.
				return m_oExportDialog;
			}
		}
		public OpenFileDialog ImportDialog
		{
			get
			{
				return m_oImportDialog;
			}
		}
        #endregion
    }
}
