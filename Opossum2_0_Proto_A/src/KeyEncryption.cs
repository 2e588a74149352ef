using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Opossum2_0_Proto_A
{
    /// <summary>
    /// Checks a key against one derived from the email by Triple DES encrypting a fixed text.
    /// </summary>
    public static class KeyEncryption
    {
        public static bool CheckKey(string strEmail, string strKey)
        {
            // Exact, case-sensitive match; the generated key is lowercase hex.
            if (strKey == GenerateKey(strEmail))
            {
                return true;
            }
            return false;
        }

        private static string GenerateKey(string strEmail)
        {
            // The padding keeps the string at least 24 characters, so Remove(24) cannot throw on a
            // short or empty email; only the first 16 email characters reach the key.
            var strInput = "password" + strEmail + "000000000000000000000000";

            // uses as many bytes from the input as possible for an 24 byte key
            var  bytesKey= Encoding.ASCII.GetBytes(strInput.Remove(24));

            // 8-byte initialization vector
            var bytesIV = Encoding.ASCII.GetBytes("password");

            // data to encrypt
            var bytesInput = Encoding.ASCII.GetBytes("Test");

            // create triple DES object
            var tripleDES = TripleDES.Create();

            // set IV
            tripleDES.IV = bytesIV;

            // set key
            tripleDES.Key = bytesKey;

            // set block chaining mode
            tripleDES.Mode = System.Security.Cryptography.CipherMode.CBC;

            // set zero padding
            tripleDES.Padding = System.Security.Cryptography.PaddingMode.Zeros;

            // create encryptor based upon settings.
            var cryptoTransform = tripleDES.CreateEncryptor();

            // encrypt the data
            var bytesData = cryptoTransform.TransformFinalBlock(bytesInput, 0, bytesInput.Length);

            // clean up
            tripleDES.Dispose();

            // encode as hex string and return
            var strOutput = new StringBuilder(bytesData.Length * 2);
            // "Test" is zero-padded to one 8-byte block, so the key is always 16 hex digits.
            foreach (byte b in bytesData) strOutput.Append(b.ToString("x").PadLeft(2, '0'));
            return strOutput.ToString();
        }

    }
}
