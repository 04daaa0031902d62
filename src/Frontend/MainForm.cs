using System.Configuration;
using System.Drawing;
using System.Windows.Forms;
using MivoDex.Backend;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SocketIOClient;

namespace MivoDex.Frontend
{
    public class MainForm : Form
    {
        private readonly TextBox emailBox = new TextBox { Location = new Point(12, 12), Width = 260 };
        private readonly TextBox passwordBox = new TextBox { Location = new Point(12, 40), Width = 260, UseSystemPasswordChar = true };
        private readonly Button loginButton = new Button { Location = new Point(12, 68), Text = "Login" };
        private readonly Button logoutButton = new Button { Location = new Point(96, 68), Text = "Logout" };
        private readonly PictureBox dotbox = new PictureBox { Location = new Point(12, 104), Size = new Size(16, 16) };
        private readonly Label statusLabel = new Label { Location = new Point(34, 104), AutoSize = true };
        private readonly StatusController status;
        private readonly FileHandler fileHandler = new FileHandler();
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 250 };
        private SocketIO socket;

        public MainForm()
        {
            Text = "Device Client";
            ClientSize = new Size(284, 132);
            Controls.AddRange(new Control[] { emailBox, passwordBox, loginButton, logoutButton, dotbox, statusLabel });
            status = new StatusController(dotbox, statusLabel);

            loginButton.Click += async (s, e) => await Login(emailBox.Text, passwordBox.Text);
            logoutButton.Click += async (s, e) => await Logout();
            timer.Tick += (s, e) =>
            {
                CursorManager.CheckCursorChange(socket);
                fileHandler.CleanupInactiveFiles(TimeSpan.FromSeconds(30));
            };
            Load += async (s, e) =>
            {
                status.SetStatus("notconnected");
                if (await APIServices.CheckLogin())
                {
                    await GoOnline();
                }
            };
        }

        private async Task Login(string email, string password)
        {
            if (!await APIServices.Login(email, password))
            {
                status.SetStatus("authenticationfailed");
                return;
            }

            var registry = new RegistryWriter();
            var device = new
            {
                userid = registry.GetUserID(),
                fingerprint = registry.GetFingerprint(),
                uuid = registry.GetUUID(),
                hostname = Hostname.GetHostname(),
                cpu = CPUDetails.GetCPU(),
                cpuSpeed = CPUDetails.GetCPUSpeed()
            };
            await APIServices.RegisterDevice(JsonConvert.SerializeObject(device));
            await GoOnline();
        }

        private async Task GoOnline()
        {
            if (!await APIServices.CheckDevice())
            {
                status.SetStatus("disconnected");
                return;
            }

            socket = new SocketIO(ConfigurationManager.AppSettings["Server"]);
            socket.OnConnected += (s, e) => status.SetStatus("ok");
            socket.OnReconnectAttempt += (s, e) => status.SetStatus("reconnecting");
            socket.OnDisconnected += (s, e) => status.SetStatus("disconnected");
            socket.On("file-chunk", response =>
            {
                var data = JObject.Parse(response.GetValue(0).GetRawText());
                BeginInvoke(new Action(() => fileHandler.HandleChunk(data)));
            });
            timer.Start(); // before the dot can turn green, so that a sign-out from then on stops it
            await socket.ConnectAsync();
        }

        private async Task Logout()
        {
            await APIServices.Logout();
            timer.Stop();
            if (socket != null)
            {
                await socket.DisconnectAsync();
                socket = null;
            }
            status.SetStatus("notconnected");
        }
    }
}
