namespace PRIDALIN.ArenaStars
{
    public static class MBedCrypto
    {
        /// <summary>
        /// Bytes in a ChaCha20-Poly1305 key, the size of each connection write key.
        /// </summary>
        public const int CHACHA20POLY1305_KEYSIZE = 32;
    }
}
