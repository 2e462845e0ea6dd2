/*
 * Returns the SHA-1 of the text's Encoding.Default bytes as 40 lowercase hex characters without
 * dashes.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace APP.Framework.XMLLibrary
{
    public class GerarHashSHA
    {
        public static string GerarSHA1(string Senha)
        {

           
            Senha = BitConverter.ToString(new SHA1CryptoServiceProvider().ComputeHash(Encoding.Default.GetBytes(Senha.ToString()))).Replace("-", string.Empty).ToLower();
            

            return Senha.ToLower();
        }

    }
}
