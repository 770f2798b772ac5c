using System;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// A named property of the name-to-id map: its numeric name (iValue, -1 for a string name)
    /// or its string name (data).
    /// </summary>
    [Serializable]
    public struct NameToIDEntry
    {
        public int iValue;
        public string data;
    }
}
