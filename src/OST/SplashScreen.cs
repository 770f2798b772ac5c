using System;
using System.Windows.Forms;

namespace PrinoVex.Recovery.OST
{
    /// <summary>
    /// Screen shown while the program starts: the application's name and version.
    /// </summary>
    public partial class SplashScreen : Form
    {
        public SplashScreen()
        {
            InitializeComponent();
            lblAppName.Text = PrinoVex.UIFramework.Settings.GetSettingValue("AppName");
            lblVersion.Text = "Version " + PrinoVex.UIFramework.Settings.GetSettingValue("Version");
        }

        /// <summary>
        /// The caller shows the splash and then sleeps on the UI thread. Under Mono the window is
        /// mapped and painted only while messages are processed, so they are processed here briefly.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            base.SetVisibleCore(value);
            if (value)
            {
                for (int i = 0; i < 20; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
            }
        }
    }
}
