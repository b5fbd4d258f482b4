/*
 * Stand-in for the TTP configurator in bootloader mode, plugged in on its USB serial port. It makes
 * a pseudo-terminal for its port and lists it as usbser's in the registry, as Windows does when the
 * configurator is plugged in. Each line that ends in CR and is a valid Intel HEX record is taken and
 * answered with 0x06; any other line is left unanswered. On a 0x00 byte it writes the records it
 * took to its flash file, takes its registry entry away, as Windows does when it is unplugged, and
 * ends. It prints its port once it is ready.
 *
 * Usage: mono Configurator.exe FLASH-FILE (the registry is the one MONO_REGISTRY_PATH names)
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace Configurator
{
    static class Program
    {
        const int O_RDWR = 2;
        const int O_NOCTTY = 0x100;
        const byte ACK = 0x06;

        const string UsbserEnum = @"SYSTEM\CurrentControlSet\services\usbser\Enum";

        [DllImport("libc", SetLastError = true)]
        static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)]
        static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)]
        static extern int unlockpt(int fd);
        [DllImport("libc")]
        static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)]
        static extern int open(string path, int flags);
        [DllImport("libc", SetLastError = true)]
        static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)]
        static extern IntPtr write(int fd, byte[] buffer, IntPtr count);

        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: Configurator.exe FLASH-FILE");
                return 2;
            }

            int master = posix_openpt(O_RDWR | O_NOCTTY);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
            {
                Console.Error.WriteLine("no pseudo-terminal: error " + Marshal.GetLastWin32Error());
                return 1;
            }
            string port = Marshal.PtrToStringAnsi(ptsname(master));

            // Kept open, so the port stays up while the loader opens and closes it.
            open(port, O_RDWR | O_NOCTTY);

            string device = @"USB\TTP\" + Path.GetFileName(port);
            Plug(device, port);
            Console.WriteLine(port);

            List<string> flash = new List<string>();
            StringBuilder line = new StringBuilder();
            byte[] buffer = new byte[4096];
            while (true)
            {
                int count = read(master, buffer, (IntPtr)buffer.Length).ToInt32();
                if (count <= 0)
                {
                    Console.Error.WriteLine("port lost: error " + Marshal.GetLastWin32Error());
                    return 1;
                }
                for (int i = 0; i < count; i++)
                {
                    if (buffer[i] == 0)
                    {
                        File.WriteAllLines(args[0], flash);
                        Unplug(device);
                        return 0;
                    }
                    if (buffer[i] != '\r')
                    {
                        line.Append((char)buffer[i]);
                        continue;
                    }
                    if (IsRecord(line.ToString()))
                    {
                        flash.Add(line.ToString());
                        write(master, new byte[] { ACK }, (IntPtr)1);
                    }
                    line.Clear();
                }
            }
        }

        /// <summary>
        /// An Intel HEX record: ':', then byte count, address, type, data and checksum as hex
        /// pairs, whose bytes add up to 0 mod 256.
        /// </summary>
        static bool IsRecord(string line)
        {
            if (line.Length < 11 || line[0] != ':' || line.Length % 2 == 0)
                return false;
            int sum = 0;
            for (int i = 1; i < line.Length; i += 2)
            {
                byte value;
                if (!byte.TryParse(line.Substring(i, 2), NumberStyles.AllowHexSpecifier, null, out value))
                    return false;
                if (i == 1 && line.Length != 11 + 2 * value)
                    return false;
                sum += value;
            }
            return sum % 256 == 0;
        }

        /// <summary>
        /// Lists the device and its port as usbser's, after the devices already listed.
        /// </summary>
        static void Plug(string device, string port)
        {
            using (RegistryKey parameters = Registry.LocalMachine.CreateSubKey(
                @"SYSTEM\CurrentControlSet\Enum\" + device + @"\Device Parameters"))
                parameters.SetValue("PortName", port);
            using (RegistryKey usbser = Registry.LocalMachine.CreateSubKey(UsbserEnum))
            {
                int count = (int)usbser.GetValue("Count", 0);
                usbser.SetValue(count.ToString(), device);
                usbser.SetValue("Count", count + 1);
            }
        }

        /// <summary>
        /// Takes the device out of usbser's list, keeping the others numbered from 0.
        /// </summary>
        static void Unplug(string device)
        {
            using (RegistryKey usbser = Registry.LocalMachine.CreateSubKey(UsbserEnum))
            {
                List<string> devices = new List<string>();
                int count = (int)usbser.GetValue("Count", 0);
                for (int i = 0; i < count; i++)
                {
                    string listed = (string)usbser.GetValue(i.ToString());
                    if (listed != device)
                        devices.Add(listed);
                    usbser.DeleteValue(i.ToString(), false);
                }
                for (int i = 0; i < devices.Count; i++)
                    usbser.SetValue(i.ToString(), devices[i]);
                usbser.SetValue("Count", devices.Count);
            }
            Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\Enum\" + device, false);
        }
    }
}
