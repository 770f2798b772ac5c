using System;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// Entry of a subnode leaf block (SLENTRY): the subnode's id, data block and subnode block.
    /// </summary>
    [Serializable]
    public class SubnodeLeafEntry
    {
        public long FileOffset;
        public long Id;
        public long DescID;
        public long ListID;
    }
}
