// Stand-in for the Itenso RTF library's parser (see Rtf.cs).
using System;
using System.Collections.Generic;
using System.IO;
using Itenso.Rtf.Support;

namespace Itenso.Rtf.Parser
{
    internal class RtfGroup : IRtfGroup
    {
        internal RtfGroup(string p_strRtfText)
        {
            RtfText = p_strRtfText;
        }

        public string RtfText { get; }
    }

    /// <summary>
    /// Reads the root group of an RTF text and tells its listeners about it.
    /// </summary>
    public class RtfParser
    {
        private List<IRtfParserListener> m_objListeners = new List<IRtfParserListener>();

        public RtfParser(params IRtfParserListener[] p_objListeners)
        {
            if (p_objListeners != null)
            {
                foreach (IRtfParserListener objListener in p_objListeners)
                {
                    AddParserListener(objListener);
                }
            }
        }

        /// <summary>
        /// When false, any text after the closing brace of the root group is an error.
        /// </summary>
        public bool IgnoreContentAfterRootGroup { get; set; }

        public void AddParserListener(IRtfParserListener p_objListener)
        {
            if (p_objListener == null)
            {
                throw new ArgumentNullException("p_objListener");
            }
            m_objListeners.Add(p_objListener);
        }

        public void Parse(RtfSource p_objSource)
        {
            if (p_objSource == null)
            {
                throw new ArgumentNullException("p_objSource");
            }
            string strRtf = p_objSource.Reader.ReadToEnd();

            int iStart = strRtf.IndexOf('{');
            if (iStart < 0)
            {
                throw new InvalidDataException("RTF text has no root group");
            }

            // Find the brace that closes the root group; escaped braces and backslashes don't count.
            int iLevel = 0;
            int iEnd = -1;
            for (int i = iStart; i < strRtf.Length && iEnd < 0; i++)
            {
                switch (strRtf[i])
                {
                    case '\\':
                        i++;
                        break;
                    case '{':
                        iLevel++;
                        break;
                    case '}':
                        iLevel--;
                        if (iLevel == 0)
                        {
                            iEnd = i;
                        }
                        break;
                }
            }
            if (iEnd < 0)
            {
                throw new InvalidDataException("RTF root group is not closed");
            }
            if (!IgnoreContentAfterRootGroup && strRtf.Substring(iEnd + 1).Trim().Length > 0)
            {
                throw new InvalidDataException("RTF text continues after the root group");
            }

            IRtfGroup objRootGroup = new RtfGroup(strRtf.Substring(iStart, iEnd - iStart + 1));
            foreach (IRtfParserListener objListener in m_objListeners)
            {
                objListener.ParseSuccess(objRootGroup);
            }
        }
    }

    /// <summary>
    /// Keeps the root group the parser has read.
    /// </summary>
    public class RtfParserListenerStructureBuilder : IRtfParserListener
    {
        public IRtfGroup StructureRoot { get; private set; }

        public void ParseSuccess(IRtfGroup p_objRootGroup)
        {
            StructureRoot = p_objRootGroup;
        }
    }

    /// <summary>
    /// Writes the root group the parser has read to a log file.
    /// </summary>
    public class RtfParserListenerFileLogger : IRtfParserListener
    {
        private string m_strFileName;

        public RtfParserListenerFileLogger(string p_strFileName)
        {
            m_strFileName = p_strFileName;
        }

        public void ParseSuccess(IRtfGroup p_objRootGroup)
        {
            File.AppendAllText(m_strFileName, "Root group (" + p_objRootGroup.RtfText.Length + " characters):" +
                Environment.NewLine + p_objRootGroup.RtfText + Environment.NewLine);
        }
    }
}
