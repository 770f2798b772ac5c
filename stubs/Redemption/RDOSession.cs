// Stand-in for the Redemption COM library (Outlook/MAPI objects), which can't be had here: it is a
// licensed Windows COM server and needs MAPI. Only the members that MainControl and the PST readers
// call are declared. Items keep their properties in memory; RDOMail.SaveAs writes .msg through MsgKit,
// .eml (RFC 822) through MimeKit and a vCard from the contact's properties.
// No PST writer is served: RDOPstStore is a plain stand-in that keeps its folder tree and saved items
// and, when the session logs off, writes into the store's file, as text, each folder path with the
// message class and subject of its items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Redemption
{
    public class RDOSession
    {
        private readonly RDOStores m_objStores;

        public RDOSession()
        {
            m_objStores = new RDOStores();
        }

        public bool LoggedOn { get; private set; }

        public RDOStores Stores
        {
            get { return m_objStores; }
        }

        // There is no MAPI profile here: logging on only opens the session for AddPSTStore.
        public void Logon(object ProfileName = null, object Password = null, object ShowDialog = null,
                          object NewSession = null, object ParentWindowHandle = null, object NoMail = null)
        {
            LoggedOn = true;
        }

        public RDOPstStore LogonPstStore(string Path, object Format = null, object DisplayName = null,
                                         object Password = null, object Encryption = null)
        {
            RDOPstStore pStoreObj = m_objStores.AddPSTStore(Path, Format, DisplayName);
            LoggedOn = true;
            return pStoreObj;
        }

        // Writes every store of the session into its file, then closes the session.
        public void Logoff()
        {
            foreach (RDOPstStore pStoreObj in m_objStores.m_lstStores)
            {
                pStoreObj.WriteStoreFile();
            }
            m_objStores.m_lstStores.Clear();
            LoggedOn = false;
        }
    }

    // In the library RDOSession is the interface and RDOSessionClass its class; the readers create the class.
    public class RDOSessionClass : RDOSession
    {
    }

    public class RDOStores
    {
        internal readonly List<RDOPstStore> m_lstStores = new List<RDOPstStore>();

        internal RDOStores()
        {
        }

        public RDOPstStore AddPSTStore(string Path, object Format = null, object DisplayName = null)
        {
            if (string.IsNullOrEmpty(Path))
            {
                throw new ArgumentException("A PST store needs a file path.", "Path");
            }
            // The file is created (or truncated) now, so a path that can't be written fails at log on,
            // as it does with the library.
            using (new FileStream(Path, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
            }
            string strName = (DisplayName == null) ? System.IO.Path.GetFileNameWithoutExtension(Path) : DisplayName.ToString();
            RDOPstStore pStoreObj = new RDOPstStore(Path, strName);
            m_lstStores.Add(pStoreObj);
            return pStoreObj;
        }
    }

    public class RDOPstStore
    {
        // The standard folders that ValidateIPMTree makes: default folder number, name, folder class.
        private static readonly object[][] s_arrDefaultFolders =
        {
            new object[] { 3, "Deleted Items", "IPF.Note" },
            new object[] { 6, "Inbox", "IPF.Note" },
            new object[] { 4, "Outbox", "IPF.Note" },
            new object[] { 5, "Sent Items", "IPF.Note" },
            new object[] { 9, "Calendar", "IPF.Appointment" },
            new object[] { 10, "Contacts", "IPF.Contact" },
            new object[] { 11, "Journal", "IPF.Journal" },
            new object[] { 12, "Notes", "IPF.StickyNote" },
            new object[] { 13, "Tasks", "IPF.Task" },
            new object[] { 16, "Drafts", "IPF.Note" }
        };

        private readonly string m_strFilePath;
        private readonly string m_strDisplayName;
        private readonly RDOFolder m_objIPMRootFolder;
        private readonly Dictionary<int, RDOFolder> m_dictDefaultFolders = new Dictionary<int, RDOFolder>();

        internal RDOPstStore(string p_strFilePath, string p_strDisplayName)
        {
            m_strFilePath = p_strFilePath;
            m_strDisplayName = p_strDisplayName;
            m_objIPMRootFolder = new RDOFolder("Top of Personal Folders", "IPF.Note", null);
        }

        public RDOFolder IPMRootFolder
        {
            get { return m_objIPMRootFolder; }
        }

        // Makes the standard folders that are missing under the IPM root and records them as the
        // store's default folders.
        public void ValidateIPMTree()
        {
            foreach (object[] arrFolder in s_arrDefaultFolders)
            {
                int iKind = (int)arrFolder[0];
                if (m_dictDefaultFolders.ContainsKey(iKind))
                {
                    continue;
                }
                RDOFolder pFolderObj = m_objIPMRootFolder.Folders.Find((string)arrFolder[1]);
                if (pFolderObj == null)
                {
                    pFolderObj = m_objIPMRootFolder.Folders.Add((string)arrFolder[1], iKind);
                }
                m_dictDefaultFolders[iKind] = pFolderObj;
            }
        }

        public RDOFolder GetDefaultFolder(rdoDefaultFolders FolderType)
        {
            RDOFolder pFolderObj;
            if (!m_dictDefaultFolders.TryGetValue((int)FolderType, out pFolderObj))
            {
                // MAPI_E_NOT_FOUND, as the library answers for a store whose IPM tree was not made.
                throw new COMException("The default folder " + FolderType + " does not exist in " + m_strDisplayName + ".",
                                       unchecked((int)0x8004010F));
            }
            return pFolderObj;
        }

        // The stand-in's store file: a text listing, not a PST.
        internal void WriteStoreFile()
        {
            StringBuilder pTextObj = new StringBuilder();
            pTextObj.AppendLine("Text stand-in for a PST store (the Redemption stand-in serves no PST writer).");
            pTextObj.AppendLine("Each folder path is followed by the message class and subject of each of its items.");
            pTextObj.AppendLine("Store: " + m_strDisplayName);
            WriteFolder(pTextObj, m_objIPMRootFolder, m_objIPMRootFolder.Name);
            File.WriteAllText(m_strFilePath, pTextObj.ToString(), Encoding.UTF8);
        }

        private static void WriteFolder(StringBuilder p_objText, RDOFolder p_objFolder, string p_strPath)
        {
            p_objText.AppendLine(p_strPath);
            foreach (RDOMail pItemObj in p_objFolder.Items.m_lstItems)
            {
                p_objText.AppendLine("\t" + pItemObj.MessageClass + "\t" + pItemObj.Subject);
            }
            foreach (RDOFolder pChildObj in p_objFolder.Folders)
            {
                WriteFolder(p_objText, pChildObj, p_strPath + "\\" + pChildObj.Name);
            }
        }
    }

    public class RDOFolder
    {
        private readonly RDOFolders m_objFolders;
        private readonly RDOItems m_objItems;
        private readonly string m_strContainerClass;

        internal RDOFolder(string p_strName, string p_strContainerClass, RDOFolder p_objParent)
        {
            Name = p_strName;
            m_strContainerClass = p_strContainerClass;
            Parent = p_objParent;
            m_objFolders = new RDOFolders(this);
            m_objItems = new RDOItems(this);
        }

        internal RDOFolder Parent { get; private set; }

        public string Name { get; private set; }

        // The item kind made by Items.Add for this folder, after its folder class (olMailItem = 0,
        // olAppointmentItem = 1, olContactItem = 2, olTaskItem = 3, olJournalItem = 4, olNoteItem = 5).
        public int DefaultItemType
        {
            get
            {
                switch (m_strContainerClass)
                {
                    case "IPF.Appointment":
                        return 1;
                    case "IPF.Contact":
                        return 2;
                    case "IPF.Task":
                        return 3;
                    case "IPF.Journal":
                        return 4;
                    case "IPF.StickyNote":
                        return 5;
                    default:
                        return 0;
                }
            }
        }

        public RDOFolders Folders
        {
            get { return m_objFolders; }
        }

        public RDOItems Items
        {
            get { return m_objItems; }
        }
    }

    public class RDOFolders : IEnumerable
    {
        private readonly RDOFolder m_objParent;
        private readonly List<RDOFolder> m_lstFolders = new List<RDOFolder>();

        internal RDOFolders(RDOFolder p_objParent)
        {
            m_objParent = p_objParent;
        }

        // Type is a default folder kind (rdoDefaultFolders); it decides the new folder's class.
        public RDOFolder Add(string Name, object Type = null)
        {
            if (string.IsNullOrEmpty(Name))
            {
                throw new ArgumentException("A folder needs a name.", "Name");
            }
            if (Find(Name) != null)
            {
                // MAPI_E_COLLISION: a sibling folder already has this name (names compare without case).
                throw new COMException("A folder named \"" + Name + "\" already exists.", unchecked((int)0x80040604));
            }
            string strClass = "IPF.Note";
            switch ((Type == null) ? 6 : Convert.ToInt32(Type))
            {
                case 9:
                    strClass = "IPF.Appointment";
                    break;
                case 10:
                    strClass = "IPF.Contact";
                    break;
                case 11:
                    strClass = "IPF.Journal";
                    break;
                case 12:
                    strClass = "IPF.StickyNote";
                    break;
                case 13:
                    strClass = "IPF.Task";
                    break;
            }
            RDOFolder pFolderObj = new RDOFolder(Name, strClass, m_objParent);
            m_lstFolders.Add(pFolderObj);
            return pFolderObj;
        }

        internal RDOFolder Find(string p_strName)
        {
            foreach (RDOFolder pFolderObj in m_lstFolders)
            {
                if (string.Equals(pFolderObj.Name, p_strName, StringComparison.OrdinalIgnoreCase))
                {
                    return pFolderObj;
                }
            }
            return null;
        }

        public IEnumerator GetEnumerator()
        {
            return m_lstFolders.GetEnumerator();
        }
    }

    public class RDOItems
    {
        private readonly RDOFolder m_objFolder;
        internal readonly List<RDOMail> m_lstItems = new List<RDOMail>();

        internal RDOItems(RDOFolder p_objFolder)
        {
            m_objFolder = p_objFolder;
        }

        // Makes a new item of the folder. Type is an item kind number (as DefaultItemType gives) or a
        // message class; the item joins the folder when it is saved.
        public RDOMail Add(object Type = null)
        {
            RDOMail pItemObj;
            string strClass = Type as string;
            int iKind = (Type == null) ? m_objFolder.DefaultItemType : (strClass != null ? -1 : Convert.ToInt32(Type));
            if (strClass == null)
            {
                strClass = "IPM.Note";
            }
            if (iKind == 1 || strClass.StartsWith("IPM.Appointment", StringComparison.OrdinalIgnoreCase))
            {
                pItemObj = new RDOAppointmentItem();
            }
            else if (iKind == 2 || strClass.StartsWith("IPM.Contact", StringComparison.OrdinalIgnoreCase))
            {
                pItemObj = new RDOContactItem();
            }
            else if (iKind == 3 || strClass.StartsWith("IPM.Task", StringComparison.OrdinalIgnoreCase))
            {
                pItemObj = new RDOTaskItem();
            }
            else if (iKind == 4 || strClass.StartsWith("IPM.Activity", StringComparison.OrdinalIgnoreCase))
            {
                pItemObj = new RDOJournalItem();
            }
            else if (iKind == 7 || strClass.StartsWith("IPM.DistList", StringComparison.OrdinalIgnoreCase))
            {
                pItemObj = new RDODistListItem();
            }
            else
            {
                pItemObj = new RDOMail();
                pItemObj.MessageClass = (iKind == 5) ? "IPM.StickyNote" : strClass;
            }
            if (Type is string)
            {
                pItemObj.MessageClass = strClass;
            }
            pItemObj.m_objFolder = m_objFolder;
            return pItemObj;
        }
    }
}
