/*
 * Runs the Save as PST, EML and MSG exports end to end on fixture stores and checks the written
 * files, then drives the readers' mappers directly into Redemption objects. Export builds a
 * FrmMain and a MainControl, scans a fixture, sets the folder tree's checks, starts RecoverAs and
 * pumps the message loop until the named worker's DoWork has run, then returns the message
 * MainControl kept. NewDir gives each test a fresh temporary folder, and Written lists the sorted
 * relative paths under it; MimeKit, MsgReader and OpenMcdf read the results back. Two tests set
 * the static PSTReaderManager.m_StrFileFormat, so the reader type that setFileFormat picks depends
 * on the last value written there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MimeKit;
using PrinoVex.Recovery.Email;
using PrinoVex.Recovery.OST;
using Redemption;
using Xunit;

namespace OSTRecovery.Tests
{
    /// <summary>
    /// Save as PST, EML and MSG (MainControl.RecoverAs 1, 2 and 3) and the mappers they rest on.
    /// </summary>
    public class ExportTests
    {
        /// <summary>
        /// Item paths expected under the export root when only Deleted Items is unchecked. They are
        /// relative and in ordinal order, so they compare directly with Written's result, and the
        /// EML and MSG tests append the extension. Ordinal order puts Inbox/Projects/... before
        /// Inbox/Recovered... because 'P' sorts before 'R'.
        /// </summary>
        private static readonly string[] s_arrItems = { "Calendar/Recovered Item_1", "Contacts/Recovered Item_1", "Contacts/Recovered Item_2",
            "Inbox/Projects/Recovered Item_1", "Inbox/Recovered Item_1", "Inbox/Recovered Item_2", "Inbox/Recovered Item_3",
            "Inbox/Recovered Item_4", "Journal/Recovered Item_1", "Notes/Recovered Item_1", "Sent Items/Recovered Item_1", "Tasks/Recovered Item_1" };

        // MimeKit and MsgReader give the bodies' lines ended by "\n".
        private const string s_strReport = "Hi Bob,\n\nPlease find the quarterly report notes attached.\nRevenue is up 12 percent.\n\nRegards,\nAlice\n";

        /// <summary>
        /// Turns CRLF into LF so a body read back from either format can be compared with
        /// s_strReport; a lone CR is left as it is.
        /// </summary>
        private static string Lf(string p_strText)
        {
            return p_strText.Replace("\r\n", "\n");
        }

        /// <summary>
        /// Scans the fixture, unchecks p_arrUnchecked then checks p_arrChecked, runs RecoverAs as
        /// FrmMain's Save as handlers do past the licence check, waits for the export worker to end
        /// (its completion reaches only a process's first UI thread under Mono), runs its progress
        /// handler and returns its message.
        /// </summary>
        private static string Export(string p_strFile, int p_iOption, string p_strTarget, string p_strWorker,
                                     string[] p_arrUnchecked, params string[] p_arrChecked)
        {
            string strMessage = null;
            StartTests.RunWithDialogsClosed(lstDialogs =>
            {
                // A fresh form for each export; ScanTests.Scan returns the MainControl whose
                // folderTree the checks below work on.
                FrmMain frm = new FrmMain();
                MainControl objMain = ScanTests.Scan(ScanTests.Fixture(p_strFile), frm);
                TreeNode[] arrNodes = ScanTests.Flatten(objMain.folderTree.Nodes[0]);
                // Unchecks come before checks, so a subfolder named in p_arrChecked is checked
                // again after its parent was unchecked, as the PST test does with Inbox and
                // Projects. First throws when no node has the name, and only the first node with
                // that text is changed.
                foreach (string strName in p_arrUnchecked)
                {
                    arrNodes.First(n => n.Text == strName).Checked = false;
                }
                foreach (string strName in p_arrChecked)
                {
                    arrNodes.First(n => n.Text == strName).Checked = true;
                }
                ManualResetEvent objDone = new ManualResetEvent(false);
                // The handler is added after MainControl exists, and a multicast event runs its
                // handlers in subscription order, so it runs after the ones subscribed earlier.
                // objDone is set on the worker's thread once invocation reaches it.
                StartTests.Field<BackgroundWorker>(objMain, p_strWorker).DoWork += (s, e) => objDone.Set();
                objMain.RecoverAs(p_iOption, p_strTarget);
                // Polls every 20 ms for at most two minutes, pumping the UI queue with DoEvents
                // between waits. On time-out the loop simply ends, and the caller's check of the
                // message decides the result.
                DateTime dtEnd = DateTime.Now.AddMinutes(2);
                while (!objDone.WaitOne(20) && DateTime.Now < dtEnd)
                {
                    Application.DoEvents();
                }
                // The progress the worker reported, which the message loop runs before its completion.
                StartTests.Call(objMain, p_strWorker + "_ProgressChanged", null, new ProgressChangedEventArgs(100, null));
                // The message is read only after the progress handler has run; every caller
                // expects it to end with " exported successfully.".
                strMessage = StartTests.Field<string>(objMain, "m_strDisplayMsg");
                objMain.Dispose();
                frm.Dispose();
            });
            return strMessage;
        }

        /// <summary>
        /// Copies a whole compound-file stream into an array sized by the stream's length, for the
        /// name-id and property streams read in the MSG test.
        /// </summary>
        private static byte[] Bytes(OpenMcdf.Storage p_objStorage, string p_strStream)
        {
            using (OpenMcdf.CfbStream objStream = p_objStorage.OpenStream(p_strStream))
            {
                byte[] arrData = new byte[objStream.Length];
                objStream.Read(arrData, 0, arrData.Length);
                return arrData;
            }
        }

        private static string NewDir()
        {
            // A Guid name gives each run its own folder; each test deletes its folder recursively
            // at the end.
            string strDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(strDir);
            return strDir;
        }

        /// <summary> The files written under the export folder made in p_strDir, relative to p_strTop there. </summary>
        private static string[] Written(string p_strDir, string p_strTop, out string p_strRoot)
        {
            // Single throws unless the export made exactly one folder in p_strDir. Path.Combine
            // with an empty p_strTop returns that folder itself, which covers the PST fixtures
            // that have no IPM_SUBTREE.
            p_strRoot = Path.Combine(Directory.GetDirectories(p_strDir).Single(), p_strTop);
            string strRoot = p_strRoot;
            // Substring drops the root and its separator, so <root>/Inbox/Recovered Item_1.eml
            // becomes Inbox/Recovered Item_1.eml. The copy strRoot exists because a lambda cannot
            // use an out parameter.
            return Directory.GetFiles(strRoot, "*", SearchOption.AllDirectories).Select(s => s.Substring(strRoot.Length + 1))
                .OrderBy(s => s, StringComparer.Ordinal).ToArray();
        }

        [Theory]
        [InlineData("unicode_none.ost", "IPM_SUBTREE")]
        [InlineData("ansi_permute.pst", "")]
        public void Save_as_EML_writes_a_message_per_item_of_the_checked_folders(string p_strFile, string p_strTop)
        {
            // Option 2 is EML. Only Deleted Items is unchecked, so every other folder of the
            // fixture should appear.
            string strDir = NewDir();
            Assert.EndsWith(" exported successfully.", Export(p_strFile, 2, strDir, "exportThreadAsEML", new[] { "Deleted Items" }));
            string strRoot;
            Assert.Equal(s_arrItems.Select(s => s + ".eml"), Written(strDir, p_strTop, out strRoot));   // no Deleted Items

            // Item_1 is the plain-text report with one attachment. The sender is checked by
            // address and display name, and To and Cc must each hold exactly one recipient.
            MimeMessage objReport = MimeMessage.Load(Path.Combine(strRoot, "Inbox/Recovered Item_1.eml"));
            Assert.Equal("Quarterly report", objReport.Subject);
            Assert.Equal("alice@example.com", objReport.From.Mailboxes.Single().Address);
            Assert.Equal("Alice Example", objReport.From.Single().Name);
            Assert.Equal("Bob Example|Carol Example", objReport.To.Single().Name + "|" + objReport.Cc.Single().Name);
            Assert.Equal(s_strReport, Lf(objReport.TextBody));
            MimePart objNotes = (MimePart)objReport.Attachments.Single();
            Assert.Equal("notes.txt", objNotes.FileName);
            MemoryStream objData = new MemoryStream();
            objNotes.Content.DecodeTo(objData);
            // 61 bytes matches the notes text the MSG test reads back: three lines of 15, 25 and
            // 15 characters give 55, plus three CRLF pairs give 6.
            Assert.Equal(61, objData.Length);

            MimeMessage objPicture = MimeMessage.Load(Path.Combine(strRoot, "Inbox/Recovered Item_2.eml"));
            // The HTML keeps its cid reference and a body part carries the matching Content-Id, so
            // the picture is linked rather than listed as an attachment.
            Assert.Contains("<img src=\"cid:logo123@example.com\"", objPicture.HtmlBody);
            Assert.Equal("logo.png", objPicture.BodyParts.OfType<MimePart>().Single(p => p.ContentId == "logo123@example.com").FileName);
            Assert.Empty(objPicture.Attachments);                                   // the picture is inline

            MimePart objBig = (MimePart)MimeMessage.Load(Path.Combine(strRoot, "Inbox/Recovered Item_4.eml")).Attachments.Single();
            objData = new MemoryStream();
            objBig.Content.DecodeTo(objData);
            // The 20000-byte attachment must decode byte for byte to the fixture's generated
            // pattern, so a shortened or altered large attachment fails here.
            Assert.Equal(Enumerable.Range(0, 20000).Select(i => (byte)(i % 251)), objData.ToArray());
            // Item_3 has a rich text body, which the export gives as a plain-text body with its
            // two lines.
            Assert.Equal("This is a rich text note.\nSecond line of the rich text note.\n",
                Lf(MimeMessage.Load(Path.Combine(strRoot, "Inbox/Recovered Item_3.eml")).TextBody));
            Directory.Delete(strDir, true);
        }

        [Theory]
        [InlineData("unicode_permute.pst", "")]
        [InlineData("ansi_none.ost", "IPM_SUBTREE")]
        public void Save_as_MSG_writes_an_Outlook_message_per_item_of_the_checked_folders(string p_strFile, string p_strTop)
        {
            string strDir = NewDir();
            // Option 3 is MSG, with the same unchecked folder and the same expected items as the
            // EML test.
            Assert.EndsWith(" exported successfully.", Export(p_strFile, 3, strDir, "exportThreadAsMSG", new[] { "Deleted Items" }));
            string strRoot;
            Assert.Equal(s_arrItems.Select(s => s + ".msg"), Written(strDir, p_strTop, out strRoot));

            using (MsgReader.Outlook.Storage.Message objMsg = new MsgReader.Outlook.Storage.Message(Path.Combine(strRoot, "Inbox/Recovered Item_1.msg")))
            {
                Assert.Equal("Quarterly report", objMsg.Subject);
                Assert.Equal("Alice Example <alice@example.com>", objMsg.Sender.DisplayName + " <" + objMsg.Sender.Email + ">");
                // Display name and type are joined and sorted before comparing, so the order of
                // recipients in the file does not matter.
                Assert.Equal(new[] { "Bob Example To", "Carol Example Cc" }, objMsg.Recipients.Select(r => r.DisplayName + " " + r.Type).OrderBy(s => s));
                Assert.Equal(s_strReport, Lf(objMsg.BodyText));
                MsgReader.Outlook.Storage.Attachment objNotes = objMsg.Attachments.Cast<MsgReader.Outlook.Storage.Attachment>().Single();
                Assert.Equal("notes.txt", objNotes.FileName);
                // The attachment's bytes are decoded as ASCII and keep their CRLF line ends,
                // unlike the bodies, which go through Lf.
                Assert.Equal("Quarterly notes\r\nRevenue is up 12 percent.\r\nCosts are flat.\r\n", System.Text.Encoding.ASCII.GetString(objNotes.Data));
            }
            using (MsgReader.Outlook.Storage.Message objMsg = new MsgReader.Outlook.Storage.Message(Path.Combine(strRoot, "Calendar/Recovered Item_1.msg")))
            {
                // Subject and location are joined so one assertion covers both; Location is read
                // through MsgReader's appointment view.
                Assert.Equal("Planning meeting|Room 4", objMsg.Subject + "|" + objMsg.Appointment.Location);
            }
            using (MsgReader.Outlook.Storage.Message objMsg = new MsgReader.Outlook.Storage.Message(Path.Combine(strRoot, "Contacts/Recovered Item_2.msg")))
            {
                // Item_2 of Contacts is the distribution list whose members are read at storage
                // level below.
                Assert.Equal("Team List", objMsg.Subject);
            }
            // The list's members: PSETID_Address's 0x8055 and 0x8054 map to the ids 0x8000 + the index of their
            // entry in the entry stream; each holds a length stream and a one-off entry id per member ([MS-OXMSG]).
            using (OpenMcdf.RootStorage objRoot = OpenMcdf.RootStorage.OpenRead(Path.Combine(strRoot, "Contacts/Recovered Item_2.msg")))
            {
                // This storage holds the named-property map: the 0002 stream lists GUIDs of 16
                // bytes each, and the 0003 stream lists 8-byte entries.
                OpenMcdf.Storage objNameId = objRoot.OpenStorage("__nameid_version1.0");
                byte[] arrGuids = Bytes(objNameId, "__substg1.0_00020102");
                byte[] arrEntries = Bytes(objNameId, "__substg1.0_00030102");
                foreach (uint iLid in new uint[] { 0x8055, 0x8054 })
                {
                    // Each entry holds the property id in its first four bytes. At offset 4 is a
                    // 16-bit value whose half, minus 3, is the GUID's index in the GUID stream,
                    // and at offset 6 is the entry's index. For example, a value of 6 at offset 4
                    // gives 6 / 2 - 3 = 0, the first GUID. Single requires exactly one entry with
                    // this id under the address GUID.
                    int iEntry = Enumerable.Range(0, arrEntries.Length / 8).Single(i => BitConverter.ToUInt32(arrEntries, i * 8) == iLid
                        && new Guid(arrGuids.Skip((BitConverter.ToUInt16(arrEntries, i * 8 + 4) / 2 - 3) * 16).Take(16).ToArray())
                           == new Guid("00062004-0000-0000-C000-000000000046"));
                    // The stream is named from 0x8000 plus the entry's index, so index 5 gives
                    // __substg1.0_80051102.
                    string strTag = string.Format("__substg1.0_{0:X4}1102", 0x8000 + BitConverter.ToUInt16(arrEntries, iEntry * 8 + 6));
                    // The base stream has 8 bytes per value, so its length divided by 8 is the
                    // member count. Member i sits in a stream with i as an eight-digit hex suffix,
                    // such as -00000001.
                    IEnumerable<string> arrMembers = Enumerable.Range(0, Bytes(objRoot, strTag).Length / 8)
                        .Select(i => Bytes(objRoot, strTag + "-" + i.ToString("X8")))
                        .Select(arrEntry => System.Text.Encoding.Unicode.GetString(arrEntry, 24, arrEntry.Length - 24));   // after the 24-byte header
                    // Both properties must give the same two members, each as display name,
                    // address type and address, each ended by a null character.
                    Assert.Equal(new[] { "Alice Example\0SMTP\0alice@example.com\0", "Bob Example\0SMTP\0bob@example.com\0" }, arrMembers);
                }
            }
            Directory.Delete(strDir, true);
        }

        [Theory]
        [InlineData("unicode_none.ost", "\\IPM_SUBTREE")]
        [InlineData("ansi_permute.pst", "")]
        public void Save_as_PST_fills_the_store_with_the_checked_folders_and_the_path_to_them(string p_strFile, string p_strTop)
        {
            // The PST goes in its own temporary folder, which is removed once its lines are
            // checked.
            string strFile = Path.Combine(NewDir(), "out.pst");
            // Inbox unchecked with its subfolder Projects checked again: Inbox is made, empty.
            Assert.EndsWith(" exported successfully.", Export(p_strFile, 1, strFile, "exportThread", new[] { "Deleted Items", "Inbox" }, "Projects"));
            // Folder paths are written with backslashes under Top of Personal Folders; for the OST
            // fixture they also pass through IPM_SUBTREE.
            string strTop = "Top of Personal Folders" + p_strTop;
            // Each folder line is followed by tab-led lines giving the message class and subject
            // of that folder's items. Inbox has no item lines because it was unchecked, while
            // Projects still lists Project kickoff.
            string[] arrExpected = { "Top of Personal Folders", "Top of Personal Folders\\IPM_SUBTREE",
                strTop + "\\Calendar", "\tIPM.Appointment\tPlanning meeting",
                strTop + "\\Contacts", "\tIPM.Contact\tDana Contact", "\tIPM.DistList\tTeam List",
                strTop + "\\Inbox", strTop + "\\Inbox\\Projects", "\tIPM.Note\tProject kickoff",
                strTop + "\\Journal", "\tIPM.Activity\tPhone call", strTop + "\\Notes", "\tIPM.StickyNote\tRemember the milk",
                strTop + "\\Sent Items", "\tIPM.Note\tRe: Quarterly report", strTop + "\\Tasks", "\tIPM.Task\tWrite summary" };
            // With an empty p_strTop the IPM_SUBTREE line is dropped from the expectation. Lines
            // before the first one starting with Top of Personal Folders are skipped, so only the
            // folder tree is compared.
            Assert.Equal(arrExpected.Where(s => p_strTop != "" || !s.EndsWith("IPM_SUBTREE")),
                File.ReadAllLines(strFile).SkipWhile(s => !s.StartsWith("Top of Personal Folders")));
            Directory.Delete(Path.GetDirectoryName(strFile), true);
        }

        [Fact]
        public void A_finished_scan_enables_the_Save_as_PST_EML_and_MSG_menus_the_scan_disabled()
        {
            StartTests.RunWithDialogsClosed(lstDialogs =>
            {
                FrmMain frm = new FrmMain();
                // As initUserControl: the menus are disabled and the scan's status goes to FrmMain.
                StartTests.Call(frm, "disableAllControls");
                MainControl objMain = new MainControl(ScanTests.Fixture("unicode_none.pst"), frm);
                objMain.Status += (s, e) => StartTests.Call(frm, "update_Status", s, e);
                // The scan's DoWork and RunWorkerCompleted handlers are called directly on this
                // thread, so the completion step that enables the menus runs without a message
                // loop.
                StartTests.Call(objMain, "scanThread_DoWork", null, new DoWorkEventArgs(null));
                StartTests.Call(objMain, "scanThread_RunWorkerCompleted", null, new RunWorkerCompletedEventArgs(null, null, false));
                // Both the menu-bar items and the Menu_ items must be enabled. The item name is
                // passed as the assertion message, so a failure names the menu.
                foreach (string strItem in new[] { "MenuItem_SaveAsPST", "saveAsEMLToolStripMenuItem", "saveAsMSGToolStripMenuItem",
                                                   "Menu_ExportPST", "Menu_ExportAsEML", "Menu_ExportAsMSG" })
                {
                    Assert.True(StartTests.Field<ToolStripItem>(frm, strItem).Enabled, strItem);
                }
                objMain.Dispose();
                frm.Dispose();
            });
        }

        /// <summary>
        /// Builds a one-row DataTable from alternating column names and values: Row("1a",
        /// "IPM.Note", "37", "Inner note") gives columns 1a and 37 holding those values. With an
        /// odd count, the last name becomes a column left without a value.
        /// </summary>
        private static DataRow Row(params string[] p_arrColumnsAndValues)
        {
            DataTable dTbl = new DataTable();
            for (int i = 0; i < p_arrColumnsAndValues.Length; i += 2)
            {
                dTbl.Columns.Add(p_arrColumnsAndValues[i]);
            }
            return dTbl.Rows.Add(p_arrColumnsAndValues.Where((s, i) => i % 2 == 1).ToArray());
        }

        [Fact]
        public void The_32_bit_reader_maps_mail_by_the_base_mapper_with_inline_pictures_and_embedded_items()
        {
            PSTReaderManager objReader = null;
            // setFileFormat picks the reader type from this static format text; this value selects
            // PSTReader32Bit, as the next assertion checks.
            PSTReaderManager.m_StrFileFormat = "Outlook 97-2000 File format detected";
            PSTReaderManager.setFileFormat(ref objReader);
            Assert.Equal("PSTReader32Bit", objReader.GetType().Name);

            EmailItem objInner = new EmailItem(2, Row("1a", "IPM.Note", "37", "Inner note", "1000", "Inner body"), null, null);
            ContactItem objCard = new ContactItem(3, Row("1a", "IPM.Contact", "37", "Dana Contact", "3a06", "Dana"), null);
            // The outer mail carries a custom message class, a sender name and address, a To
            // display text and an HTML body that points at cid:logo1.
            EmailItem objMail = new EmailItem(1, Row("1a", "IPM.Note.Custom", "37", "Outer", "c1a", "Alice Example", "c1f", "alice@example.com",
                "e04", "Bob Example", "1013", "<p>logo: <img src=\"cid:logo1\"></p>"), null, null);
            // The hidden attachment with ContentID logo1 is the inline picture; the two Type 5
            // attachments are an embedded mail and an embedded contact.
            objMail.Attachments = new ArrayList
            {
                new Attachment { FileName = "logo.png", AsArray = new byte[] { 1, 2, 3 }, Type = 1, ContentID = "logo1", Hidden = true },
                new Attachment { IsEmbedded = true, EmbeddedMessage = objInner, Type = 5, DisplayName = "Inner note" },
                new Attachment { IsEmbedded = true, EmbeddedMessage = objCard, Type = 5 }
            };
            RDOMail objRDOMail = new RDOMail();
            Assert.True(objReader.EmailItemToRDOMail(objMail, ref objRDOMail, true));
            // The custom class IPM.Note.Custom comes out as IPM.Note, and the mail is not marked
            // as sent.
            Assert.Equal("IPM.Note|Outer|Bob Example|False", objRDOMail.MessageClass + "|" + objRDOMail.Subject + "|" + objRDOMail.To + "|" + objRDOMail.Sent);

            string strFile = Path.Combine(NewDir(), "outer.eml");
            // Saving as RFC 822 lets MimeKit check the mapping. The picture becomes a body part
            // with Content-Id logo1, and the embedded items become message parts in attachment
            // order.
            objRDOMail.SaveAs(strFile, rdoSaveAsType.olRFC822);
            MimeMessage objSaved = MimeMessage.Load(strFile);
            Assert.Equal("logo.png", objSaved.BodyParts.OfType<MimePart>().Single(p => p.ContentId == "logo1").FileName);
            MessagePart[] arrEmbedded = objSaved.Attachments.OfType<MessagePart>().ToArray();
            // The contact's attachment has no DisplayName, so its subject Dana Contact comes from
            // its own row.
            Assert.Equal(new[] { "Inner note", "Dana Contact" }, arrEmbedded.Select(p => p.Message.Subject));
            Assert.Equal("Inner body", arrEmbedded[0].Message.TextBody.TrimEnd());
            Directory.Delete(Path.GetDirectoryName(strFile), true);

            // A charset the HTML names that cannot be applied (no raw bytes here) leaves the HTML text.
            EmailItem objCharset = new EmailItem(4, Row("1a", "IPM.Note", "1013", "<meta charset=\"utf-8\"><p>Caf\u00e9</p>"), null, null);
            RDOMail objCharsetMail = new RDOMail();
            Assert.True(objReader.EmailItemToRDOMail(objCharset, ref objCharsetMail, true));
            // The HTML must come back exactly as given, meta tag and é included.
            Assert.Equal("<meta charset=\"utf-8\"><p>Caf\u00e9</p>", objCharsetMail.HTMLBody);
        }

        [Fact]
        public void The_64_bit_reader_maps_a_distribution_list_by_the_base_mapper()
        {
            PSTReaderManager objReader;
            // CheckFileFormat picks the reader for this fixture and hands it out through
            // objReader, which is then opened.
            Assert.True(PSTReaderManager.CheckFileFormat(ScanTests.Fixture("unicode_none.pst"), out objReader));
            Assert.True(objReader.Open(ScanTests.Fixture("unicode_none.pst"), false, true));
            Folder objRoot, objTop, objContacts = null;
            Assert.True(objReader.GetFolderObject(out objRoot, "290"));
            objRoot.GetFolder(0, out objTop);
            // Walks the top folder's children by index until one named Contacts turns up.
            for (int i = 0; objContacts == null || objContacts.Name != "Contacts"; i++)
            {
                objTop.GetFolder(i, out objContacts);
            }
            object objItem = null;
            int iType = 0;
            // Item 1 of Contacts is the Team List distribution list, as the assertions below show.
            Assert.True(objContacts.GetItem(1, out objItem, ref iType));
            // The reader is closed before mapping, so the mapper works only from the DistListItem
            // already read.
            objReader.Close();

            RDODistListItem objList = new RDODistListItem();
            Assert.True(objReader.DistListItemToRDODistLst((DistListItem)objItem, ref objList));
            Assert.Equal("IPM.DistList|Team List|Team List", objList.MessageClass + "|" + objList.Subject + "|" + objList.DLName);
            Assert.Equal(new[] { "Alice Example <alice@example.com>", "Bob Example <bob@example.com>" },
                StartTests.Field<List<string[]>>(objList, "m_lstMembers").Select(m => m[0] + " <" + m[1] + ">"));

            // An item attached to the list goes in whole, as an embedded item.
            ((DistListItem)objItem).Attachments = new ArrayList
            {
                new Attachment { IsEmbedded = true, EmbeddedMessage = new EmailItem(2, Row("1a", "IPM.Note", "37", "Inner note"), null, null), Type = 5 }
            };
            objList = new RDODistListItem();
            // A fresh RDODistListItem is mapped again with the attachment list replaced, then
            // saved as RFC 822 so MimeKit can find the embedded mail.
            Assert.True(objReader.DistListItemToRDODistLst((DistListItem)objItem, ref objList));
            string strFile = Path.Combine(NewDir(), "list.eml");
            objList.SaveAs(strFile, rdoSaveAsType.olRFC822);
            Assert.Equal("Inner note", MimeMessage.Load(strFile).Attachments.OfType<MessagePart>().Single().Message.Subject);
            Directory.Delete(Path.GetDirectoryName(strFile), true);
        }

        [Theory]
        [InlineData("Outlook 97-2000 File format detected")]
        [InlineData("Outlook 2003/2007/2010 File format detected")]
        public void Both_readers_map_an_appointment_in_any_culture_and_leave_new_time_proposals_allowed(string p_strFormat)
        {
            PSTReaderManager objReader;
            Assert.True(PSTReaderManager.CheckFileFormat(ScanTests.Fixture("unicode_none.pst"), out objReader));
            Assert.True(objReader.Open(ScanTests.Fixture("unicode_none.pst"), false, true));
            Folder objRoot;
            Assert.True(objReader.GetFolderObject(out objRoot, "290"));
            AppointmentItem objAppt = (AppointmentItem)ScanTests.Item(objRoot, "Calendar", 0);
            objReader.Close();

            // The static format text makes setFileFormat switch to the reader under test for this
            // run.
            PSTReaderManager.m_StrFileFormat = p_strFormat;
            PSTReaderManager.setFileFormat(ref objReader);
            RDOAppointmentItem objRDOAppt = new RDOAppointmentItem();
            // The current culture is saved and restored in finally, so a mapper that throws does
            // not leave ar-SA set for later tests.
            System.Globalization.CultureInfo objCulture = Thread.CurrentThread.CurrentCulture;
            // A culture whose calendar cannot read the "no date" text 1/1/4500 12:00:00 AM.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("ar-SA");
            try
            {
                Assert.True(objReader.AppointmentItemToRDOAppt(objAppt, ref objRDOAppt));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = objCulture;
            }
            // Start is compared with the source item's Start after the culture is restored, so
            // both sides are formatted the same way.
            Assert.Equal("Planning meeting|Room 4|" + objAppt.Start, objRDOAppt.Subject + "|" + objRDOAppt.Location + "|" + objRDOAppt.Start);
            // The source allows proposals, so PidLidAppointmentNotAllowPropose stays unset.
            Assert.Null(objRDOAppt.Fields["http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/825A000B"]);
        }
    }
}
