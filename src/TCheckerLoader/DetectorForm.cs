/*
 * The window that UsbDetector registers for device notices. It is never seen: it hands every
 * message it receives on to its UsbDetector's WndProc.
 */
using System.Windows.Forms;

namespace TCheckerLoader
{
    class DetectorForm : Form
    {
        private UsbDetector mDetector;

        /// <summary>
        /// Takes the UsbDetector that is to receive this window's messages.
        /// </summary>
        public DetectorForm(UsbDetector detector)
        {
            mDetector = detector;
            ShowInTaskbar = false;
        }

        /// <summary>
        /// Keeps the window off the screen: Show() does not make it visible.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            base.SetVisibleCore(false);
        }

        /// <summary>
        /// Hands every message on to the UsbDetector.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            mDetector.WndProc(ref m);
        }
    }
}
