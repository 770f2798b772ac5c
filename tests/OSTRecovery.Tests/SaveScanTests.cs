/*
 * Saves a finished scan to an .ssf file and loads it back after the reader is closed and cleared.
 * The test then checks that the reloaded scan shows the same tree, Inbox row count and first-mail
 * preview without a new scan. Shown captures that view through MainControl's private methods. The
 * static MainControl.pstReaderGenericObj is the state passed between saving, loading and
 * initUserControl.
 */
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
    public class SaveScanTests
    {
        /// <summary>
        /// The tree, the Inbox rows and the preview of its first mail, as a click shows them.
        /// </summary>
        private static string Shown(MainControl p_objMain)
        {
            TreeNode objRoot = p_objMain.folderTree.Nodes[0];
            TreeNode objInbox = objRoot.Nodes.Find("Inbox", true).Single();
            // This must run before populateEmailFields, which reads row 0 of the table it fills.
            Assert.True((bool)StartTests.Call(p_objMain, "populateDataTable", objInbox));
            object[] arrArgs = { 0, new PrinoVex.UIFramework.PreviewDetails() };
            Assert.True((bool)StartTests.Call(p_objMain, "populateEmailFields", arrArgs));
            // The preview is read back from the argument array after the reflective call.
            var objPreview = (PrinoVex.UIFramework.PreviewDetails)arrArgs[1];
            return ScanTests.Tree(objRoot) + "|" + StartTests.Field<System.Data.DataTable>(p_objMain, "m_objDataTable").Rows.Count +
                "|" + objPreview.Subject + "|" + objPreview.Body;
        }

        [Fact]
        public void A_saved_scan_opens_with_the_same_tree_and_readable_items_without_a_new_scan()
        {
            string strFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "unicode_permute.ost");
            string strSsf = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ssf");
            StartTests.RunWithDialogsClosed(lstDialogs =>
            {
                FrmMain frm = new FrmMain();
                // The scan as FrmMain.initUserControl starts it, its worker run here in its two steps.
                MainControl objScanned = new MainControl(strFile, frm);
                objScanned.Status += (s, e) => { };
                // The worker's two steps run synchronously in order, so the scan has finished
                // before Shown reads it.
                StartTests.Call(objScanned, "scanThread_DoWork", null, new DoWorkEventArgs(null));
                StartTests.Call(objScanned, "scanThread_RunWorkerCompleted", null, new RunWorkerCompletedEventArgs(null, null, false));
                string strShown = Shown(objScanned);
                Assert.Contains("Quarterly report", strShown);

                // saveScan is given the static reader the scan left behind.
                StartTests.Call(frm, "saveScan", MainControl.pstReaderGenericObj, strSsf);
                // As after a restart: no reader, no shared state, the file closed.
                MainControl.pstReaderGenericObj.Close();
                MainControl.pstReaderGenericObj = null;
                objScanned.Dispose();

                PSTReaderManager objLoaded = (PSTReaderManager)StartTests.Call(frm, "loadScan", strSsf);
                // The Unicode test file loads as a 64-bit reader, and its source path is restored
                // into the static file name.
                Assert.IsType<PSTReader64Bit>(objLoaded);
                Assert.Equal(strFile, PSTReaderManager.m_StrFileName);
                // The loaded reader goes through the same initUserControl that a new scan uses.
                StartTests.Call(frm, "initUserControl", objLoaded);
                MainControl objOpened = StartTests.Field<MainControl>(frm, "m_objMainCntrl");
                Assert.Same(objLoaded, MainControl.pstReaderGenericObj);
                Assert.Equal(strShown, Shown(objOpened));
                // and the message a scan ends with
                Assert.EndsWith(" is scanned successfully.", lstDialogs.Last());
                objLoaded.Close();
                frm.Dispose();
            });
            // The temporary .ssf is deleted only after the whole run, so loadScan can read it.
            File.Delete(strSsf);
        }
    }
}
