/*
 * Fills a Mail object from one recovered mail item: body, recipients, sender, subject, date and
 * attachments. The body comes from the first non-empty of HTML bytes, plain text or RTF. HTML
 * bytes are decoded with the item's code page or the charset named in the markup, and cid: image
 * references are collected. Attachments matching those references become related files, and the
 * references are rewritten. RTF is written to a temporary file and passed through the parse,
 * interpret and HTML helpers, which all read the shared static settings. Errors in one image tag
 * or attachment are logged and skipped; any other error makes the method return false.
 */
using System;
using System.IO;
using System.Data;
using System.Text;
using System.Web;
using System.Security.Permissions;
using System.Collections;
using System.Collections.Generic;

using PrinoVex;
using PrinoVex.Recovery.Email;
using PrinoVex.Gadgets;
using PrinoVex.IExporter;
using PrinoVex.IExporter.PDFLibrary;

using log4net;
using log4net.Layout;
using log4net.Appender;
using log4net.Repository;

using Itenso.Rtf;
using Itenso.Rtf.Parser;
using Itenso.Rtf.Support;
using Itenso.Rtf.Interpreter;

using Itenso.Rtf.Converter.Image;
using Itenso.Rtf.Converter.Html;

namespace PrinoVex.Recovery.OST
{
    //Clsss to map OST mails to PDF mail format
	internal class OSTToPDFMapper
	{
        #region program settings instance

        /// <summary>
        /// This instance is shared by all three RTF helpers and the image adapter. Its values
        /// decide parser logging, image saving and the HTML output options.
        /// </summary>
        static ProgramSettings settings = new ProgramSettings();

        #endregion

        /// <summary>
        /// Returns true once every section has run without an escaping exception. p_objMail is
        /// filled in place, and p_strSubject is overwritten only when the item has a non-empty
        /// subject. Sections run in this order: body, BCC, CC, To, sender, subject, date,
        /// attachments, then the deferred HTML body.
        /// </summary>
        internal static bool OSTMailToPDFMail(PrinoVex.Recovery.Email.EmailItem p_objOstMail,ref Mail p_objMail, ref string p_strSubject)
		{
			bool Ret = false;

            string To = null;
            string CC = null;
            string BCC = null;
            // IDVals holds full cid values and ImagesList the file names taken from them, at the
            // same index. This lets an attachment's ContentID be mapped to the name it is written
            // under.
            ArrayList IDVals = null, ImagesList = null;
            string str = "";
            // This is set once the body contains an <img tag. It defers the HTMLBody assignment
            // until the attachment loop has rewritten cid references in str.
            bool Flag = false;
            string ImgStart = "<img ";
            string ImgSTart1 = "cid:";
			try
			{
                IDVals = new ArrayList();
                ImagesList = new ArrayList();
                #region HTML mail format

                if (p_objOstMail.ByteArrHtmlBody != null && p_objOstMail.ByteArrHtmlBody.Length > 0)
                {
                    // This first UTF-8 decode is only used to find a charset name. The bytes are
                    // decoded again below with the chosen encoding.
                    str = (new UTF8Encoding()).GetString(p_objOstMail.ByteArrHtmlBody);

                    string sencode = "";

                    string sCharSet = "charset=";
                    int FntStartPos = str.IndexOf(sCharSet, StringComparison.OrdinalIgnoreCase);
                    int FntEndPos = -1;
                    int iLength = 0;
                    Encoding objEncoding = null;

                    // Example: for content="text/html; charset=iso-8859-1" the start moves past
                    // charset=, the closing quote ends the name, and sencode becomes iso-8859-1.
                    // When no quote follows, a semicolon and then a space are tried as the end.
                    if (FntStartPos != -1)//charset tag found 
                    {
                        FntStartPos += sCharSet.Length;

                        //search for quote char first
                        FntEndPos = str.IndexOf("\"", FntStartPos + 1);

                        if (FntEndPos == -1)//font end tag not found, try for semicolon
                        {
                            FntEndPos = str.IndexOf(";", FntStartPos + 1);
                        }

                        if (FntEndPos == -1)//font start tag not found, try for space char
                        {
                            FntEndPos = str.IndexOf(" ", FntStartPos + 1);
                        }

                        if ((FntEndPos != -1))
                        {
                            if (FntEndPos > FntStartPos)
                            {
                                iLength = (FntEndPos - FntStartPos);
                            }
                        }

                        // iLength stays 0 when none of the three terminators is found. That leaves
                        // sencode empty, which selects UTF-8 below unless the item has a code
                        // page.
                        if (iLength > 0)
                        {
                            sencode = str.Substring(FntStartPos, iLength);
                        }
                    }

                    // The item's code page, when set (above 0), takes precedence over any charset named in the HTML.
                    if (p_objOstMail.InternetCodepage > 0)
                    {
                        objEncoding = System.Text.Encoding.GetEncoding(p_objOstMail.InternetCodepage);
                    }
                    else if ((sencode.Contains("unicode") == true) || (sencode.Trim() == ""))
                        {
                            objEncoding = System.Text.Encoding.GetEncoding("utf-8");
                        }
                        else
                        {
                            // A charset name this system does not know is read as UTF-8 too.
                            try
                            {
                                objEncoding = System.Text.Encoding.GetEncoding(sencode);
                            }
                            catch (ArgumentException)
                            {
                                objEncoding = System.Text.Encoding.GetEncoding("utf-8");
                            }
                        }

                        // The whole byte array is decoded again with the chosen encoding, so
                        // non-UTF-8 text reads correctly before the cid scan.
                        str = objEncoding.GetString(p_objOstMail.ByteArrHtmlBody);


                    int idx = 0;
                    int idx1 = 0;
                    int idx3 = 0;
                    int idx2 = 0;
                    string ImgName = "";
                    string ImgID = "";
                    // str is not changed inside this loop, so the loop ends through its breaks.
                    // That happens when idx passes the end, or when no further cid: or > is found
                    // after idx.
                    while (str.Contains(ImgStart))
                    {
                        if (str.Length <= idx) break;
                        Flag = true;
                        ImgName = ""; ImgID = "";
                        try
                        {
                            // idx stores the position of start tag
                            idx = str.IndexOf(ImgSTart1, idx);
                            if (idx < 0) break;
                            // idx1 stores the postion of end tag
                            idx1 = str.IndexOf(">", idx);
                            if (idx1 < 0) break;
                            //Getting only the portion (start to end tag)
                            str.Substring(idx,idx1-idx);
                            //get the start position of cid  
                            idx3 = str.IndexOf(ImgSTart1, idx);


                            // Walks forward from cid: to the first space, line break, quote or >,
                            // which marks the end of the cid value.
                            int iTempIdx = idx3;
                            while (true)
                            {
                                if (' ' == str[iTempIdx] || '\r' == str[iTempIdx] || '\n' == str[iTempIdx] || '"' == str[iTempIdx] || '>' == str[iTempIdx])
                                {
                                    break;
                                }
                                iTempIdx++;
                            }

                            idx2 = iTempIdx;

                            // Get the actual cid value
                            ImgName = str.Substring(idx3, idx2 - idx3);

                            // Example: for src="cid:image001.png@01D2" the span is
                            // cid:image001.png@01D2. Trimming quotes and backslashes from the ends
                            // and removing cid: stores image001.png@01D2 in IDVals.
                            ImgName = ImgName.Trim('\\', '"', '"');
                            ImgName = ImgName.Remove(0, ImgSTart1.Length);

                            IDVals.Add(ImgName);
                            // The file name is the text between the colon before the @ and the @
                            // itself, so the example above yields image001.png for ImagesList.
                            idx2 = str.IndexOf("@", idx);

                            int tidx = idx2;
                            for (; tidx > 0; tidx--)
                            {
                                if (':' == str[tidx])
                                {
                                    break;
                                }

                            }

                            tidx++;
                            ImgID = str.Substring(tidx, idx2 - tidx);
                            if (ImgID.Contains(ImgSTart1) == true) 
                                ImgID = ImgID.Remove(0, ImgSTart1.Length);

                            ImagesList.Add(ImgID);

                            // Moving idx to the tag's > makes the next pass search for cid: after
                            // this tag. The catch does the same, so one malformed tag does not
                            // stop the scan.
                            idx = idx1;                            
                        }
                        catch (Exception e)
                        {
                            FrmMain.m_objLogFile.Debug(e.Message + ", f_strImageCID : " + ImgName + ", f_strImageName : " + ImgID);
                            FrmMain.m_objLogFile.Debug(e.StackTrace);
                            idx = idx1;
                        }                   
                    }
                    
                    // Bodies without <img are assigned here straight away; bodies with it are
                    // assigned after attachments, so the cid replacements end up in them.
                    if (!Flag)
                    {
                        p_objMail.HTMLBody = str;
                    }
                }
                    // Plain text Mail format
                else if (!(p_objOstMail.Body == null || string.IsNullOrEmpty(p_objOstMail.Body)))
                {
                    // Plain text is used only when there is no HTML body, and RTF only when
                    // neither of the two is present.
                    p_objMail.Body = p_objOstMail.Body;
                }
                    //RTF Mail format
                else if (!(p_objOstMail.RTFBody == null || string.IsNullOrEmpty(p_objOstMail.RTFBody)))
                {

                    //Reading rtf body to parse
                    // RTF text to HTML
                    // The program's own assembly (the entry assembly is null in a host's other AppDomain).
                    string Path = System.Reflection.Assembly.GetExecutingAssembly().Location;

                    System.IO.FileInfo info = new System.IO.FileInfo(Path);

                    // Cutting at the file name leaves the directory with its trailing separator.
                    // For C:\App\Tool.exe the folder becomes C:\App\temp.
                    Path = Path.Remove(Path.IndexOf(info.Name));
                    Path += "temp";
                    if (!Directory.Exists(Path))
                    {
                        Directory.CreateDirectory(Path);
                    }

                    // The RTF text goes to a fixed file name in that folder. The file is
                    // overwritten for each RTF item and deleted after conversion.
                    System.IO.StreamWriter writer = new System.IO.StreamWriter(Path + "\\" + "Temp.rtf");
                    writer.Write(p_objOstMail.RTFBody);
                    writer.Close();

                    RtfVisualImageAdapter imageAdapter = new RtfVisualImageAdapter(settings.ImageFileNamePattern, settings.ImageFormat);

                    // Each helper returns null if it throws, and that null is passed on as input
                    // to the next helper.
                    IRtfGroup rtfStructure = ParseRtf(Path + "\\" + "Temp.rtf");
                    IRtfDocument rtfDocument = InterpretRtf(rtfStructure, imageAdapter);
                    string rtfHtml = ConvertHmtl(rtfDocument, imageAdapter);
                    
                    p_objMail.HTMLBody = rtfHtml;
                    // IDVals stays empty on this path, so no attachment matches a cid. The
                    // attachment section adds usable ones as ordinary attachments, and Flag stays
                    // false, so this HTMLBody is kept.
                    str = rtfHtml;
                     
                    if (System.IO.File.Exists(Path + "\\" + "Temp.rtf"))
                    {
                        System.IO.File.Delete(Path + "\\" + "Temp.rtf");
                    }
                }

                #endregion

                #region BCC 
                if (p_objOstMail.BCC != null && p_objOstMail.BCC.Length > 0)
                {
                    BCC = p_objOstMail.BCC;
                    // Semicolon-separated lists become comma-separated, so A;B is stored as A,B.
                    // CC and To below get the same treatment.
                    BCC = BCC.Replace(';', ',');
                    p_objMail.BCC = BCC;
                }
                #endregion
                #region CC
                if (p_objOstMail.CC != null && p_objOstMail.CC.Length > 0)
                {
                    
                    CC = p_objOstMail.CC;
                    // replace ; with , in multiple email
                    CC = CC.Replace(';', ',');
                    p_objMail.CC = CC;
                } 
                #endregion
                #region To
                if (p_objOstMail.To != null && p_objOstMail.To.Length > 0)
                {
                    To = p_objOstMail.To;

                    // replace ; with , in multiple email
                    To = To.Replace(';', ',');
                    p_objMail.To = To;
                }
                #endregion
                #region Sender
                // The address is used only when SenderName is non-null but empty. When SenderName
                // is null, From is left unset.
                if (p_objOstMail.SenderName != null)
                {
                    if (!string.IsNullOrEmpty(p_objOstMail.SenderName))
                    {
                        p_objMail.From = p_objOstMail.SenderName;
                    }
                    else if (!string.IsNullOrEmpty(p_objOstMail.SenderEmailAddress))
                    {
                        p_objMail.From = p_objOstMail.SenderEmailAddress;
                    }
                }
                #endregion
                #region Subject
                if (p_objOstMail.Subject != null && !string.IsNullOrEmpty(p_objOstMail.Subject))
                {
                    p_strSubject = p_objOstMail.Subject;
                    p_objMail.Subject = p_objOstMail.Subject;
                }
                #endregion
                #region Modify send time
                DateTime dtSendDate = p_objOstMail.ReceivedTime;
                if (!string.IsNullOrEmpty(dtSendDate.ToString()))
                {
                    p_objMail.LocalDate = p_objOstMail.ReceivedTime;
                }
                #endregion

                #region Adding Attachments to Mail Object
                if ((p_objOstMail.Attachments != null) && (p_objOstMail.Attachments.Count > 0))
                {
                    foreach (PrinoVex.Recovery.Email.Attachment objAttachment in p_objOstMail.Attachments)
                    {
                        if (objAttachment != null)
                        {
                            // Entries without data are skipped unless flagged as embedded.
                            // Embedded entries pass these checks but are not added, because the
                            // inner block handles only non-embedded items.
                            if (objAttachment.AsArray != null || objAttachment.IsEmbedded)
                            {
                                // This is a substring match on the name, so names such as
                                // "x.system.txt" are skipped too. An attachment without a name is kept.
                                if (objAttachment.FileName == null || !objAttachment.FileName.Contains(".vxd") && !objAttachment.FileName.Contains(".sys") && !objAttachment.FileName.Contains(".lib"))
                                {
                                    try
                                    {
                                        if (!objAttachment.IsEmbedded)
                                        {
                                            bool Isembed = false;
                                            string Index = objAttachment.ContentID;
                                            // An attachment whose ContentID matches a collected
                                            // cid is written under its collected file name in the
                                            // current working directory. The file is added as a
                                            // related file and then deleted. Every occurrence of
                                            // the cid in str is then replaced by the id that
                                            // AddRelatedFile returns.
                                            if (IDVals.Contains(Index))
                                            {
                                                int iIndex = IDVals.IndexOf(Index);
                                                string Name = System.IO.Path.GetFileName((string)ImagesList[iIndex]);
                                                // An existing file of that name is removed first,
                                                // because FileMode.CreateNew throws when the file
                                                // already exists.
                                                if (File.Exists(Name))
                                                {
                                                    File.Delete(Name);
                                                }

                                                // Create a file stream to write to the local file system.
                                                FileStream fs = File.Open(Name, FileMode.CreateNew);

                                                // Write the buffer to the file system.
                                                fs.Write(objAttachment.AsArray, 0, objAttachment.AsArray.Length);
                                                fs.Close();

                                                string NameID = p_objMail.AddRelatedFile(Name);
                                                File.Delete(Name);

                                                str = str.Replace(Index, NameID);

                                                Isembed = true;
                                            }
                                            // Attachments not matched to a cid are added from
                                            // memory under their own file name.
                                            if (!Isembed)
                                            {
                                                p_objMail.AddAttachmentFile(objAttachment.FileName, objAttachment.AsArray);
                                            }
                                        }
                                    }
                                    catch (Exception E)
                                    {
                                        // A failure on one attachment is only logged, and the loop
                                        // goes on with the next attachment.
                                        FrmMain.m_objLogFile.Debug(E.Message);
                                        FrmMain.m_objLogFile.Debug(E.StackTrace);
                                    }
                                }
                            }
                        }
                    }
                }
                if (Flag)
                {
                    p_objMail.HTMLBody = str;
                }
                #endregion

				Ret = true;
			}
			catch(Exception ex)
			{
                // Any other exception is logged as fatal and turns the result into false. Fields
                // already set on p_objMail stay set.
                FrmMain.m_objLogFile.Fatal(ex.Message);
                FrmMain.m_objLogFile.Fatal(ex.StackTrace);
				Ret = false;
			}

			return Ret;
		}

        /// <summary>
        /// Parses the RTF file into a group tree. A parser log is written only when LogParser is
        /// set, to a file name built from LogDirectory.
        /// </summary>
        private static IRtfGroup ParseRtf(string Path)
        {
            try
            {
                // parser logging
                RtfParserListenerFileLogger parserLogger = null;
                if (settings.LogParser)
                {
                    string parserLog = settings.BuildDestinationFileName(settings.LogDirectory, ".parser.log");
                    parserLogger = new RtfParserListenerFileLogger(parserLog);
                }

                // parse the RTF contents into a structure tree
                using (FileStream fileStream = System.IO.File.Open(Path, System.IO.FileMode.Open,
                           System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    // build the structure of the RTF contents
                    RtfParserListenerStructureBuilder parserStructureBuilder =
                        new RtfParserListenerStructureBuilder();
                    RtfParser parser = new RtfParser(new IRtfParserListener[] { parserStructureBuilder });
                    // Text after the closing brace of the root group is ignored rather than
                    // parsed.
                    parser.IgnoreContentAfterRootGroup = true;
                    if (parserLogger != null)
                    {
                        parser.AddParserListener(parserLogger);
                    }
                    parser.Parse(new RtfSource(fileStream));
                    // access the structure which has been built while parsing
                    return parserStructureBuilder.StructureRoot;

                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the document model from the group tree. An image converter is attached only when
        /// SaveImage is set. It writes images to DestinationDirectory with the configured
        /// background colour, and uses a scale extension of 0.5 when ExtendedImageScale is set.
        /// </summary>
        private static IRtfDocument InterpretRtf(IRtfGroup rtfStructure,
            IRtfVisualImageAdapter imageAdapter)
        {
            try
            {
                // interpreter logger
                RtfInterpreterListenerFileLogger interpreterLogger = null;

                // write images ?
                RtfImageConverter imageConverter = null;
                if (settings.SaveImage)
                {
                    RtfImageConvertSettings imageSettings = new RtfImageConvertSettings(imageAdapter);
                    imageSettings.ImagesPath = settings.DestinationDirectory;
                    imageSettings.BackgroundColor = settings.ImageBackgroundColor;
                    if (settings.ExtendedImageScale)
                    {
                        imageSettings.ScaleExtension = 0.5f;
                    }
                    imageConverter = new RtfImageConverter(imageSettings);
                }

                // interpret the structure tree
                return RtfInterpreterTool.BuildDoc(rtfStructure,
                   new IRtfInterpreterListener[] { interpreterLogger, imageConverter });
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Turns the interpreted document into an HTML string, copying output options from
        /// settings. CharacterSet, ConvertScope, style sheets and the hyperlink pattern are applied
        /// only when configured, so otherwise the converter's own defaults remain.
        /// </summary>
        private static string ConvertHmtl(IRtfDocument rtfDocument,
                IRtfVisualImageAdapter imageAdapter)
        {
            try
            {
                // convert the interpreted document to HTML
                RtfHtmlConvertSettings htmlSettings =
                        new RtfHtmlConvertSettings(imageAdapter);
                if (settings.CharacterSet != null)
                {
                    htmlSettings.CharacterSet = settings.CharacterSet;
                }
                htmlSettings.Title = settings.SourceFileNameWithoutExtension;
                htmlSettings.ImagesPath = settings.ImagesPath;
                htmlSettings.IsShowHiddenText = settings.ShowHiddenText;
                htmlSettings.UseNonBreakingSpaces = settings.UseNonBreakingSpaces;
                if (settings.ConvertScope != RtfHtmlConvertScope.None)
                {
                    htmlSettings.ConvertScope = settings.ConvertScope;
                }
                if (settings.StyleSheets != null && settings.StyleSheets.Length > 0)
                {
                    // StyleSheets holds a comma-separated list, so a.css,b.css adds two style
                    // sheet links.
                    string[] styleSheetLinks = settings.StyleSheets.Split(new char[] { ',' });
                    htmlSettings.StyleSheetLinks.AddRange(styleSheetLinks);
                }
                htmlSettings.ConvertVisualHyperlinks = settings.ConvertVisualHyperlinks;
                if (settings.VisualHyperlinkPattern != null && settings.VisualHyperlinkPattern.Length > 0)
                {
                    htmlSettings.VisualHyperlinkPattern = settings.VisualHyperlinkPattern;
                }
                htmlSettings.SpecialCharsRepresentation = settings.SpecialCharsRepresentation;
                RtfHtmlConverter htmlConverter = new RtfHtmlConverter(rtfDocument, htmlSettings);
                return htmlConverter.Convert();
            }
            catch (Exception)
            {
                return null;
            }
        }



    }
}
