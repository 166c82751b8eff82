using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ChatApp.Utils
{
    /// <summary>
    /// Hashing and the symmetric ciphers the client and its web service share: DES for the local
    /// credential cache, Triple DES for values sent to the web service.
    /// </summary>
    public static class Cryptography
    {
        private static readonly byte[] DesKey = Encoding.ASCII.GetBytes("TdVl2010");
        private static readonly byte[] DesIV = Encoding.ASCII.GetBytes("RlvRl.IM");
        private const string TripleDesKey = "TordaVel.MembersSearch";

        /// <summary>
        /// MD5 of the UTF-8 text as upper-case hex.
        /// </summary>
        public static string MD5(string text)
        {
            using (MD5 md5 = System.Security.Cryptography.MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
        }

        public static string EncryptDES(string text)
        {
            using (DES des = DES.Create())
                return Transform(des.CreateEncryptor(DesKey, DesIV), text);
        }

        public static string DecryptDES(string text)
        {
            using (DES des = DES.Create())
                return Untransform(des.CreateDecryptor(DesKey, DesIV), text);
        }

        public static string Encrypt3DESString(string text)
        {
            using (TripleDES des = Create3DES())
                return Transform(des.CreateEncryptor(), text);
        }

        public static string Decrypt3DESString(string text)
        {
            using (TripleDES des = Create3DES())
                return Untransform(des.CreateDecryptor(), text);
        }

        private static TripleDES Create3DES()
        {
            TripleDES des = TripleDES.Create();
            using (MD5 md5 = System.Security.Cryptography.MD5.Create())
                des.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(TripleDesKey));
            des.Mode = CipherMode.ECB;
            des.Padding = PaddingMode.PKCS7;
            return des;
        }

        private static string Transform(ICryptoTransform transform, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(transform.TransformFinalBlock(data, 0, data.Length));
        }

        private static string Untransform(ICryptoTransform transform, string text)
        {
            byte[] data = Convert.FromBase64String(text);
            return Encoding.UTF8.GetString(transform.TransformFinalBlock(data, 0, data.Length));
        }
    }
}
