using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace PrinoVex.UIFramework
{
    /// <summary>
    /// Lists the files opened last under a menu item; clicking one hands it to the program's method.
    /// The list is kept in RecentFiles.txt in the user's application data folder of the program,
    /// so it carries over to the next start.
    /// </summary>
    public static class RecentFiles
    {
        /// <summary>
        /// Called when a recent file is clicked; the sender is the clicked menu item, whose Text
        /// is the file's path.
        /// </summary>
        public delegate void MethodToCall(object sender, EventArgs e);

        /// <summary> How many files the list keeps. </summary>
        private const int MAX_FILES = 5;

        private static ToolStripMenuItem m_objMenu;
        private static MethodToCall m_objMethod;
        private static List<string> m_lstFiles = new List<string>();

        /// <summary> Sets the menu item that lists the files and the method a click calls. </summary>
        public static void Init(ToolStripMenuItem p_objMenu, MethodToCall p_objMethod)
        {
            m_objMenu = p_objMenu;
            m_objMethod = p_objMethod;
            m_lstFiles = new List<string>();
            if (File.Exists(ListFilePath))
            {
                foreach (string strFile in File.ReadAllLines(ListFilePath))
                {
                    if (strFile.Length > 0 && m_lstFiles.Count < MAX_FILES)
                    {
                        m_lstFiles.Add(strFile);
                    }
                }
            }
            fillMenu();
        }

        /// <summary> Puts the file at the top of the list, dropping the oldest beyond MAX_FILES. </summary>
        public static void AddFile(string p_strFilePath)
        {
            while (m_lstFiles.Remove(p_strFilePath))
            {
            }
            m_lstFiles.Insert(0, p_strFilePath);
            if (m_lstFiles.Count > MAX_FILES)
            {
                m_lstFiles.RemoveRange(MAX_FILES, m_lstFiles.Count - MAX_FILES);
            }
            File.WriteAllLines(ListFilePath, m_lstFiles);
            fillMenu();
        }

        /// <summary> The file that keeps the list. </summary>
        private static string ListFilePath
        {
            get { return Path.Combine(Application.UserAppDataPath, "RecentFiles.txt"); }
        }

        private static void fillMenu()
        {
            if (m_objMenu == null)
            {
                return;
            }
            m_objMenu.DropDownItems.Clear();
            foreach (string strFile in m_lstFiles)
            {
                ToolStripMenuItem objItem = new ToolStripMenuItem(strFile);
                objItem.Click += new EventHandler(item_Click);
                m_objMenu.DropDownItems.Add(objItem);
            }
            m_objMenu.Enabled = m_lstFiles.Count > 0;
        }

        private static void item_Click(object sender, EventArgs e)
        {
            if (m_objMethod != null)
            {
                m_objMethod(sender, e);
            }
        }
    }
}
