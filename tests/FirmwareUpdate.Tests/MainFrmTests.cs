using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FirmwareUpdate.DataFrame;
using FirmwareUpdate.Service.Impl;
using FirmwareUpdate.Utils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FirmwareUpdate.Tests
{
    /// <summary>
    /// Two pseudo-terminal pairs listed as serial ports in the test's own Mono registry: the
    /// boot-loader stand-in answers on the first, nothing answers on the second. A third listed
    /// port does not exist.
    /// </summary>
    public class SerialLines : IDisposable
    {
        /// <summary>
        /// A new directory per fixture keeps the pseudo-terminal links, registry and image of
        /// parallel test runs apart.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "fwtest-" + Guid.NewGuid().ToString("N"));
        public string BootPort { get { return Path.Combine(Dir, "boot-host"); } }
        public string SilentPort { get { return Path.Combine(Dir, "silent-host"); } }
        public string MissingPort { get { return Path.Combine(Dir, "missing-host"); } }
        public string ImageFile { get { return Path.Combine(Dir, "image.bin"); } }
        readonly List<Process> helpers = new List<Process>();

        public SerialLines()
        {
            string keyDir = Path.Combine(Dir, "registry", "LocalMachine", "hardware", "devicemap", "serialcomm");
            Directory.CreateDirectory(keyDir);
            // This is set before any form is created, so Mono's file-based registry in this
            // process resolves to the test's own directory.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Dir, "registry"));
            // Each socat joins two pseudo-terminals under the link names. raw and echo=0 pass
            // bytes unchanged and send nothing back on their own.
            Start("socat", string.Format("pty,raw,echo=0,link={0}/boot-host pty,raw,echo=0,link={0}/boot-dev", Dir));
            Start("socat", string.Format("pty,raw,echo=0,link={0}/silent-host pty,raw,echo=0,link={0}/silent-dev", Dir));
            // The loop polls up to 100 times at 50 ms, about 5 seconds, for the links to appear.
            // silent-dev is not awaited because nothing opens it.
            for (int i = 0; i < 100 && !new[] { "boot-host", "boot-dev", "silent-host" }.All(n => File.Exists(Path.Combine(Dir, n))); i++)
                Thread.Sleep(50);
            // The three paths are listed as Serial0 to Serial2. missing-host is never created, so
            // it is listed but cannot be opened.
            File.WriteAllText(Path.Combine(keyDir, "values.xml"), string.Format(
                "<values>\n<value name=\"Serial0\" type=\"string\">{0}</value>\n<value name=\"Serial1\" type=\"string\">{1}</value>\n<value name=\"Serial2\" type=\"string\">{2}</value>\n</values>\n",
                BootPort, SilentPort, MissingPort));
            Start("mono", string.Format("\"{0}\" {1}/boot-dev {2}", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BootDevice.exe"), Dir, ImageFile));
        }

        /// <summary>
        /// Every started process is recorded so that Dispose can kill it, including programs the
        /// tests launch themselves.
        /// </summary>
        public Process Start(string file, string args)
        {
            var process = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, WorkingDirectory = Dir });
            helpers.Add(process);
            return process;
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException for a process that has already exited, and
            // that case is skipped.
            foreach (Process p in helpers) { try { p.Kill(); } catch (InvalidOperationException) { } }
            Directory.Delete(Dir, true);
        }
    }

    /// <summary>
    /// One SerialLines instance is shared by every test in this class, so the helper processes are
    /// started only once.
    /// </summary>
    public class MainFrmTests : IClassFixture<SerialLines>
    {
        readonly SerialLines lines;

        public MainFrmTests(SerialLines lines)
        {
            this.lines = lines;
        }

        static T Field<T>(MainFrm form, string name)
        {
            return (T)typeof(MainFrm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// With no args, the handler gets the usual (sender, EventArgs) pair. Any args given are
        /// passed as they are.
        /// </summary>
        static void Call(MainFrm form, string handler, params object[] args)
        {
            typeof(MainFrm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args.Length == 0 ? new object[] { form, EventArgs.Empty } : args);
        }

        /// <summary>
        /// It polls every 20 ms. done is checked once more at the end, so a condition met at the
        /// deadline still counts.
        /// </summary>
        static bool WaitFor(Func<bool> done, int ms)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < ms)
                Thread.Sleep(20);
            return done();
        }

        /// <summary>
        /// Shows the form in English and opens the given listed port with its Open button.
        /// </summary>
        MainFrm OpenOn(string port)
        {
            var form = new MainFrm("en");
            form.Show();
            Field<ComboBox>(form, "PortCmb").SelectedItem = port;
            Call(form, "okBtn_Click");
            Assert.True(Field<System.IO.Ports.SerialPort>(form, "serialPort1").IsOpen);
            return form;
        }

        /// <summary>
        /// Waits for the message box that another thread shows and closes it on that thread.
        /// </summary>
        static string CloseMessageBox()
        {
            // Any visible form other than MainFrm is taken as the box. Its caption comes from
            // UILocalizeHelper, which is "Info" or "Error" in English.
            Form box = null;
            Assert.True(WaitFor(() => (box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !(f is MainFrm) && f.Visible)) != null, 5000));
            string caption = box.Text;
            // BeginInvoke runs Close on the thread that owns the box, which is the thread blocked
            // in its modal loop.
            box.BeginInvoke(new Action(box.Close));
            WaitFor(() => !box.Visible, 2000);
            return caption;
        }

        static void CloseForm(MainFrm form)
        {
            // While the port is open, okBtn reads "Close", so a second click closes the port
            // before the form is hidden.
            Call(form, "okBtn_Click");
            form.Hide();
        }

        [Fact]
        public void FormStartsInEnglishWithTheSettingsFromAppConfig()
        {
            var form = new MainFrm("en");
            form.Show();
            Assert.Equal("Port:", Field<Label>(form, "ulbPort").Text);
            Assert.Equal("Program Update", Field<GroupBox>(form, "ugbProgram").Text);
            Assert.Equal("Open", Field<Button>(form, "okBtn").Text);
            Assert.Equal("Download", Field<Button>(form, "downLoadBtn").Text);
            Assert.Equal("19200", Field<ComboBox>(form, "baudrateCmb").SelectedItem);
            Assert.Equal("8", Field<ComboBox>(form, "dataBitCmb").SelectedItem);
            Assert.Equal("Pack1", Field<ComboBox>(form, "packCmb").Text);
            // Sorting makes the check independent of listing order; the three paths sort boot,
            // missing, silent.
            Assert.Equal(new[] { lines.BootPort, lines.MissingPort, lines.SilentPort }, Field<ComboBox>(form, "PortCmb").Items.Cast<string>().OrderBy(p => p));
            Assert.False(Field<Button>(form, "browseBtn").Enabled);
            form.Hide();
        }

        [Fact]
        public void ProgramStartsWithoutArguments()
        {
            Process program = lines.Start("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FirmwareUpdate.exe") + "\"");
            // Still running after 4 seconds means it started without arguments and did not exit.
            // Dispose kills it afterwards.
            Assert.False(program.WaitForExit(4000));
        }

        [Fact]
        public void PortListRefreshKeepsTheChosenPort()
        {
            var form = new MainFrm("en");
            form.Show();
            var ports = Field<ComboBox>(form, "PortCmb");
            object chosen = ports.Items[ports.Items.Count - 1];
            ports.SelectedItem = chosen;
            // (object)null passes one null argument rather than the default sender and EventArgs
            // pair.
            var refresh = new Thread(() => Call(form, "updateSerialPortList", (object)null));
            refresh.Start();
            refresh.Join();
            // DoEvents lets the UI thread run any work the refresh posted to it before the
            // selection is checked.
            Application.DoEvents();
            Assert.Equal(chosen, ports.SelectedItem);
            form.Hide();
        }

        [Fact]
        public void PortThatFailsToOpenLeavesTheFormClosed()
        {
            var form = new MainFrm("en");
            form.Show();
            Field<ComboBox>(form, "PortCmb").SelectedItem = lines.MissingPort;
            Call(form, "okBtn_Click");
            Assert.False(Field<System.IO.Ports.SerialPort>(form, "serialPort1").IsOpen);
            Assert.Equal("Open", Field<Button>(form, "okBtn").Text);
            Assert.True(Field<ComboBox>(form, "PortCmb").Enabled);
            Assert.False(Field<Button>(form, "browseBtn").Enabled);
            form.Hide();
        }

        [Fact]
        public void DeviceChangeKeepsAListedOpenPort()
        {
            MainFrm form = OpenOn(lines.BootPort);
            // WM_DEVICECHANGE with DBT_DEVNODES_CHANGED; a removal warning would be modal on the
            // calling thread.
            var change = new Thread(() => Call(form, "WndProc", Message.Create(form.Handle, 0x0219, (IntPtr)0x0007, IntPtr.Zero)));
            // A background thread cannot keep the test host alive if a modal box leaves it
            // blocked.
            change.IsBackground = true;
            change.Start();
            bool returned = change.Join(3000);
            // If the handler has not returned, the box it raised is closed so the thread can
            // finish before the failing assert.
            if (!returned) CloseMessageBox();
            Assert.True(returned);
            Assert.True(Field<System.IO.Ports.SerialPort>(form, "serialPort1").IsOpen);
            Assert.Equal("Close", Field<Button>(form, "okBtn").Text);
            CloseForm(form);
        }

        [Fact]
        public void DownloadSendsTheImagePacketByPacketToTheBootLoader()
        {
            string ehex = Path.Combine(lines.Dir, "firmware.ehex");
            // 75 records of 16 bytes give exactly 1200 bytes. All records sit at address 0, and
            // the reader keeps them in file order.
            var data = Enumerable.Range(0, 1200).Select(i => (byte)(i * 7 + 0x80)).ToArray();
            File.WriteAllLines(ehex, Enumerable.Range(0, 75).Select(line =>
                ":10000000" + string.Concat(data.Skip(line * 16).Take(16).Select(b => b.ToString("X2"))) + "00"));
            MainFrm form = OpenOn(lines.BootPort);
            UpdateProgramImpl.programData = SourceDealUtil.getValidBytesDataFromFile(ehex);
            Call(form, "downLoadBtn_Click");
            Assert.Equal("Cancel", Field<Button>(form, "downLoadBtn").Text);

            Assert.True(WaitFor(() => Field<Button>(form, "downLoadBtn").Text == "Download", 20000));
            Assert.True(UpdateProgramImpl.IsSucess);
            Assert.Equal(3, Field<ProgressBar>(form, "prbDownload").Value);
            Assert.Equal(data.Concat(new byte[1536 - 1200]).ToArray(), File.ReadAllBytes(lines.ImageFile));
            Assert.Equal("Info", CloseMessageBox());
            CloseForm(form);
        }

        [Fact]
        public void RefusedFrameStopsWithFileSelectionEnabled()
        {
            MainFrm form = OpenOn(lines.BootPort);
            // Starting from true shows that the refusal itself clears IsSucess.
            UpdateProgramImpl.IsSucess = true;
            // The boot loader answers a command it does not know with RFN; the error box that
            // follows is modal on the sending thread.
            var send = new Thread(() => Call(form, "sendBootDataFrame", new BootDataFrame('W', 'F', 'X', new byte[0])));
            send.IsBackground = true;
            send.Start();
            Assert.Equal("Error", CloseMessageBox());
            Assert.False(UpdateProgramImpl.IsSucess);
            Assert.True(Field<Button>(form, "browseBtn").Enabled);
            CloseForm(form);
        }

        [Fact]
        public void NoReplyStopsTheDownloadWithFileSelectionEnabled()
        {
            MainFrm form = OpenOn(lines.SilentPort);
            UpdateProgramImpl.programData = new byte[600];
            Call(form, "downLoadBtn_Click");
            // File selection is disabled while the download runs. The same control is checked
            // again after the no-reply error to show it is enabled once more.
            Assert.False(Field<Button>(form, "browseBtn").Enabled);
            Assert.Equal("Error", CloseMessageBox());
            Assert.False(UpdateProgramImpl.IsSucess);
            Assert.True(Field<Button>(form, "browseBtn").Enabled);
            CloseForm(form);
        }
    }
}
