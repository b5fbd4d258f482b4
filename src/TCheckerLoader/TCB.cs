/*
 * Declares TCB, an internal class with only an empty constructor.
 */
using System.IO.Ports;
using System.IO.Compression;
using System.Xml.Serialization;


namespace TCheckerLoader
{
    class TCB
    {
        public TCB()
        {
        }
    }
}
