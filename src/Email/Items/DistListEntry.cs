using System;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// A member of a distribution list or a recipient of an appointment.
    /// </summary>
    [Serializable]
    public class DistListEntry
    {
        public string Name;
        public string EmailID;
        public string Type;
        public string EntryID;
        public string flags;
    }
}
