// Stand-in for the Redemption COM library's attachment, recipient, user property and Fields objects
// (see RDOSession.cs for why). They keep what the callers set for the item's writers to read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Redemption
{
    public class RDOAttachments : IEnumerable
    {
        internal readonly List<RDOAttachment> m_lstAttachments = new List<RDOAttachment>();

        internal RDOAttachments()
        {
        }

        // Source is the attachment's content: its bytes, the path of a file to read, or an item to
        // embed. Type is the Outlook attachment type (1 by value, 4 by reference, 5 embedded item);
        // Position is where it shows in the body.
        public RDOAttachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            RDOAttachment pAttachObj = new RDOAttachment();
            pAttachObj.Type = (Type == null) ? 1 : Convert.ToInt32(Type);
            if (Source is byte[])
            {
                pAttachObj.AsArray = Source;
            }
            else if (Source is RDOMail)
            {
                pAttachObj.EmbeddedMsg = (RDOMail)Source;
                pAttachObj.Type = 5;
            }
            else if (Source is string)
            {
                string strPath = (string)Source;
                if (pAttachObj.Type == 4)
                {
                    pAttachObj.PathName = strPath;
                }
                else
                {
                    pAttachObj.AsArray = File.ReadAllBytes(strPath);
                }
                pAttachObj.FileName = Path.GetFileName(strPath);
            }
            if (pAttachObj.Type == 5 && pAttachObj.EmbeddedMsg == null && pAttachObj.AsArray == null)
            {
                // An embedded item without a source starts as a new, empty message.
                pAttachObj.EmbeddedMsg = new RDOMail();
            }
            if (Position != null)
            {
                pAttachObj.Position = Convert.ToInt32(Position);
            }
            if (DisplayName != null)
            {
                pAttachObj.DisplayName = DisplayName.ToString();
            }
            m_lstAttachments.Add(pAttachObj);
            return pAttachObj;
        }

        public IEnumerator GetEnumerator()
        {
            return m_lstAttachments.GetEnumerator();
        }
    }

    public class RDOAttachment
    {
        private readonly RDOFields m_objFields = new RDOFields(null);

        internal RDOAttachment()
        {
            Position = -1;
        }

        internal int Type { get; set; }

        internal RDOMail EmbeddedMsg { get; set; }

        public object AsArray { get; set; }
        public string DisplayName { get; set; }
        public string FileName { get; set; }
        public bool Hidden { get; set; }
        public string PathName { get; set; }
        public int Position { get; set; }

        public RDOFields Fields
        {
            get { return m_objFields; }
        }

        public void set_Fields(object PropTag, object Value)
        {
            m_objFields[PropTag] = Value;
        }

        // An attachment is part of its item's collection from Add on; the item's writers read it as it
        // stands, so there is nothing more to commit here.
        public void Save()
        {
        }

        internal byte[] Data
        {
            get { return AsArray as byte[]; }
        }

        internal string ContentID
        {
            get { return m_objFields[RDOFields.PR_ATTACH_CONTENT_ID] as string; }
        }

        internal string ContentLocation
        {
            get { return m_objFields[RDOFields.PR_ATTACH_CONTENT_LOCATION] as string; }
        }

        internal bool IsContactPhoto
        {
            get
            {
                object objValue = m_objFields[RDOFields.PR_ATTACHMENT_CONTACTPHOTO];
                return objValue != null && Convert.ToBoolean(objValue);
            }
        }

        // The name a writer gives the attachment: long file name, then display name, then a made-up one.
        internal string BestFileName(int p_iIndex)
        {
            if (!string.IsNullOrEmpty(FileName))
            {
                return FileName;
            }
            if (!string.IsNullOrEmpty(DisplayName))
            {
                return DisplayName;
            }
            return "Attachment_" + p_iIndex;
        }
    }

    public class RDORecipients : IEnumerable
    {
        internal readonly List<RDORecipient> m_lstRecipients = new List<RDORecipient>();

        internal RDORecipients()
        {
        }

        // Index is one-based, as in the library.
        public RDORecipient this[object Index]
        {
            get { return m_lstRecipients[Convert.ToInt32(Index) - 1]; }
        }

        // Adds a To recipient with the given name; an address can follow in Address.
        public RDORecipient Add(object Name = null)
        {
            RDORecipient pRecipObj = new RDORecipient();
            pRecipObj.Name = (Name == null) ? null : Name.ToString();
            pRecipObj.Type = RDOMail.MAPI_TO;
            m_lstRecipients.Add(pRecipObj);
            return pRecipObj;
        }

        // There is no address book here: a recipient without an address is resolved when its name is
        // itself an address. Answers whether every recipient has an address.
        public bool ResolveAll(object ShowDialog = null, object ParentWndHandle = null)
        {
            bool bAllResolved = true;
            foreach (RDORecipient pRecipObj in m_lstRecipients)
            {
                if (string.IsNullOrEmpty(pRecipObj.Address) && pRecipObj.Name != null && pRecipObj.Name.Contains("@"))
                {
                    pRecipObj.Address = pRecipObj.Name.Trim();
                }
                if (string.IsNullOrEmpty(pRecipObj.Address))
                {
                    bAllResolved = false;
                }
            }
            return bAllResolved;
        }

        internal string JoinNames(int p_iKind)
        {
            List<string> lstNames = new List<string>();
            foreach (RDORecipient pRecipObj in m_lstRecipients)
            {
                if (pRecipObj.Type == p_iKind)
                {
                    lstNames.Add(string.IsNullOrEmpty(pRecipObj.Name) ? pRecipObj.Address : pRecipObj.Name);
                }
            }
            return string.Join("; ", lstNames.ToArray());
        }

        // Each entry of the ";"-separated list is "Name <address>", an address or a display name.
        internal void ReplaceKind(int p_iKind, string p_strList)
        {
            m_lstRecipients.RemoveAll(r => r.Type == p_iKind);
            if (string.IsNullOrEmpty(p_strList))
            {
                return;
            }
            foreach (string strEntry in p_strList.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string strText = strEntry.Trim();
                if (strText.Length == 0)
                {
                    continue;
                }
                RDORecipient pRecipObj = new RDORecipient();
                pRecipObj.Type = p_iKind;
                int iOpen = strText.LastIndexOf('<');
                int iClose = strText.LastIndexOf('>');
                if (iOpen >= 0 && iClose > iOpen)
                {
                    pRecipObj.Address = strText.Substring(iOpen + 1, iClose - iOpen - 1).Trim();
                    pRecipObj.Name = strText.Substring(0, iOpen).Trim().Trim('"');
                }
                else if (strText.Contains("@") && !strText.Contains(" "))
                {
                    pRecipObj.Address = strText;
                    pRecipObj.Name = strText;
                }
                else
                {
                    pRecipObj.Name = strText;
                }
                m_lstRecipients.Add(pRecipObj);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return m_lstRecipients.GetEnumerator();
        }
    }

    public class RDORecipient
    {
        private readonly RDOFields m_objFields;

        internal RDORecipient()
        {
            m_objFields = new RDOFields(FieldSet);
        }

        internal string Name { get; set; }

        // MAPI_TO, MAPI_CC or MAPI_BCC; for a meeting 1 required, 2 optional, 3 resource.
        internal int Type { get; set; }

        public string Address { get; set; }

        public RDOFields Fields
        {
            get { return m_objFields; }
        }

        public void set_Fields(object PropTag, object Value)
        {
            m_objFields[PropTag] = Value;
        }

        // PR_RECIPIENT_TYPE and PR_EMAIL_ADDRESS are the recipient's kind and address.
        private void FieldSet(object p_objKey, object p_objValue)
        {
            if (!(p_objKey is int) || p_objValue == null)
            {
                return;
            }
            if ((int)p_objKey == RDOFields.PR_RECIPIENT_TYPE)
            {
                long lType = Convert.ToInt64(p_objValue);
                if (lType >= 1 && lType <= 3)
                {
                    Type = (int)lType;
                }
            }
            else if ((int)p_objKey == RDOFields.PR_EMAIL_ADDRESS && p_objValue.ToString().Length > 0)
            {
                Address = p_objValue.ToString();
            }
        }
    }

    public class RDOUserProperties
    {
        internal readonly List<RDOUserProperty> m_lstProperties = new List<RDOUserProperty>();

        internal RDOUserProperties()
        {
        }

        public RDOUserProperty Add(string Name, rdoUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null)
        {
            RDOUserProperty pPropObj = new RDOUserProperty();
            pPropObj.Name = Name;
            pPropObj.Type = Type;
            m_lstProperties.Add(pPropObj);
            return pPropObj;
        }
    }

    public class RDOUserProperty
    {
        internal RDOUserProperty()
        {
        }

        internal string Name { get; set; }

        internal rdoUserPropertyType Type { get; set; }

        public object Value { get; set; }
    }

    // The Fields indexed property of the library's objects. A key is a property tag (0x3712001E), a
    // "http://schemas.microsoft.com/mapi/proptag/0x..." name of one, or a named property's name.
    // PT_STRING8 and PT_UNICODE tags name the same property.
    public class RDOFields
    {
        internal const int PR_MESSAGE_FLAGS = 0x0E070003;
        internal const int PR_RECIPIENT_TYPE = 0x0C150003;
        internal const int PR_EMAIL_ADDRESS = 0x3003001F;
        internal const int PR_ATTACH_CONTENT_ID = 0x3712001F;
        internal const int PR_ATTACH_CONTENT_LOCATION = 0x3713001F;
        internal const int PR_ATTACHMENT_CONTACTPHOTO = 0x7FFF000B;
        internal const int PR_INTERNET_MESSAGE_ID = 0x1035001F;
        internal const int PR_TRANSPORT_MESSAGE_HEADERS = 0x007D001F;
        internal const int PR_HTML = 0x10130102;
        internal const string PS_INTERNET_HEADERS_XMAILER = "http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-c000-000000000046}/x-mailer";

        private const string PROPTAG_PREFIX = "http://schemas.microsoft.com/mapi/proptag/0x";

        private readonly Dictionary<object, object> m_dictValues = new Dictionary<object, object>();
        private readonly Action<object, object> m_objOnSet;

        internal RDOFields(Action<object, object> p_objOnSet)
        {
            m_objOnSet = p_objOnSet;
        }

        public object this[object PropTag]
        {
            get
            {
                object objValue;
                m_dictValues.TryGetValue(NormalizeKey(PropTag), out objValue);
                return objValue;
            }
            set
            {
                object objKey = NormalizeKey(PropTag);
                m_dictValues[objKey] = value;
                if (m_objOnSet != null)
                {
                    m_objOnSet(objKey, value);
                }
            }
        }

        private static object NormalizeKey(object p_objKey)
        {
            if (p_objKey == null)
            {
                throw new ArgumentNullException("PropTag");
            }
            int iTag;
            string strKey = p_objKey as string;
            if (strKey != null)
            {
                if (!strKey.StartsWith(PROPTAG_PREFIX, StringComparison.OrdinalIgnoreCase))
                {
                    return strKey.ToLowerInvariant();
                }
                iTag = unchecked((int)uint.Parse(strKey.Substring(PROPTAG_PREFIX.Length), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
            }
            else
            {
                iTag = unchecked((int)Convert.ToInt64(p_objKey));
            }
            if ((iTag & 0xFFFF) == 0x001E)
            {
                iTag = (iTag & ~0xFFFF) | 0x001F;
            }
            return iTag;
        }
    }
}
