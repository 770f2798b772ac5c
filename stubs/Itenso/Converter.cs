// Stand-in for the Itenso RTF library's image and HTML converters (see Rtf.cs); RtfPipe reads the RTF.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Net;
using RtfPipe;

namespace Itenso.Rtf.Converter.Image
{
    public class RtfImageConvertSettings
    {
        public RtfImageConvertSettings(IRtfVisualImageAdapter p_objImageAdapter)
        {
            if (p_objImageAdapter == null)
            {
                throw new ArgumentNullException("p_objImageAdapter");
            }
            ImageAdapter = p_objImageAdapter;
        }

        public IRtfVisualImageAdapter ImageAdapter { get; }

        public string ImagesPath { get; set; }

        /// <summary>
        /// Fills the picture's background before it is drawn, when set.
        /// </summary>
        public Color? BackgroundColor { get; set; }

        /// <summary>
        /// Enlarges the written picture by this fraction of its size.
        /// </summary>
        public float ScaleExtension { get; set; }
    }

    /// <summary>
    /// Writes the pictures of a built document to files, named and formatted by the image adapter.
    /// </summary>
    public class RtfImageConverter : IRtfInterpreterListener
    {
        private RtfImageConvertSettings m_objSettings;

        public RtfImageConverter(RtfImageConvertSettings p_objSettings)
        {
            if (p_objSettings == null)
            {
                throw new ArgumentNullException("p_objSettings");
            }
            m_objSettings = p_objSettings;
        }

        public void DocumentBuilt(IRtfDocument p_objDocument)
        {
            int iIndex = 0;
            RtfHtmlSettings objSettings = new RtfHtmlSettings();
            // RtfPipe hands each picture it meets to the ImageUriGetter; the HTML itself is not needed here.
            objSettings.ImageUriGetter = objPicture =>
            {
                iIndex++;
                string strFileName = Path.Combine(m_objSettings.ImagesPath ?? string.Empty,
                    m_objSettings.ImageAdapter.ResolveFileName(iIndex));
                using (System.Drawing.Image objSource = System.Drawing.Image.FromStream(new MemoryStream(objPicture.Bytes)))
                using (Bitmap objTarget = new Bitmap((int)(objSource.Width * (1 + m_objSettings.ScaleExtension)),
                    (int)(objSource.Height * (1 + m_objSettings.ScaleExtension))))
                {
                    using (Graphics objGraphics = Graphics.FromImage(objTarget))
                    {
                        if (m_objSettings.BackgroundColor.HasValue)
                        {
                            objGraphics.Clear(m_objSettings.BackgroundColor.Value);
                        }
                        objGraphics.DrawImage(objSource, 0, 0, objTarget.Width, objTarget.Height);
                    }
                    objTarget.Save(strFileName, m_objSettings.ImageAdapter.TargetFormat);
                }
                return strFileName;
            };
            RtfPipe.Rtf.ToHtml(p_objDocument.RootGroup.RtfText, objSettings);
        }
    }
}

namespace Itenso.Rtf.Converter.Html
{
    public enum RtfHtmlConvertScope
    {
        None
    }

    /// <summary>
    /// RtfPipe has no switch for hidden text, non-breaking spaces, visual hyperlinks or special-character
    /// representation, so those settings are kept but change nothing.
    /// </summary>
    public class RtfHtmlConvertSettings
    {
        public RtfHtmlConvertSettings(IRtfVisualImageAdapter p_objImageAdapter)
        {
            if (p_objImageAdapter == null)
            {
                throw new ArgumentNullException("p_objImageAdapter");
            }
            ImageAdapter = p_objImageAdapter;
        }

        public IRtfVisualImageAdapter ImageAdapter { get; }

        public string CharacterSet { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// When set, pictures are referred to by the files RtfImageConverter writes there; otherwise RtfPipe
        /// puts them into the HTML as data URIs.
        /// </summary>
        public string ImagesPath { get; set; }

        public bool IsShowHiddenText { get; set; }

        public bool UseNonBreakingSpaces { get; set; }

        public RtfHtmlConvertScope ConvertScope { get; set; }

        public List<string> StyleSheetLinks { get; } = new List<string>();

        public bool ConvertVisualHyperlinks { get; set; }

        public string VisualHyperlinkPattern { get; set; }

        public string SpecialCharsRepresentation { get; set; }
    }

    public class RtfHtmlConverter
    {
        private IRtfDocument m_objDocument;
        private RtfHtmlConvertSettings m_objSettings;

        public RtfHtmlConverter(IRtfDocument p_objDocument, RtfHtmlConvertSettings p_objSettings)
        {
            if (p_objDocument == null)
            {
                throw new ArgumentNullException("p_objDocument");
            }
            if (p_objSettings == null)
            {
                throw new ArgumentNullException("p_objSettings");
            }
            m_objDocument = p_objDocument;
            m_objSettings = p_objSettings;
        }

        /// <summary>
        /// Returns an HTML document: a head with the character set, title and style sheet links that are set,
        /// and a body with RtfPipe's HTML of the document.
        /// </summary>
        public string Convert()
        {
            RtfHtmlSettings objSettings = new RtfHtmlSettings();
            if (m_objSettings.ImagesPath != null)
            {
                int iIndex = 0;
                objSettings.ImageUriGetter = objPicture => Path.Combine(m_objSettings.ImagesPath,
                    m_objSettings.ImageAdapter.ResolveFileName(++iIndex));
            }

            StringBuilder objHtml = new StringBuilder("<html><head>");
            if (m_objSettings.CharacterSet != null)
            {
                objHtml.Append("<meta http-equiv=\"content-type\" content=\"text/html; charset=" +
                    WebUtility.HtmlEncode(m_objSettings.CharacterSet) + "\">");
            }
            if (m_objSettings.Title != null)
            {
                objHtml.Append("<title>" + WebUtility.HtmlEncode(m_objSettings.Title) + "</title>");
            }
            foreach (string strLink in m_objSettings.StyleSheetLinks)
            {
                objHtml.Append("<link rel=\"stylesheet\" type=\"text/css\" href=\"" +
                    WebUtility.HtmlEncode(strLink) + "\">");
            }
            objHtml.Append("</head><body>");
            objHtml.Append(RtfPipe.Rtf.ToHtml(m_objDocument.RootGroup.RtfText, objSettings));
            objHtml.Append("</body></html>");
            return objHtml.ToString();
        }
    }
}
