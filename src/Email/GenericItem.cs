using System;
using System.Collections;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// A block found by the marker scan, with its kind.
    /// </summary>
    [Serializable]
    public class GenericItem
    {
        public long FileOffset;
        public long Id;
        public BlockType itemType;
        public int size;
        public ArrayList ChildNodes;
    }
}
