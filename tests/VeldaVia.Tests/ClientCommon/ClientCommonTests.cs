using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using VeldaVia.Client.Common;
using Xunit;

namespace VeldaVia.Tests.ClientCommon
{
    public class ClientCommonTests
    {
        // ClientCommon checks its caller in its static constructor; no host of ours passes, so every
        // request, login and download stops there.
        [Fact]
        public void ClientCommon_StopsAtTheGuard()
        {
            var error = Assert.Throws<TypeInitializationException>(() => VeldaVia.Client.Common.ClientCommon.IsEmail("user@example.com"));
            Assert.Contains("ValideAssembly", error.InnerException.StackTrace);
        }

        // Login sends, and AutoLogin stores, the password as the MD5 of its UTF-16 bytes read back as
        // UTF-16 text.
        [Fact]
        public void PasswordHash_IsTheMd5OfTheUtf16Password()
        {
            Assert.Equal("\u0bce\u15fd\u9b05\ud668\u8876\u4d88\u3d7a\u8c3e", Pellatix_MD5.HashEncrypt("123456"));
        }

        // Login sends the machine code encrypted with the service's public key: UTF-32 text in OAEP
        // chunks, each block reversed and Base64-encoded, blocks joined without separators.
        [Fact]
        public void EncryptString_BlocksDecryptWithThePrivateKey()
        {
            using (var rsa = new RSACryptoServiceProvider(512))
            {
                string machineCode = "BFEBFBFF000906EA7A3C1F92";
                string encrypted = new Pellatix_RSA().EncryptString(machineCode, 512, rsa.ToXmlString(false));

                var plain = new List<byte>();
                for (int i = 0; i < encrypted.Length; i += 88)
                {
                    byte[] block = Convert.FromBase64String(encrypted.Substring(i, 88));
                    Array.Reverse(block);
                    plain.AddRange(rsa.Decrypt(block, true));
                }
                Assert.True(encrypted.Length > 88);
                Assert.Equal(machineCode, Encoding.UTF32.GetString(plain.ToArray()));
            }
        }
    }
}
