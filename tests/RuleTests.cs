using System.Drawing;
using System.Text;
using System.Windows.Forms;
using MivoDex.Backend;
using MivoDex.Frontend;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    // The rules that the jobs rest on.
    public class RuleTests
    {
        [Fact]
        public void Readconfigs_KeepsAValueEncrypted_UntilItIsDeleted()
        {
            Readconfigs.SaveTemp("rule", "a-secret-token");
            Assert.Equal("a-secret-token", Readconfigs.ReadTemp("rule"));
            string stored = File.ReadAllText(Path.Combine(Path.GetTempPath(), "DeviceClient", "rule"));
            Assert.DoesNotContain("a-secret-token", stored);

            Readconfigs.DeleteTemp("rule");
            Assert.Null(Readconfigs.ReadTemp("rule"));
            Readconfigs.DeleteConfig("never-saved");
        }

        [Fact]
        public void RegistryWriter_KeepsOneDevice_AndReadsTheUserFromTheAccessToken()
        {
            Assert.Equal(new RegistryWriter().GetUUID(), new RegistryWriter().GetUUID());
            Assert.Equal(new RegistryWriter().GetFingerprint(), new RegistryWriter().GetFingerprint());

            string payload = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"userid\":\"42\",\"n\":\"~~\"}"))
                .TrimEnd('=').Replace('+', '-').Replace('/', '_');
            Readconfigs.SaveTemp("access", "e30." + payload + ".signature");
            Assert.Equal("42", new RegistryWriter().GetUserID());
            Readconfigs.DeleteTemp("access");
            Assert.Null(new RegistryWriter().GetUserID());
        }

        [Fact]
        public void StatusController_ShowsEachColour_AndAnUnknownStatusAsNotConnected() => Window.OnUiThread(() =>
        {
            var dot = new PictureBox();
            var label = new Label();
            var status = new StatusController(dot, label);
            var expected = new[]
            {
                ("ok", "Ready to connect (secured 🔒)", Color.Green),
                ("connected", "Connected", Color.LightGreen),
                ("reconnecting", "Reconnecting...", Color.Yellow),
                ("disconnected", "Not Ready", Color.Red),
                ("no-such-status", "Not Connected", Color.Red),
            };
            foreach (var (name, text, colour) in expected)
            {
                status.SetStatus(name);
                Assert.Equal(text, label.Text);
                Assert.Equal(colour.ToArgb(), ((Bitmap)dot.Image).GetPixel(8, 8).ToArgb());
            }
        });

        [Fact]
        public void FileHandler_ClosesAStalledTransfer_SoTheNextChunkStartsTheFileAgain()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "ReceivedFiles", "stalled.txt");
            var files = new FileHandler();
            JObject Chunk(string text, bool isLast) =>
                new JObject { ["name"] = "stalled.txt", ["chunk"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(text)), ["isLast"] = isLast };

            files.HandleChunk(Chunk("lost ", false));
            Thread.Sleep(20);
            files.CleanupInactiveFiles(TimeSpan.FromMilliseconds(10));
            files.HandleChunk(Chunk("whole", true));
            Assert.Equal("whole", File.ReadAllText(path));
        }
    }
}
