using System.Configuration;
using System.Drawing;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Windows.Forms;
using MivoDex.Backend;
using Newtonsoft.Json;
using SocketIOClient;
using Xunit;

namespace Tests
{
    // One test a job of shared/JOBS.md, through the program's main window against the stand-in server.
    public class JobTests
    {
        private static readonly string server = ConfigurationManager.AppSettings["Server"];

        public JobTests()
        {
            Readconfigs.DeleteTemp("access");
            Readconfigs.DeleteTemp("refresh");
        }

        [Fact]
        public void Start_ShowsTheRedDotAndNotConnected()
        {
            using (var window = new Window())
            {
                Assert.Equal("Not Connected", window.Status("Not Connected"));
                var dot = window.Get(() => (Bitmap)window.Control<PictureBox>().Image);
                Assert.Equal(Color.Red.ToArgb(), dot.GetPixel(8, 8).ToArgb());
            }
        }

        [Fact]
        public async Task SignIn_KeepsTheTokens_AndAWrongPasswordOrEmptyFieldFails()
        {
            using (var window = new Window())
            {
                Assert.Equal("Authentication failed", window.SignIn(password: "wrong", expected: "Authentication failed"));
                Assert.Equal("Authentication failed", window.SignIn(password: "", expected: "Authentication failed"));
                Assert.Null(Readconfigs.ReadTemp("refresh"));

                Assert.Equal(Window.Ready, window.SignIn());
                Assert.True(await APIServices.CheckLogin());
            }
        }

        [Fact]
        public async Task RegisterDevice_TheServerKnowsTheDevice_AndRefusesAnUnknownUser()
        {
            using (var window = new Window())
            {
                window.SignIn();
                Assert.True(await APIServices.CheckDevice());

                var registry = new RegistryWriter();
                var stranger = new { userid = "unknown", fingerprint = registry.GetFingerprint(), uuid = registry.GetUUID() };
                Assert.False(await APIServices.RegisterDevice(JsonConvert.SerializeObject(stranger)));
            }
        }

        [Fact]
        public void StaySignedIn_TheNextStartRenewsAnExpiredAccessToken()
        {
            using (var first = new Window())
            {
                first.SignIn();
                string expired = "e30." + Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"userid\":\"1\"}")) + ".x";
                Readconfigs.SaveTemp("access", expired);

                using (var second = new Window())
                {
                    Assert.Equal(Window.Ready, second.Status(Window.Ready));
                    Assert.NotEqual(expired, Readconfigs.ReadTemp("access"));
                }
            }
        }

        [Fact]
        public void GoOnline_ABlockedUsersDeviceIsNotReady()
        {
            using (var window = new Window())
            {
                Assert.Equal("Not Ready", window.SignIn("blocked@example.com", expected: "Not Ready"));
            }
        }

        [Fact]
        public async Task ReceiveFiles_ChunksFromAPeerLandInReceivedFiles()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "ReceivedFiles", "job.txt");
            File.Delete(path);
            using (var window = new Window())
            using (var peer = new SocketIO(server))
            {
                window.SignIn();
                await peer.ConnectAsync();
                await peer.EmitAsync("file-chunk", new { name = "job.txt", chunk = Convert.ToBase64String(Encoding.UTF8.GetBytes("first ")), isLast = false });
                await peer.EmitAsync("file-chunk", new { name = "job.txt", chunk = Convert.ToBase64String(Encoding.UTF8.GetBytes("last")), isLast = true });

                for (int i = 0; i < 50 && !File.Exists(path); i++) await Task.Delay(100);
                await Task.Delay(300);
                Assert.Equal("first last", File.ReadAllText(path));
            }
        }

        [Fact]
        public async Task ReportCursorChanges_APeerHearsTheNewCursor()
        {
            string cursorFile = Environment.GetEnvironmentVariable("STUB_CURSOR_FILE");
            File.WriteAllText(cursorFile, "32512");
            var heard = new TaskCompletionSource<bool>();
            using (var window = new Window())
            using (var peer = new SocketIO(server))
            {
                peer.On("cursor-change", response =>
                {
                    if (response.GetValue(0).GetProperty("cursor").GetString() == "text") heard.TrySetResult(true);
                });
                window.SignIn();
                await peer.ConnectAsync();
                await Task.Delay(1000); // a few ticks of the program's timer with the arrow
                File.WriteAllText(cursorFile, "32513");

                Assert.Same(heard.Task, await Task.WhenAny(heard.Task, Task.Delay(10000)));
            }
        }

        [Fact]
        public async Task SignOut_TheServerAndTheProgramForgetTheTokens()
        {
            using (var window = new Window())
            {
                window.SignIn();
                string refresh = Readconfigs.ReadTemp("refresh");

                window.Click("Logout");
                Assert.Equal("Not Connected", window.Status("Not Connected"));
                Assert.Null(Readconfigs.ReadTemp("refresh"));
                Assert.Null(Readconfigs.ReadTemp("access"));

                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", refresh);
                    var response = await client.GetAsync(server + "/api/device/check-login");
                    Assert.Equal(System.Net.HttpStatusCode.Unauthorized, response.StatusCode);
                }
            }
        }
    }
}
