using System;

namespace Seldarel.TTP
{
    /// <summary>
    /// User canceled
    /// </summary>
    class CancelException : Exception
    {
        /// <summary>
        /// Marks a cancellation by the user, kept apart from ordinary failures so a catch can tell
        /// them apart.
        /// </summary>
        public CancelException() : base() { }
    }
}
