using System;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// A user-defined property of a contact: its name and its value as text.
    /// </summary>
    [Serializable]
    public class UDefProp
    {
        public string name;
        public string value;
    }
}
