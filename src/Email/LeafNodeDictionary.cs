using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// Dictionary of the B-tree leaf entries and blocks found in a file, keyed by their id.
    /// </summary>
    [Serializable]
    public class LeafNodeDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public LeafNodeDictionary()
        {
        }

        protected LeafNodeDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
