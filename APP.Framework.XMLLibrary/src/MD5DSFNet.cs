/*
 * Computes SHA-1 over the text's ASCII bytes and returns 40 lowercase hex characters; non-ASCII
 * characters become '?' before hashing.
 */
using System.Security.Cryptography;
using System.Text;

namespace APP.Framework.XMLLibrary
{
    public class MD5DSFNet
    {
        public static string setTexto(string Senha)
        {
            SHA1CryptoServiceProvider hash = new SHA1CryptoServiceProvider();
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(Senha);
            byte[] hashvalue = hash.ComputeHash(bytes);

            StringBuilder sBuilder = new StringBuilder();
            for (int i = 0; i < hashvalue.Length; i++)
            {
                sBuilder.Append(hashvalue[i].ToString("x2"));
            }
            return sBuilder.ToString();
        }
    }
}
