using System;
using System.Collections;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// A block found without its B-tree entry, with the offsets of its children.
    /// </summary>
    [Serializable]
    public struct lostObj
    {
        public long offset;
        public ArrayList childOffsets;
    }
}
