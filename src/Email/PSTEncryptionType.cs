namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// Block encodings (bCryptMethod of the header): none, compressible (permute) and strong
    /// (cyclic). The _2 codes are the same encodings as they are marked on some blocks.
    /// </summary>
    public static class PSTEncryptionType
    {
        public const int PST_NO_ENCRYPT = 0;
        public const int PST_COMPRESSIBLE_ENCRYPT = 1;
        public const int PST_STRONG_ENCRYPT = 2;
        public const int PST_NO_ENCRYPT_2 = 8;
        public const int PST_COMPRESSIBLE_ENCRYPT_2 = 9;
        public const int PST_STRONG_ENCRYPT_2 = 10;
    }
}
