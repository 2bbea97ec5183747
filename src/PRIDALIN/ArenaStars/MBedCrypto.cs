using System;
using System.Buffers.Binary;
using System.Security.Cryptography;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// The match messages' sealing: ChaCha20-Poly1305 under a connection write key. A sealed
    /// packet is the message's sequence number (8 bytes, little-endian; with 4 zero bytes after
    /// it, the nonce), then the ciphertext, then the 16-byte tag.
    /// </summary>
    public static class MBedCrypto
    {
        /// <summary>
        /// Bytes in a ChaCha20-Poly1305 key, the size of each connection write key.
        /// </summary>
        public const int CHACHA20POLY1305_KEYSIZE = 32;
        public const int CHACHA20POLY1305_TAGSIZE = 16;
        private const int SEQUENCE_SIZE = 8;
        private const int NONCE_SIZE = 12;

        public static byte[] Seal(byte[] key, ulong sequence, byte[] message)
        {
            byte[] packet = new byte[SEQUENCE_SIZE + message.Length + CHACHA20POLY1305_TAGSIZE];
            BinaryPrimitives.WriteUInt64LittleEndian(packet, sequence);
            using (var cipher = new ChaCha20Poly1305(key))
            {
                cipher.Encrypt(Nonce(packet), message,
                    new Span<byte>(packet, SEQUENCE_SIZE, message.Length),
                    new Span<byte>(packet, SEQUENCE_SIZE + message.Length, CHACHA20POLY1305_TAGSIZE));
            }
            return packet;
        }

        /// <summary>
        /// The message of a sealed packet, or null when the packet was not sealed under this key.
        /// </summary>
        public static byte[] Open(byte[] key, byte[] packet)
        {
            int length = packet.Length - SEQUENCE_SIZE - CHACHA20POLY1305_TAGSIZE;
            if (length < 0)
            {
                return null;
            }

            byte[] message = new byte[length];
            try
            {
                using (var cipher = new ChaCha20Poly1305(key))
                {
                    cipher.Decrypt(Nonce(packet),
                        new ReadOnlySpan<byte>(packet, SEQUENCE_SIZE, length),
                        new ReadOnlySpan<byte>(packet, SEQUENCE_SIZE + length, CHACHA20POLY1305_TAGSIZE),
                        message);
                }
            }
            catch (CryptographicException)
            {
                return null;
            }
            return message;
        }

        private static byte[] Nonce(byte[] packet)
        {
            byte[] nonce = new byte[NONCE_SIZE];
            Array.Copy(packet, nonce, SEQUENCE_SIZE);
            return nonce;
        }
    }
}
