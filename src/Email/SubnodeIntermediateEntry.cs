using System;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// Entry of a subnode intermediate block (SIENTRY): the first subnode id and the block of
    /// the next level.
    /// </summary>
    [Serializable]
    public class SubnodeIntermediateEntry
    {
        public long FileOffset;
        public long Id;
        public long DescID;
    }
}
