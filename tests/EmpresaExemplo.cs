using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using APP.Database.XMLDatabase;

namespace APP.BraneTo.MonitorNFe.Tests
{
    /// <summary>Pasta temporária do programa com os arquivos de exemplo de empresa e configuração.</summary>
    static class EmpresaExemplo
    {
        public static string CriaPasta(string codEmpresa)
        {
            string pasta = Path.Combine(Path.GetTempPath(), "monitornfe-" + Guid.NewGuid().ToString("N"), "bin");
            Directory.CreateDirectory(pasta);
            string origem = AppDomain.CurrentDomain.BaseDirectory;
            File.Copy(Path.Combine(origem, "APPNF-e_emp.xml"), Path.Combine(pasta, "APPNF-e_emp" + codEmpresa + ".xml"));
            File.Copy(Path.Combine(origem, "APPNF-e_conf.xml"), Path.Combine(pasta, "APPNF-e_conf" + codEmpresa + ".xml"));
            Directory.CreateDirectory(Path.Combine(pasta, "Schema", "3.10"));
            File.Copy(Path.Combine(origem, "Schema", "3.10", "nfe.xsd"), Path.Combine(pasta, "Schema", "3.10", "nfe.xsd"));
            Empresa.AppDir = ConfiguracaoEmpresa.AppDir = pasta;
            Empresa.CodEmpresa = ConfiguracaoEmpresa.CodEmpresa = codEmpresa;
            return pasta;
        }

        /// <summary>Carrega a empresa e a configuração de exemplo, com um certificado de teste (CN=Empresa Exemplo, O=Teste, C=BR).</summary>
        public static string Carrega()
        {
            string pasta = CriaPasta("");
            new Empresa().CarregaDados();
            new ConfiguracaoEmpresa().CarregaDados();
            Empresa.X509Certificado = new X509Certificate2(Convert.FromBase64String(CertificadoTeste));
            return pasta;
        }

        private const string CertificadoTeste =
            "MIICSjCCAbOgAwIBAgIUa0b189COtbRqP637qM402mB2PsUwDQYJKoZIhvcNAQELBQAwNzELMAkGA1UEBhMCQlIxDjAMBgNVBAoMBVRlc3RlMRgwFgYDVQQDDA9FbXByZXNhIEV4ZW1wbG8wHhcNMjYxMjExMDE0NzUxWhcNMzYxMjA4MDE0NzUxWjA3MQswCQYDVQQGEwJCUjEOMAwGA1UECgwFVGVzdGUxGDAWBgNVBAMMD0VtcHJlc2EgRXhlbXBsbzCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEAlRjuOfbICjSeoYekJqb+dVokquiWk299yqBCsfQ7eChvNRCIOrdIjo7qbRbgx0SW7tgBKiwdNVJs1MB2YEugDEgSGlCRmE0sV0hnwrbKIXZlJfnPzpLbC62bw541YJo7filmK0BqYH8Q6VM7zhEHYMzFUXUcoAJIyrz3ReIFkisCAwEAAaNTMFEwHQYDVR0OBBYEFC9JSJziA3oIX2SJ5KN83t6/fNdMMB8GA1UdIwQYMBaAFC9JSJziA3oIX2SJ5KN83t6/fNdMMA8GA1UdEwEB/wQFMAMBAf8wDQYJKoZIhvcNAQELBQADgYEAezexY59FCRrEvAB1m5L1V575hrpvYrwVL6kzHfJ1hK+WqYGenkrtNGDOWFsOaQO2Zq4pIqly1Bt/CDQ7JLgm05YNDVucFBJGAz/apDFSKpAdbw57MsWF03X+abDh8gFq6C1V0oD6U5E2QDNNAATxWtt9/bhTN6srO0iLyCMWiTg=";
    }
}
