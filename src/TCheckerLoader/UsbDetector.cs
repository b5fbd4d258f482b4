/*
 * Registers a window handle with Windows for device-interface notices and turns the window
 * messages that follow into .NET events. A constructor either creates and shows its own
 * DetectorForm or uses the handle of a given control, and Init registers that handle once, keeping
 * the registration handle for Dispose to release. WndProc is not called by anything here: the
 * recipient window's message procedure has to pass each message in, and only then do
 * DeviceArrived, QueryRemove, DeviceRemoved and PowerMessage fire, synchronously on that window's
 * thread. An event with no handler attached raises nothing.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace TCheckerLoader
{
    /// <summary>
    /// EventArgs class.
    /// </summary>
    public class UsbDetectorEventArgs : EventArgs
    {
        /// <summary>
        /// Msg and WParam hold the raw message number and wParam. For device messages LParam is the
        /// lParam pointer cut to 32 bits, but for power messages WndProc puts 1 (before sleep) or 0
        /// (after resume) there instead of the real lParam.
        /// </summary>
        public int Msg;
        public int WParam;
        public int LParam;

        public UsbDetectorEventArgs(int msg, int wParam, int lParam)
        {
            Msg = msg;
            WParam = wParam;
            LParam = lParam;
        }
    }

    class UsbDetector : IDisposable
    {

        #region interface and structure

        // Implicit handle (typical use):
        //   RegisterDeviceNotification(hRecipient, dbi, DEVICE_NOTIFY_WINDOW_HANDLE | DEVICE_NOTIFY_ALL_INTERFACE_CLASSES);
        //
        // Explicit handle:
        //   RegisterDeviceNotification(hRecipient, dbi, DEVICE_NOTIFY_SERVICE_HANDLE | DEVICE_NOTIFY_ALL_INTERFACE_CLASSES);
        //

        private class Native
        {
            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr NotificationFilter, uint Flags);
            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern uint UnregisterDeviceNotification(IntPtr hHandle);
        }

        // Device event
        public struct DEV_BROADCAST_HANDLE
        {	// for event DBT_DEVTYP_HANDLE 
            /// <summary>
            /// The fields are laid out in order, so dbch_size sits at byte offset 0 and
            /// dbch_devicetype at offset 4. These are the two leading ints that WndProc reads from
            /// every notice; the two trailing bytes are counted by Marshal.SizeOf.
            /// </summary>
            public Int32 dbch_size;
            public Int32 dbch_devicetype;
            public Int32 dbch_reserved;
            public IntPtr dbch_handle;
            public IntPtr dbch_hdevnotify;
            public Guid dbch_eventguid;
            public Int64 dbch_nameoffset;
            public Byte dbch_data; // 以下可変長
            public Byte dbch_data1;
        }

        public struct DEV_BROADCAST_VOLUME
        {
            public int dbcv_size;
            public int dbcv_devicetype;
            public int dbcv_reserved;
            public int dbcv_unitmask;
        }

        #endregion


        /// <summary>
        /// Each event is backed by a private delegate field, so WndProc can invoke it directly; add
        /// and remove only combine or detach handlers on that field.
        /// </summary>
        private UsbDetectorEventHandler DeviceArrivedEvent;
        public event UsbDetectorEventHandler DeviceArrived
        {
            add { this.DeviceArrivedEvent += value; }
            remove { this.DeviceArrivedEvent -= value; }
        }



        private UsbDetectorEventHandler DeviceRemovedEvent;
        public event UsbDetectorEventHandler DeviceRemoved
        {
            add { this.DeviceRemovedEvent += value; }
            remove { this.DeviceRemovedEvent -= value; }
        }

        private UsbDetectorEventHandler QueryRemoveEvent;
        public event UsbDetectorEventHandler QueryRemove
        {
            add { this.QueryRemoveEvent += value; }
            remove { this.QueryRemoveEvent -= value; }
        }


        /// <summary>
        /// Under WM_POWERBROADCAST, WndProc acts only on PBT_APMSUSPEND and PBT_APMRESUMESUSPEND;
        /// any other wParam raises nothing.
        /// </summary>
        public const int WM_POWERBROADCAST = 0x0218;
        public const int PBT_APMSUSPEND = 0x0004;
        public const int PBT_APMSTANDBY = 0x0005;
        public const int PBT_APMRESUMEAUTOMATIC = 0x0012;
        public const int PBT_APMRESUMECRITICAL = 0x0006;
        public const int PBT_APMRESUMESUSPEND = 0x0007;
        public const int PBT_APMRESUMESTANDBY = 0x0008;

        private UsbDetectorEventHandler PowerMessageEvent;
        public event UsbDetectorEventHandler PowerMessage
        {
            add { this.PowerMessageEvent += value; }
            remove { this.PowerMessageEvent -= value; }
        }


        #region Native constant
        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        private const int DBT_DEVTYP_HANDLE = 6;
        private const int BROADCAST_QUERY_DENY = 0x424D5144;

        private const int WM_DEVICECHANGE = 0x0219;
        /// <summary>
        /// Only these three wParam codes raise events, and only when the notice header's device
        /// type is DBT_DEVTYP_DEVICEINTERFACE.
        /// </summary>
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEQUERYREMOVE = 0x8001;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        private const int DBT_DEVTYP_VOLUME = 2;

        /// <summary>
        /// The window-handle flag is 0, so passing only DEVICE_NOTIFY_ALL_INTERFACE_CLASSES (4)
        /// still marks the recipient as a window handle. The 4 asks for notices from every
        /// interface class, so no class filter applies.
        /// </summary>
        private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;
        private const int DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 4; // 4を指定するとすべてのデバイス
        #endregion

        /// <summary>
        /// Returned by RegisterDeviceNotification; zero means not registered or already released,
        /// which Dispose checks.
        /// </summary>
        private IntPtr mDeviceNotifyHandle;
        private IntPtr mRecipientHandle;


        /// <summary>
        /// Creates and shows a DetectorForm that receives this instance, so a window handle exists
        /// to register as the recipient.
        /// </summary>
        public UsbDetector()
        {
            DetectorForm usbDetectorForm = new DetectorForm(this);
            usbDetectorForm.Show();

            Init(usbDetectorForm);
        }

        public UsbDetector(Control control)
        {
            // Reading Control.Handle creates the window if it does not exist yet. The control's
            // window procedure must forward messages to WndProc for any event to fire.
            Init(control);
        }

        private void Init(Control control)
        {
            mRecipientHandle = control.Handle;

            // The filter is built as a managed struct and then copied into unmanaged memory,
            // because RegisterDeviceNotification takes a pointer.
            DEV_BROADCAST_HANDLE dbi = new DEV_BROADCAST_HANDLE();
            dbi.dbch_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
            dbi.dbch_reserved = 0;
            dbi.dbch_nameoffset = 0;
            dbi.dbch_hdevnotify = IntPtr.Zero;

            // dbch_size must hold the byte length of the block passed, so it is set from
            // Marshal.SizeOf before the copy; setting it afterwards would leave 0 in the copied
            // block.
            int size = Marshal.SizeOf(dbi);
            dbi.dbch_size = size;

            // buffer is the block handed to Windows as the notification filter.
            IntPtr buffer = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(dbi, buffer, true);

            // デバイス登録実行
            mDeviceNotifyHandle = Native.RegisterDeviceNotification(
                                    mRecipientHandle,
                                    buffer,
                                    DEVICE_NOTIFY_ALL_INTERFACE_CLASSES);

            // Windows keeps its own copy of the filter, so the block is freed here.
            Marshal.FreeHGlobal(buffer);
        }

        /// <summary>
        /// Releases the registration once; zeroing the handle makes a second call do nothing. The
        /// recipient window itself is left as it is.
        /// </summary>
        public void Dispose()
        {
            if (mDeviceNotifyHandle != IntPtr.Zero)
            {
                Native.UnregisterDeviceNotification(mDeviceNotifyHandle);
            }
            mDeviceNotifyHandle = IntPtr.Zero;
        }

        /// <summary>
        /// WndProc override
        /// </summary>
        /// <param name="m"></param>
        public void WndProc(ref Message m)
        {
            int lHdr;
            UsbDetectorEventArgs e = null;

            switch (m.Msg)
            {
                case WM_DEVICECHANGE:
                    switch (m.WParam.ToInt32())
                    {
                        case DBT_DEVICEARRIVAL:
                            // Offset 4 skips the 4-byte size field and reaches the device type
                            // that every broadcast header carries. Volume and handle notices fail
                            // this test and are ignored.
                            lHdr = Marshal.ReadInt32(m.LParam, 4);
                            if (lHdr == DBT_DEVTYP_DEVICEINTERFACE)
                            {
                                e = new UsbDetectorEventArgs(m.Msg,
                                    m.WParam.ToInt32(), (int)m.LParam.ToInt64());
                                DeviceArrivedEvent?.Invoke(this, e);
                            }
                            break;
                        case DBT_DEVICEQUERYREMOVE:
                            lHdr = Marshal.ReadInt32(m.LParam, 4);
                            if (lHdr == DBT_DEVTYP_DEVICEINTERFACE)
                            {
                                e = new UsbDetectorEventArgs(m.Msg,
                                    m.WParam.ToInt32(), (int)m.LParam.ToInt64());
                                QueryRemoveEvent?.Invoke(this, e);
                            }
                            break;
                        case DBT_DEVICEREMOVECOMPLETE:
                            lHdr = Marshal.ReadInt32(m.LParam, 4);
                            if (lHdr == DBT_DEVTYP_DEVICEINTERFACE)
                            {
                                e = new UsbDetectorEventArgs(m.Msg,
                                    m.WParam.ToInt32(), (int)m.LParam.ToInt64());
                                DeviceRemovedEvent?.Invoke(this, e);
                            }
                            break;
                    }
                    break;

                case WM_POWERBROADCAST:
                    // A suspend notice sets LParam to 1 and a resume-from-suspend notice sets it
                    // to 0, so one PowerMessage handler can tell them apart.
                    if (m.WParam == (IntPtr)PBT_APMSUSPEND)
                    {
                        // スリープ前の処理
                        e = new UsbDetectorEventArgs(m.Msg,
                            m.WParam.ToInt32(), 1);
                        PowerMessageEvent?.Invoke(this, e);
                    }

                    // A resume reported only as PBT_APMRESUMEAUTOMATIC raises nothing; only
                    // PBT_APMRESUMESUSPEND raises the resume event.
                    if (m.WParam == (IntPtr)PBT_APMRESUMESUSPEND)
                    {
                        // スリープ復帰後の処理
                        e = new UsbDetectorEventArgs(m.Msg,
                            m.WParam.ToInt32(), 0);
                        PowerMessageEvent?.Invoke(this, e);
                    }
                    break;
            }
        }
    }
}
