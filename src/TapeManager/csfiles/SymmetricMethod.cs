/*
 * Encrypts and decrypts strings with AES, using a key and IV derived by PBKDF2 from a fixed
 * passphrase and salt over 1000 iterations. Every instance therefore gets the same key and IV, so
 * text encrypted by one instance decrypts with any other. Output is the Base64 of the ciphertext
 * of the UTF-8 bytes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TapeManager.csfiles
{
    //对称加密：CheckUser.CheckAuthen 用它解开 web.config 中的授权设置
    public class SymmetricMethod
    {
        private readonly SymmetricAlgorithm mobjCryptoService = Aes.Create();
        private const string Key = "TapeManage.Authen";

        public SymmetricMethod()
        {
            Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(Key, Encoding.ASCII.GetBytes("TapeManager"), 1000);
            // The key and the IV come from consecutive output of one derivation. Swapping these
            // two calls, or changing the length of either, changes both values, and text that was
            // already encrypted can then no longer be decrypted.
            mobjCryptoService.Key = derive.GetBytes(32);
            mobjCryptoService.IV = derive.GetBytes(16);
        }

        public string Encrypto(string Source)
        {
            byte[] bytIn = Encoding.UTF8.GetBytes(Source);
            using (ICryptoTransform encrypto = mobjCryptoService.CreateEncryptor())
                return Convert.ToBase64String(encrypto.TransformFinalBlock(bytIn, 0, bytIn.Length));
        }

        public string Decrypto(string Source)
        {
            byte[] bytIn = Convert.FromBase64String(Source);
            using (ICryptoTransform decrypto = mobjCryptoService.CreateDecryptor())
                return Encoding.UTF8.GetString(decrypto.TransformFinalBlock(bytIn, 0, bytIn.Length));
        }
    }
}
