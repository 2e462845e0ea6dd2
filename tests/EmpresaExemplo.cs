/*
 * Sets up the shared program state for the tests. CriaPasta copies the sample files into a new
 * temporary folder and points the static AppDir and CodEmpresa of Empresa and ConfiguracaoEmpresa
 * at it. Carrega then loads the company and all parts of the configuration and sets a test
 * certificate. Chave and NFe build a matching access key and an unsigned note for the sample
 * company, both dated today.
 */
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
            // A new GUID on each call keeps each test's files apart from every other test's.
            string pasta = Path.Combine(Path.GetTempPath(), "monitornfe-" + Guid.NewGuid().ToString("N"), "bin");
            Directory.CreateDirectory(pasta);
            string origem = AppDomain.CurrentDomain.BaseDirectory;
            // The samples come from the test output folder and get the company code before ".xml";
            // for example, code "5" gives APPNF-e_conf5.xml.
            File.Copy(Path.Combine(origem, "APPNF-e_emp.xml"), Path.Combine(pasta, "APPNF-e_emp" + codEmpresa + ".xml"));
            File.Copy(Path.Combine(origem, "APPNF-e_conf.xml"), Path.Combine(pasta, "APPNF-e_conf" + codEmpresa + ".xml"));
            File.Copy(Path.Combine(origem, "APPNF-e_FusoHorario.xml"), Path.Combine(pasta, "APPNF-e_FusoHorario" + codEmpresa + ".xml"));
            Directory.CreateDirectory(Path.Combine(pasta, "Schema", "3.10"));
            File.Copy(Path.Combine(origem, "Schema", "3.10", "nfe.xsd"), Path.Combine(pasta, "Schema", "3.10", "nfe.xsd"));
            // Both classes are set to the same folder and code; any other static values from
            // earlier tests stay until the next load replaces them.
            Empresa.AppDir = ConfiguracaoEmpresa.AppDir = pasta;
            Empresa.CodEmpresa = ConfiguracaoEmpresa.CodEmpresa = codEmpresa;
            return pasta;
        }

        /// <summary>Carrega, como a janela principal, a empresa e a configuração de exemplo, com um certificado de teste (CN=Empresa Exemplo, O=Teste, C=BR).</summary>
        public static string Carrega()
        {
            // The loading order is company, then configuration, lot id, manifest sync date, NSU
            // and time zone.
            string pasta = CriaPasta("");
            new Empresa().CarregaDados();
            ConfiguracaoEmpresa configuracao = new ConfiguracaoEmpresa();
            configuracao.CarregaDados();
            configuracao.CarregaDadosIdLote();
            configuracao.CarregaDadosDataSincManif();
            configuracao.CarregaDadosNSUManif();
            configuracao.CarregaDadosFuso();
            // This certificate is built from the certificate bytes alone, without a password.
            Empresa.X509Certificado = new X509Certificate2(Convert.FromBase64String(CertificadoTeste));
            return pasta;
        }

        /// <summary>Chave de acesso (44 dígitos, com o dígito verificador módulo 11) da NF-e de número nNF da empresa de exemplo.</summary>
        public static string Chave(int nNF, string modelo = "55")
        {
            // These are 43 digits: state 35, year and month, CNPJ, model, series 001, nNF padded
            // to 9 digits (303 becomes 000000303), then the 1 and 12345678 that NFe uses as tpEmis
            // and cNF.
            string chave = "35" + DateTime.Today.ToString("yyMM") + "11222333000181" + modelo + "001" + nNF.ToString("D9") + "1" + "12345678";
            int soma = 0;
            // The weights run from 2 to 9 starting at the rightmost digit, then restart at 2.
            for (int i = chave.Length - 1, peso = 2; i >= 0; i--, peso = peso == 9 ? 2 : peso + 1)
                soma += (chave[i] - '0') * peso;
            // A remainder of 0 or 1 gives 11 or 10, which both become digit 0; a remainder of 4
            // gives 7.
            int dv = 11 - soma % 11;
            return chave + (dv >= 10 ? 0 : dv);
        }

        /// <summary>NF-e 3.10 sem assinatura da empresa de exemplo, com os grupos na ordem do leiaute (o tpAmb é o 16º filho de ide).</summary>
        public static string NFe(int nNF, string destinatario = "99888777000166", string modelo = "55")
        {
            // The key and the note share nNF and model, so cDV is the key's last digit.
            string chave = Chave(nNF, modelo);
            return "<NFe xmlns=\"http://www.portalfiscal.inf.br/nfe\"><infNFe versao=\"3.10\" Id=\"NFe" + chave + "\"><ide>" +
                   "<cUF>35</cUF><cNF>12345678</cNF><natOp>VENDA</natOp><indPag>0</indPag><mod>" + modelo + "</mod><serie>1</serie>" +
                   "<nNF>" + nNF + "</nNF><dhEmi>" + DateTime.Today.ToString("yyyy-MM-dd") + "T10:00:00-03:00</dhEmi>" +
                   "<dhSaiEnt>" + DateTime.Today.ToString("yyyy-MM-dd") + "T10:00:00-03:00</dhSaiEnt><tpNF>1</tpNF><idDest>1</idDest>" +
                   "<cMunFG>3550308</cMunFG><tpImp>1</tpImp><tpEmis>1</tpEmis><cDV>" + chave.Substring(43) + "</cDV><tpAmb>2</tpAmb>" +
                   "<finNFe>1</finNFe><indFinal>0</indFinal><indPres>1</indPres><procEmi>0</procEmi><verProc>1.0</verProc></ide>" +
                   "<emit><CNPJ>11222333000181</CNPJ><xNome>Empresa Exemplo Ltda</xNome></emit>" +
                   "<dest><CNPJ>" + destinatario + "</CNPJ><xNome>Cliente Exemplo</xNome></dest>" +
                   "<det nItem=\"1\"><prod><cProd>1</cProd><xProd>Produto</xProd><qCom>1.0000</qCom><vProd>10.00</vProd></prod></det>" +
                   "<total><ICMSTot><vNF>10.00</vNF></ICMSTot></total></infNFe></NFe>";
        }

        private const string CertificadoTeste =
            "MIICSjCCAbOgAwIBAgIUa0b189COtbRqP637qM402mB2PsUwDQYJKoZIhvcNAQELBQAwNzELMAkGA1UEBhMCQlIxDjAMBgNVBAoMBVRlc3RlMRgwFgYDVQQDDA9FbXByZXNhIEV4ZW1wbG8wHhcNMjYxMjExMDE0NzUxWhcNMzYxMjA4MDE0NzUxWjA3MQswCQYDVQQGEwJCUjEOMAwGA1UECgwFVGVzdGUxGDAWBgNVBAMMD0VtcHJlc2EgRXhlbXBsbzCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEAlRjuOfbICjSeoYekJqb+dVokquiWk299yqBCsfQ7eChvNRCIOrdIjo7qbRbgx0SW7tgBKiwdNVJs1MB2YEugDEgSGlCRmE0sV0hnwrbKIXZlJfnPzpLbC62bw541YJo7filmK0BqYH8Q6VM7zhEHYMzFUXUcoAJIyrz3ReIFkisCAwEAAaNTMFEwHQYDVR0OBBYEFC9JSJziA3oIX2SJ5KN83t6/fNdMMB8GA1UdIwQYMBaAFC9JSJziA3oIX2SJ5KN83t6/fNdMMA8GA1UdEwEB/wQFMAMBAf8wDQYJKoZIhvcNAQELBQADgYEAezexY59FCRrEvAB1m5L1V575hrpvYrwVL6kzHfJ1hK+WqYGenkrtNGDOWFsOaQO2Zq4pIqly1Bt/CDQ7JLgm05YNDVucFBJGAz/apDFSKpAdbw57MsWF03X+abDh8gFq6C1V0oD6U5E2QDNNAATxWtt9/bhTN6srO0iLyCMWiTg=";
    }
}
