/*
 * Encrypts and decrypts strings with a 256-bit Rijndael key and an IV that are stored in an
 * EncryptionData asset loaded from Resources. CreateEncryptionData generates a new key and IV and
 * hides each one among random filler bytes, at positions fixed by GetPattern. The lengths of the
 * key and IV are hidden the same way, written as three-digit UTF-16 text. Encrypt and Decrypt load
 * and cache the asset, recover the lengths first and then the key and IV, and pass them to private
 * overloads that build the cipher through GetCipher. The asset must exist under Resources at
 * Encryption/Key before either method is called.
 */
using System;
using System.IO;
using System.Text;

using UnityEngine;

using System.Security.Cryptography;

namespace Velverix.Utilities
{
    public class Encryption
    {
        /// <summary>
        /// These join to the Resources.Load path "Encryption/Key", which is relative to a Resources
        /// folder and has no extension.
        /// </summary>
        private static string DataFolder= "Encryption/";
        private static string DataName  = "Key";

        /// <summary>
        /// This is the project path of the same asset that GetEncryptionData loads.
        /// </summary>
        public static string DataPath     = "Assets/Resources/" + DataFolder;
        public static string DataFileName = DataName + ".asset";
        private static string Algorithm = "Rijndael";

        /// <summary>
        /// Stays null until a load succeeds, so a missing asset is looked up again on every call.
        /// </summary>
        private static EncryptionData s_encryptionData = null;

        public static string Encrypt(string dataToEncrypt)
        {
            EncryptionData encryptionData = GetEncryptionData();
            if(encryptionData == null) { throw new UnityException("(Velverix) No encryption data exists. Open the Encryption Manager to generate one..."); }
            var key    = new byte[32];
            var iv     = new byte[16];
            var ksize  = 0;
            var vsize  = 0;
            // The lengths must be recovered before the key and IV, because UnscrambleData needs
            // the length to rebuild the matching pattern. The #n in each message identifies which
            // step failed.
            if(!UnscrambleDataSize(encryptionData.netSize,  out ksize)) { throw new UnityException("(Velverix) Failed to encrypt (#1)..."); }
            if(!UnscrambleDataSize(encryptionData.fallSize, out vsize)) { throw new UnityException("(Velverix) Failed to encrypt (#2)..."); }
            if(!UnscrambleData(encryptionData.net,  ksize, out key)) { throw new UnityException("(Velverix) Failed to encrypt (#3)..."); }
            if(!UnscrambleData(encryptionData.fall, vsize, out iv))  { throw new UnityException("(Velverix) Failed to encrypt (#4)..."); }
            var encryptedData = "";
            if(!Encrypt(dataToEncrypt, key, iv, out encryptedData)) { throw new UnityException("(Velverix) Failed to encrypt (#5)..."); }
            return encryptedData;
        }
        static bool Encrypt(string data, byte[] key, byte[] iv, out string encryptedData)
        {
            var symmetricAlgorithm = GetCipher(key, iv);
            var memoryStream       = new MemoryStream();
            // The StreamWriter encodes text into the CryptoStream, which writes encrypted bytes
            // into the MemoryStream.
            var cryptoStream       = new CryptoStream(memoryStream,
                symmetricAlgorithm.CreateEncryptor(key, iv),
                CryptoStreamMode.Write
            );

            var streamWriter = new StreamWriter(cryptoStream);
            streamWriter.Write(data);
            // Flush must come before FlushFinalBlock, or characters still buffered in the writer
            // are left out. FlushFinalBlock then zero-pads the last block and writes it.
            streamWriter.Flush();
            cryptoStream.FlushFinalBlock();
            encryptedData = Convert.ToBase64String(memoryStream.ToArray());
            memoryStream.Close();
            return true;
        }
        public static string Decrypt(string encryptedData)
        {
            EncryptionData encryptionData = GetEncryptionData();
            if(encryptionData == null) { throw new UnityException("(Velverix) No encryption data exists. Open the Encryption Manager to generate one..."); }
            var key    = new byte[32];
            var iv     = new byte[16];
            var ksize  = 0;
            var vsize  = 0;
            if(!UnscrambleDataSize(encryptionData.netSize,  out ksize)) { throw new UnityException("(Velverix) Failed to decrypt (#1)..."); }
            if(!UnscrambleDataSize(encryptionData.fallSize, out vsize)) { throw new UnityException("(Velverix) Failed to decrypt (#2)..."); }
            if(!UnscrambleData(encryptionData.net,  ksize, out key)) { throw new UnityException("(Velverix) Failed to decrypt (#3)..."); }
            if(!UnscrambleData(encryptionData.fall, vsize, out iv))  { throw new UnityException("(Velverix) Failed to decrypt (#4)..."); }
            var decryptedData = "";
            if(!Decrypt(encryptedData, key, iv, out decryptedData)) { throw new UnityException("(Velverix) Failed to decrypt (#5)..."); }
            return decryptedData;
        }
        static bool Decrypt(string data, byte[] key, byte[] iv, out string decryptedData)
        {
            var symmetricAlgorithm = GetCipher(key, iv);
              var dataByteArray      = Convert.FromBase64String(data);
              var decryptor          = symmetricAlgorithm.CreateDecryptor();
              var plaintext          = decryptor.TransformFinalBlock(dataByteArray, 0, dataByteArray.Length);
              var plaintextLength    = plaintext.Length;
              // Zero padding leaves trailing zero bytes, so this loop cuts the array after the
              // last nonzero byte. For "hi", the 16-byte block holds 2 text bytes and 14 zeros and
              // is cut to 2 bytes. Trailing NUL characters in the original text are dropped too,
              // and an all-zero result is left as it is.
              for(var i = plaintextLength - 1; i >= 0; --i)
              {
                  if(plaintext[i] != 0)
                  {
                      if(i < plaintextLength)
                      {
                          Array.Resize(ref plaintext, i + 1);
                      }
                      break;
                  }
              }
              decryptedData = Encoding.UTF8.GetString(plaintext);
              return true;
        }

        // EXPORT //
        public static EncryptionData CreateEncryptionData()
        {
            // With no arguments, GetCipher generates a random 32-byte key and a 16-byte IV.
            var symmetricAlgorithm = GetCipher();
            var encryption = ScriptableObject.CreateInstance<EncryptionData>();
            encryption.net  = ScrambleData(symmetricAlgorithm.Key);
            // A length of 32 becomes the text "032" and then 6 bytes, the fixed width that
            // UnscrambleDataSize reads back.
            encryption.netSize = ScrambleData(GetBytes(symmetricAlgorithm.Key.Length.ToString().PadLeft(3, '0')));
            encryption.fall = ScrambleData(symmetricAlgorithm.IV);
            encryption.fallSize = ScrambleData(GetBytes(symmetricAlgorithm.IV.Length.ToString().PadLeft(3, '0')));
            return encryption;
        }
        // UTIL //
        static EncryptionData GetEncryptionData()
        {
            if(s_encryptionData == null)
            { 
                s_encryptionData = Resources.Load<EncryptionData>(DataFolder + DataName);
            }
            return s_encryptionData;
        }
        /// <summary>
        /// The output has GetPattern's length, 7n + 40 for n key bytes. The key bytes sit in order
        /// at the true slots and random values 0 to 255 fill the rest, so each call gives different
        /// output for the same key.
        /// </summary>
        static byte[] ScrambleData(byte[] keyArray)
        {
            var bits       = GetPattern(keyArray.Length);
            var byteArray  = new byte[bits.Length];
            var dataIndex  = 0;
            for(var i = 0; i < byteArray.Length; ++i)
            {
                if(bits[i])
                {
                    byteArray[i] = keyArray[dataIndex];
                    ++dataIndex;
                }
                else
                {
                    byteArray[i] = Convert.ToByte(UnityEngine.Random.Range(0, 256));
                }
            }
            return byteArray;
        }
        /// <summary>
        /// Returns false when the length differs from the pattern for size, meaning the bytes were
        /// not scrambled for that length.
        /// </summary>
        static bool UnscrambleData(byte[] data, int size, out byte[] openData)
        {
            openData = new byte[size];
            var dataIndex  = 0;
            var bits       = GetPattern(size);
            // NOT encrypted data //
            if(bits.Length != data.Length) { return false; }
            for(var i = 0; i < bits.Length; ++i)
            {
                if(bits[i])
                {
                    openData[dataIndex] = data[i];
                    ++dataIndex;
                }
            }
            return true;
        }
        /// <summary>
        /// A recovered text that is not digits makes Convert.ToInt32 throw instead of returning
        /// false.
        /// </summary>
        static bool UnscrambleDataSize(byte[] sizeData, out int keyLength)
        {
            var bits   = GetPattern(6);
            var keyArr = new byte[6];
            var kindex = 0;
            if(bits.Length != sizeData.Length) { keyLength = -1; return false; } // NOT encrypted data //
            for(var i = 0; i < bits.Length; ++i)
            {
                if(bits[i])
                {
                    keyArr[kindex] = sizeData[i];
                    ++kindex;
                }
            }
            keyLength = Convert.ToInt32(GetString(keyArr));
            return true;
        }
        /// <summary>
        /// Marks exactly n true slots at the multiples of 7 from 14 to 7n+7, inside an array of
        /// 7n+40 entries. For n = 6 that is 82 entries with true slots at 14 through 49; for n = 32
        /// it is 264 entries with true slots at 14 through 231.
        /// </summary>
        static bool[] GetPattern(int keyLength)
        {
            var trueMinL = 11;
            var trueMaxL = keyLength * 7; // 8 - 1
            var count    = trueMinL + trueMaxL + 29;
            var bits     = new bool[count];
            for(var i = 0; i < count; ++i)
            {
                if(i > trueMinL && i < count - 29)
                {
                    bits[i] = (i % 7 == 0);
                }
                else
                {
                    bits[i] = false;
                }
            }
            return bits;
        }
        /// <summary>
        /// A supplied key must be a length Rijndael accepts and a supplied IV must be 16 bytes, or
        /// the assignment throws.
        /// </summary>
        static SymmetricAlgorithm GetCipher(byte[] key = null, byte[] iv = null)
        {
            var symmetricAlgorithm = SymmetricAlgorithm.Create(Algorithm);
            symmetricAlgorithm.KeySize   = 256;
            symmetricAlgorithm.BlockSize = 128;
            symmetricAlgorithm.Padding   = PaddingMode.Zeros;
            symmetricAlgorithm.Mode      = CipherMode.ECB;
            if(key == null)
            {
                symmetricAlgorithm.GenerateKey();
            }
            else
            {
                symmetricAlgorithm.Key = key;
            }
            if(iv == null)
            {
                symmetricAlgorithm.GenerateIV();
            }
            else
            {
                symmetricAlgorithm.IV = iv;
            }
            return symmetricAlgorithm;
        }
        
        /// <summary>
        /// Copies raw UTF-16 code units, two bytes per char in the machine's byte order, so "032"
        /// becomes 6 bytes.
        /// </summary>
        static byte[] GetBytes(string str)
        {
            var bytes = new byte[str.Length * 2];
            Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }
        /// <summary>
        /// An odd byte count makes BlockCopy throw, because the char buffer holds one byte fewer.
        /// </summary>
        static string GetString(byte[] bytes)
        {
            var chars = new char[bytes.Length / 2];
            Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
            return new string(chars);
        }
    }
}
