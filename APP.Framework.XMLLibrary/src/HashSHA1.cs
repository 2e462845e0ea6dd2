/*
 * Returns the SHA-1 of the text's Encoding.Default bytes as Base64, which is 28 characters for the
 * 20-byte digest.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace APP.Framework.XMLLibrary
{
    public class HashSHA1
    {
        public static string GeraHashSHA1(string Senha)
        {
            SHA1Managed shaM = new SHA1Managed();
            shaM.ComputeHash(Encoding.Default.GetBytes(Senha));

            Senha = Convert.ToBase64String(shaM.Hash);

            return Senha;
        }
    }
}
