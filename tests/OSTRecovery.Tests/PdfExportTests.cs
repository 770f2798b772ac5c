/*
 * Checks the PDF export. One test runs RecoverAs with option 4 on fixture stores and reads the
 * written PDFs back with iTextSharp; the others feed hand-built rows to
 * OSTToPDFMapper.OSTMailToPDFMail and inspect the Mail it fills. Text, Embedded and Images pull
 * the shown text, the embedded files and the page-1 pictures out of a PdfReader. Table and Map
 * turn name/value lists into the DataRow and attachment table an EmailItem is built from, and
 * Inner reads Mail's non-public RelatedFiles and Attachments by reflection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using iTextSharp.text.pdf;
using PrinoVex.IExporter.PDFLibrary;
using PrinoVex.Recovery.Email;
using PrinoVex.Recovery.OST;
using PrinoVex.UIFramework;
using Xunit;

namespace OSTRecovery.Tests
{
    public class PdfExportTests
    {
        /// <summary> The text shown by the pages, one line per text line (empty lines left out). </summary>
        private static string Text(PdfReader p_objReader)
        {
            StringBuilder sbText = new StringBuilder();
            // PdfReader numbers pages from 1.
            for (int iPage = 1; iPage <= p_objReader.NumberOfPages; iPage++)
            {
                PdfContentParser objParser = new PdfContentParser(new PrTokeniser(p_objReader.GetPageContent(iPage)));
                List<PdfObject> lstOperands = new List<PdfObject>();
                // Parse fills lstOperands with the operands followed by the operator and returns
                // the list; an empty list means the content stream has ended.
                while (objParser.Parse(lstOperands).Count > 0)
                {
                    string strOperator = lstOperands.Last().ToString();
                    // For TJ the strings sit in the array operand, mixed with spacing numbers that
                    // OfType<PdfString> drops. For Tj the operand list itself is searched; it also
                    // holds the operator literal, which is dropped the same way.
                    IEnumerable<PdfObject> objStrings = strOperator == "TJ" ? ((PdfArray)lstOperands[0]).ArrayList : lstOperands;
                    if (strOperator == "Tj" || strOperator == "TJ")
                    {
                        sbText.Append(string.Concat(objStrings.OfType<PdfString>().Select(s => s.ToUnicodeString())));
                    }
                    else if (strOperator == "Td" || strOperator == "TD" || strOperator == "T*" || strOperator == "Tm" || strOperator == "ET")
                    {
                        // A new text position or the end of a text object starts a new output
                        // line, so each positioned run of text stays on a line of its own.
                        sbText.Append('\n');
                    }
                }
            }
            // Whitespace around each newline collapses into a single newline, so blank lines
            // vanish and lines lose their leading and trailing spaces: "a \n\n b" becomes "a\nb".
            return System.Text.RegularExpressions.Regex.Replace(sbText.ToString(), @"\s*\n\s*", "\n");
        }

        /// <summary> The embedded files' names and sizes. </summary>
        private static string[] Embedded(PdfReader p_objReader)
        {
            // A PDF with no Names dictionary gives an empty array and so no embedded files.
            PdfDictionary objNames = p_objReader.Catalog.GetAsDict(PdfName.Names);
            PdfArray arrFiles = objNames == null ? new PdfArray() : objNames.GetAsDict(PdfName.Embeddedfiles).GetAsArray(PdfName.Names);
            // The EmbeddedFiles name array alternates names and file specifications, so a size of
            // 4 gives two files, at indexes 1 and 3. Each file is shown as its F name and the
            // length of its decoded EF stream, as in "notes.txt 61".
            return Enumerable.Range(0, arrFiles.Size / 2).Select(i => arrFiles.GetAsDict(2 * i + 1)).Select(f => f.GetAsString(PdfName.F).ToUnicodeString() + " " +
                PdfReader.GetStreamBytes((PrStream)PdfReader.GetPdfObject(f.GetAsDict(PdfName.EF).Get(PdfName.F))).Length).ToArray();
        }

        private static int Images(PdfReader p_objReader)
        {
            // Only page 1's resources are read, and XObjects whose subtype is not Image are not
            // counted.
            PdfDictionary objXObjects = p_objReader.GetPageN(1).GetAsDict(PdfName.Resources).GetAsDict(PdfName.Xobject);
            return objXObjects == null ? 0 : objXObjects.Keys.Count(k => PdfName.Image.Equals(((PdfDictionary)PdfReader.GetPdfObject(objXObjects.Get(k))).Get(PdfName.Subtype)));
        }

        private static string Local(int p_iMonth, int p_iDay, int p_iHour, int p_iMinute)
        {
            // Fixture times are in UTC in 2024; converting to local time and formatting in the
            // current culture gives the text the Date line is expected to show.
            return new DateTime(2024, p_iMonth, p_iDay, p_iHour, p_iMinute, 0, DateTimeKind.Utc).ToLocalTime().ToString();
        }

        [Theory]
        [InlineData("unicode_none.ost", "IPM_SUBTREE/")]
        [InlineData("ansi_permute.pst", "")]            // the 32-bit reader; a PST has no IPM_SUBTREE folder
        public void Export_as_PDF_writes_each_mail_of_the_checked_folders_with_headers_body_pictures_and_attachments(string p_strFile, string p_strTop)
        {
            // The export root is a fresh temporary folder, deleted once the files are checked.
            string strDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(strDir);
            StartTests.RunWithDialogsClosed(lstDialogs =>
            {
                FrmMain frm = new FrmMain();
                // The scan as ScanTests.Scan runs it.
                MainControl objMain = (MainControl)typeof(ScanTests).GetMethod("Scan", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", p_strFile), frm });
                // Every node named Sent Items is unchecked, so that folder must be missing from
                // the output while Deleted Items stays.
                foreach (TreeNode objNode in ScanTests.Flatten(objMain.folderTree.Nodes[0]).Where(n => n.Text == "Sent Items"))
                {
                    objNode.Checked = false;
                }

                // As FrmMain's Save As > PDF handler does after the licence check.
                objMain.RecoverAs(4, strDir);
                // The worker's last message (its completion reaches only a process's first UI thread under Mono).
                Stopwatch objWatch = Stopwatch.StartNew();
                // Polls every 20 ms, for at most 60 seconds, while the message still starts with
                // Converting, pumping the UI queue between polls; the assertion after the loop
                // fails if the export did not finish.
                while (StartTests.Field<string>(objMain, "m_strDisplayMsg").StartsWith("Converting") && objWatch.Elapsed.TotalSeconds < 60)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
                Assert.EndsWith(" exported successfully.", StartTests.Field<string>(objMain, "m_strDisplayMsg"));
                objMain.Dispose();
                frm.Dispose();
            });

            // The export makes exactly one folder under strDir, named with the AppName setting and
            // an underscore.
            string strRoot = Directory.GetDirectories(strDir).Single();
            Assert.StartsWith(Settings.GetSettingValue("AppName") + "_", Path.GetFileName(strRoot));
            // The leading empty entry stands for the top folder itself. With the prefix
            // IPM_SUBTREE/ it becomes IPM_SUBTREE after TrimEnd; with an empty prefix the Where
            // removes it. Sent Items is absent because it was unchecked, and each PDF is named
            // after its mail's subject.
            string[] arrExpected = { "", "Calendar", "Contacts", "Deleted Items", "Deleted Items/Old newsletter.pdf", "Inbox", "Inbox/Big attachment.pdf",
                "Inbox/Picture inside.pdf", "Inbox/Projects", "Inbox/Projects/Project kickoff.pdf", "Inbox/Quarterly report.pdf",
                "Inbox/Rich text note.pdf", "Journal", "Notes", "Tasks" };
            // Folders and files are compared together, both sorted ordinally.
            Assert.Equal(arrExpected.Select(s => (p_strTop + s).TrimEnd('/')).Where(s => s != "").OrderBy(s => s, StringComparer.Ordinal),
                Directory.GetFileSystemEntries(strRoot, "*", SearchOption.AllDirectories).Select(s => s.Substring(strRoot.Length + 1)).OrderBy(s => s, StringComparer.Ordinal));

            // Names are relative to the top folder, so p_strTop is put in front of them.
            Func<string, PdfReader> Open = s => new PdfReader(Path.Combine(strRoot, p_strTop + s));
            PdfReader objPlain = Open("Inbox/Quarterly report.pdf");
            string strPlain = Text(objPlain);
            // Each label and each value stands on its own line in the extracted text. The date is
            // the local rendering of 09:01 UTC on 4 March.
            Assert.Contains("From:\nAlice Example\nTo:\nBob Example\nCC:\nCarol Example\nSubject:\nQuarterly report\nDate:\n" + Local(3, 4, 9, 1) + "\n", strPlain);
            Assert.Contains("Hi Bob,\nPlease find the quarterly report notes attached.\nRevenue is up 12 percent.\nRegards,\nAlice\n", strPlain);
            // The 61-byte notes.txt is embedded in the PDF as a file.
            Assert.Equal(new[] { "notes.txt 61" }, Embedded(objPlain));

            PdfReader objHtml = Open("Inbox/Picture inside.pdf");
            Assert.Contains("Our new logo:", Text(objHtml));
            Assert.Contains("Picture inside, as promised.", Text(objHtml));
            Assert.Equal(1, Images(objHtml));
            Assert.Empty(Embedded(objHtml));                                     // the inline picture is no attachment

            Assert.Contains("This is a rich text note.\nSecond line of the rich text note.", Text(Open("Inbox/Rich text note.pdf")));
            // The 20000-byte attachment is embedded whole.
            Assert.Equal(new[] { "data.bin 20000" }, Embedded(Open("Inbox/Big attachment.pdf")));

            string strKickoff = Text(Open("Inbox/Projects/Project kickoff.pdf"));
            Assert.Contains("Bob Example, Carol Example", strKickoff);
            Assert.Contains("30. Agenda item 30 for the project kickoff meeting.", strKickoff);
            // Besides the item text checked above, the list number 30 must appear on a line of its
            // own.
            Assert.Contains("\n30.\n", strKickoff);                                // the HTML body's numbered list
            Directory.Delete(strDir, true);
        }

        /// <summary> Rows as the reader gives them: columns named by property id in hex (one name/value list per row). </summary>
        private static DataTable Table(params object[][] p_arrRows)
        {
            // A column is added the first time its name appears in any row, typed by that first
            // value. Rows may therefore carry different column sets, and the values a row lacks
            // stay DBNull.
            DataTable dTbl = new DataTable();
            foreach (object[] arrRow in p_arrRows)
            {
                for (int i = 0; i < arrRow.Length; i += 2)
                {
                    if (!dTbl.Columns.Contains((string)arrRow[i]))
                    {
                        dTbl.Columns.Add((string)arrRow[i], arrRow[i + 1].GetType());
                    }
                }
            }
            foreach (object[] arrRow in p_arrRows)
            {
                DataRow r = dTbl.NewRow();
                for (int i = 0; i < arrRow.Length; i += 2)
                {
                    r[(string)arrRow[i]] = arrRow[i + 1];
                }
                dTbl.Rows.Add(r);
            }
            return dTbl;
        }

        private static Mail Map(object[] p_arrColumns, params object[][] p_arrAttachments)
        {
            // An attachment table is passed only when attachment rows were given, otherwise null.
            // The subject reference starts as "temp" and is left for the mapper to set.
            EmailItem objItem = new EmailItem(0x200024, Table(p_arrColumns).Rows[0], p_arrAttachments.Length == 0 ? null : Table(p_arrAttachments), null);
            PrinoVex.IExporter.PDFLibrary.Mail objMail = new PrinoVex.IExporter.PDFLibrary.Mail();
            string strSubject = "temp";
            Assert.True(OSTToPDFMapper.OSTMailToPDFMail(objItem, ref objMail, ref strSubject));
            return objMail;
        }

        private static T Inner<T>(Mail p_objMail, string p_strProperty)
        {
            // Reads a non-public instance property of Mail; a name that does not exist makes
            // GetProperty return null, and the call then throws.
            return (T)typeof(Mail).GetProperty(p_strProperty, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p_objMail);
        }

        [Theory]
        [InlineData(0, "windows-1252", 1252)]        // no code page: the charset the HTML names
        [InlineData(1252, "utf-8", 1252)]            // the item's code page before the named charset
        [InlineData(0, null, 65001)]                 // neither: UTF-8
        [InlineData(0, "x-unknown", 65001)]          // a charset this system does not know: UTF-8
        public void The_HTML_body_is_read_in_the_items_code_page_else_in_the_charset_it_names_else_as_UTF8(int p_iCodePage, string p_strCharset, int p_iBytes)
        {
            // The meta tag is present only when a charset is given, so the null case has no named
            // charset to follow.
            string strHtml = "<html><head>" + (p_strCharset == null ? "" : "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=" + p_strCharset + "\">") +
                             "</head><body><p>Caf\u00e9 cr\u00e8me</p></body></html>";
            // p_iBytes is the code page the HTML is encoded in. é and è take one byte each in 1252
            // and two in UTF-8, so the result matches strHtml only if the mapper decodes with that
            // same code page.
            object[] arrColumns = { "37", "Menu", "1013", Encoding.GetEncoding(p_iBytes).GetBytes(strHtml) };
            if (p_iCodePage != 0)
            {
                // The item's code page goes in as text, in column 3fde.
                arrColumns = arrColumns.Concat(new object[] { "3fde", p_iCodePage.ToString() }).ToArray();
            }
            Assert.Equal(strHtml, Map(arrColumns).HTMLBody);
        }

        [Fact]
        public void Pictures_named_by_cid_become_related_files_and_the_other_attachments_stay_attachments()
        {
            byte[] arrPicture = { 0x89, 0x50, 0x4E, 0x47 };
            Mail objMail = Map(new object[] { "1013", Encoding.UTF8.GetBytes("<p>Logo:</p><img src=\"cid:logo1@example.com\"><img src=\"cid:gone@example.com\">") },
                new object[] { "3704", "logo.png", "3712", "logo1@example.com", "3701", arrPicture },
                new object[] { "3701", new byte[] { 1, 2 } },                                    // no file name
                new object[] { "3707", "driver.sys", "3701", new byte[] { 3 } });                // left out by its name
            // RelatedFiles maps a key to the picture's bytes. Only logo.png becomes related, since
            // its content id is the one the HTML names.
            Dictionary<string, byte[]> objRelated = Inner<Dictionary<string, byte[]>>(objMail, "RelatedFiles");
            Assert.Equal(arrPicture, objRelated.Single().Value);
            Assert.Equal("<p>Logo:</p><img src=\"cid:" + objRelated.Single().Key + "\"><img src=\"cid:gone@example.com\">", objMail.HTMLBody);
            // The unnamed attachment stays an attachment, and driver.sys appears in neither list.
            Assert.Equal(new byte[] { 1, 2 }, Inner<List<KeyValuePair<string, byte[]>>>(objMail, "Attachments").Single().Value);

            // An <img body without attachments is kept too.
            Assert.Equal("<img src=\"cid:a@b\">", Map(new object[] { "1013", Encoding.UTF8.GetBytes("<img src=\"cid:a@b\">") }).HTMLBody);
        }

        [Fact]
        public void One_body_is_taken_HTML_before_plain_text_before_RTF()
        {
            string strRtf = "{\\rtf1\\ansi{\\fonttbl{\\f0 Arial;}}\\f0 This is a {\\b rich text} note.\\par Second line.\\par }";
            // These bytes go behind a 16-byte header: a size equal to the raw length + 12, which
            // counts everything after that first field, then the raw length, the magic and a zero
            // CRC. An 80-byte text gives 92 and 80.
            byte[] arrRaw = Encoding.ASCII.GetBytes(strRtf);
            // PR_RTF_COMPRESSED stored uncompressed ("MELA", [MS-OXRTFCP] 2.1.3.1)
            byte[] arrRtf = BitConverter.GetBytes(arrRaw.Length + 12).Concat(BitConverter.GetBytes(arrRaw.Length))
                .Concat(BitConverter.GetBytes(0x414C454D)).Concat(new byte[4]).Concat(arrRaw).ToArray();
            object[] arrHtml = { "1013", Encoding.UTF8.GetBytes("<p>html</p>") }, arrPlain = { "1000", "plain" }, arrRtfBody = { "1009", arrRtf };

            Mail objAll = Map(arrHtml.Concat(arrPlain).Concat(arrRtfBody).ToArray());
            Assert.Equal(new[] { "<p>html</p>", null }, new[] { objAll.HTMLBody, objAll.Body });
            Mail objPlain = Map(arrPlain.Concat(arrRtfBody).ToArray());
            Assert.Equal(new[] { null, "plain" }, new[] { objPlain.HTMLBody, objPlain.Body });
            // RTF alone is turned into HTML, not plain text; the pattern accepts either b or
            // strong for the bold run.
            Mail objRtf = Map(arrRtfBody);
            Assert.Null(objRtf.Body);
            Assert.Matches(@"This is a <(b|strong)>rich text</\1> note\.", objRtf.HTMLBody);
            Assert.Contains("Second line.", objRtf.HTMLBody);
        }

        [Fact]
        public void Recipients_are_listed_with_commas_and_an_unnamed_sender_by_address()
        {
            // Semicolon-separated display lists become comma-separated, and with an empty sender
            // name From falls back to the sender's address.
            Mail objMail = Map(new object[] { "e04", "Alice Example; Bob Example", "e03", "Carol Example", "e02", "Dan; Eve", "c1a", "", "c1f", "news@example.com" });
            Assert.Equal(new[] { "Alice Example, Bob Example", "Carol Example", "Dan, Eve", "news@example.com" },
                new[] { objMail.To, objMail.CC, objMail.BCC, objMail.From });
        }
    }
}
