/*
 * Sends signed NFS-e documents and cancellations to a city web service and queries it through the
 * service methods nfdEntrada, nfdSaida and nfdEntradaCancelar. Requests are built with MontaXMLSil
 * or read from a file, and replies are parsed by RetornoXMLSil. Outgoing documents are signed
 * through a temporary file and backed up with GeraXmlPrefeitura. They are then sent with retries
 * up to the configured attempt count on a client taken from OperacoesWSNFSeFact and given a
 * certificate, proxy and timeout. The caller's service object is reached by reflection: raw
 * replies go into its XMLNFeRetorno, and a final failure calls one of its XmlPendencia methods
 * before the error is rethrown. During each network call the process-wide
 * ServicePointManager.Expect100Continue is switched off.
 */
using System;
using System.Linq;
using System.IO;
using System.Reflection;

using APP.Database.XMLDatabase;
using APP.Framework.NfceWebServices;
using APP.Framework.ModeloNFSe;

using System.Threading;


namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Instance fields hold the credentials and the last XML built or parsed; each call overwrites
    /// them, so an instance keeps only its most recent state.
    /// </summary>
    public class OperacoesNFSeMatao : OperacoesNFSe
    {
        private string XmlEnvio = string.Empty;
        private string XmlRetorno = string.Empty;
        private string XmlCabec = string.Empty;
        /// <summary>
        /// SHA-1 hash of the configured password, computed once when the instance is created and
        /// sent with every call instead of the password itself.
        /// </summary>
        private string Senha = HashSHA1.GeraHashSHA1(ConfiguracaoEmpresa.SenhaPrefeitura);
        /// <summary>
        /// Sent as the first argument of every web service call; read once at construction.
        /// </summary>
        private string CpfUsuario = ConfiguracaoEmpresa.CodPrefeitura;                 
        /// <summary>
        /// Fixed at 3 and passed only to nfdEntrada.
        /// </summary>
        private int CodCidade = 3;

        //envia RPS
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // ServicePointManager settings affect the whole process, so the old value is saved
            // here and written back just before a normal return.
            bool expect100ContinueOriginal = System.Net.ServicePointManager.Expect100Continue;
            
            System.Net.ServicePointManager.Expect100Continue = false;

            MontaXMLSil montaXML = new MontaXMLSil(docto);
            XmlEnvio = montaXML.tbnfd();

            // Seeded from the current millisecond, so the seed is one of 1000 values; the random
            // number serves only to vary the temporary file name between calls.
            Random Aleatorio = new Random(System.DateTime.Now.Millisecond);

            // The unsigned XML goes into this file so Assinatura.AssinaXml can sign it there; the
            // signed text is then read back from the same path.
            string Arq = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + "AssinandoNFSe.tmp" + Aleatorio.Next();

            //exportar XML para ser assinado
            OperacoesArquivo.CriaArquivo(Arq, XmlEnvio);

            //Assinar o XML
            Assinatura.AssinaXml(Arq, false);

            // Replaces the unsigned XmlEnvio with the signed text and closes the reader before the
            // file is deleted.
            StreamReader objAssinado = new StreamReader(Arq);
            XmlEnvio = objAssinado.ReadToEnd();
            objAssinado.Close();
            objAssinado.Dispose();
            objAssinado = null;

            //apagar o arquivo assinado
            OperacoesArquivo.Deleta(Arq);
            
            bool saida = false;

            object oWebService = null;
            object param = null;

            OperacoesWSNFSeFact opWSFact = new OperacoesWSNFSeFact();
            opWSFact.RecepcaoLote(ref oWebService, ref param);

            Type Tipo_WebService = oWebService.GetType();
            Type Tipo_ServicoNFe = servicoNFe.GetType();

            // The client is passed to Certificado.RelacionarCertObj before the proxy and timeout
            // are set and before any request is sent.
            Certificado.RelacionarCertObj(oWebService);
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                Tipo_WebService.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, oWebService, new Object[] { Proxy.DefinirProxy() });
            }
            int milissegundos = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            Tipo_WebService.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, oWebService, new object[] { milissegundos });
            string retorno = string.Empty;
            string nomenotaenvio = Tipo_ServicoNFe.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, new object[] { }).ToString();
            // Runs after signing, so the backup holds the signed XML.
            GeraXmlPrefeitura(XmlEnvio, nomenotaenvio);

            // Example: with Tentativas 2 and Intervalo 10, a failed first attempt waits 10
            // seconds; a failed second one records the pending state and throws.
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new System.Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    // nfdEntrada receives the user, the hashed password, the fixed city code and
                    // the signed XML; its reply is cast to string and stored raw.
                    retorno = (string)Tipo_WebService.InvokeMember("nfdEntrada", System.Reflection.BindingFlags.InvokeMethod, null, oWebService, new Object[] { CpfUsuario, Senha, CodCidade, XmlEnvio });
                    Tipo_ServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retorno });
                    saida = true;
                }
                catch (Exception ex)
                {
                    saida = false;
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        // The connectivity message thrown above matches here and goes to
                        // XmlPendenciaInternetNFSe; any other failure goes to
                        // XmlPendenciaEnvioNFSe.
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            Tipo_ServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".xml", finalArqRetorno + ".xml" });
                        }
                        else
                        {
                            Tipo_ServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".xml", finalArqRetorno + ".xml" });
                        }
                        // Only a message survives, taken from the inner exception when there is
                        // one.
                        if (ex.InnerException == null)
                        {
                            throw new System.Exception(ex.Message);
                        }
                        throw new System.Exception(ex.InnerException.Message);
                    }
                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (saida)
                {
                    break;
                }
            }

            System.Net.ServicePointManager.Expect100Continue = expect100ContinueOriginal;
            return saida;
        }

        //Consulta NFSE
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            bool expect100ContinueOriginal = System.Net.ServicePointManager.Expect100Continue;
            System.Net.ServicePointManager.Expect100Continue = false;

            // The query XML is not built here; it is read whole from the file at arqRetorno.
            StreamReader objWSReader = new StreamReader(arqRetorno);
            XmlEnvio = objWSReader.ReadToEnd();
            objWSReader.Close();
            objWSReader.Dispose();
            objWSReader = null;

            // The provider's municipal registration is sent with the query where nfdEntrada takes
            // the city code.
            string inscricaoMunicipal = docto.Prestador.InscricaoMunicipal;

            object oWebService = null;
            object param = null;

            OperacoesWSNFSeFact opWSFact = new OperacoesWSNFSeFact();
            opWSFact.ConsultaLote(ref oWebService, ref param);

            Type Tipo_WebService = oWebService.GetType();
            Type Tipo_ServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(oWebService);
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                Tipo_WebService.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, oWebService, new Object[] { Proxy.DefinirProxy() });
            }
            int milissegundos = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            Tipo_WebService.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, oWebService, new object[] { milissegundos });
            string retorno = string.Empty;

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new System.Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    // The reply is stored in XMLNFeRetorno before it is checked, so even a blank
                    // reply is written to the caller's object.
                    retorno = (string)Tipo_WebService.InvokeMember("nfdSaida", System.Reflection.BindingFlags.InvokeMethod, null, oWebService, new Object[] { CpfUsuario, Senha, inscricaoMunicipal, XmlEnvio });



                    Tipo_ServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retorno });

                    // A blank reply leads to a wait and another attempt; if the last attempt also
                    // gets one, the loop just ends with no exception and no pending record. A null
                    // reply makes Trim throw, which goes through the catch like any other failure.
                    if (retorno.Trim() == String.Empty)
                    {
                        Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        // After the last failed attempt the pending state is recorded through
                        // XmlPendenciaRetornoNFSe and the error is rethrown.
                        Tipo_ServicoNFe.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".xml", finalArqRetorno + ".xml" });
                        if (ex.InnerException == null)
                        {
                            throw new System.Exception(ex.Message);
                        }
                        throw new System.Exception(ex.InnerException.Message);
                    }
                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    continue;
                }
                // Reached only after a non-blank reply.
                break;
            }

            System.Net.ServicePointManager.Expect100Continue = expect100ContinueOriginal;
        }

        //Ler Retorno Envio Lote
        public string LeReciboEnvio(string retorno)
        {
            RetornoXMLSil retornoXml = new RetornoXMLSil();
            // Delegates entirely to RetornoXMLSil.LeReciboEnvio and caches the result in
            // XmlRetorno; the caller's object is not touched.
            XmlRetorno = retornoXml.LeReciboEnvio(retorno);

            return XmlRetorno;
        }

        //Ler Retorno Consulta Lote
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            Type Tipo_ServicoNFe = servicoNFe.GetType();
            try
            {
                string pretorno = string.Empty;

                RetornoXMLSil retornoXml = new RetornoXMLSil();
                // When the parser fills pretorno by reference, that text becomes XMLNFeRetorno in
                // place of the parsed result, but the method still returns the parsed result.
                XmlRetorno = retornoXml.ConsultaResposta(retorno, ref pretorno);


                if (!string.IsNullOrEmpty(pretorno))
                {
                    Tipo_ServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { pretorno });
                }
                else
                {
                    Tipo_ServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }
            }
            catch
            {
                // Any failure is swallowed: the method returns "200" and XMLNFeRetorno keeps
                // whatever it held.
                XmlRetorno = "200";
            }


            return XmlRetorno;
        }

        /// <summary>
        /// Returns false for every input; the reply is not examined.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            return false;
        }

        /// <summary>
        /// The temporary file is written, passed to GravaBackup and then deleted, so GravaBackup
        /// must run while it still exists.
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            string grvStrEnvio = xml.ToString();

            string arquivoTmpNota = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";

            OperacoesArquivo.CriaArquivo(arquivoTmpNota, grvStrEnvio);

            OperacoesArquivo.GravaBackup(arquivoTmpNota, string.Empty);

            OperacoesArquivo.Deleta(arquivoTmpNota);

            LogApp.WriteMsg("Enviando XML: " + xml);
        }

        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // Querying by RPS is not offered here; every call throws NotSupportedException.
            throw new NotSupportedException();
        }

        //Cancela NFSE: o nfdEntradaCancelar é do WSEntrada, o serviço do envio (como em Birigui)
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            bool expect100ContinueOriginal = System.Net.ServicePointManager.Expect100Continue;

            System.Net.ServicePointManager.Expect100Continue = false;

            MontaXMLSil montaXML = new MontaXMLSil(docto);
            // The cancellation XML is signed through a temporary file exactly as in RecepcaoLote
            // before being backed up and sent.
            XmlEnvio = montaXML.nfdCancelamento();

            Random Aleatorio = new Random(System.DateTime.Now.Millisecond);

            string Arq = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + "AssinandoNFSe.tmp" + Aleatorio.Next();

            //exportar XML para ser assinado
            OperacoesArquivo.CriaArquivo(Arq, XmlEnvio);

            //Assinar o XML
            Assinatura.AssinaXml(Arq, false);

            StreamReader objAssinado = new StreamReader(Arq);
            XmlEnvio = objAssinado.ReadToEnd();
            objAssinado.Close();
            objAssinado.Dispose();
            objAssinado = null;

            //apagar o arquivo assinado
            OperacoesArquivo.Deleta(Arq);

            bool saida = false;

            object oWebService = null;
            object param = null;

            OperacoesWSNFSeFact opWSFact = new OperacoesWSNFSeFact();
            opWSFact.RecepcaoLote(ref oWebService, ref param);

            Type Tipo_WebService = oWebService.GetType();
            Type Tipo_ServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(oWebService);
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                Tipo_WebService.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, oWebService, new Object[] { Proxy.DefinirProxy() });
            }
            int milissegundos = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            Tipo_WebService.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, oWebService, new object[] { milissegundos });
            string retorno = string.Empty;
            string nomenotaenvio = Tipo_ServicoNFe.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, new object[] { }).ToString();
            GeraXmlPrefeitura(XmlEnvio, nomenotaenvio);

            // Retry, pending and rethrow rules are the same as in RecepcaoLote.
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new System.Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    // nfdEntradaCancelar receives only the user, the hashed password and the
                    // signed XML, with no city code.
                    retorno = (string)Tipo_WebService.InvokeMember("nfdEntradaCancelar", System.Reflection.BindingFlags.InvokeMethod, null, oWebService, new Object[] { CpfUsuario, Senha, XmlEnvio });
                    Tipo_ServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retorno });
                    saida = true;
                }
                catch (Exception ex)
                {
                    saida = false;
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            Tipo_ServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".xml", finalArqRetorno + ".xml" });
                        }
                        else
                        {
                            Tipo_ServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".xml", finalArqRetorno + ".xml" });
                        }
                        if (ex.InnerException == null)
                        {
                            throw new System.Exception(ex.Message);
                        }
                        throw new System.Exception(ex.InnerException.Message);
                    }
                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (saida)
                {
                    break;
                }
            }

            System.Net.ServicePointManager.Expect100Continue = expect100ContinueOriginal;
            return saida;
        }

        //Ler Retorno Cancelamento: caso a nota tenha sido cancelada, devolve o XML de cancelamento
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            try
            {
                string pcancelamento = string.Empty;

                RetornoXMLSil retornoXml = new RetornoXMLSil();
                // The parser returns a result and may fill pcancelamento by reference; non-empty
                // pcancelamento takes precedence as XMLNFeRetorno, while the parsed result is what
                // gets returned.
                XmlRetorno = retornoXml.LeReciboCancelamento(retorno, ref pcancelamento);

                Type Tipo_ServicoNFe = servicoNFe.GetType();

                if (!string.IsNullOrEmpty(pcancelamento))
                {
                    Tipo_ServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { pcancelamento });
                }
                else
                {
                    Tipo_ServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }
            }
            catch (Exception ex)
            {
                // On failure the fragment carries the exception message and is returned without
                // touching XMLNFeRetorno.
                XmlRetorno = "<Erro>200</Erro><DescErro>" + ex.Message + "</DescErro>";
            }

            return XmlRetorno;
        }
    }
}
