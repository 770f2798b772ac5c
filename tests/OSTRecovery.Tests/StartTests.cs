/*
 * Drives FrmMain under xUnit on a separate STA thread. A WinForms timer there logs and dismisses
 * any dialog that would otherwise block the test. Two reflection helpers read private fields and
 * call private methods. The single fact checks the demo start-up: the message box raised by the
 * constructor, the window title and menus, the welcome panel, that a cancelled Open leaves no file
 * path, and the main control's image list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PrinoVex.Recovery.OST;
using PrinoVex.UIFramework;
using Xunit;

namespace OSTRecovery.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Runs p_objTest on a UI thread of its own; every form other than FrmMain and the splash
        /// (the message boxes and the file dialog) is recorded as "Type:Caption" (and ":Text" for a
        /// message box) and closed; a form asking for text (the licence key) gets p_strTyped and OK.
        /// </summary>
        internal static void RunWithDialogsClosed(Action<List<string>> p_objTest, string p_strTyped = null)
        {
            // Exceptions cannot cross threads, so the test body's failure is kept here and
            // rethrown after Join as the InnerException.
            Exception objError = null;
            Thread objThread = new Thread(() =>
            {
                List<string> lstDialogs = new List<string>();
                // This timer runs on this thread's message loop, which a modal dialog keeps
                // pumping, so it still ticks while ShowDialog blocks the test body.
                System.Windows.Forms.Timer objTimer = new System.Windows.Forms.Timer { Interval = 100 };
                objTimer.Tick += (s, e) =>
                {
                    // ToArray takes a snapshot because closing a form removes it from OpenForms
                    // during the loop.
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        if (!(f is FrmMain) && !(f is SplashScreen) && f.Visible)
                        {
                            // Forms without this private field get a null FieldInfo, so only they
                            // omit the third segment.
                            FieldInfo objText = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                            lstDialogs.Add(f.GetType().Name + ":" + f.Text + (objText == null ? "" : ":" + objText.GetValue(f)));
                            TextBox objBox = f.Controls.OfType<TextBox>().FirstOrDefault();
                            // Setting DialogResult ends a modal loop and returns OK to the caller.
                            // Close instead makes a modal form return Cancel.
                            if (objBox != null && p_strTyped != null)
                            {
                                objBox.Text = p_strTyped;
                                f.DialogResult = DialogResult.OK;
                            }
                            else
                            {
                                f.Close();
                            }
                        }
                    }
                };
                objTimer.Start();
                try { p_objTest(lstDialogs); }
                catch (Exception ex) { objError = ex; }
                objTimer.Stop();
            });
            // WinForms controls and common dialogs require a single-threaded apartment.
            objThread.SetApartmentState(ApartmentState.STA);
            objThread.Start();
            objThread.Join();
            if (objError != null)
            {
                throw new Exception("UI test failed", objError);
            }
        }

        /// <summary>
        /// Fails if the private instance method is absent: GetMethod returns null and the Invoke
        /// call throws.
        /// </summary>
        internal static object Call(object p_objOwner, string p_strMethod, params object[] p_arrArgs)
        {
            return p_objOwner.GetType().GetMethod(p_strMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(p_objOwner, p_arrArgs);
        }

        internal static T Field<T>(object p_objOwner, string p_strName)
        {
            return (T)p_objOwner.GetType().GetField(p_strName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p_objOwner);
        }

        [Fact]
        public void FrmMain_starts_as_demo_with_its_menus_wired_and_Open_shows_the_file_dialog()
        {
            string strAppName = Settings.GetSettingValue("AppName");
            RunWithDialogsClosed(lstDialogs =>
            {
                FrmMain frm = new FrmMain();
                // The dialog is logged before Show, so the constructor itself raises the demo
                // message box.
                Assert.Contains(lstDialogs, d => d.Contains(":" + strAppName + ":This is demo version"));
                frm.Show();
                Assert.Equal(strAppName + " " + Settings.GetSettingValue("Version") + " - Demo Version", frm.Text);
                Assert.True(Field<ToolStripButton>(frm, "buyOnline").Visible);
                Assert.Equal("Close", Field<ToolStripMenuItem>(frm, "closeToolStripMenuItem").Text);
                Assert.IsType<WelCome>(Field<Panel>(frm, "panelForUsrControl").Controls[0]);

                ToolStripMenuItem objOpen = Field<ToolStripMenuItem>(frm, "openPSTToolStripMenuItem");
                Assert.Equal("Open", objOpen.Text);
                // Cleared so the next assertion sees only the dialogs raised by the click.
                lstDialogs.Clear();
                objOpen.PerformClick();
                Assert.Contains(lstDialogs, d => d.EndsWith(":Open File"));       // cancelled: nothing opened
                // The file dialog was closed without a choice, so no path was stored.
                Assert.Null(Field<string>(frm, "m_StrFilePath"));

                // MainControl's image list comes from MainControl.resx
                MainControl objMain = new MainControl("", frm);
                Assert.Equal(20, objMain.folderTree.ImageList.Images.Count);
                Assert.True(objMain.folderTree.ImageList.Images.ContainsKey("Outlook.ico"));
                objMain.Dispose();
                frm.Dispose();
            });
        }
    }
}
