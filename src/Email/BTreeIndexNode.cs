using System;
using System.Collections;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// A page of the block B-tree as found in the file.
    /// </summary>
    [Serializable]
    public class BTreeIndexNode
    {
        public long FileOffset;
        public int Level;
        public int ItemCount;
        public int NodeCRC;
        public ArrayList Childs;
        public byte[] Data;
    }
}
