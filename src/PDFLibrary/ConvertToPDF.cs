using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.util;
using iTextSharp.text;
using iTextSharp.text.html.simpleparser;
using iTextSharp.text.pdf;

namespace PrinoVex.IExporter.PDFLibrary
{
    /// <summary>
    /// Writes a Mail as a PDF: a table of its headers, then its body (the HTML one with its related pictures,
    /// else the plain text), with its attachments embedded as PDF file attachments.
    /// </summary>
    public class ConvertToPDF
    {
        /// <summary>
        /// Gives HtmlWorker the picture that an img src "cid:&lt;id&gt;" names.
        /// </summary>
        private class RelatedImageProvider : IImageProvider
        {
            private Dictionary<string, Image> m_objImages;

            internal RelatedImageProvider(Dictionary<string, Image> p_objImages)
            {
                m_objImages = p_objImages;
            }

            public Image GetImage(string src, INullValueDictionary<string, string> h, ChainedProperties cprops, IDocListener doc)
            {
                Image objImage = null;
                if (m_objImages.TryGetValue(getRelatedID(src), out objImage))
                {
                    return Image.GetInstance(objImage);
                }
                return null;
            }

            /// <summary> An img tag stays when its src names a related picture, else it is left out. </summary>
            internal string KeepRelatedImage(Match p_objImgTag)
            {
                Match objSrc = m_objSrc.Match(p_objImgTag.Value);
                if (objSrc.Success && m_objImages.ContainsKey(getRelatedID(objSrc.Groups["src"].Value)))
                {
                    return p_objImgTag.Value;
                }
                return string.Empty;
            }
        }

        private static Regex m_objHiddenParts = new Regex(@"<(head|style|script|title)\b.*?</\1\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static Regex m_objImgTag = new Regex(@"<img\b[^>]*>", RegexOptions.IgnoreCase);
        private static Regex m_objSrc = new Regex(@"\bsrc\s*=\s*(""(?<src>[^""]*)""|'(?<src>[^']*)'|(?<src>[^\s>]+))", RegexOptions.IgnoreCase);

        /// <summary>
        /// The related file id in an img src "cid:&lt;id&gt;", or the src itself.
        /// </summary>
        private static string getRelatedID(string p_strSrc)
        {
            if (p_strSrc.StartsWith("cid:", StringComparison.OrdinalIgnoreCase))
            {
                return p_strSrc.Substring(4);
            }
            return p_strSrc;
        }

        public void SavePDF(Mail p_objMail, string p_strFileName)
        {
            // The PDF is made in memory and written at the end, so a failure leaves no broken file behind.
            using (MemoryStream objStream = new MemoryStream())
            {
                Document objDocument = new Document(PageSize.A4, 36, 36, 36, 36);
                PdfWriter objWriter = PdfWriter.GetInstance(objDocument, objStream);
                objDocument.AddTitle(p_objMail.Subject ?? string.Empty);
                objDocument.Open();

                PdfPTable objHeaders = new PdfPTable(2);
                objHeaders.WidthPercentage = 100;
                objHeaders.SetWidths(new float[] { 1, 5 });
                addHeader(objHeaders, "From:", p_objMail.From);
                addHeader(objHeaders, "To:", p_objMail.To);
                addHeader(objHeaders, "CC:", p_objMail.CC);
                addHeader(objHeaders, "BCC:", p_objMail.BCC);
                addHeader(objHeaders, "Subject:", p_objMail.Subject);
                addHeader(objHeaders, "Date:", p_objMail.LocalDate.ToString());
                objHeaders.SpacingAfter = 12;
                objDocument.Add(objHeaders);

                if (!string.IsNullOrEmpty(p_objMail.HTMLBody))
                {
                    // The related pictures iTextSharp can read (PNG, JPEG, GIF, TIFF, older BMP).
                    Dictionary<string, Image> objImages = new Dictionary<string, Image>();
                    foreach (KeyValuePair<string, byte[]> objRelatedFile in p_objMail.RelatedFiles)
                    {
                        try
                        {
                            objImages.Add(objRelatedFile.Key, Image.GetInstance(objRelatedFile.Value));
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // HtmlWorker would print the text of the head, style and script parts, and would load any
                    // picture it is not given from its src (a file or the web). So those parts, and img tags
                    // that don't name a readable related picture, are left out.
                    string strHtml = m_objHiddenParts.Replace(p_objMail.HTMLBody, string.Empty);
                    RelatedImageProvider objImageProvider = new RelatedImageProvider(objImages);
                    strHtml = m_objImgTag.Replace(strHtml, objImageProvider.KeepRelatedImage);

                    INullValueDictionary<string, object> objProps = new NullValueDictionary<string, object>();
                    objProps["img_provider"] = objImageProvider;
                    List<IElement> objElements = HtmlWorker.ParseToList(new StringReader(strHtml), new StyleSheet(), objProps);
                    foreach (IElement objElement in objElements)
                    {
                        objDocument.Add(objElement);
                    }
                }
                else if (!string.IsNullOrEmpty(p_objMail.Body))
                {
                    objDocument.Add(new Paragraph(p_objMail.Body));
                }

                int iIndex = 0;
                foreach (KeyValuePair<string, byte[]> objAttachment in p_objMail.Attachments)
                {
                    iIndex++;
                    // An attachment without a name is shown as "Attachment<n>".
                    string strName = string.IsNullOrEmpty(objAttachment.Key) ? "Attachment" + iIndex : objAttachment.Key;
                    PdfFileSpecification objFileSpec = PdfFileSpecification.FileEmbedded(objWriter, strName, strName, objAttachment.Value ?? new byte[0]);
                    objWriter.AddFileAttachment(strName, objFileSpec);
                }

                objDocument.Close();
                File.WriteAllBytes(p_strFileName, objStream.ToArray());
            }
        }

        private static void addHeader(PdfPTable p_objTable, string p_strLabel, string p_strValue)
        {
            if (string.IsNullOrEmpty(p_strValue))
            {
                return;
            }
            PdfPCell objLabel = new PdfPCell(new Phrase(p_strLabel, FontFactory.GetFont(FontFactory.HELVETICA_BOLD, 10)));
            objLabel.Border = Rectangle.NO_BORDER;
            PdfPCell objValue = new PdfPCell(new Phrase(p_strValue, FontFactory.GetFont(FontFactory.HELVETICA, 10)));
            objValue.Border = Rectangle.NO_BORDER;
            p_objTable.AddCell(objLabel);
            p_objTable.AddCell(objValue);
        }
    }
}
