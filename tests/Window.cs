using System.Windows.Forms;
using MivoDex.Frontend;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Shows the program's main window on a UI thread, as Program.Main does, and uses it as a person would. All windows
    // share one UI thread, and so must every control of the tests: under Mono, async continuations go for good to the
    // first thread that made a control.
    sealed class Window : IDisposable
    {
        public const string User = "user@example.com", Password = "secret", Ready = "Ready to connect (secured 🔒)";
        private static readonly Control ui = StartUiThread();
        private MainForm form;

        private static Control StartUiThread()
        {
            Control control = null;
            var started = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                control = new Control();
                control.CreateControl();
                started.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            started.Wait();
            return control;
        }

        public static void OnUiThread(Action action) => ui.Invoke(action);

        public Window()
        {
            var shown = new ManualResetEventSlim();
            ui.Invoke(new Action(() =>
            {
                form = new MainForm();
                form.Shown += (s, e) => shown.Set();
                form.Show();
            }));
            shown.Wait(TimeSpan.FromSeconds(30));
        }

        public T Get<T>(Func<T> read) => (T)form.Invoke(read);

        public T Control<T>(int index = 0) where T : Control => Get(() => form.Controls.OfType<T>().ElementAt(index));

        public string SignIn(string email = User, string password = Password, string expected = Ready)
        {
            form.Invoke(new Action(() =>
            {
                Control<TextBox>(0).Text = email;
                Control<TextBox>(1).Text = password;
                Click("Login");
            }));
            return Status(expected);
        }

        public void Click(string text) =>
            form.Invoke(new Action(() => form.Controls.OfType<Button>().First(b => b.Text == text).PerformClick()));

        // The status label's text once it reads what is expected, or after 20 seconds
        public string Status(string expected)
        {
            for (var until = DateTime.Now.AddSeconds(20); DateTime.Now < until; Thread.Sleep(100))
            {
                if (Get(() => Control<Label>().Text) == expected) break;
            }
            return Get(() => Control<Label>().Text);
        }

        public void Dispose()
        {
            Click("Logout");
            Status("Not Connected");
            form.Invoke(new Action(form.Close));
        }
    }
}
