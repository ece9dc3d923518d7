using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using Newtonsoft.Json;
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

        // The region lists (provinces with their cities and districts) come as JSON, from the service
        // or the cache, and each level's boundary, which the boundary export writes, is its WKT.
        [Fact]
        public void RegionList_GivesEachLevelsBoundaryFromItsWkt()
        {
            string json = "[{\"Code\":\"110000\",\"Name\":\"北京市\",\"WKT\":\"POLYGON ((115 39, 118 39, 118 41, 115 41, 115 39))\","
                + "\"City\":[{\"Id\":1,\"Code\":\"110100\",\"Name\":\"市辖区\",\"WKT\":\"POLYGON ((116 39.5, 117 39.5, 117 40.5, 116 40.5, 116 39.5))\","
                + "\"Piecearea\":[{\"Id\":7,\"Code\":\"110105\",\"Name\":\"朝阳区\",\"WKT\":\"MULTIPOLYGON (((116.4 39.8, 116.6 39.8, 116.6 40, 116.4 40, 116.4 39.8)))\"}]}]}]";

            List<Province> provinces = JsonConvert.DeserializeObject<List<Province>>(json);

            var reader = new WKTReader();
            var point = new GeometryFactory().CreatePoint(new Coordinate(116.5, 39.9));
            Province province = provinces[0];
            City city = province.City[0];
            Piecearea piecearea = city.Piecearea[0];
            Assert.True(reader.Read(province.WKT).Contains(point));
            Assert.True(reader.Read(city.WKT).Contains(point));
            Assert.True(reader.Read(piecearea.WKT).Contains(point));
            Assert.Equal(new[] { "110000", "110100", "110105" }, new[] { province.Code, city.Code, piecearea.Code });
        }

        // The login dialog fills in, and AutoLogin sends, the email and password kept in the user's
        // settings; a null model leaves them as they are.
        [Fact]
        public void RememberedLogin_SurvivesAReloadOfTheSettings()
        {
            UserModel before = UserModel.Default;
            try
            {
                UserModel.Default = new UserModel { Email = "user@example.com", Password = "hash" };
                UserModel.Default = null;
                Settings.Default.Reload();

                Assert.Equal("user@example.com", UserModel.Default.Email);
                Assert.Equal("hash", UserModel.Default.Password);
            }
            finally
            {
                UserModel.Default = before;
            }
        }
    }
}
