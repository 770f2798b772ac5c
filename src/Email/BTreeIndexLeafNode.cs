using System;
using System.Collections;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// Leaf entry of the block B-tree (BBTENTRY): a block's id, where it lies and its size.
    /// </summary>
    [Serializable]
    public class BTreeIndexLeafNode
    {
        public long Id;
        public long Offset;
        public short Size;
        public short Unknown;
        public int AllocTableOffset;
        public long FileOffset;
        public ArrayList ChildNodes;
    }
}
