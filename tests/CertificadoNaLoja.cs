/*
 * Installs a test certificate and its RSA private key for the current user, makes it the
 * certificate in Empresa.X509Certificado, and undoes the installation on Dispose. The constructor
 * loads the embedded PFX and adds it to the "MY" store. It then imports the private key into a key
 * container named by HashTbs from the certificate bytes. Dispose removes the store entry, deletes
 * the stored key, and removes the "MY" folder only if the constructor found it missing and it is
 * now empty.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using APP.Database.XMLDatabase;

namespace APP.BraneTo.MonitorNFe.Tests
{
    /// <summary>
    /// Certificado de teste com chave no repositório CurrentUser "MY", onde a assinatura (AssinaXML) o procura pelo
    /// assunto. O Mono guarda a chave à parte, num contêiner com o nome do hash (SHA-256) do tbsCertificate.
    /// Ao fim tira o certificado e a chave, e a pasta "MY" se foi ele que a criou e ela ficou vazia.
    /// </summary>
    sealed class CertificadoNaLoja : IDisposable
    {
        private readonly X509Certificate2 certificado;
        private readonly RSACryptoServiceProvider chave;
        /// <summary>
        /// Lists the folders that did not exist before this instance; only these may be deleted in
        /// Dispose, so a store folder that already existed is left alone.
        /// </summary>
        private readonly string[] pastasNovas;

        public CertificadoNaLoja()
        {
            string mono = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono");
            // This check runs before loja.Add because adding to the store can create the folder,
            // and checking afterwards would always find the folder present.
            pastasNovas = new[] { Path.Combine(mono, "certs", "MY") }.Where(p => !Directory.Exists(p)).ToArray();
            // Exportable is what allows ExportParameters(true) on the private key below.
            certificado = new X509Certificate2(Convert.FromBase64String(Pfx), "teste", X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            using (X509Store loja = new X509Store("MY", StoreLocation.CurrentUser))
            {
                loja.Open(OpenFlags.ReadWrite);
                loja.Add(certificado);
            }
            // The container name is the SHA-256 of the tbsCertificate in hex.
            chave = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = HashTbs(certificado.RawData) });
            //No Mono a chave se grava ao ligar PersistKeyInCsp: primeiro a importa, senão fica gravada uma chave nova
            chave.ImportParameters(((RSA)certificado.PrivateKey).ExportParameters(true));
            chave.PersistKeyInCsp = true;
            // This replaces whatever certificate an earlier test left in this static, so the code
            // reading it gets this one, which carries a private key.
            Empresa.X509Certificado = certificado;
        }

        /// <summary>O assunto do certificado, como vai no campo Certificado do cadastro da empresa.</summary>
        public string Assunto { get { return certificado.Subject; } }

        private static string HashTbs(byte[] der)
        {
            // der[0] is the outer SEQUENCE tag, so der[1] is its first length byte. In short form
            // the tbsCertificate tag sits at offset 2; in long form it follows 0x80|n and n more
            // bytes, so der[1] = 0x82 gives i = 1 + 1 + 2 = 4.
            int i = 1 + ((der[1] & 0x80) != 0 ? 1 + (der[1] & 0x7f) : 1);
            int j = i + 1, tamanho = der[j] & 0x7f;
            // In long form the low 7 bits count the big-endian length bytes that follow, and j
            // ends on the last of them: 0x82 0x01 0xF0 gives tamanho 496 and j two bytes further
            // on.
            if ((der[j] & 0x80) != 0)
            {
                int n = tamanho; tamanho = 0;
                for (int k = 1; k <= n; k++) tamanho = (tamanho << 8) | der[j + k];
                j += n;
            }
            // The copy covers the tag, the length bytes and the content: with i = 4, j = 7 and
            // tamanho = 496 it is 7 + 1 + 496 - 4 = 500 bytes.
            byte[] tbs = new byte[j + 1 + tamanho - i];
            Array.Copy(der, i, tbs, 0, tbs.Length);
            // BitConverter writes uppercase hex pairs joined by "-", so removing the dashes leaves
            // 64 characters.
            using (SHA256 sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(tbs)).Replace("-", "");
        }

        public void Dispose()
        {
            using (X509Store loja = new X509Store("MY", StoreLocation.CurrentUser))
            {
                loja.Open(OpenFlags.ReadWrite);
                loja.Remove(certificado);
            }
            // Turning persistence off before Clear makes Clear delete the key container instead of
            // leaving the key stored.
            chave.PersistKeyInCsp = false;
            chave.Clear();
            foreach (string pasta in pastasNovas)
                if (Directory.Exists(pasta) && !Directory.EnumerateFileSystemEntries(pasta).Any())
                    Directory.Delete(pasta);
        }

        // CN=Teste NFSe Membros, O=Teste, C=BR, com chave RSA, senha "teste" (openssl, PBE-SHA1-3DES).
        private const string Pfx =
        "MIIGSQIBAzCCBg8GCSqGSIb3DQEHAaCCBgAEggX8MIIF+DCCAvcGCSqGSIb3DQEHBqCCAugwggLkAgEAMIIC3QYJKoZIhvcNAQcBMBwGCiqGSIb3DQEMAQMw" +
        "DgQI84I4hYgDtiwCAggAgIICsDj3ep0sfiYPn9jn46cvdRNdOgrxZ8DKNpu5RlZBRTI//96M0v2gI0yHrAkDyeNLj6VhVVRlpCjnRN9kT3Z2zrdH4Nga5Nq3" +
        "SXHPqsNKsRiW3G0lhVuqIGozxAXqGrDEk1TBCmd5yWglfLF51CBZDAQBD6pEXDjFwbvLRwtCBZIYtN8w7/59VkYC/NX6y9F6c+WbxAm8iOkE1F7lecOo4cjo" +
        "1WOsZeawTiZzNAlDRyyRLMmAII0mRBoUyY29/1YTl+VAhBJionpQdHpRp5C5HHlREv78XpQZNA4r1OBd3uUxnnKWhaz4J+HI4tsbjz2xOrEAHprkYcjFBp0w" +
        "q0wi6xlmK6TNmHFiiACpt2GplOhSwUYJ8lhscxg7+vadTAvEYA4Ubh//bFXuL2H1y/5zcrsaT6NrVNvH+5/GASTnqmagoHq62Tg6pkYEEPllP0Vqb0iVvhAO" +
        "mkKmeWYJhOlNijXJhEuYcrgEt2d8hRQx5iefz5nnudC6Sa0vP6KY7KhpcxeUEdaZcvsy+WCY4FP/Z5tAT6gVy9z+MXkBb1VNbGChbjtO250RM95qOock2OC+" +
        "kw1p7YhbNM8g1KRMdbC3BPEpeoblVa+ULnMJLME2xdz/hIZCr2KElyNW4juNA3MGUy+E5fy83mkF1DApYICm32aU8VzxUuwYGbAWJ/RWrlIpdkXhMSRuL1pk" +
        "06wYh2lrB8gA3TIpyh03lcgQMCi0wX4Af0fURquXF/DkTG1gh0C1haHPg25aO+rO5Dgzy6Tjgbg/2n0u8YdaQBuOZ7gMsXZEdiwEZc1QndXsoReAPbYPJBof" +
        "WtWNv10aMfETSXos8PdieYOokZ9nkFin3ZCKWZNbawvl0bGA35G/3UmAPK/ZGes85eM7WP3MOPWzL8EJ2zvD9KGtzzbIVULLMi1vHWwwggL5BgkqhkiG9w0B" +
        "BwGgggLqBIIC5jCCAuIwggLeBgsqhkiG9w0BDAoBAqCCAqYwggKiMBwGCiqGSIb3DQEMAQMwDgQIn1Lb8CLy+lUCAggABIICgE+Tcxdis07MGUgdlfCzQUKc" +
        "4JfLuZ2MkVBITrBmJw865sG+ddQIOnju8xiqabXL5H4yc/JyyDg51BJwZuEUMpURxDs1gpCc29q/Q1gU/XMuqmRzf7/cZvysuaLw+R9IEG/PaUdAXxsj0FpO" +
        "zrOUatwFEFJULgKXw7NFLNyEGkArukGGWyFvmUGOaWq5xwrnWEPeSKzAIRBHYS4K+YJ2OjhYQVn4/aSivXOp32IcEf8qvju1N/+ej6FYNDMpSZejwLVR2Yc7" +
        "VO5p/fDi5CZMmhIU2H5y0Nwi1Pz1E5gX+kZ2Kmo2+7hc/jsQKDpJhB8CYdM21V/79qcHNVOnJq7mkur1il2c41IXwcaTHq8xAt1PTJLNCC8yDgwO8ob5H0kf" +
        "z9YA1cGaAlSWFeMBbWpAiMoRPckHh561L5IBdt51ir+goNrFcqOBrFMhkRJUIi2cSvLL4DbFMGHxM92Nk4H4buUDldaHFIqo1bgpIbh+oQbNPhje6ZUVnguf" +
        "0+Dr4qoOZq3kRz34iMiagsJlYSR0OgoPAKyQdPsHZFxtZ0eHY/09fMN5tz7Al7OTvkADkH6TAIP3eXLLjwVALHfnw54FMX9qwWwfnR8yCfpvebIM//ckl0P7" +
        "owTmLnY5pjHUkB5Fwkv7/WFaOQvchrVVQSmx5871gR9KLneo1KT7JL7An9kfZNpQLJQYkhPR0v4YXUDEwwoMGXmWFJNZEiQHEiEhzaRbN7v7KoddUK/S5+ug" +
        "lM8XeisxNt3CfZBu9WFFW7Q9ojLwzKF8bydxep/VgQcEFoThZOCueA1nNo1OLYElHe8n8Vcentxs/FAVbSErY7g3O8scmmy8OYp+F43S77eBMYAxJTAjBgkq" +
        "hkiG9w0BCRUxFgQUv3xvUl6LBTAQDItV9lgjBM8L3/UwMTAhMAkGBSsOAwIaBQAEFIWX9cWqPL2JXnxO/ZHFYcH8D6I7BAi28FdiM99QcQICCAA=";
    }
}
