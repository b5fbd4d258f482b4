/*
 * Loads a .hex firmware file line by line into the TTP configurator over its serial port. The
 * constructor creates Class_TTP and a TTP_Listener whose attach events store the last reported
 * port name in TTPPortname, which the download later opens. The Download button asks the user to
 * put the device into bootloader mode and starts backgroundWorker_upload. ttpDownload then runs on
 * that worker and ends by passing a states value through ReportProgress, so ProgressChanged shows
 * the final message box on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using Seldarel.TTP;

namespace TCheckerLoader
{
    public partial class Form1 : Form
    {
        const byte STX = 0x02;
        const byte ETX = 0x03;
        const byte DLE = 0x10;

        #region Variablen

        readonly TTP_EventArgs _ttpEvent = new TTP_EventArgs("COM10");

        /// <summary>
        /// Filled by ttp_MessageReceived under a lock on the queue itself; any reader must take the
        /// same lock.
        /// </summary>
        public Queue<MessageReceived_EventArgs> MessageQueue = new Queue<MessageReceived_EventArgs>();

        public System.Timers.Timer MTimer = new System.Timers.Timer(1000);

        string updatePath = "";
        string xlsupdatePath = "";
        string tpbupdatePath = "";
        string TTPPortname = "";

        private volatile bool _requestStop;

        /// <summary>
        /// Variable für die TTP-Funktionen
        /// </summary>
        public Class_TTP Ttp;

        private TTP_Listener _ttpStatus;

        public bool TtpCleanLoad;

        // srnumber enthaelt die SerienNummer des TTP zum TTP_loader
        uint srnumber;

        const byte KANAL_TRANSCEIVER = 0;      // 868 MHz Transceiver Kanal
        const byte KANAL_INDUKTIVSCHNITTSTELLE = 1;      // Induktivschnittstelle Kanal
        const byte KANAL_SONSTIGES = 2;      // Behinhaltet Flash-Schreib-Buffering Kanal

        FileStream file;
        public List<byte[]> Fwblocks;
        public List<byte[]> Profblocks;
        public List<byte[]> ProfblockstPF;
        public List<byte[]> DelProfblocks;
        #endregion

        #region Constructor & Destructor

        System.Data.DataTable dt1;


        public Form1()
        {
            InitializeComponent();

            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            Version version = assembly.GetName().Version;

            // The designer sets Text to a single space, so version 2.3 gives the title "TTPLoader
            // 2.3" with two spaces. Only Major and Minor are shown.
            Text = @"TTPLoader" + Text + " " + version.Major + "." + version.Minor;

            Ttp = new Class_TTP();
            Ttp.NoRepeaters = true;
            Ttp.MessageReceived += ttp_MessageReceived;


            // Ttp is created first because the listener's constructor announces ports already
            // present at once, and the detach handlers call into Ttp.
            TtpStatus = new TTP_Listener(ttpListener_TTPAttached,
                ttpListener_TTPQueryDetache,
                ttpListener_TTPDetached,
                ttpListener_PowermodeChanged);

            StartPosition = FormStartPosition.CenterScreen;

            toolStripStatusBlockLbl.Alignment = ToolStripItemAlignment.Right;
        }
        #endregion

        #region Eigenschaften

        private TTP_Listener TtpStatus
        {
            get { return _ttpStatus; }
            set { _ttpStatus = value; }
        }

        /// <summary>
        /// Only the latest attached port is kept; with two devices, the download uses the one
        /// reported last.
        /// </summary>
        private void ttpListener_TTPAttached(object sender, TTP_EventArgs e)
        {
            TTPPortname = e.PortName;

            toolStripStatusLblTTPStatus.Text = @"TTP Port: " + TTPPortname;
        }

        private void ttpListener_TTPQueryDetache(object sender, TTP_EventArgs e)
        {
            Ttp.SetLED(Class_TTP.LEDSTATE.BLINK, Class_TTP.LEDSTATE.OFF, Class_TTP.LEDSTATE.GREEN);
        }

        /// <summary>
        /// Runs for any detached port, whatever e.PortName holds.
        /// </summary>
        private void ttpListener_TTPDetached(object sender, TTP_EventArgs e)
        {
            // Falls Port noch aktiv, das muss geschlossen werden
            if (Ttp.IsPortOpen) Ttp.PortClose();

            toolStripStatusLblTTPStatus.Text = @"TTP Not found";
        }

        private void ttpListener_PowermodeChanged(object sender, PowerMode_EventArgs e)
        {
        }

        private void ttp_MessageReceived(object sender, MessageReceived_EventArgs e)
        {
            // && binds tighter than ||, so the length of 11 is checked only when the first byte is
            // 0x01. First bytes 0x00, 0x02 and 0x03 pass at any length.
            if (e.Message.Length == 11 && e.Message[0] == 0x01 || e.Message[0] == 0x03 || (e.Message[0] == 0x00 || e.Message[0] == 0x02))
            {
                if ((e.Message[0] / 32) == 0)
                {
                    lock (MessageQueue) { MessageQueue.Enqueue(e); }
                    // If the worker is busy, this waits 100 ms once and starts it only if it has
                    // finished by then; otherwise the message stays queued. RunWorkerAsync on a
                    // busy worker throws InvalidOperationException, hence the IsBusy checks.
                    if (backgroundWorker_Messages.IsBusy)
                    {
                        if (MessageQueue.Count >= 1)
                        {
                            Thread.Sleep(100);
                            if (!backgroundWorker_Messages.IsBusy)
                            {
                                backgroundWorker_Messages.RunWorkerAsync();
                            }
                        }
                    }
                    else
                    {
                        backgroundWorker_Messages.RunWorkerAsync();
                    }
                }
            }
        }

        private void backgroundWorker_Messages_DoWork(object sender, DoWorkEventArgs e)
        {
        }
        #endregion

        #region Form Events

        #region OnClosing
        /// <summary>
        /// Fragt beim Schließen der Anwendung ob die Anwendung geschlossen werden soll.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Yes lets the close go ahead after a 200 ms pause; No sets Cancel, so the form stays
            // open.
            if (MessageBox.Show("Are you sure to exit?",
                            "Exit",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question) == DialogResult.Yes)
            {
                Thread.Sleep(200);
                e.Cancel = false;
            }
            else
                e.Cancel = true;
        }
        #endregion
        #endregion

        #region Form_Load

        private void Form1_Load(object sender, EventArgs e)
        {
            // ReportProgress in ttpDownload throws InvalidOperationException unless this is true,
            // so it must be set before the first download.
            backgroundWorker_upload.WorkerReportsProgress = true;

            Activate();
        }
        #endregion

        #region Button_Quit
        private void btnQuit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }
        #endregion

        #region Button_Select_Updatedatei
        private void btnsfUpdate_Click(object sender, EventArgs e)
        {
        }
        #endregion

        #region Hex_File
        #region Function_Hex_File
        /// <summary>
        /// Lädt die gewählte Firmware-Datei auf den TTP.
        /// </summary>
        private void ttpDownload()
        {
            // Runs on the upload worker thread; controls are read and changed only through Invoke.
            StreamReader SR = null;
            SerialPort HexSerPort = null;

            // Invoke blocks until the UI thread has disabled the controls, so they are off before
            // the wait below begins.
            Invoke(((MethodInvoker)(() =>
            {
                button_Download.Enabled = false;
                button_Cancel.Enabled = false;
                button_openFile.Enabled = false;

                textBox_Firmwaredatei.Enabled = false;

            })));

            ///wait for inicialition Flash on configurator.
            Thread.Sleep(5000);

            // Any exception inside goes to the catch, which restores the controls and reports
            // MessageUnplugAndPlugFail. This covers a port that cannot be opened, an unreadable
            // file and the acknowledgement timeout.
            try
            {
                string Answer;
                string inputLine;
                int Zaehler;

                MethodInvoker m = null;
                {
                    ///Open serial port.
                    HexSerPort = new SerialPort(TTPPortname, 38400);
                    // The port opened is the name last set by TTPAttached.
                    Thread.Sleep(500);
                    HexSerPort.Open();

                    long ReadySize = 0;
                    // The file box is read on the UI thread, as this runs on the worker thread.
                    string fileName = (string)Invoke((Func<string>)(() => textBox_Firmwaredatei.Text));
                    // fi.Length is the progress denominator. For an empty file EndOfStream is true
                    // at once, so the loop and its division never run.
                    System.IO.FileInfo fi = new System.IO.FileInfo(fileName);

                    SR = new StreamReader(fileName);


                    // Set through Invoke, like the later progress updates.
                    Invoke((MethodInvoker)(() => progressBar.Value = 0));

                    ///Read Hex File to end of file
                    while (SR.EndOfStream == false)
                    {

                        ///Read one line from hex file
                        inputLine = SR.ReadLine();

                        ///Skip empty lines and comment lines.
                        if ((inputLine == "") || (inputLine[0] == ';'))
                            continue;

                        ///Write the line to the configurator.
                        HexSerPort.Write(inputLine + "\r");
                        // Each ReadExisting replaces Answer rather than appending to it, so the
                        // 0x06 must arrive in the chunk read last.
                        Answer = "";

                        ///Wait up to about 2 seconds for the answer 06 from the configurator.
                        Zaehler = 0;
                        // Zaehler counts passes with a 1 ms sleep each, so 2000 passes take at
                        // least about two seconds; Sleep(1) often lasts longer.
                        while (!Answer.Contains((Char)0x6) && Zaehler < 2000)
                        {
                            Application.DoEvents();
                            if (HexSerPort.BytesToRead > 0)
                                Answer = HexSerPort.ReadExisting();

                            Zaehler++;

                            Application.DoEvents();

                            Thread.Sleep(1);
                        }

                        ///If it stops waiting and still not find "06." then upload has been failed.
                        if (Zaehler == 2000)
                        {
                            // Jumps to the catch; lines already written stay sent.
                            throw new Exception("timeout");
                        }

                        // Adds two for the line ending in the file (CR LF), so the sum tracks
                        // bytes read. A 43-character line adds 45; in a 4500-byte file that is 1%.
                        // With LF alone the sum would pass the file's length, so it stops there.
                        ReadySize = Math.Min(ReadySize + inputLine.Length + 2, fi.Length);

                        // The delegate is built once and captures ReadySize, so every Invoke reads
                        // the current total. Example: 2250 of 4500 bytes sets the bar to 50.
                        if (m == null)
                        {
                            m = delegate
                                    {
                                        progressBar.Value = (int)((100 * ReadySize) / fi.Length);
                                    };
                        }

                        Invoke(m);

                        Application.DoEvents();
                    }
                }

                ///sending 0x00, special character to firmware on configurator which force it to reboot to recover new firmware.
                HexSerPort.Write(new byte[] { 0 }, 0, 1);

                ///Close serial port
                HexSerPort.Close();

                // The worker pauses 8 seconds before re-enabling the controls below.
                Thread.Sleep(8000);
            }
            catch (Exception)
            {
                // Reader and port are closed here because the return skips the normal cleanup
                // after the try.
                if (SR != null)
                    SR.Close();

                Invoke(((MethodInvoker)(() =>
                {
                    button_Download.Enabled = true;
                    progressBar.Value = 0;
                    button_Cancel.Enabled = true;
                    button_openFile.Enabled = true;

                    textBox_Firmwaredatei.Enabled = true;
                })));

                if (HexSerPort != null)
                    HexSerPort.Close();

                Invoke((MethodInvoker)(() => toolStripStatusLblTTPStatus.Text = "Update Failed."));

                // The percent argument is ignored; ProgressChanged reads only UserState and shows
                // the failure box on the UI thread.
                backgroundWorker_upload.ReportProgress(0, states.MessageUnplugAndPlugFail);

                return;
            }

            if (SR != null)
                SR.Close();

            ///Enable the download button (restore default setting.)
            Invoke(((MethodInvoker)(() =>
            {
                button_Download.Enabled = true;
                progressBar.Value = 0;
                button_Cancel.Enabled = true;
                button_openFile.Enabled = true;
                textBox_Firmwaredatei.Enabled = true;
            })));

            // The port was already closed in the try. This close has its own try so that an error
            // here cannot stop the completion status and message.
            try
            {
                if (HexSerPort != null)
                    HexSerPort.Close();

            }
            catch
            {
            }

            Invoke((MethodInvoker)(() => toolStripStatusLblTTPStatus.Text = "Update Completed."));

            backgroundWorker_upload.ReportProgress(0, states.MessageUnplugAndPlug);
        }

        private void button_openFile_Click(object sender, EventArgs e)
        {
            // Cancel keeps the previous path in the text box.
            if (openFileDialog_Firmwaredatei.ShowDialog() == DialogResult.Cancel)
                return;

            textBox_Firmwaredatei.Text = openFileDialog_Firmwaredatei.FileName;
        }

        private void button_Download_Click(object sender, EventArgs e)
        {
            DialogResult result1 = MessageBox.Show("Unplug the usb interface of the configurator and plug it back while pressing and holding the Go button on the configurator and release the GO button after you plugged usb interface back.\n\nNote: If it is done correctly then you must be seeing solid red light on the configurator.\n\nDo you want to continue.?", "Turn on Bootloader Mode", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (result1 == DialogResult.No)
                return;

            // Disabling the button before starting keeps a second click from calling
            // RunWorkerAsync on a busy worker, which throws InvalidOperationException.
            button_Download.Enabled = false;

            backgroundWorker_upload.RunWorkerAsync();
        }

        private void backgroundWorker_upload_DoWork(object sender, DoWorkEventArgs e)
        {
            ttpDownload();
        }

        private void backgroundWorker_upload_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Unboxing cast: only ttpDownload reports progress, and it always passes a states
            // value.
            states state = (states)e.UserState;

            if(state == states.MessageUnplugAndPlug)
            {
                MessageBox.Show("Please unplug and plug the configurator.", "Update Completed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if(state == states.MessageUnplugAndPlugFail)
            {
                MessageBox.Show("Please unplug and plug the configurator.", "Update FAILED", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Tells ProgressChanged which box to show after a download: success or failure.
        /// </summary>
        enum states
        {
            MessageUnplugAndPlug,
            MessageUnplugAndPlugFail
        }
        #endregion
        #endregion
    }
}
