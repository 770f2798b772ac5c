// Stand-in for the Itenso RTF library's support classes (see Rtf.cs).
using System;
using System.Drawing.Imaging;
using System.IO;
using Itenso.Rtf.Interpreter;

namespace Itenso.Rtf.Support
{
    /// <summary>
    /// RTF text read from a stream (UTF-8 unless the stream starts with another byte order mark).
    /// </summary>
    public class RtfSource
    {
        public RtfSource(Stream p_objStream)
        {
            if (p_objStream == null)
            {
                throw new ArgumentNullException("p_objStream");
            }
            Reader = new StreamReader(p_objStream);
        }

        public TextReader Reader { get; }
    }

    /// <summary>
    /// Names pictures by a pattern: {0} is the picture's index, {1} the extension of the target format.
    /// </summary>
    public class RtfVisualImageAdapter : IRtfVisualImageAdapter
    {
        private string m_strFileNamePattern;

        public RtfVisualImageAdapter(string p_strFileNamePattern, ImageFormat p_objTargetFormat)
        {
            m_strFileNamePattern = p_strFileNamePattern;
            TargetFormat = p_objTargetFormat;
        }

        public ImageFormat TargetFormat { get; }

        public string ResolveFileName(int p_iIndex)
        {
            return string.Format(m_strFileNamePattern, p_iIndex, "." + TargetFormat.ToString().ToLowerInvariant());
        }
    }

    public static class RtfInterpreterTool
    {
        /// <summary>
        /// Builds the document of a root group and tells the listeners given (null ones are left out) about it.
        /// </summary>
        public static IRtfDocument BuildDoc(IRtfGroup p_objRtfGroup, params IRtfInterpreterListener[] p_objListeners)
        {
            if (p_objRtfGroup == null)
            {
                throw new ArgumentNullException("p_objRtfGroup");
            }
            IRtfDocument objDocument = new RtfDocument(p_objRtfGroup);
            if (p_objListeners != null)
            {
                foreach (IRtfInterpreterListener objListener in p_objListeners)
                {
                    if (objListener != null)
                    {
                        objListener.DocumentBuilt(objDocument);
                    }
                }
            }
            return objDocument;
        }
    }
}
