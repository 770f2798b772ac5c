/*
 * Exercises the OST and PST readers in two ways: through MainControl as the form would use it, and
 * by calling private reader methods through reflection. Scan runs the two handlers of the scan
 * worker on the calling thread. After a scan, Grid and Preview call populateDataTable and
 * populateEmailFields on the same MainControl and read the results back from its private fields.
 * CallOnFile prepares the reader's static file stream, block index and format, calls one private
 * method, then closes the reader. Tree and Flatten turn the folder TreeView into a string or an
 * array that assertions can compare.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PrinoVex.Recovery.Email;
using PrinoVex.Recovery.OST;
using Xunit;

// The readers keep their state in statics shared by every reader, and Mono's Windows Forms runs
// one UI at a time, so the tests run one after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OSTRecovery.Tests
{
    public class ScanTests
    {
        /// <summary>
        /// The path is resolved from the folder of the test assembly, so it does not depend on the
        /// working directory.
        /// </summary>
        internal static string Fixture(string p_strName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", p_strName);
        }

        /// <summary>
        /// Writes a node as its text, followed by its children in brackets, recursively. A node
        /// with no children is written as its text alone. For example, Inbox with the child
        /// Projects gives "Inbox[Projects]".
        /// </summary>
        internal static string Tree(TreeNode p_objNode)
        {
            if (p_objNode.Nodes.Count == 0)
            {
                return p_objNode.Text;
            }
            return p_objNode.Text + "[" + string.Join(",", p_objNode.Nodes.Cast<TreeNode>().Select(Tree)) + "]";
        }

        /// <summary>
        /// The {0} in p_strTree is filled with the same list of mail folders for both files. Only
        /// the part above that list differs: the PST puts the folders under its top folder, the OST
        /// puts them under IPM_SUBTREE.
        /// </summary>
        [Theory]
        [InlineData("unicode_permute.pst", "Top of Personal Folders[{0}]")]
        [InlineData("unicode_none.ost", "Root - Mailbox[IPM_SUBTREE[{0}]]")]
        public void Scan_through_MainControl_shows_the_folder_tree_all_checked(string p_strFile, string p_strTree)
        {
            string strPath = Fixture(p_strFile);
            StartTests.RunWithDialogsClosed(lstDialogs =>
            {
                FrmMain frm = new FrmMain();
                // As FrmMain.initUserControl does after File > Open; then the scan worker that
                // Init starts, run here in its two steps (Mono delivers a BackgroundWorker's
                // completion only to the first UI thread of a process).
                MainControl objMain = Scan(strPath, frm);

                Assert.Equal("The OST file selected from " + strPath + " is scanned successfully.",
                    StartTests.Field<string>(objMain, "m_strDisplayMsg"));
                Assert.Single(objMain.folderTree.Nodes);
                TreeNode objRoot = objMain.folderTree.Nodes[0];
                Assert.Equal(string.Format(p_strTree,
                    "Calendar,Contacts,Deleted Items,Inbox[Projects],Journal,Notes,Sent Items,Tasks"), Tree(objRoot));
                // A scan leaves every node checked, from the root down to the leaves.
                Assert.True(Flatten(objRoot).All(n => n.Checked));

                // Checking a folder checks its children.
                TreeNode objInbox = Flatten(objRoot).First(n => n.Text == "Inbox");
                // Unchecking Inbox must also uncheck its only child, Projects, and checking it
                // again must check Projects again.
                objInbox.Checked = false;
                Assert.False(objInbox.Nodes[0].Checked);
                objInbox.Checked = true;
                Assert.True(objInbox.Nodes[0].Checked);
                // The Folder object is kept in the node's Tag, and it counts the same four mails
                // that the Inbox grid lists.
                Assert.Equal(4, ((Folder)objInbox.Tag).TotalRecoverableEmails);

                objMain.Dispose();
                frm.Dispose();
            });
        }

        /// <summary>
        /// Builds a MainControl for p_strPath, then runs the worker's DoWork handler and its
        /// completion handler in that order, as a BackgroundWorker would.
        /// </summary>
        internal static MainControl Scan(string p_strPath, FrmMain p_objFrmMain)
        {
            MainControl objMain = new MainControl(p_strPath, p_objFrmMain);
            // Status gets a handler that does nothing, so the status reports raised during the
            // scan are simply dropped.
            objMain.Status += (s, e) => { };
            StartTests.Call(objMain, "scanThread_DoWork", null, new DoWorkEventArgs(null));
            // The completion is reported with no result, no error and no cancellation, which is
            // the case of a successful scan.
            StartTests.Call(objMain, "scanThread_RunWorkerCompleted", null, new RunWorkerCompletedEventArgs(null, null, false));
            return objMain;
        }

        /// <summary>
        /// The grid rows MainControl.populateDataTable (the folder-click worker) gives for a folder.
        /// </summary>
        private static string[] Grid(MainControl p_objMain, TreeNode p_objRoot, string p_strFolder)
        {
            // First throws if no folder in the tree has the text p_strFolder. This keeps a wrong
            // folder name from failing silently.
            TreeNode objNode = Flatten(p_objRoot).First(n => n.Text == p_strFolder);
            Assert.True((bool)StartTests.Call(p_objMain, "populateDataTable", objNode));
            DataTable dTbl = StartTests.Field<DataTable>(p_objMain, "m_objDataTable");
            // Each row is joined with '|' after dropping its first and last values, so a row of n
            // values keeps n-2 of them. ListAndPreview reads the first value as the message class.
            // For example, an Inbox row of six values keeps the sender, subject, time and size.
            return dTbl.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray.Skip(1).Take(r.ItemArray.Length - 2))).ToArray();
        }

        [Theory]
        [InlineData("unicode_none.ost")]
        [InlineData("unicode_permute.pst")]
        public void Clicking_a_folder_lists_its_items_with_the_columns_of_their_kind(string p_strFile)
        {
            StartTests.RunWithDialogsClosed(lstDialogs =>
            {
                FrmMain frm = new FrmMain();
                MainControl objMain = Scan(Fixture(p_strFile), frm);
                TreeNode objRoot = objMain.folderTree.Nodes[0];
                // The stored UTC time is converted to local time and formatted in the current
                // culture, as the grid shows it, so the expected text holds in any time zone.
                string strTime = new DateTime(2024, 3, 4, 9, 1, 0, DateTimeKind.Utc).ToLocalTime().ToString();
                string[] arrInbox = Grid(objMain, objRoot, "Inbox");
                // Only the first two fields of each row are compared, and in order, so this also
                // checks the order of the rows.
                Assert.Equal(new[] { "Alice Example|Quarterly report", "Alice Example|Picture inside", "Carol Example|Rich text note",
                                     "Carol Example|Big attachment" }, arrInbox.Select(r => string.Join("|", r.Split('|').Take(2))));
                Assert.Equal("Alice Example|Quarterly report|" + strTime + "|2 Kb", arrInbox[0]);
                // The last field of each contact row is cut off at its final '|'. The remaining
                // fields must match exactly, including the empty ones.
                Assert.Equal(new[] { "Dana Contact|Example Ltd|Contact, Dana||+44 20 7946 0018|||+44 7700 900018",
                                     "Team List|||||||" },
                    Grid(objMain, objRoot, "Contacts").Select(r => r.Substring(0, r.LastIndexOf('|'))));
                // Calendar, Tasks, Notes and Journal each hold one row. Only the start of that row
                // is checked.
                Assert.StartsWith("Planning meeting|Room 4|" + new DateTime(2024, 3, 12, 14, 0, 0, DateTimeKind.Utc).ToLocalTime() + "|" +
                                  new DateTime(2024, 3, 12, 15, 0, 0, DateTimeKind.Utc).ToLocalTime() + "|", Grid(objMain, objRoot, "Calendar").Single());
                Assert.StartsWith("Write summary|In Progress|" + new DateTime(2024, 3, 15, 0, 0, 0, DateTimeKind.Utc).ToLocalTime() + "|50", Grid(objMain, objRoot, "Tasks").Single());
                Assert.StartsWith("Remember the milk|", Grid(objMain, objRoot, "Notes").Single());
                Assert.StartsWith("Phone call|Phone call|", Grid(objMain, objRoot, "Journal").Single());
                objMain.Dispose();
                frm.Dispose();
            });
        }

        /// <summary>
        /// populateEmailFields takes the row index in the table that the last populateDataTable
        /// call filled. The details it fills are read back from arrArgs[1].
        /// </summary>
        private static PrinoVex.UIFramework.PreviewDetails Preview(MainControl p_objMain, int p_iRow)
        {
            object[] arrArgs = { p_iRow, new PrinoVex.UIFramework.PreviewDetails() };
            Assert.True((bool)StartTests.Call(p_objMain, "populateEmailFields", arrArgs));
            return (PrinoVex.UIFramework.PreviewDetails)arrArgs[1];
        }

        [Fact]
        public void Selecting_a_mail_previews_its_headers_body_and_attachments()
        {
            StartTests.RunWithDialogsClosed(lstDialogs =>
            {
                FrmMain frm = new FrmMain();
                // Row indices 0 to 3 below refer to the Inbox table built by the Grid call on the
                // next line, in the order that the other test asserts.
                MainControl objMain = Scan(Fixture("unicode_permute.ost"), frm);
                Grid(objMain, objMain.folderTree.Nodes[0], "Inbox");

                // The preview deletes the pictures it wrote at the next preview, and no other file.
                string strOther = Path.Combine(Path.GetTempPath(), "other.txt");
                // This unrelated file in the temp folder is checked again after a later preview,
                // to prove the cleanup deletes only the pictures that the preview wrote.
                File.WriteAllText(strOther, "");
                var objPlain = Preview(objMain, 0);
                Assert.Equal(new[] { "Alice Example", "Bob Example", "Carol Example", "Quarterly report",
                                     new DateTime(2024, 3, 4, 9, 0, 0, DateTimeKind.Utc).ToLocalTime().ToString() },
                             new[] { objPlain.From, objPlain.To, objPlain.CC, objPlain.Subject, objPlain.SentOn });
                Assert.Equal("Hi Bob,\r\n\r\nPlease find the quarterly report notes attached.\r\nRevenue is up 12 percent.\r\n\r\nRegards,\r\nAlice\r\n", objPlain.Body);
                Assert.Equal("notes.txt", objPlain.Attachments.Single().FileName);
                Assert.Equal("Quarterly notes\r\nRevenue is up 12 percent.\r\nCosts are flat.\r\n", System.Text.Encoding.ASCII.GetString(objPlain.Attachments[0].AsArray));

                // The inline picture is written to the temp folder and the HTML points at it.
                var objHtml = Preview(objMain, 1);
                string strLogo = Path.Combine(Path.GetTempPath(), "logo.png");
                Assert.Contains("<img src=\"" + strLogo + "\"", objHtml.HTMLBody);
                Assert.Equal(120, File.ReadAllBytes(strLogo).Length);
                Assert.True(objHtml.Attachments.Single().Hidden);
                // Shown as MainControl shows it: the HTML body as text, the hidden picture not listed.
                PrinoVex.UIFramework.MSGPreview objPreview = StartTests.Field<PrinoVex.UIFramework.MSGPreview>(objMain, "m_objmsgPreview");
                objPreview.ShowMessage(objHtml);
                // The text box text and the attachment label are joined with '|'. An empty label
                // therefore leaves a trailing '|'.
                Assert.Equal("Our new logo:\nPicture inside, as promised.|", StartTests.Field<RichTextBox>(objPreview, "rtbBody").Text + "|" +
                             StartTests.Field<Label>(objPreview, "lblAttachments").Text);

                var objRtf = Preview(objMain, 2);
                // Previewing row 2 has removed logo.png, which row 1 wrote, but has left other.txt
                // in place.
                Assert.Equal("False|True", File.Exists(strLogo) + "|" + File.Exists(strOther));
                Assert.StartsWith("{\\rtf1\\ansi\\ansicpg1252", objRtf.RTFBody);
                Assert.Equal("This is a rich text note.\r\nSecond line of the rich text note.\r\n", objRtf.Body);

                // 20000 bytes kept in a subnode through an XBLOCK of 3 blocks
                byte[] arrData = Preview(objMain, 3).Attachments.Single().AsArray;
                // Byte i holds i mod 251. For example, byte 251 is 0 and byte 300 is 49.
                Assert.Equal(Enumerable.Range(0, 20000).Select(i => (byte)(i % 251)), arrData);
                objMain.Dispose();
                frm.Dispose();
            });
        }

        /// <summary>
        /// Searches depth first: each child's name is checked before the search goes down into that
        /// child. It returns item p_iIndex of the first folder named p_strFolder, asserting that
        /// GetItem succeeds. It returns null when no folder has that name.
        /// </summary>
        internal static object Item(Folder p_objRoot, string p_strFolder, int p_iIndex)
        {
            for (int i = 0; i < p_objRoot.TotalRecoverableSubfolders; i++)
            {
                Folder objFolder;
                p_objRoot.GetFolder(i, out objFolder);
                if (objFolder.Name == p_strFolder)
                {
                    object objItem = null;
                    int iType = 0;
                    Assert.True(objFolder.GetItem(p_iIndex, out objItem, ref iType));
                    return objItem;
                }
                object objFound = objFolder.TotalRecoverableSubfolders > 0 ? Item(objFolder, p_strFolder, p_iIndex) : null;
                if (objFound != null)
                {
                    return objFound;
                }
            }
            return null;
        }

        [Fact]
        public void Item_properties_decode_by_their_type()
        {
            PSTReaderManager objReader;
            // CheckFileFormat hands back a reader of the format it detected. That reader is then
            // opened on the same file before any folder can be read.
            Assert.True(PSTReaderManager.CheckFileFormat(Fixture("unicode_none.pst"), out objReader));
            Assert.True(objReader.Open(Fixture("unicode_none.pst"), false, true));
            Folder objRoot;
            Assert.True(objReader.GetFolderObject(out objRoot, "290"));

            TaskItem objTask = (TaskItem)Item(objRoot, "Tasks", 0);
            Assert.Equal(50, objTask.PercentComplete);                       // PT_DOUBLE 0.5
            Assert.Equal((int)TaskItem.TaskStatus.TASK_IN_PROGRESS, objTask.Status);
            Assert.Equal(new DateTime(2024, 3, 15, 0, 0, 0, DateTimeKind.Utc).ToLocalTime(), objTask.DueDate);   // PT_SYSTIME
            Assert.Equal(OutlookItem.NoDate, objTask.DateCompleted);         // not there
            Assert.False(objTask.Complete);                                   // PT_BOOLEAN

            DistListItem objList = (DistListItem)Item(objRoot, "Contacts", 1);
            Assert.Equal("Team List", objList.DLName);                        // named property by its LID
            Assert.Equal(new[] { "Alice Example <alice@example.com>", "Bob Example <bob@example.com>" },
                objList.Members.Cast<DistListEntry>().Select(m => m.Name + " <" + m.EmailID + ">"));   // PT_MV_BINARY one-offs

            EmailItem objNews = (EmailItem)Item(objRoot, "Deleted Items", 0);
            Assert.Equal(12024, objNews.Body.Length);                         // over 8 KB: a subnode through an XBLOCK
            Assert.EndsWith("Story 300: nothing new happened today.\r\n", objNews.Body);

            EmailItem objKickoff = (EmailItem)Item(objRoot, "Projects", 0);   // its property heap spans two blocks
            Assert.Equal("Bob Example; Carol Example", objKickoff.To);
            Assert.Contains("30. Agenda item 30 for the project kickoff meeting.", objKickoff.HTMLBody);
            Assert.Contains("30. Agenda item 30 for the project kickoff meeting.", OutlookItem.RTFToText(objKickoff.RTFBody));
            objReader.Close();
        }

        /// <summary>
        /// Lists the node first, then each child's subtree in order. For example, a root with the
        /// children Inbox[Projects] and Notes gives root, Inbox, Projects, Notes.
        /// </summary>
        internal static TreeNode[] Flatten(TreeNode p_objNode)
        {
            return new[] { p_objNode }.Concat(p_objNode.Nodes.Cast<TreeNode>().SelectMany(Flatten)).ToArray();
        }

        [Fact]
        public void CheckFileFormat_picks_the_reader_from_the_header_and_refuses_what_is_no_PST()
        {
            PSTReaderManager objReader;
            Assert.True(PSTReaderManager.CheckFileFormat(Fixture("unicode_none.ost"), out objReader));
            Assert.Equal("PSTReader64Bit", objReader.GetType().Name);
            Assert.Equal("Outlook 2003/2007/2010 File format detected", PSTReaderManager.m_StrFileFormat);

            Assert.True(PSTReaderManager.CheckFileFormat(Fixture("ansi_permute.pst"), out objReader));
            Assert.Equal("PSTReader32Bit", objReader.GetType().Name);
            Assert.Equal("Outlook 97-2000 File format detected", PSTReaderManager.m_StrFileFormat);

            // A new GUID-named folder keeps the two bad files from clashing with other files in
            // the temp folder, and lets one recursive delete remove them.
            string strDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(strDir);
            string strEmpty = Path.Combine(strDir, "empty.pst");
            string strText = Path.Combine(strDir, "text.ost");
            File.WriteAllBytes(strEmpty, new byte[0]);
            File.WriteAllText(strText, "This is a text file and no mailbox at all.\r\n");
            foreach (string strFile in new[] { strEmpty, strText })
            {
                // A file that is empty, or that has no PST header, is refused. The reader comes
                // back null and the error is set in the static m_RecoveryError.
                Assert.False(PSTReaderManager.CheckFileFormat(strFile, out objReader));
                Assert.Null(objReader);
                Assert.Equal("Invalid PST file format", PSTReaderManager.m_RecoveryError);

                // The format chosen in FileFormatSelector: the reader's own error, no exception.
                PSTReaderManager.m_StrFileFormat = "Outlook 2003/2007/2010 File format detected";
                PSTReaderManager.setFileFormat(ref objReader);
                Assert.False(objReader.Open(strFile, false, true));
                Assert.Equal("File is highly corrupted, Please contact online customer support for assistance.", objReader.RecoveryError);
                objReader.Close();
            }
            Directory.Delete(strDir, true);
        }

        /// <summary> Calls the reader's own p_strMethod with p_arrArgs, its file holding p_arrFile and p_arrBlocks. </summary>
        private static bool CallOnFile(string p_strFormat, byte[] p_arrFile, string p_strMethod, object[] p_arrArgs,
            params BTreeIndexLeafNode[] p_arrBlocks)
        {
            // The bytes go to a temp file, which becomes the reader's static stream and
            // BinaryReader before the call.
            string strFile = Path.GetTempFileName();
            File.WriteAllBytes(strFile, p_arrFile);
            PSTReaderManager objReader = null;
            // setFileFormat creates the reader according to the static m_StrFileFormat, so the
            // format must be set first.
            PSTReaderManager.m_StrFileFormat = p_strFormat;
            PSTReaderManager.setFileFormat(ref objReader);
            foreach (BTreeIndexLeafNode objBlock in p_arrBlocks)
            {
                // Each block is registered by its Id. The indexer overwrites an existing entry
                // with the same Id instead of throwing. These entries are how a method finds child
                // blocks by their ids.
                PSTReaderManager.m_uniqueIndexDictList[objBlock.Id] = objBlock;
            }
            try
            {
                PSTReaderManager.m_fileStream = new FileStream(strFile, FileMode.Open, FileAccess.Read);
                PSTReaderManager.m_BinaryReader = new BinaryReader(PSTReaderManager.m_fileStream);
                // The method is found by name among the non-public instance methods of the
                // reader's own type, and its result must be a bool. Values that it writes to ref
                // or out parameters come back in p_arrArgs.
                return (bool)objReader.GetType().GetMethod(p_strMethod, BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(objReader, p_arrArgs);
            }
            finally
            {
                objReader.Close();
                File.Delete(strFile);
            }
        }

        private static byte[] Decode(string p_strMethod, byte[] p_arrEncoded, long p_lngBlockID)
        {
            // The node covers the whole buffer, starting at offset 0. Size is a short, so the
            // buffer must be at most 32767 bytes.
            BTreeIndexLeafNode objNode = new BTreeIndexLeafNode { Id = p_lngBlockID, Offset = 0, Size = (short)p_arrEncoded.Length };
            byte[] arrPage = null;
            // The first argument picks the decoding: 1 for permute, 2 for cyclic. The decoded page
            // is written back to arrArgs[2].
            object[] arrArgs = { p_strMethod == "permute" ? 1 : 2, objNode, arrPage };
            // decryptNodePageSimple is how every block of the reader is decoded.
            Assert.True(CallOnFile("Outlook 2003/2007/2010 File format detected", p_arrEncoded, "decryptNodePageSimple", arrArgs));
            return (byte[])arrArgs[2];
        }

        [Theory]
        [InlineData("Outlook 2003/2007/2010 File format detected", 8180)]   // a Unicode block holds 8176 data bytes
        [InlineData("Outlook 97-2000 File format detected", 8184)]          // an ANSI block 8180
        public void A_value_just_over_one_block_is_known_by_its_XBLOCK(string p_strFormat, int p_iTotal)
        {
            // XBLOCK ([MS-PST] 2.2.2.8.3.2.1): btype 1, cLevel 1, 2 entries, lcbTotal, then the block ids.
            byte[] arrXBlock = new byte[24];
            // Bytes 0 to 3 are btype 1, cLevel 1, two entries and one padding byte. lcbTotal
            // follows at offset 4. The block ids are left as zero, because only the header decides
            // the code.
            new byte[] { 1, 1, 2, 0 }.CopyTo(arrXBlock, 0);
            BitConverter.GetBytes(p_iTotal).CopyTo(arrXBlock, 4);
            // The code goes in as 0 and comes back in arrArgs[0].
            object[] arrArgs = { 0, new BTreeIndexLeafNode { Id = 0x52, Offset = 0, Size = 24 } };
            Assert.True(CallOnFile(p_strFormat, arrXBlock, "getEncryptionType", arrArgs));
            Assert.Equal(3, arrArgs[0]);                                        // read as a list of blocks
        }

        [Fact]
        public void The_32_bit_reader_joins_a_value_through_its_XXBLOCK_and_XBLOCKs()
        {
            // XXBLOCK 0x6 over XBLOCK 0xA over the data blocks 0x8 ("abc") and 0xC ("def"), with 4-byte ids.
            byte[] arrFile = new byte[48];
            // The XXBLOCK at offset 0 has cLevel 2, one entry and lcbTotal 6, and names the XBLOCK
            // 0xA. The XBLOCK at offset 16 has cLevel 1 and two entries, 8 and 0xC.
            new byte[] { 1, 2, 1, 0, 6, 0, 0, 0, 0xA, 0, 0, 0 }.CopyTo(arrFile, 0);
            new byte[] { 1, 1, 2, 0, 6, 0, 0, 0, 8, 0, 0, 0, 0xC, 0, 0, 0 }.CopyTo(arrFile, 16);
            new byte[] { (byte)'a', (byte)'b', (byte)'c', (byte)'d', (byte)'e', (byte)'f' }.CopyTo(arrFile, 32);
            // The top block is registered together with its children. The joined bytes come back
            // in arrArgs[3]: 3 bytes from block 8 at offset 32, then 3 bytes from block 0xC at
            // offset 35.
            BTreeIndexLeafNode objTop = new BTreeIndexLeafNode { Id = 6, Offset = 0, Size = 12 };
            object[] arrArgs = { 0, objTop, new MessageItem(), null };
            Assert.True(CallOnFile("Outlook 97-2000 File format detected", arrFile, "readListArrayBlock", arrArgs, objTop,
                new BTreeIndexLeafNode { Id = 0xA, Offset = 16, Size = 16 },
                new BTreeIndexLeafNode { Id = 8, Offset = 32, Size = 3 }, new BTreeIndexLeafNode { Id = 0xC, Offset = 35, Size = 3 }));
            Assert.Equal("abcdef", System.Text.Encoding.ASCII.GetString((byte[])arrArgs[3]));
        }

        [Fact]
        public void Blocks_encoded_as_MS_PST_describes_decode_to_what_was_encoded()
        {
            // Byte i is (7i + i/256) mod 256. Because 7 is odd, each half of 256 bytes holds every
            // byte value exactly once. For example, i = 1 gives 7, and i = 256 gives 1.
            byte[] arrPlain = Enumerable.Range(0, 512).Select(i => (byte)(i * 7 + i / 256)).ToArray();
            byte[] mpbbCrypt = PSTReaderManager.m_mpbbCrypt;

            // NDB_CRYPT_PERMUTE ([MS-PST] 5.1): encoded with mpbbR.
            byte[] arrPermuted = arrPlain.Select(b => mpbbCrypt[b]).ToArray();
            // Permute encoding maps each byte through the first 256 entries of m_mpbbCrypt. The
            // test requires the decoder to invert that mapping.
            Assert.Equal(arrPlain, Decode("permute", arrPermuted, 0x24));

            // NDB_CRYPT_CYCLIC ([MS-PST] 5.2), keyed on the block id.
            Assert.Equal(arrPlain, Decode("cyclic", CyclicEncode(arrPlain, 0x12345678), 0x12345678));
        }

        /// <summary> NDB_CRYPT_CYCLIC ([MS-PST] 5.2) with the key p_uiKey (the block id); the same function decodes. </summary>
        internal static byte[] CyclicEncode(byte[] p_arrPlain, uint p_uiKey)
        {
            // The table is indexed at b, b + 256 and b + 512, so it must hold at least 768
            // entries.
            byte[] mpbbCrypt = PSTReaderManager.m_mpbbCrypt;
            // The starting key folds the high 16 bits of p_uiKey into the low 16 bits. For
            // example, 0x12345678 gives 0x5678 ^ 0x1234 = 0x444C, and 0x2468 gives 0x2468.
            ushort w = (ushort)(p_uiKey ^ (p_uiKey >> 16));
            byte[] arrCyclic = new byte[p_arrPlain.Length];
            // w goes up by one for each byte and wraps from 0xFFFF to 0, so every position gets
            // its own key.
            for (int i = 0; i < p_arrPlain.Length; i++, w++)
            {
                // Each step adds or subtracts the low or high byte of w, wrapping modulo 256, and
                // passes the result through a different third of the table. The adds and subtracts
                // are paired in reverse order, so the step that adds a byte of w is later undone
                // by subtracting that same byte.
                byte b = (byte)(p_arrPlain[i] + (byte)w);
                b = mpbbCrypt[b];
                b = (byte)(b + (byte)(w >> 8));
                b = mpbbCrypt[b + 256];
                b = (byte)(b - (byte)(w >> 8));
                b = mpbbCrypt[b + 512];
                arrCyclic[i] = (byte)(b - (byte)w);
            }
            return arrCyclic;
        }
    }
}
