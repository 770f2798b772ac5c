using System.IO;
using System.Threading;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// What a scan worker thread gets: its own stream, the part of the file to scan and the
    /// events it signals.
    /// </summary>
    public class threadParam
    {
        public FileStream fstream;
        public ManualResetEvent doneEvent;
        public ManualResetEvent progressEvent;
        public long startPos;
        public long endPos;
    }
}
