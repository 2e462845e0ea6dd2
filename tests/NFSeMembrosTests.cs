using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;
using APP.Framework.XMLLibrary;
using Xunit;

namespace APP.BraneTo.MonitorNFe.Tests
{
    /// <summary>Membros de OperacoesNFSe escritos nas cidades Matão, Ourinhos, Guanhães, Paracatu e São Pedro (e os que lançam NotSupportedException).</summary>
    [Collection("Estado global")]
    public class NFSeMembrosTests
    {
        /// <summary>O objeto que as cidades chamam por reflexão (no programa, OperacoesNFe).</summary>
        public class ServicoNFSeTeste
        {
            public string XMLNFeDados { get; set; }
            public string XMLNFeRetorno { get; set; }
            public readonly List<string> Pendencias = new List<string>();
            public void XmlPendenciaEnvioNFSe(string finalArqEnvio, string finalArqRetorno) { Pendencias.Add("Envio " + finalArqEnvio); }
            public void XmlPendenciaInternetNFSe(string finalArqEnvio, string finalArqRetorno) { Pendencias.Add("Internet " + finalArqEnvio); }
            public void XmlPendenciaRetornoNFSe(string finalArqEnvio, string finalArqRetorno) { Pendencias.Add("Retorno " + finalArqEnvio); }
        }

        /// <summary>Prefeitura em 127.0.0.1:18765: responde a cada pedido SOAP com o corpo que a função calcula do pedido (null: falha SOAP).</summary>
        private sealed class Prefeitura : IDisposable
        {
            private readonly HttpListener escuta = new HttpListener();
            private readonly Func<XmlDocument, string> responde;
            public readonly List<string> Caminhos = new List<string>();
            public readonly List<XmlDocument> Pedidos = new List<XmlDocument>();

            public Prefeitura(Func<XmlDocument, string> responde)
            {
                this.responde = responde;
                escuta.Prefixes.Add("http://127.0.0.1:18765/");
                escuta.Start();
                new Thread(Atende) { IsBackground = true }.Start();
            }

            private void Atende()
            {
                while (true)
                {
                    HttpListenerContext contexto;
                    try { contexto = escuta.GetContext(); }
                    catch (Exception) { return; }
                    XmlDocument pedido = new XmlDocument();
                    pedido.LoadXml(new StreamReader(contexto.Request.InputStream).ReadToEnd());
                    lock (Pedidos) { Caminhos.Add(contexto.Request.Url.AbsolutePath); Pedidos.Add(pedido); }
                    string corpo = responde(pedido);
                    if (corpo == null)
                    {
                        contexto.Response.StatusCode = 500;
                        corpo = "<s:Fault><faultcode>s:Server</faultcode><faultstring>Prestador não autorizado</faultstring></s:Fault>";
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" + corpo + "</s:Body></s:Envelope>");
                    contexto.Response.ContentType = "text/xml; charset=utf-8";
                    contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    contexto.Response.Close();
                }
            }

            public void Dispose() { escuta.Close(); }
        }

        /// <summary>
        /// Certificado de teste com chave no repositório CurrentUser "MY", onde a assinatura (AssinaXML) o procura pelo
        /// assunto. O Mono guarda a chave à parte, num contêiner com o nome do hash (SHA-256) do tbsCertificate.
        /// Ao fim tira o certificado e a chave, e a pasta "MY" se foi ele que a criou e ela ficou vazia.
        /// </summary>
        private sealed class CertificadoNaLoja : IDisposable
        {
            private readonly X509Certificate2 certificado;
            private readonly RSACryptoServiceProvider chave;
            private readonly string[] pastasNovas;

            public CertificadoNaLoja()
            {
                string mono = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono");
                pastasNovas = new[] { Path.Combine(mono, "certs", "MY") }.Where(p => !Directory.Exists(p)).ToArray();
                certificado = new X509Certificate2(Convert.FromBase64String(Pfx), "teste", X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
                using (X509Store loja = new X509Store("MY", StoreLocation.CurrentUser))
                {
                    loja.Open(OpenFlags.ReadWrite);
                    loja.Add(certificado);
                }
                chave = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = HashTbs(certificado.RawData) });
                chave.PersistKeyInCsp = true;
                chave.ImportParameters(((RSA)certificado.PrivateKey).ExportParameters(true));
                Empresa.X509Certificado = certificado;
            }

            private static string HashTbs(byte[] der)
            {
                int i = 1 + ((der[1] & 0x80) != 0 ? 1 + (der[1] & 0x7f) : 1);
                int j = i + 1, tamanho = der[j] & 0x7f;
                if ((der[j] & 0x80) != 0)
                {
                    int n = tamanho; tamanho = 0;
                    for (int k = 1; k <= n; k++) tamanho = (tamanho << 8) | der[j + k];
                    j += n;
                }
                byte[] tbs = new byte[j + 1 + tamanho - i];
                Array.Copy(der, i, tbs, 0, tbs.Length);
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

        private static ServicoNFSeTeste Prepara(string estado, string cidade, string ambiente)
        {
            string pasta = EmpresaExemplo.Carrega();
            ConfiguracaoEmpresa.Estado = estado;
            ConfiguracaoEmpresa.Cidade = cidade;
            ConfiguracaoEmpresa.Ambiente = ambiente;
            ConfiguracaoEmpresa.Tentativas = "1";
            ConfiguracaoEmpresa.CodPrefeitura = "12345678909";
            ConfiguracaoEmpresa.SenhaPrefeitura = "senha";
            return new ServicoNFSeTeste { XMLNFeDados = Path.Combine(pasta, "123-NFSE-CAN.XML") };
        }

        private static MDoctoNFSe Docto()
        {
            MDoctoNFSe docto = new MDoctoNFSe { Numero = 123, Serie = "1", DataEmissao = new DateTime(2015, 3, 10), MotivoCancelamento = "Erro na digitação" };
            docto.Prestador.Cnpj = "11222333000181";
            docto.Prestador.InscricaoMunicipal = "4567";
            return docto;
        }

        private static string Texto(XmlDocument pedido, string elemento)
        {
            return pedido.SelectSingleNode("//*[local-name()='" + elemento + "']").InnerText;
        }

        /// <summary>Provedor nfd: o nfdEntradaCancelar responde "... com sucesso" com o número da nota pedida.</summary>
        private static string CancelamentoNfd(XmlDocument pedido)
        {
            string numero = Regex.Match(Texto(pedido, "nfd"), "<numeronf>(\\d+)</numeronf>").Groups[1].Value;
            return "<nfdEntradaCancelarResponse xmlns=\"http://tempuri.org/\"><nfdEntradaCancelarResult>Nota " + numero +
                   " cancelada com sucesso</nfdEntradaCancelarResult></nfdEntradaCancelarResponse>";
        }

        [Fact]
        public void Matao_CancelaNFSe_EnviaONfdAssinadoAoWSEntradaELeRetornoCancelamentoLeOSucesso()
        {
            ServicoNFSeTeste servico = Prepara("SP", "MATAO", "Produção");
            using (new CertificadoNaLoja())
            using (Prefeitura prefeitura = new Prefeitura(CancelamentoNfd))
            {
                OperacoesNFSe op = new OperacoesNFSeMatao();

                Assert.True(op.CancelaNFSe(servico, Docto(), "-NFSE-CAN", "-RETNFSE-CAN"));
                Assert.Equal("/tbw/services/WSEntrada", prefeitura.Caminhos.Single());
                Assert.Contains("<Signature", Texto(prefeitura.Pedidos[0], "nfd"));
                Assert.Equal("Nota 123 cancelada com sucesso", servico.XMLNFeRetorno);

                Assert.Equal("100", op.LeRetornoCancelamento(servico, servico.XMLNFeRetorno));
                Assert.StartsWith("<DataCanc>", servico.XMLNFeRetorno);
            }
        }

        [Fact]
        public void Ourinhos_CancelaNFSe_EnviaAoWSEntradaDeHomologacaoELeRetornoCancelamentoLeOSucesso()
        {
            ServicoNFSeTeste servico = Prepara("SP", "OURINHOS", "Homologação");
            using (new CertificadoNaLoja())
            using (Prefeitura prefeitura = new Prefeitura(CancelamentoNfd))
            {
                OperacoesNFSe op = new OperacoesNFSeOurinhos();

                Assert.True(op.CancelaNFSe(servico, Docto(), "-NFSE-CAN", "-RETNFSE-CAN"));
                Assert.Equal("/tbwhomologacao/services/WSEntrada", prefeitura.Caminhos.Single());
                Assert.Equal("12345678909", Texto(prefeitura.Pedidos[0], "cpfUsuario"));
                Assert.Equal("Nota 123 cancelada com sucesso", servico.XMLNFeRetorno);

                Assert.Equal("100", op.LeRetornoCancelamento(servico, servico.XMLNFeRetorno));
                Assert.StartsWith("<DataCanc>", servico.XMLNFeRetorno);
            }
        }

        [Fact]
        public void Guanhaes_ConsultaNFSe_RPS_DevolveONumeroDaNotaDoRpsQueLeReciboConsultaLoteLe()
        {
            ServicoNFSeTeste servico = Prepara("MG", "GUANHAES", "Homologação");
            using (Prefeitura prefeitura = new Prefeitura(pedido =>
                "<ns2:ConsultarNfseRpsEnvioResponse xmlns:ns2=\"http://nfse.el.com.br/\"><return><nfeRpsNotaFiscal><numero>77</numero><idRps>" +
                Texto(pedido, "identificacaoRps") + "</idRps></nfeRpsNotaFiscal></return></ns2:ConsultarNfseRpsEnvioResponse>"))
            {
                OperacoesNFSe op = new OperacoesNFSeGuanhaes();

                Assert.True(op.ConsultaNFSe_RPS(servico, Docto(), "-NFSE-CONS", "-RETCONS-NFSE"));
                Assert.Equal("/el-nfse/RpsServiceService", prefeitura.Caminhos.Single());
                Assert.Equal("12345678909", Texto(prefeitura.Pedidos[0], "identificacaoPrestador"));
                Assert.Equal("77|20150000123", servico.XMLNFeRetorno);

                Assert.Equal("100", op.LeReciboConsultaLote(servico, servico.XMLNFeRetorno));
                Assert.Equal("<nfse>77</nfse><autorizacao>20150000123</autorizacao>", servico.XMLNFeRetorno);
            }
        }

        [Fact]
        public void Guanhaes_ConsultaNFSe_RPS_FalhaDaPrefeitura_DeixaPendenciaDeRetornoELancaAMensagem()
        {
            ServicoNFSeTeste servico = Prepara("MG", "GUANHAES", "Produção");
            using (new Prefeitura(pedido => null))
            {
                OperacoesNFSe op = new OperacoesNFSeGuanhaes();

                Exception erro = Assert.Throws<Exception>(() => op.ConsultaNFSe_RPS(servico, Docto(), "-NFSE-CONS", "-RETCONS-NFSE"));
                Assert.Contains("Prestador não autorizado", erro.Message);
                Assert.Equal(new[] { "Retorno -NFSE-CONS.XML" }, servico.Pendencias);
            }
        }

        [Fact]
        public void Paracatu_ConsultaNFSe_RPS_PedeConsultarNfsePorRpsEDevolveANotaQueLeReciboConsultaLoteLe()
        {
            ServicoNFSeTeste servico = Prepara("MG", "PARACATU", "Homologação");
            using (Prefeitura prefeitura = new Prefeitura(pedido =>
            {
                XmlDocument dados = new XmlDocument();
                dados.LoadXml(Texto(pedido, "nfseDadosMsg"));
                string rps = Texto(dados, "Numero");
                string resposta = "<ConsultarNfseRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><CompNfse><Nfse><InfNfse>" +
                                  "<Numero>501</Numero><CodigoVerificacao>CV" + rps + "</CodigoVerificacao></InfNfse></Nfse></CompNfse></ConsultarNfseRpsResposta>";
                return "<ns2:ConsultarNfsePorRpsResponse xmlns:ns2=\"http://nfse.abrasf.org.br\"><outputXML>" + SecurityElement.Escape(resposta) + "</outputXML></ns2:ConsultarNfsePorRpsResponse>";
            }))
            {
                OperacoesNFSe op = new OperacoesNFSeParacatu();

                Assert.True(op.ConsultaNFSe_RPS(servico, Docto(), "-NFSE-CONS", "-RETCONS-NFSE"));
                Assert.Equal("/ws/pctu", prefeitura.Caminhos.Single());
                Assert.StartsWith("<ConsultarNfseRpsResposta", servico.XMLNFeRetorno);

                Assert.Equal("100", op.LeReciboConsultaLote(servico, servico.XMLNFeRetorno));
                Assert.Equal("<nfse>501</nfse><autorizacao>CV123</autorizacao>", servico.XMLNFeRetorno);
            }
        }

        [Fact]
        public void Paracatu_VerificaRPSJaInformado_SoParaOErroE10()
        {
            Prepara("MG", "PARACATU", "Homologação");
            OperacoesNFSe op = new OperacoesNFSeParacatu();

            Assert.True(op.VerificaRPSJaInformado("<Erro>E10</Erro><DescErro>RPS já informado.</DescErro>"));
            Assert.False(op.VerificaRPSJaInformado("<Erro>E160</Erro><DescErro>Campo alíquota inválido.</DescErro>"));
        }

        [Fact]
        public void SaoPedro_GeraXmlPrefeitura_GuardaOXmlNoBackupENaoODeixaEmProcessamento()
        {
            Prepara("SP", "SAO PEDRO", "Homologação");
            string processamento = ConfiguracaoEmpresa.PastaEnviadoProcessamento.Replace('\\', '/');

            new OperacoesNFSeSaoPedro().GeraXmlPrefeitura("<EnvNfe>123</EnvNfe>", "/tmp/123-NFCE-ENV.XML");

            string[] guardados = Directory.GetFiles(ConfiguracaoEmpresa.PastaBackupEnvio.Replace('\\', '/'), "123-NFCE-ENV-TRANSF*", SearchOption.AllDirectories);
            Assert.Equal("<EnvNfe>123</EnvNfe>", File.ReadAllText(guardados.Single()).Trim());
            Assert.Empty(Directory.GetFiles(processamento, "123-NFCE-ENV-TRANSF*"));
        }

        [Theory]
        [InlineData(typeof(OperacoesNFSeBirigui))]
        [InlineData(typeof(OperacoesNFSeMatao))]
        [InlineData(typeof(OperacoesNFSeOurinhos))]
        public void ProvedorNfd_ConsultaNFSe_RPS_NaoESuportada(Type cidade)
        {
            Prepara("SP", "MATAO", "Produção");
            OperacoesNFSe op = (OperacoesNFSe)Activator.CreateInstance(cidade);

            Assert.Throws<NotSupportedException>(() => op.ConsultaNFSe_RPS(new ServicoNFSeTeste(), Docto(), "-NFSE-CONS", "-RETCONS-NFSE"));
        }
    }
}
