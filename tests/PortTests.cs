using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace TCheckerLoader.Tests
{
    /// <summary>
    /// The configurator's port at start and on plug and unplug: the test writes the registry as
    /// usbser would and plays Windows' part by handing DetectorForm its messages.
    /// </summary>
    public class PortTests
    {
        const int WM_DEVICECHANGE = 0x0219;
        const int WM_POWERBROADCAST = 0x0218;
        const int DBT_DEVICEARRIVAL = 0x8000;
        const int DBT_DEVICEQUERYREMOVE = 0x8001;
        const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        const int DBT_DEVTYP_VOLUME = 2;
        const int DBT_DEVTYP_DEVICEINTERFACE = 5;

        public PortTests()
        {
            Ui.Unplug();
        }

        /// <summary>
        /// Lists the ports as usbser's, as Windows does when the devices are plugged in.
        /// </summary>
        static void List(params string[] ports)
        {
            Ui.Unplug();
            using (RegistryKey usbser = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\services\usbser\Enum"))
            {
                for (int i = 0; i < ports.Length; i++)
                {
                    string device = @"USB\VID_0000&PID_0000\" + i;
                    using (RegistryKey parameters = Registry.LocalMachine.CreateSubKey(
                        @"SYSTEM\CurrentControlSet\Enum\" + device + @"\Device Parameters"))
                        parameters.SetValue("PortName", ports[i]);
                    usbser.SetValue(i.ToString(), device);
                }
                usbser.SetValue("Count", ports.Length);
            }
        }

        /// <summary>
        /// Hands a TTP_Listener's DetectorForm a message as Windows sends it, with lParam pointing
        /// at a notice header of the given device type.
        /// </summary>
        static void Send(object listener, int msg, int wParam, int deviceType)
        {
            object detector = Ui.Field<object>(listener, "usbDetector");
            Control detectorForm = Control.FromHandle(Ui.Field<IntPtr>(detector, "mRecipientHandle"));
            IntPtr header = Marshal.AllocHGlobal(12);
            try
            {
                Marshal.WriteInt32(header, 0, 12);
                Marshal.WriteInt32(header, 4, deviceType);
                object[] args = { Message.Create(detectorForm.Handle, msg, (IntPtr)wParam, header) };
                detectorForm.GetType().GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(detectorForm, args);
            }
            finally
            {
                Marshal.FreeHGlobal(header);
            }
        }

        [Fact]
        public void AtStartTheLastListedPortIsShownAndNoneLeavesTheStatusEmpty()
        {
            List("/dev/ttyACM0", "/dev/ttyACM1");
            Ui.Run(form => Assert.Equal("TTP Port: /dev/ttyACM1", Ui.Status(form)));

            // An entry whose device is gone is skipped, and the others are still read.
            List("/dev/ttyACM0", "/dev/ttyACM1");
            Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\Enum\USB\VID_0000&PID_0000\1");
            Ui.Run(form => Assert.Equal("TTP Port: /dev/ttyACM0", Ui.Status(form)));

            List();
            Ui.Run(form => Assert.Equal("", Ui.Status(form)));
        }

        [Fact]
        public void ArrivalShowsTheNewPortAndRemovalShowsNotFound()
        {
            Ui.Run(form =>
            {
                object listener = Ui.Field<object>(form, "_ttpStatus");
                List("/dev/ttyACM0");
                Send(listener, WM_DEVICECHANGE, DBT_DEVICEARRIVAL, DBT_DEVTYP_DEVICEINTERFACE);
                Assert.Equal("TTP Port: /dev/ttyACM0", Ui.Status(form));

                Send(listener, WM_DEVICECHANGE, DBT_DEVICEQUERYREMOVE, DBT_DEVTYP_DEVICEINTERFACE);
                List();
                Send(listener, WM_DEVICECHANGE, DBT_DEVICEREMOVECOMPLETE, DBT_DEVTYP_DEVICEINTERFACE);
                Assert.Equal("TTP Not found", Ui.Status(form));

                Send(listener, WM_POWERBROADCAST, 4, 0);
                Send(listener, WM_POWERBROADCAST, 7, 0);

                // A listener made without handlers attaches none to power messages.
                object bare = Activator.CreateInstance(listener.GetType(), true);
                Send(bare, WM_POWERBROADCAST, 4, 0);
            });
        }

        [Fact]
        public void NoticeOfAnotherDeviceTypeChangesNothing()
        {
            Ui.Run(form =>
            {
                List("/dev/ttyACM0");
                Send(Ui.Field<object>(form, "_ttpStatus"), WM_DEVICECHANGE, DBT_DEVICEARRIVAL, DBT_DEVTYP_VOLUME);
                Assert.Equal("", Ui.Status(form));
            });
        }
    }
}
