/*
 * Checks two paths the dashboard relies on. The first is AimsAPI.Command posting a command to an
 * HTTP service and handing the parsed answer to its callback. The second is the PNG that
 * EditableImage builds from its pixels. Send is the shared harness: it runs one command against a
 * LoopbackServer, which records the posted body and replies with a given answer, and blocks on an
 * event until the callback has run. The remaining tests cover what Command reports when no service
 * answers, and a user's model surviving the compressed JSON trip between client and service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Ionic.Zlib;
using Newtonsoft.Json;
using NORVATEC.AIMS.DigitalDashboard;
using PdfSharp.Drawing;
using Xunit;

namespace DigitalDashboard.Tests
{
    public class DashboardServiceTests
    {
        /// <summary>
        /// Returns the payload given to Command's callback and, through posted, the raw body the
        /// server received. Both are read only after the wait, once the handler and the callback
        /// have set them; no callback within 10 seconds fails the test.
        /// </summary>
        static RequestPayload Send(string answer, out string posted)
        {
            string body = null;
            using (LoopbackServer server = new LoopbackServer(request => { body = request; return answer; }))
            using (ManualResetEvent answered = new ManualResetEvent(false))
            {
                // The fixed client ID is the one the first test expects at the head of the posted
                // form.
                ApiConfiguration configuration = new ApiConfiguration(new Guid("0f8fad5b-d9cb-469f-a165-70867728950e"), server.Uri.ToString().TrimEnd('/'));
                configuration.AddProperty("Database", "Plant");
                RequestPayload payload = null;
                new AimsAPI(configuration).Command("DigitalDashboard", "Process", new Dictionary<string, string> { { "Request", "{\"Command\":\"GetGlobals\"}" } },
                    result => { payload = result; answered.Set(); }, "state");

                Assert.True(answered.WaitOne(10000), "no answer");
                posted = body;
                return payload;
            }
        }

        [Fact]
        public void ACommandIsPostedAsAFormAndTheAnswerReadBack()
        {
            string posted;
            RequestPayload payload = Send("{\"IsSuccessful\":\"true\",\"Data\":\"{\\\"ID\\\":\\\"1\\\"}\"}", out posted);

            // The form is URL-encoded in this order: the client ID first, then the command's
            // parameters, then the configuration's properties. The braces and quotes of the
            // request JSON become %7B, %22 and so on.
            Assert.Equal("ClientID=0f8fad5b-d9cb-469f-a165-70867728950e&Request=%7B%22Command%22%3A%22GetGlobals%22%7D&Database=Plant", posted);
            Assert.Equal("state", payload.UserState);
            Assert.True(payload.Response.IsSuccessful);
            // Data arrives as a JSON string nested inside the answer, and Json holds it unescaped.
            Assert.Equal("{\"ID\":\"1\"}", payload.Response.Json);
        }

        [Fact]
        public void AnErrorAnswerOrAnUnreadableOneComesBackAsErrors()
        {
            string posted;
            RequestPayload failed = Send("{\"IsSuccessful\":\"false\",\"Errors\":[\"Unknown user\",\"Locked\"]}", out posted);
            // An answer that is not JSON still reaches the callback, as a failure carrying a
            // single error.
            RequestPayload garbled = Send("not json", out posted);

            Assert.False(failed.Response.IsSuccessful);
            Assert.Equal(new[] { "Unknown user", "Locked" }, failed.Response.Errors);
            Assert.False(garbled.Response.IsSuccessful);
            Assert.Single(garbled.Response.Errors);
        }

        [Fact]
        public void ACommandToAServiceWhereNothingListensOrNothingAnswersInTimeAnswersAnError()
        {
            Uri address;
            // Disposing the server at once leaves its address with nothing listening, so the
            // command meets a refused connection.
            using (LoopbackServer server = new LoopbackServer(request => ""))
                address = server.Uri;
            using (ManualResetEvent answered = new ManualResetEvent(false))
            {
                RequestPayload payload = null;
                new AimsAPI(new ApiConfiguration(Guid.NewGuid(), address.ToString().TrimEnd('/'))).Command("DigitalDashboard", "Process", new Dictionary<string, string>(),
                    result => { payload = result; answered.Set(); }, "state");

                Assert.True(answered.WaitOne(10000), "no answer");
                Assert.False(payload.Response.IsSuccessful);
                Assert.NotEmpty(payload.Response.Errors);
            }

            // A service that takes the connection but never answers is given up on after the
            // configured timeout; the aborted request may report its own error as well.
            System.Net.Sockets.TcpListener silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            // The listener is started but never accepts, so the connection waits in its queue and
            // no response ever comes.
            silent.Start();
            using (ManualResetEvent answered = new ManualResetEvent(false))
            {
                ApiConfiguration configuration = new ApiConfiguration(Guid.NewGuid(), "http://127.0.0.1:" + ((System.Net.IPEndPoint)silent.LocalEndpoint).Port);
                configuration.SetTimeout(300);
                // Only the timeout error sets the event. An earlier error from the aborted request
                // would otherwise end the wait before the timeout is seen.
                new AimsAPI(configuration).Command("DigitalDashboard", "Process", new Dictionary<string, string>(),
                    result => { if (result.Response.Errors.Contains("Request Timeout")) answered.Set(); }, "state");

                Assert.True(answered.WaitOne(5000), "no timeout");
            }
            silent.Stop();
        }

        [Fact]
        public void AUsersDashboardsComeBackFromTheirCompressedJsonAsTheyWereSaved()
        {
            PageModel page = new PageModel() { Name = "Boilers" };
            page.Charts.Add(new ChartModel() { Title = "Open orders", PredefinedChartName = "Work Order Aging", PredefinedChart = "{\"Period\":\"Prior Qtr\"}" });
            DashboardModel dashboard = new DashboardModel() { ID = Guid.NewGuid(), Name = "Maintenance" };
            dashboard.Pages.Add(page);
            UserModel saved = new UserModel() { LogonName = "jdoe", DefaultPageID = page.ID };
            saved.Dashboards.Add(dashboard);
            saved.DeleteCharts.Add(Guid.NewGuid());

            // Save sends the model as Client.Process does; Load reads it back as MainPage.OnGetResponse does.
            string sent = Convert.ToBase64String(ZlibStream.CompressString(JsonConvert.SerializeObject(saved)));
            UserModel loaded = JsonConvert.DeserializeObject<UserModel>(ZlibStream.UncompressString(Convert.FromBase64String(sent)));

            Assert.Equal(JsonConvert.SerializeObject(saved), JsonConvert.SerializeObject(loaded));
            // The default page's ID still matches the page inside the loaded dashboard, so
            // references between parts of the model survive the trip.
            Assert.Equal(loaded.DefaultPageID, loaded.Dashboards.Single().Pages.Single().ID);
        }

        [Fact]
        public void AScreenshotBecomesAPngThatGivesItsPixelsBack()
        {
            EditableImage image = new EditableImage(3, 2);
            for (int y = 0; y < 2; y++)
                for (int x = 0; x < 3; x++)
                    image.SetPixel(x, y, (byte)(40 * x), (byte)(100 * y), 7, (byte)(255 - x));

            MemoryStream copy = new MemoryStream();
            image.GetStream().CopyTo(copy);
            byte[] png = copy.ToArray();
            // After the 8-byte signature, each chunk is read as a big-endian length, a 4-byte
            // type, its data and a CRC that is skipped. IDAT data is gathered until IEND.
            BinaryReader reader = new BinaryReader(new MemoryStream(png, 8, png.Length - 8));
            MemoryStream data = new MemoryStream();
            string type;
            do
            {
                byte[] length = reader.ReadBytes(4);
                int size = (length[0] << 24) | (length[1] << 16) | (length[2] << 8) | length[3];
                type = new string(reader.ReadChars(4));
                byte[] chunk = reader.ReadBytes(size);
                reader.ReadBytes(4);
                // The 13 header bytes are width 3 and height 2 as big-endian ints, 8 bits per
                // channel and colour type 6 for RGBA, then zero compression, filter and interlace.
                if (type == "IHDR") Assert.Equal(new byte[] { 0, 0, 0, 3, 0, 0, 0, 2, 8, 6, 0, 0, 0 }, chunk);
                if (type == "IDAT") data.Write(chunk, 0, chunk.Length);
            } while (type != "IEND");

            byte[] rows = ZlibStream.UncompressBuffer(data.ToArray());
            // Each row is a 0 filter byte and three RGBA pixels. Pixel (x, y) is red 40x, green
            // 100y, blue 7 and alpha 255 - x. So row 0 is 0, then 0,0,7,255, 40,0,7,254,
            // 80,0,7,253, and row 1 repeats it with green 100.
            Assert.Equal(new byte[] { 0, 0, 0, 7, 255, 40, 0, 7, 254, 80, 0, 7, 253, 0, 0, 100, 7, 255, 40, 100, 7, 254, 80, 100, 7, 253 }, rows);
            // PdfSharp's XImage reading the same bytes at 3 by 2 shows the PNG can be drawn into a
            // PDF.
            using (XImage picture = XImage.FromStream(new MemoryStream(png)))
            {
                Assert.Equal(3, picture.PixelWidth);
                Assert.Equal(2, picture.PixelHeight);
            }
        }
    }
}
