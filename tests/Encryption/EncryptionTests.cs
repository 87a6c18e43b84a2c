/*
 * Round-trips a string through Encryption with a key asset served from Host's resources, and
 * checks that both calls throw UnityException when no key is there. It also checks that MD5
 * signatures verify only for the same key and data, in both string and byte forms. Host is reset
 * before and after so no key carries over between tests.
 */
using System.Text;
using UnityEngine;
using Velverix.Utilities;
using Xunit;

namespace Tests.Encryption
{
    public class EncryptionTests
    {
        [Fact]
        public void EncryptThenDecryptGivesTheStringBackWithAKeyServedFromResources()
        {
            Host.Reset();
            var key = Velverix.Utilities.Encryption.CreateEncryptionData();
            Host.AddResource("Encryption/Key", key);
            try
            {
                var secret = Velverix.Utilities.Encryption.Encrypt("exhibit key: äöü 42");
                Assert.Equal("exhibit key: äöü 42", Velverix.Utilities.Encryption.Decrypt(secret));
                // Different plaintext gives a different ciphertext.
                Assert.NotEqual(secret, Velverix.Utilities.Encryption.Encrypt("another string"));
            }
            finally
            {
                // The key is a Unity object, destroyed here before the host is reset.
                Object.DestroyImmediate(key);
                Host.Reset();
            }
        }

        [Fact]
        public void WithNoKeyAssetEncryptAndDecryptThrow()
        {
            Host.Reset();
            Assert.Throws<UnityException>(() => Velverix.Utilities.Encryption.Encrypt("text"));
            Assert.Throws<UnityException>(() => Velverix.Utilities.Encryption.Decrypt("dGV4dA=="));
        }

        [Fact]
        public void Md5VerifyHoldsOnlyForTheSignedDataAndKey()
        {
            var signature = EncryptionMD5.Sign("key", "data");
            Assert.True(EncryptionMD5.Verify("key", "data", signature));
            Assert.False(EncryptionMD5.Verify("key", "data!", signature));
            Assert.False(EncryptionMD5.Verify("other", "data", signature));
            // A malformed signature verifies as false instead of throwing.
            Assert.False(EncryptionMD5.Verify("key", "data", "not base64 *"));

            byte[] key = Encoding.UTF8.GetBytes("key"), data = Encoding.UTF8.GetBytes("data");
            var bytes = EncryptionMD5.Sign(key, data);
            Assert.True(EncryptionMD5.Verify(key, data, bytes));
            Assert.False(EncryptionMD5.Verify(key, Encoding.UTF8.GetBytes("dat"), bytes));
            Assert.False(EncryptionMD5.Verify(Encoding.UTF8.GetBytes("kez"), data, bytes));
        }
    }
}
