using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PrinoVex.Recovery.Email;
using PrinoVex.Recovery.OST;
using PrinoVex.UIFramework;
using Xunit;

namespace OSTRecovery.Tests
{
    /// <summary>
    /// The ANSI (Outlook 97-2002) files, read by PSTReader32Bit.
    /// </summary>
    public class Scan32Tests
    {
        /// <summary>
        /// Clicks each folder of p_strFile (MainControl.populateDataTable) and selects each mail
        /// it lists (populateEmailFields, as the preview does): a line per grid row, without the
        /// size (the stored bytes, which differ between the formats), and one per preview.
        /// </summary>
        private static List<string> ListAndPreview(string p_strFile)
        {
            List<string> lstLines = new List<string>();
            StartTests.RunWithDialogsClosed(lstDialogs =>
            {
                FrmMain frm = new FrmMain();
                MainControl objMain = ScanTests.Scan(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", p_strFile), frm);
                foreach (TreeNode objNode in ScanTests.Flatten(objMain.folderTree.Nodes[0]))
                {
                    // (false for the top folder of a PST, which holds no items)
                    if (!(bool)StartTests.Call(objMain, "populateDataTable", objNode))
                    {
                        continue;
                    }
                    DataTable dTbl = StartTests.Field<DataTable>(objMain, "m_objDataTable");
                    for (int i = 0; i < dTbl.Rows.Count; i++)
                    {
                        lstLines.Add(objNode.Text + ": " + string.Join("|", dTbl.Columns.Cast<DataColumn>().Where(c => c.ColumnName != "Size")
                            .Select(c => c.ColumnName + "=" + dTbl.Rows[i][c])));
                        if ("IPM.Note".Equals(dTbl.Rows[i][0]))
                        {
                            object[] arrArgs = { i, new PreviewDetails() };
                            Assert.True((bool)StartTests.Call(objMain, "populateEmailFields", arrArgs));
                            PreviewDetails objPreview = (PreviewDetails)arrArgs[1];
                            lstLines.Add(string.Join("|", objPreview.From, objPreview.SentOn, objPreview.To, objPreview.CC, objPreview.Subject,
                                objPreview.Body, objPreview.HTMLBody, objPreview.RTFBody, string.Join(",", objPreview.Attachments.Select(a =>
                                a.FileName + ":" + a.Hidden + ":" + Convert.ToBase64String(a.AsArray)))));
                        }
                    }
                }
                objMain.Dispose();
                frm.Dispose();
            });
            return lstLines;
        }

        [Theory]
        [InlineData("ansi_none.ost")]
        [InlineData("ansi_permute.pst")]
        public void An_ANSI_file_lists_and_previews_its_items_as_its_Unicode_twin_does(string p_strFile)
        {
            // ScanTests checks these on the Unicode files; the same folders, items and values.
            List<string> lstAnsi = ListAndPreview(p_strFile);
            Assert.Equal(ListAndPreview("unicode_none.ost"), lstAnsi);
            Assert.Equal(13, lstAnsi.Count(l => l.Contains("MessageID=")));
            Assert.Contains(lstAnsi, l => l.StartsWith("Carol Example|") && l.Contains("|Big attachment|") &&
                l.EndsWith("|data.bin:False:" + Convert.ToBase64String(Enumerable.Range(0, 20000).Select(i => (byte)(i % 251)).ToArray())));
        }

        /// <summary>
        /// PT_STRING8 ([MS-PST] 2.3.3.3): one byte a character, from the heap (a HID) or from a
        /// subnode (an NID, here type 0x1F) when the value is too big for the heap.
        /// </summary>
        [Fact]
        public void String8_values_decode_a_byte_a_character_from_the_heap_and_from_a_subnode()
        {
            MessageItem objItem = new MessageItem();
            objItem.ByteArrPages = new ArrayList { new byte[] { 0x43, 0x61, 0x66, 0xE9, 0x00, 0x00, 0x00, 0x00 } };
            objItem.PDataPages = new ArrayList { new MessageItem.PageData { IndexArray = new ArrayList { 0, 0, 4 } } };
            objItem.ListDNodesItemsData = new LeafNodeDictionary<long, MessageItem.ListDNodeItem>();
            objItem.ListDNodesItemsData.Add(0x3F, new MessageItem.ListDNodeItem { RawData = new byte[] { 0x6E, 0x61, 0xEF, 0x76, 0x65 } });
            PSTReader32Bit objReader = new PSTReader32Bit();
            Func<int, object> Value = iRefValue =>
            {
                object[] arrArgs = { objItem, new MessageItem.listdata { ItemType = 0x37, RefType = 0x1E, RefValue = iRefValue }, null };
                StartTests.Call(objReader, "getItemValue", arrArgs);
                return arrArgs[2];
            };
            Assert.Equal("Caf\u00E9", Value(0x20));     // HID: page 0, item 1
            Assert.Equal("na\u00EFve", Value(0x3F));    // NID of a subnode
        }

        [Theory]
        [InlineData("ansi_none.ost", "Root - Mailbox[IPM_SUBTREE[{0}]]")]
        [InlineData("ansi_permute.pst", "Top of Personal Folders[{0}]")]
        public void Scan_of_an_ANSI_file_through_MainControl_shows_the_folder_tree(string p_strFile, string p_strTree)
        {
            string strPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", p_strFile);
            StartTests.RunWithDialogsClosed(lstDialogs =>
            {
                FrmMain frm = new FrmMain();
                MainControl objMain = ScanTests.Scan(strPath, frm);

                Assert.IsType<PSTReader32Bit>(MainControl.pstReaderGenericObj);
                Assert.Equal("The OST file selected from " + strPath + " is scanned successfully.",
                    StartTests.Field<string>(objMain, "m_strDisplayMsg"));
                Assert.Single(objMain.folderTree.Nodes);
                Assert.Equal(string.Format(p_strTree,
                    "Calendar,Contacts,Deleted Items,Inbox[Projects],Journal,Notes,Sent Items,Tasks"), ScanTests.Tree(objMain.folderTree.Nodes[0]));

                objMain.Dispose();
                frm.Dispose();
            });
        }

        /// <summary>
        /// A block of the cyclic (strong) encoding is told apart by its decoded heap signature:
        /// 0xEC then 0xBC for a property context, 0x7C for a table context ([MS-PST] 2.3.1.2).
        /// </summary>
        [Theory]
        [InlineData(0xBC, 2)]
        [InlineData(0x7C, 10)]
        public void A_cyclic_encoded_block_gets_the_code_of_its_context(byte p_bClientSig, int p_iCode)
        {
            byte[] arrPlain = { 0x0C, 0x00, 0xEC, p_bClientSig, 0x20, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            uint uiBlockID = 0x2468;
            byte[] arrEncoded = ScanTests.CyclicEncode(arrPlain, uiBlockID);

            string strFile = Path.GetTempFileName();
            File.WriteAllBytes(strFile, arrEncoded);
            PSTReader32Bit objReader = new PSTReader32Bit();
            try
            {
                PSTReaderManager.m_fileStream = new FileStream(strFile, FileMode.Open, FileAccess.Read);
                PSTReaderManager.m_BinaryReader = new BinaryReader(PSTReaderManager.m_fileStream);
                BTreeIndexLeafNode objNode = new BTreeIndexLeafNode { Id = uiBlockID, Offset = 0, Size = (short)arrEncoded.Length };
                object[] arrArgs = { 0, objNode };
                // readDescBlock picks the decoding of every block of the reader from this code.
                Assert.True((bool)typeof(PSTReader32Bit).GetMethod("getEncryptionType", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(objReader, arrArgs));
                Assert.Equal(p_iCode, (int)arrArgs[0]);
            }
            finally
            {
                objReader.Close();
                File.Delete(strFile);
            }
        }
    }
}
