/*
 * A plain record with no logic of its own: every member is an auto-property set from outside, so
 * nothing here keeps IsEmbedded, EmbeddedMessage and AsArray consistent. Because the class is
 * [Serializable], binary serialization also walks EmbeddedMessage, so any object stored there must
 * be serializable too.
 */
using System;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// An attachment of an item, or a message embedded in it (IsEmbedded, EmbeddedMessage).
    /// </summary>
    [Serializable]
    public class Attachment
    {
        public string FileName { get; set; }
        public string DisplayName { get; set; }
        public string PathName { get; set; }
        public string Extension { get; set; }
        public string ContentID { get; set; }
        public string ContentLocation { get; set; }
        public byte[] AsArray { get; set; }
        public int Type { get; set; }
        public int Position { get; set; }
        public bool Hidden { get; set; }
        public bool IsEmbedded { get; set; }
        public object EmbeddedMessage { get; set; }
        public bool AttachmentContactPhoto { get; set; }
        public int AttachmentLinkID { get; set; }
    }
}
