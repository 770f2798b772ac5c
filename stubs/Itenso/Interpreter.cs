// Stand-in for the Itenso RTF library's interpreter (see Rtf.cs).
using System;
using System.IO;

namespace Itenso.Rtf.Interpreter
{
    internal class RtfDocument : IRtfDocument
    {
        internal RtfDocument(IRtfGroup p_objRootGroup)
        {
            RootGroup = p_objRootGroup;
        }

        public IRtfGroup RootGroup { get; }
    }

    /// <summary>
    /// Writes the length of each built document's RTF text to a log file.
    /// </summary>
    public class RtfInterpreterListenerFileLogger : IRtfInterpreterListener
    {
        private string m_strFileName;

        public RtfInterpreterListenerFileLogger(string p_strFileName)
        {
            m_strFileName = p_strFileName;
        }

        public void DocumentBuilt(IRtfDocument p_objDocument)
        {
            File.AppendAllText(m_strFileName, "Document built from " + p_objDocument.RootGroup.RtfText.Length +
                " characters of RTF" + Environment.NewLine);
        }
    }
}
