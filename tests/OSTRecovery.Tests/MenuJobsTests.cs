/*
 * Tests three main-form menu jobs: activating with a key the licence server refuses, the
 * prerequisite report before and after the Redemption component is registered, and the
 * recent-files list. Each test runs inside StartTests.RunWithDialogsClosed, which hands it
 * lstDialogs, the text of every dialog shown during the run. The tests then assert on those texts
 * in the order they appeared. Private members are read or called through StartTests.Field and
 * StartTests.Call by name, so renaming a field or handler in FrmMain or MainControl breaks these
 * tests.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using PrinoVex.Gadgets;
using PrinoVex.Recovery.OST;
using PrinoVex.UIFramework;
using Xunit;

namespace OSTRecovery.Tests
{
    public class MenuJobsTests
    {
        [Fact]
        public void Activate_with_a_key_the_licence_server_refuses_keeps_the_demo_version()
        {
            // The key string given after the lambda goes to RunWithDialogsClosed; the test expects
            // the licence server to refuse it.
            StartTests.RunWithDialogsClosed(lstDialogs =>
            {
                FrmMain frm = new FrmMain();
                frm.Show();
                // Showing the form may raise dialogs of its own, so the list is cleared to make
                // index 0 the first dialog of the click.
                lstDialogs.Clear();
                StartTests.Field<ToolStripMenuItem>(frm, "activateToolStripMenuItem").PerformClick();
                Assert.StartsWith("LicenceKeyForm:", lstDialogs[0]);
                Assert.Contains("Activation failed. The licence server refused the key", lstDialogs[1]);
                // A refused key must leave every mark of the demo state in place: the version
                // check, the title and a still-enabled Activate item.
                Assert.False(Util.IsFullVersion());
                Assert.Contains("Demo Version", frm.Text);
                Assert.True(StartTests.Field<ToolStripMenuItem>(frm, "activateToolStripMenuItem").Enabled);
                frm.Dispose();
            }, "ABCD-EFGH-1234");
        }

        [Fact]
        public void Prerequisites_name_what_is_missing_and_registering_brings_Redemption_in()
        {
            // Removes the per-user Redemption.RDOSession class key so the first check reports it
            // missing; false stops an exception when the key is already gone.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Classes\Redemption.RDOSession", false);
            Requisite objAll = new Requisite { AccessToFileSystem = true, Redemption = true, Outlook = true, OutlookConfigured = true };
            StartTests.RunWithDialogsClosed(lstDialogs =>
            {
                Util.CheckPrerequisite(objAll, true);
                // Single means the whole report, with each prerequisite marked present or missing,
                // comes in one dialog.
                Assert.Contains("Redemption component: missing", lstDialogs.Single());
                Assert.Contains("Access to the file system: present", lstDialogs.Single());

                // Registering writes the class key back, so the later check finds Redemption
                // present.
                Util.RegisterOutlookComponent("PrinoVex", "App");
                Assert.Contains("The Redemption component is registered", lstDialogs.Last());

                lstDialogs.Clear();
                Util.CheckPrerequisite(new Requisite { AccessToFileSystem = true, Redemption = true }, true);
                Assert.Empty(lstDialogs);                              // at start-up: silent when all are present
                // Called with false and the full set, the check shows its report; Outlook and its
                // profile are still reported missing.
                Util.CheckPrerequisite(objAll, false);
                Assert.Contains("Redemption component: present", lstDialogs.Single());
                Assert.Contains("Microsoft Outlook: missing", lstDialogs.Single());
                Assert.Contains("Outlook mail profile: missing", lstDialogs.Single());
            });
        }

        [Fact]
        public void Recent_files_keep_the_last_five_newest_first_across_starts_and_a_click_opens_the_file_as_Open_does()
        {
            string strAnsi = ScanTests.Fixture("ansi_permute.pst"), strUnicode = ScanTests.Fixture("unicode_none.ost");
            StartTests.RunWithDialogsClosed(lstDialogs =>
            {
                RecentFiles.Init(new ToolStripMenuItem(), null);
                // Seven adds, with /d/2.ost twice: the sixth add pushes /d/1.ost out of the five,
                // and re-adding /d/2.ost moves it to the front without a second entry, giving 2,
                // 6, 5, 4, 3.
                foreach (string strFile in new[] { "/d/1.ost", "/d/2.ost", "/d/3.pst", "/d/4.ost", "/d/5.ost", "/d/6.ost", "/d/2.ost" })
                {
                    RecentFiles.AddFile(strFile);
                }

                // The menu is filled before this form exists, so the form builds its list from
                // what AddFile stored.
                FrmMain frm = new FrmMain();                          // as at the next start
                frm.Show();
                ToolStripMenuItem objMenu = StartTests.Field<ToolStripMenuItem>(frm, "toolStripMenuItemRecentFiles");
                Assert.Equal(new[] { "/d/2.ost", "/d/6.ost", "/d/5.ost", "/d/4.ost", "/d/3.pst" },
                    objMenu.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray());

                // One file opened from the list, then, while its scan is open, another.
                RecentFiles.AddFile(strAnsi);
                // After these two adds the Unicode file heads the list and the ANSI file is
                // second.
                RecentFiles.AddFile(strUnicode);
                MainControl objMain = null;
                foreach (string strFile in new[] { strAnsi, strUnicode })
                {
                    objMenu.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == strFile).PerformClick();
                    objMain = StartTests.Field<MainControl>(frm, "m_objMainCntrl");
                    // The scan worker's completion reaches only a process's first UI thread under Mono.
                    DateTime dtEnd = DateTime.Now.AddMinutes(1);
                    // Polls for up to a minute, pumping messages, until the scan message ends as a
                    // successful scan does.
                    while (!StartTests.Field<string>(objMain, "m_strDisplayMsg").EndsWith(" is scanned successfully.") && DateTime.Now < dtEnd)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(20);
                    }
                    Application.DoEvents();
                    // If the work flag is still set, the completion never arrived, so the handler
                    // is called directly with no error and no cancel.
                    if (StartTests.Field<bool>(objMain, "m_bWorkInProgressFlag"))
                    {
                        StartTests.Call(objMain, "scanThread_RunWorkerCompleted", null, new RunWorkerCompletedEventArgs(null, null, false));
                    }
                }
                // The title names the last file opened, so the second click replaced the first
                // scan.
                Assert.EndsWith(" - Demo Version (unicode_none.ost)", frm.Text);
                Assert.Equal("Root - Mailbox[IPM_SUBTREE[Calendar,Contacts,Deleted Items,Inbox[Projects],Journal,Notes,Sent Items,Tasks]]",
                    ScanTests.Tree(objMain.folderTree.Nodes[0]));
                Assert.Equal(strUnicode, objMenu.DropDownItems[0].Text);
                frm.Dispose();
            });
        }
    }
}
