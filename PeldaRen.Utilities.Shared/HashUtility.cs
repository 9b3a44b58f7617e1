/*
 * Computes a SHA-512 digest of a stream, a byte array or a file and returns it as upper-case hex.
 * Each public overload passes a lambda to the private GenerateHash, which owns and disposes the
 * SHA512 instance and formats the result.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PeldaRen.Utilities.Shared
{
    public static class HashUtility
    {
        #region Methods

        public static string GenerateHash(Stream stream)
        {
            // Hashing reads from the stream's current position to its end. The caller's stream is
            // left open.
            return GenerateHash(sHA512 => sHA512.ComputeHash(stream));
        }

        public static string GenerateHash(byte[] bytes)
        {
            return GenerateHash(sHA512 => sHA512.ComputeHash(bytes));
        }

        private static string GenerateHash(Func<SHA512, byte[]> hashMethod)
        {
            using (SHA512 sHA512 = new SHA512Managed())
            {
                byte[] hash = hashMethod.Invoke(sHA512);

                // The 64-byte digest becomes 2 hex digits per byte, so 128 characters fill this
                // capacity exactly.
                StringBuilder hexBuilder = new StringBuilder(128);
                foreach (var b in hash)
                {
                    // "X2" pads and upper-cases each byte, so 10 becomes "0A" and not "a".
                    hexBuilder.Append(b.ToString("X2"));
                }

                return hexBuilder.ToString();
            }
        }

        public static string GenerateHash(string path)
        {
            // FileMode.Open throws if the file is absent; the stream is disposed after hashing. It is
            // opened for reading only, shared with other readers.
            using (FileStream stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return GenerateHash(stream);
            }
        }

        #endregion
    }
}
