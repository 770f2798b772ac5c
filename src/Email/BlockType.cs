using System;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// Kinds of block the marker scan recognises.
    /// </summary>
    [Serializable]
    public enum BlockType
    {
        BCNorType,
        BCCompType,
        _7CNorType,
        _7CCompType,
        XBlockType,
        XXBlockType,
        SLBlockType,
        SIBlockType
    }
}
