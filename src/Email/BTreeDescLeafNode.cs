using System;
using System.Collections;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// Leaf entry of the node B-tree (NBTENTRY): a node's id, its data block (DescID), its
    /// subnode block (ListID) and its parent.
    /// </summary>
    [Serializable]
    public class BTreeDescLeafNode
    {
        public long Id;
        public long DescID;
        public long ListID;
        public long ParentID;
        public int Unknown2;
        public long FileOffset;
        public ArrayList ChildNodes;
    }
}
