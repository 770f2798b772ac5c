using System;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// Settings of a recovery; saved as XML.
    /// </summary>
    [Serializable]
    public class AdvSettings
    {
        public string strTempDirPath = null;
    }
}
