/*
 * Declares the handler signature for UsbDetector events: the sender plus UsbDetectorEventArgs.
 */
using System.Windows.Forms;

namespace TCheckerLoader
{
    public delegate void UsbDetectorEventHandler(object sender, UsbDetectorEventArgs e);
}
