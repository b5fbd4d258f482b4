using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace TCheckerLoader.Tests
{
    /// <summary>
    /// Browse and Download through Form1, against the configurator stand-in on a pseudo-terminal.
    /// </summary>
    public class DownloadTests : IDisposable
    {
        static readonly string[] Records =
        {
            ":10000000000102030405060708090A0B0C0D0E0F78",
            ":0400100010111213A6",
            ":00000001FF",
        };

        readonly string folder = Path.Combine(Path.GetTempPath(), "ttploader-" + Guid.NewGuid().ToString("N"));
        Process configurator;

        public DownloadTests()
        {
            Directory.CreateDirectory(folder);
            Ui.Unplug();
        }

        public void Dispose()
        {
            if (configurator != null && !configurator.HasExited)
                configurator.Kill();
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Starts the stand-in, which lists its port in the registry, and returns that port.
        /// </summary>
        string PlugConfigurator()
        {
            ProcessStartInfo start = new ProcessStartInfo("mono",
                "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configurator.exe") + "\" \""
                + Path.Combine(folder, "flash.hex") + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Ui.RegistryFolder;
            configurator = Process.Start(start);
            return configurator.StandardOutput.ReadLine();
        }

        string HexFile(string text)
        {
            string path = Path.Combine(folder, "firmware.hex");
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Puts the path in the file box, clicks Download, says Yes to bootloader mode and waits
        /// for the upload to end; returns the status then.
        /// </summary>
        static string Download(Form1 form, string path)
        {
            Ui.Field<TextBox>(form, "textBox_Firmwaredatei").Text = path;
            // This is registered before the click because PerformClick does not return while the
            // message box is open; Ui's timer answers the box from inside that modal loop.
            Ui.Answer("Turn on Bootloader Mode", DialogResult.Yes);
            Ui.Field<Button>(form, "button_Download").PerformClick();
            BackgroundWorker upload = Ui.Field<BackgroundWorker>(form, "backgroundWorker_upload");
            // WaitUntil pumps messages, so the worker's completion and its result box run on this
            // thread; false after 60 seconds fails the test.
            Assert.True(Ui.WaitUntil(() => !upload.IsBusy, 60));
            return Ui.Status(form);
        }

        [Fact]
        public void DownloadSendsEachRecordAndTheConfiguratorTakesThem()
        {
            string port = PlugConfigurator();
            // A comment line and an empty line sit among the records, yet flash.hex must hold only
            // the three records, in order.
            string hex = HexFile("; comment\r\n" + Records[0] + "\r\n\r\n" + Records[1] + "\r\n" + Records[2] + "\r\n");
            Ui.Run(form =>
            {
                Assert.Equal("TTP Port: " + port, Ui.Status(form));
                Ui.Answer("Update Completed", DialogResult.OK);
                Assert.Equal("Update Completed.", Download(form, hex));
                Assert.Contains("Update Completed", Ui.Answered);
            });
            Assert.True(configurator.WaitForExit(10000));
            Assert.Equal(Records, File.ReadAllLines(Path.Combine(folder, "flash.hex")));
        }

        [Fact]
        public void FileWithLineFeedsAloneIsTakenToo()
        {
            PlugConfigurator();
            string hex = HexFile(string.Join("\n", Records) + "\n");
            Ui.Run(form =>
            {
                Ui.Answer("Update Completed", DialogResult.OK);
                Assert.Equal("Update Completed.", Download(form, hex));
            });
            Assert.True(configurator.WaitForExit(10000));
            Assert.Equal(Records, File.ReadAllLines(Path.Combine(folder, "flash.hex")));
        }

        [Fact]
        public void UnansweredRecordFailsAndEnablesTheControlsAgain()
        {
            PlugConfigurator();
            string hex = HexFile(Records[0] + "\r\n:0400100010111213A7\r\n" + Records[2] + "\r\n");
            Ui.Run(form =>
            {
                Ui.Answer("Update FAILED", DialogResult.OK);
                Assert.Equal("Update Failed.", Download(form, hex));
                Assert.Contains("Update FAILED", Ui.Answered);
                Assert.True(Ui.Field<Button>(form, "button_Download").Enabled);
                Assert.True(Ui.Field<Button>(form, "button_openFile").Enabled);
                Assert.True(Ui.Field<TextBox>(form, "textBox_Firmwaredatei").Enabled);
            });
            Assert.False(configurator.HasExited);
        }

        [Fact]
        public void EmptyFileBoxFails()
        {
            PlugConfigurator();
            Ui.Run(form =>
            {
                Ui.Answer("Update FAILED", DialogResult.OK);
                Assert.Equal("Update Failed.", Download(form, ""));
                Assert.Contains("Update FAILED", Ui.Answered);
            });
        }

        [Fact]
        public void NoToBootloaderModeStartsNoUpload()
        {
            Ui.Run(form =>
            {
                Ui.Answer("Turn on Bootloader Mode", DialogResult.No);
                Ui.Field<Button>(form, "button_Download").PerformClick();
                Assert.Contains("Turn on Bootloader Mode", Ui.Answered);
                Assert.False(Ui.Field<BackgroundWorker>(form, "backgroundWorker_upload").IsBusy);
                Assert.True(Ui.Field<Button>(form, "button_Download").Enabled);
            });
        }

        [Fact]
        public void BrowsePutsTheChosenFileInTheBoxAndCancelLeavesIt()
        {
            string hex = HexFile(Records[2] + "\r\n");
            Ui.Run(form =>
            {
                OpenFileDialog dialog = Ui.Field<OpenFileDialog>(form, "openFileDialog_Firmwaredatei");
                Button browse = Ui.Field<Button>(form, "button_openFile");
                TextBox box = Ui.Field<TextBox>(form, "textBox_Firmwaredatei");

                Ui.When("Open", open =>
                {
                    // fileNameComboBox and openSaveButton are fields of Mono's file dialog; typing
                    // the path and clicking the button fills the form's box.
                    Ui.Field<ComboBox>(dialog, "fileNameComboBox").Text = hex;
                    Ui.Field<Button>(dialog, "openSaveButton").PerformClick();
                });
                browse.PerformClick();
                Assert.Equal(hex, box.Text);

                // Cancel must leave the path chosen above in the box.
                Ui.Answer("Open", DialogResult.Cancel);
                browse.PerformClick();
                Assert.Contains("Open", Ui.Answered);
                Assert.Equal(hex, box.Text);
            });
        }
    }
}
