using System;
using System.Collections.Generic;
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
            StartTests.RunWithDialogsClosed(lstDialogs =>
            {
                FrmMain frm = new FrmMain();
                frm.Show();
                lstDialogs.Clear();
                StartTests.Field<ToolStripMenuItem>(frm, "activateToolStripMenuItem").PerformClick();
                Assert.StartsWith("LicenceKeyForm:", lstDialogs[0]);
                Assert.Contains("Activation failed. The licence server refused the key", lstDialogs[1]);
                Assert.False(Util.IsFullVersion());
                Assert.Contains("Demo Version", frm.Text);
                Assert.True(StartTests.Field<ToolStripMenuItem>(frm, "activateToolStripMenuItem").Enabled);
                frm.Dispose();
            }, "ABCD-EFGH-1234");
        }

        [Fact]
        public void Prerequisites_name_what_is_missing_and_registering_brings_Redemption_in()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Classes\Redemption.RDOSession", false);
            Requisite objAll = new Requisite { AccessToFileSystem = true, Redemption = true, Outlook = true, OutlookConfigured = true };
            StartTests.RunWithDialogsClosed(lstDialogs =>
            {
                Util.CheckPrerequisite(objAll, true);
                Assert.Contains("Redemption component: missing", lstDialogs.Single());
                Assert.Contains("Access to the file system: present", lstDialogs.Single());

                Util.RegisterOutlookComponent("PrinoVex", "App");
                Assert.Contains("The Redemption component is registered", lstDialogs.Last());

                lstDialogs.Clear();
                Util.CheckPrerequisite(new Requisite { AccessToFileSystem = true, Redemption = true }, true);
                Assert.Empty(lstDialogs);                              // at start-up: silent when all are present
                Util.CheckPrerequisite(objAll, false);
                Assert.Contains("Redemption component: present", lstDialogs.Single());
                Assert.Contains("Microsoft Outlook: missing", lstDialogs.Single());
                Assert.Contains("Outlook mail profile: missing", lstDialogs.Single());
            });
        }

        [Fact]
        public void Recent_files_keep_the_last_five_newest_first_across_starts_and_a_click_hands_on_the_path()
        {
            List<string> lstClicked = new List<string>();
            RecentFiles.MethodToCall objMethod = (s, e) => lstClicked.Add(((ToolStripItem)s).Text);
            RecentFiles.Init(new ToolStripMenuItem(), objMethod);
            foreach (string strFile in new[] { "/d/1.ost", "/d/2.ost", "/d/3.pst", "/d/4.ost", "/d/5.ost", "/d/6.ost", "/d/2.ost" })
            {
                RecentFiles.AddFile(strFile);
            }

            ToolStripMenuItem objMenu = new ToolStripMenuItem();
            RecentFiles.Init(objMenu, objMethod);                 // as at the next start
            Assert.Equal(new[] { "/d/2.ost", "/d/6.ost", "/d/5.ost", "/d/4.ost", "/d/3.pst" },
                objMenu.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray());
            objMenu.DropDownItems[3].PerformClick();
            Assert.Equal(new[] { "/d/4.ost" }, lstClicked);
        }
    }
}
