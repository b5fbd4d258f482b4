/*
 * Tracks which serial port names the usbser driver lists in the registry and turns UsbDetector's
 * arrival and removal notifications into per-port attach and detach events. Each device
 * notification first copies TTPList, then rebuilds it through fillTTPMap and GetPortNames, then
 * compares the two, so only ports that appeared or vanished are reported. Query-remove and power
 * notifications are passed on directly. The constructor that takes handlers also reports every
 * port present at startup through TTPAttached.
 */
using System;
using System.Collections.Generic;
using TCheckerLoader;

namespace Seldarel.TTP
{
    internal class TTP_Listener
    {
        #region Declarations

        public delegate void ttpListener_TTPEvent(object sender, TTP_EventArgs e);
        public event TTPEventHandler TTPAttached;
        public event TTPEventHandler TTPQueryRemove;
        public event TTPEventHandler TTPDetached;

        public delegate void ttpListener_PowerModeEvent(object sender, PowerMode_EventArgs e);
        public event PowerModeEventHandler PowerModeChanged;

        /// <summary>
        /// Current port names, cleared and refilled in place by fillTTPMap. GetTTPPortMap hands out
        /// this same instance, so callers see it change.
        /// </summary>
        List<string> TTPList = new List<string>();
        
        UsbDetector usbDetector;
        #endregion

        #region Constructor & Destructor
        /// <summary>
        /// Constructor
        /// </summary>
        public TTP_Listener(ttpListener_TTPEvent TTPDeviceAttachedEventMethod,
                            ttpListener_TTPEvent TTPQueryRemoveEventMethod,
                            ttpListener_TTPEvent TTPDeviceRemovedEventMethod,
                            ttpListener_PowerModeEvent PowerModeEventMethod)
            : base()
        {
            if (TTPDeviceAttachedEventMethod != null)
                TTPAttached += new TTPEventHandler(TTPDeviceAttachedEventMethod);
            if (TTPQueryRemoveEventMethod != null)
                TTPQueryRemove += new TTPEventHandler(TTPQueryRemoveEventMethod);
            if (TTPDeviceRemovedEventMethod != null)
                TTPDetached += new TTPEventHandler(TTPDeviceRemovedEventMethod);

            if (PowerModeEventMethod != null)
                PowerModeChanged += new PowerModeEventHandler(PowerModeEventMethod);

            usbDetector = new UsbDetector();
            usbDetector.DeviceArrived +=
                new UsbDetectorEventHandler(usbDetector_DeviceArrived);

            usbDetector.DeviceRemoved +=
                new UsbDetectorEventHandler(usbDetector_DeviceRemoved);

            usbDetector.QueryRemove +=
                new UsbDetectorEventHandler(usbDetector_QueryRemove);

            usbDetector.PowerMessage +=
                new UsbDetectorEventHandler(usbDetector_PowerMessage);

            // Initial:
            // TTP-Liste neu aufbauen
            fillTTPMap();

            // neue TTPs retournieren
            try
            {
                // Reports each port found by the initial fillTTPMap, because the change handlers
                // below report only differences from a previous list and would never announce
                // these. An InvalidOperationException from a subscriber stops the remaining
                // announcements and is only logged.
                if (TTPAttached != null)
                    foreach (string portName in TTPList)
                        TTPAttached(this, new TTP_EventArgs(portName));
            }
            catch (InvalidOperationException ex)
            {
                Global.Debug(Global.DebugMode.Debug, "TTP::TTP_Listener() : " + ex.Message);
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TTP_Listener()
            : base()
        {
            // This overload does not subscribe to power messages and raises nothing at
            // construction, but it still builds the initial list, so GetTTPPortMap is filled at
            // once.
            usbDetector = new UsbDetector();
            usbDetector.DeviceArrived +=
                new UsbDetectorEventHandler(usbDetector_DeviceArrived);

            usbDetector.DeviceRemoved +=
                new UsbDetectorEventHandler(usbDetector_DeviceRemoved);

            usbDetector.QueryRemove +=
                new UsbDetectorEventHandler(usbDetector_QueryRemove);

            // Initial:
            // TTP-Liste neu aufbauen
            fillTTPMap();
        }
        #endregion

        #region EventHandlers
        private void usbDetector_QueryRemove(object sender, UsbDetectorEventArgs e)
        {
            // Subscribers get an empty PortName here, so they cannot tell which port is going.
            TTP_EventArgs ttpEvent = new TTP_EventArgs("");
            if (TTPQueryRemove != null)
                TTPQueryRemove(this, ttpEvent);
        }

        /// <summary>
        /// The copy is needed because fillTTPMap clears and refills the same list. Example: old
        /// [COM3, COM5] and registry now [COM5] give one TTPDetached for COM3. Exceptions from
        /// subscribers are not caught here.
        /// </summary>
        private void usbDetector_DeviceRemoved(object sender, UsbDetectorEventArgs e)
        {
            // TTP-Liste alt
            List<string> oldMap = new List<string>(TTPList);

            // TTP-Liste neu aufbauen
            fillTTPMap();

            // Prüfen ob Verbindung wegfällt
            foreach (string portName in oldMap)
                if (!TTPList.Contains(portName))
                {
                    TTP_EventArgs ttpEvent = new TTP_EventArgs(portName);
                    if (TTPDetached != null)
                        TTPDetached(this, ttpEvent);
                }
        }

        /// <summary>
        /// Ports in the new list but not in the copy raise TTPAttached. Any exception, from the
        /// registry scan or a subscriber, is swallowed, and any new ports later in that pass are
        /// then not reported.
        /// </summary>
        private void usbDetector_DeviceArrived(object sender, UsbDetectorEventArgs e)
        {
            try
            {
                // TTP-Liste alt
                List<string> oldMap = new List<string>(TTPList);

                // TTP-Liste neu aufbauen
                fillTTPMap();

                // Prüfen ob neue Verbindung hinzugekommen ist
                foreach (string portName in TTPList)
                    if (!oldMap.Contains(portName))
                    {
                        TTP_EventArgs ttpEvent = new TTP_EventArgs(portName);
                        if (TTPAttached != null)
                            TTPAttached(this, ttpEvent);
                    }
            }
            catch { }
        }

        private void usbDetector_PowerMessage(object sender, UsbDetectorEventArgs e)
        {
            // Suspend is true only when LParam is exactly 1; any other value reports false.
            PowerMode_EventArgs pmEvent = 
                new PowerMode_EventArgs(e.LParam == 1);
            
            if (PowerModeChanged != null)
                PowerModeChanged(this, pmEvent);
        }

        public List<string> GetTTPPortMap
        {
            get { return TTPList; }
        }
        #endregion

        #region fillTTPMap
        /// <summary>
        /// The handlers above depend on this order: they copy TTPList first, then call this, then
        /// compare.
        /// </summary>
        private void fillTTPMap()
        {
            new Class_TTP();
            TTPList.Clear();
            foreach (string portName in GetPortNames())
                TTPList.Add(portName);
        }
        #endregion

        #region ReAdd
        public void ReAdd(string portName)
        {
            // Appends without a duplicate check. The entry lasts only until the next fillTTPMap
            // rebuilds the list from the registry.
            TTPList.Add(portName);
        }
        #endregion

        #region GetPortNames()
        static string[] GetPortNames()
        {
            List<string> ttpList = new List<string>();
            try
            {
                // The Count value under the usbser Enum key gives the number of entries. Values
                // named "0", "1", and so on hold device instance paths, and each path's Device
                // Parameters key carries PortName. For Count 2 the loop reads values 0 and 1.
                Microsoft.Win32.RegistryKey services = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\services\usbser\Enum");
                if (services == null)
                    return new string[0];
                // A missing Count value makes the unboxing cast throw. The catch below then logs
                // it and returns an empty array, as it does for any other failure, dropping ports
                // already collected.
                int iCount = (int)services.GetValue("Count");
                if (iCount == 0)
                    return new string[0];
                for (int i = 0; i < iCount; i++)
                {
                    string strDevice = (string)services.GetValue(i.ToString());
                    string deviceParam = @"SYSTEM\CurrentControlSet\Enum\" + strDevice + @"\Device Parameters";
                    Microsoft.Win32.RegistryKey deviceKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(deviceParam);
                    // A missing device key or PortName skips that entry alone.
                    object portName = deviceKey?.GetValue("PortName");
                    if (portName == null)
                        continue;
                    ttpList.Add(portName.ToString());
                }
                return ttpList.ToArray();
            }
            catch (Exception ex)
            {
                Global.Debug(ex);
                return new string[0];
            }
        }
        #endregion
    }
}
