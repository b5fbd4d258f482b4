using System;
using System.IO.Ports;

namespace Seldarel.TTP
{
    #region DebugPrint_EventArgs

    /// <summary>
    /// Class to catch and store "DebugPrint" events
    /// (in general not to be called from outside)
    /// </summary>
    public class DebugPrint_EventArgs : EventArgs
    {
        /// <summary>
        /// (field only)
        /// </summary>
        public string Debugtext;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="debugtext">Debug text</param>
        public DebugPrint_EventArgs(string debugtext) : base()
        {
            // Stored as given, so a null text reaches handlers as null.
            Debugtext = debugtext;
        }
    }
    #endregion

    #region DownloadFinished_EventArgs

    /// <summary>
    /// Class to store "DownloadTTPComplete"
    /// (in general not to be called from outside)
    /// </summary>
    public class DownloadTTPComplete_EventArgs : EventArgs
    {
        /// <summary>
        /// (field only)
        /// </summary>
        public string ErrorDescription;

        /// <summary>
        /// (field only)
        /// </summary>
        public Boolean Button;
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errorDescription">Error text if the Download was not successfull</param>
        /// <param name="button">"btnDown.Enabled"</param>
        public DownloadTTPComplete_EventArgs(string errorDescription, Boolean button) : base()
        {
            // Empty or null when the download succeeded; handlers should check this before showing
            // an error.
            ErrorDescription = errorDescription;
            // Carries the enabled state the download button should take once the event is handled.
            Button = button;
        }
    }
    #endregion

    #region MessageReceived_EventArgs

    /// <summary>
    /// Class for storing detailed Information about received messages
    /// </summary>
    public class MessageReceived_EventArgs : EventArgs
    {
        private DateTime mTimeStamp;

        #region Properties

        /// <summary>
        /// (field only)
        /// </summary>
        public byte[] Message;

        /// <summary>
        /// (field only)
        /// </summary>
        public byte Signal;

        /// <summary>
        /// (field only)
        /// </summary>
        public byte Background;

        /// <summary>
        /// Time stamp (UTC) of the reception
        /// </summary>
        public DateTime TimeStamp
        {
            // Set once in the constructor, so it records when the event arguments were built, not
            // when the bytes came off the wire.
            get { return mTimeStamp; }
        }

        /// <summary>
        /// Lists all bytes of a message
        /// </summary>
        /// <returns>A string containing all the bytes</returns>
        public string Dump()
        {
            // Each byte is written in decimal with a trailing space, so {1, 255} gives "1 255 ". A
            // null Message throws here.
            string mess = "";
            int i;
            for (i = 0; i < Message.Length; i++)
            {
                // Concatenation copies the string on every pass, so cost grows with the square of
                // the message length.
                mess = mess + Message[i].ToString() + " ";
            }
            return mess;
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">Complete message received via TTP</param>
        /// <param name="signal">Signal intensity of the received message</param>
        /// <param name="background">Background noise value of the received message</param>
        public MessageReceived_EventArgs(byte[] message, Byte signal, Byte background) : base()
        {
            // Taken in UTC so timestamps stay comparable across time zones and clock changes.
            mTimeStamp = System.DateTime.UtcNow;

            // The array is stored, not copied; later changes by the sender show through here.
            Message = message;
            Signal = signal;
            Background = background;
        }
        #endregion
    }
    #endregion

    #region TTP_EventArgs

    /// <summary>
    /// Class for "TTPDeviceAttached", "TTPDeviceRemoved", "...Query" EventHandler
    /// </summary>
    public class TTP_EventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Portname of the connected TTP
        /// </summary>
        public string PortName;
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="portName">Name of the serial port</param>
        public TTP_EventArgs(string portName) : base()
        {
            // May be empty when the event refers to no particular port, as in the query-remove
            // notice.
            PortName = portName;
        }
        #endregion
    }
    #endregion

    #region PowerModeEvent

    /// <summary>
    /// Tells handlers whether the system is suspending (true) or resuming (false).
    /// </summary>
    public class PowerMode_EventArgs : EventArgs
    {
        #region Properties

        public bool Suspend;
        #endregion

        #region Constructor

        /// <summary>
        /// Konstruktor
        /// </summary>
        public PowerMode_EventArgs(bool suspend)
            : base()
        {
            // True means a suspend is underway; false covers every other power message.
            Suspend = suspend;
        }
        #endregion
    }
    #endregion

    #region Class_TTP

    /// <summary>
    /// The TTP configurator on its serial port
    /// </summary>
    public class Class_TTP
    {
        /// <summary>
        /// States of the configurator's LEDs
        /// </summary>
        public enum LEDSTATE
        {
            OFF,
            GREEN,
            BLINK
        }

        private SerialPort mPort = new SerialPort();

        /// <summary>
        /// (field only)
        /// </summary>
        public bool NoRepeaters;

        /// <summary>
        /// Is raised for each message received from the TTP
        /// </summary>
        public event MessageReceivedEventHandler MessageReceived;

        /// <summary>
        /// Tells whether the port to the TTP is open
        /// </summary>
        public bool IsPortOpen
        {
            get { return mPort.IsOpen; }
        }

        /// <summary>
        /// Closes the port to the TTP
        /// </summary>
        public void PortClose()
        {
            mPort.Close();
        }

        /// <summary>
        /// Sends the three LED states to the TTP, if its port is open
        /// </summary>
        public void SetLED(LEDSTATE state1, LEDSTATE state2, LEDSTATE state3)
        {
            if (mPort.IsOpen)
                mPort.Write(new byte[] { (byte)state1, (byte)state2, (byte)state3 }, 0, 3);
        }
    }
    #endregion
}
