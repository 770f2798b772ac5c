using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PrinoVex.Recovery.Email;
using PrinoVex.Recovery.OST;
using Xunit;

namespace OSTRecovery.Tests
{
    /// <summary>
    /// The ANSI (Outlook 97-2002) files, read by PSTReader32Bit.
    /// </summary>
    public class Scan32Tests
    {
        private static string Tree(TreeNode p_objNode)
        {
            if (p_objNode.Nodes.Count == 0)
            {
                return p_objNode.Text;
            }
            return p_objNode.Text + "[" + string.Join(",", p_objNode.Nodes.Cast<TreeNode>().Select(Tree)) + "]";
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
                MainControl objMain = new MainControl(strPath, frm);
                objMain.Status += (s, e) => { };
                // The scan worker that Init starts, in its two steps (Mono delivers a
                // BackgroundWorker's completion only to the first UI thread of a process).
                BindingFlags eFlags = BindingFlags.NonPublic | BindingFlags.Instance;
                typeof(MainControl).GetMethod("scanThread_DoWork", eFlags).Invoke(objMain, new object[] { null, new DoWorkEventArgs(null) });
                typeof(MainControl).GetMethod("scanThread_RunWorkerCompleted", eFlags).Invoke(objMain,
                    new object[] { null, new RunWorkerCompletedEventArgs(null, null, false) });

                Assert.IsType<PSTReader32Bit>(MainControl.pstReaderGenericObj);
                Assert.Equal("The OST file selected from " + strPath + " is scanned successfully.",
                    StartTests.Field<string>(objMain, "m_strDisplayMsg"));
                Assert.Single(objMain.folderTree.Nodes);
                Assert.Equal(string.Format(p_strTree,
                    "Calendar,Contacts,Deleted Items,Inbox[Projects],Journal,Notes,Sent Items,Tasks"), Tree(objMain.folderTree.Nodes[0]));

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
            byte[] mpbbCrypt = PSTReaderManager.m_mpbbCrypt;
            uint uiBlockID = 0x2468;
            ushort w = (ushort)(uiBlockID ^ (uiBlockID >> 16));
            byte[] arrEncoded = new byte[arrPlain.Length];
            for (int i = 0; i < arrPlain.Length; i++, w++)
            {
                byte b = (byte)(arrPlain[i] + (byte)w);
                b = mpbbCrypt[b];
                b = (byte)(b + (byte)(w >> 8));
                b = mpbbCrypt[b + 256];
                b = (byte)(b - (byte)(w >> 8));
                b = mpbbCrypt[b + 512];
                arrEncoded[i] = (byte)(b - (byte)w);
            }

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
