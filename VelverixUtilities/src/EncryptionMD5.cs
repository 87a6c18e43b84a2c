/*
 * Signs text or bytes with HMAC-MD5 and checks a signature by recomputing it. The string overloads
 * turn text into raw UTF-16 bytes and carry the signature as Base64, so the signer and the
 * verifier must both use this conversion.
 */
using System;
using System.Security.Cryptography;

namespace Velverix.Utilities
{
    public class EncryptionMD5
    {
        public static string Sign(string key, string data)
		{
			return Convert.ToBase64String(Sign(GetBytes(key), GetBytes(data)));
		}

        public static byte[] Sign(byte[] key, byte[] data)
        {
            byte[] bSignResult = null;
            using(var  hmacmd5 = new HMACMD5(key))
            {
                bSignResult = hmacmd5.ComputeHash(data);
            }
            return bSignResult;
        }

        public static bool Verify(string key, string srcData, string md5Data)
        {
            byte[] md5Bytes;
            // Malformed Base64 gives false instead of an exception.
            try { md5Bytes = Convert.FromBase64String(md5Data); }
            catch(FormatException) { return false; }
            return Verify(GetBytes(key), GetBytes(srcData), md5Bytes);
        }

        public static bool Verify(byte[] key, byte[] srcData, byte[] md5Data)
        {
            var bSignResult = Sign(key, srcData);

            // A signature of the wrong length fails at once. Otherwise every byte must match.
            if(bSignResult.Length != md5Data.Length)
            {
                return false;
            }

            for(int i = 0; i < bSignResult.Length; ++i)
            {
                if(bSignResult[i] != md5Data[i])
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Copies chars directly at two bytes each, so "ab" gives 4 bytes rather than the 2 bytes
        /// UTF-8 would give.
        /// </summary>
        static byte[] GetBytes(string str)
        {
            var bytes = new byte[str.Length * 2];
            Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }
        static string GetString(byte[] bytes)
        {
            var chars = new char[bytes.Length / 2];
            Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
            return new string(chars);
        }
    }
}
