/*
 * Talks to the Conselheiro Lafaiete NFS-e service. Its operations take the batch XML as a string
 * together with the municipality code, the provider CNPJ and a hash key, instead of typed request
 * objects. Sending first calls the service's test operation and calls its import operation only
 * when the test reply carries a real protocol; batch-status and RPS queries both call consultarRPS
 * with the note number. Every remote call uses a client from OperacoesWSNFSeFact, configured by
 * reflection with an optional proxy and a timeout, inside a retry loop driven by Tentativas and
 * Intervalo. Replies and failures reach servicoNFe through XMLNFeRetorno and the XmlPendencia
 * methods, and cancellation is not supported.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;
using APP.Framework.WSProducaoNFSe;
using APP.Framework.ArmazenaXML;
using APP.Framework.ModeloDistribuicao;

namespace APP.Framework.XMLLibrary
{
    public class OperacoesNFSeConselheiroLafaiete : OperacoesNFSe
    {

        #region VARIAVÉIS

        string XmlEnvio = String.Empty;
        string XmlRetorno = String.Empty;
        string _retorno = String.Empty;
        string XmlCabec = String.Empty;
        /// <summary>
        /// cnpjPrestador and HashValidador are read once, when the instance is created, so later
        /// changes to Empresa or ConfiguracaoEmpresa are not seen by an existing instance.
        /// </summary>
        string cnpjPrestador = Empresa.Cnpj;
        string HashValidador = ConfiguracaoEmpresa.CodChaveAcesso; //Segundo o layout é necessário um HashValidador para Conselheiro Lafaiete/MG
        /// <summary>
        /// codMunicipio, protocolo and _xmlRetorno2 are filled by RecepcaoLote and overwritten on
        /// each of its attempts.
        /// </summary>
        string codMunicipio = String.Empty;
        string protocolo = string.Empty;
        string _xmlRetorno2 = String.Empty;

        #endregion VARIAVÉIS

        /// <summary>
        /// Envia XML de nota para prefeitura
        /// </summary>
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // The batch is built as an XML string, and the provider's municipality code is kept
            // for the service calls.
            MontaXMLMemory objNfse = new MontaXMLMemory(docto);
            XmlEnvio = objNfse.EnviarLoteRpsEnvio();
            codMunicipio = docto.Prestador.CodMun.ToString();

            bool execWEBServive = false;
            object oServiceClient = null;
            object oServiceNS = null;

            OperacoesWSNFSeFact FactWS = new OperacoesWSNFSeFact();
            FactWS.RecepcaoLote(ref oServiceClient, ref oServiceNS);

            Type tipoServiceClient = oServiceClient.GetType();
            Type tipoService = servicoNFe.GetType();

            // No certificate is attached to this client; every call passes the CNPJ and
            // HashValidador instead.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoServiceClient.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, oServiceClient, new object[] { Proxy.DefinirProxy() });

            // Seconds from AguardaConexao become milliseconds for Timeout, so 30 gives 30000.
            int aguardaConexao = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            tipoServiceClient.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, oServiceClient, new object[] { aguardaConexao });

            //Objetivo chamar o método dessa forma é tornar possível a inclusão de parâmetros sem precisar alterar compilação.
            string _retorno = String.Empty;

            // XMLNFeDados only names the log copy, which is written once before the retries.
            string xmlNFeDados = tipoService.InvokeMember("XMLNFeDados", System.Reflection.BindingFlags.GetProperty, null, servicoNFe, new object[] { }).ToString();

            GeraXmlPrefeitura(XmlEnvio, xmlNFeDados);

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    // The test operation returns its reply as a string. The cast throws if the
                    // client returns anything else, and that counts as a failed attempt.
                    _retorno = (string)tipoServiceClient.InvokeMember("tm_lote_rps_servicetestarLoteRPS", System.Reflection.BindingFlags.InvokeMethod, null, oServiceClient, new object[] { XmlEnvio, codMunicipio, cnpjPrestador, HashValidador });

                    // A reply that is not well-formed XML throws in LoadXml and is retried like a
                    // network failure. XmlResolver is set to null so no external entities are
                    // fetched.
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    doc.XmlResolver = null;
                    doc.LoadXml(_retorno);

                    // These are reset on each attempt so that values from an earlier failed
                    // attempt cannot trigger the import call or choose the stored reply.
                    protocolo = string.Empty;
                    _xmlRetorno2 = String.Empty;

                    // Each RespostaLoteRps element is checked in turn. An element without a
                    // protocolo child keeps the previous element's value, so several elements can
                    // trigger several import calls.
                    foreach (System.Xml.XmlElement element in doc.GetElementsByTagName("RespostaLoteRps"))
                    {
                        if (element.GetElementsByTagName("protocolo").Count > 0)
                            protocolo = element.GetElementsByTagName("protocolo")[0].InnerText;

                        // The import operation gets the same four arguments as the test, and it is
                        // called only when a protocol number other than the service's no-protocol
                        // message came back.
                        if (!string.IsNullOrEmpty(protocolo) && protocolo != "Não foi gerado número de protocolo para essa transação.")
                        {
                            _xmlRetorno2 = (string)tipoServiceClient.InvokeMember("tm_lote_rps_serviceimportarLoteRPS", System.Reflection.BindingFlags.InvokeMethod, null, oServiceClient, new object[] { XmlEnvio, codMunicipio, cnpjPrestador, HashValidador });
                        }
                        else
                        {
                            // Without a protocol, the test reply itself becomes the result, so
                            // servicoNFe sees the service's rejection text.
                            tipoService.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { _retorno });
                        }
                    }

                    // Protocol "123" stores the import reply, or the test reply if the import
                    // returned empty. The no-protocol message skips this block and keeps the test
                    // reply set above. A reply with no RespostaLoteRps element leaves protocolo
                    // empty and stores the test reply here.
                    if (protocolo != "Não foi gerado número de protocolo para essa transação.")
                    {
                        tipoService.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { string.IsNullOrEmpty(_xmlRetorno2) ? _retorno : _xmlRetorno2 });
                    }

                    // true means the calls completed, even when the service gave no protocol.
                    execWEBServive = true;
                }
                catch (Exception ex)
                {
                    execWEBServive = false;

                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        // An internet failure is recorded through XmlPendenciaInternetNFSe and any
                        // other error through XmlPendenciaEnvioNFSe, both with ".XML" appended to
                        // the envio and retorno names.
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))  //Nao podeconsultar
                        {
                            tipoService.InvokeMember("XmlPendenciaInternetNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe,
                                                    new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            tipoService.InvokeMember("XmlPendenciaEnvioNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe,
                                                    new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        // Only the message survives the rethrow, taken from the inner exception
                        // that reflection wraps when there is one.
                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }
                    else
                        System.Threading.Thread.Sleep((Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000));
                }

                if (execWEBServive)
                    break;
            }

            return execWEBServive;
        }

        /// <summary>
        /// Método responsável por consultar a situação do Lote RPS
        /// </summary>
        /// <param name="servicoNFe">serviço que deseja-se chamar</param>
        /// <param name="arqRetorno">XML, retorno a ser analisado.</param>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // The reply file saved after sending is loaded and passed to
            // RetornoXMLMemory.EnviarLoteRpsResposta, which fills situacaoLote. The status query
            // itself uses only the note number and the municipality.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(arqRetorno);

            string situacaoLote = String.Empty;
            string numero = docto.Numero.ToString();
            string cidade = docto.Prestador.CodMun.ToString();

            RetornoXMLMemory ret = new RetornoXMLMemory();
            ret.EnviarLoteRpsResposta(doc.OuterXml, out situacaoLote);

            object oServiceClient = null;
            object oServiceNS = null;

            OperacoesWSNFSeFact FactWS = new OperacoesWSNFSeFact();
            // ConsultaLote on the factory selects the client for this query.
            FactWS.ConsultaLote(ref oServiceClient, ref oServiceNS);

            Type tipoServiceClient = oServiceClient.GetType();
            Type tipoService = servicoNFe.GetType();

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoServiceClient.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, oServiceClient, new object[] { Proxy.DefinirProxy() });

            int aguardaConexao = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            tipoServiceClient.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, oServiceClient, new object[] { aguardaConexao });

            //Objetivo chamar o método dessa forma é tornar possível a inclusão de parâmetros sem precisar alterar compilação.
            string _xmlRetornoWebService = String.Empty;

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    // Batch status is read through consultarRPS by note number, the same operation
                    // that ConsultaNFSe_RPS uses, and the raw string reply goes to XMLNFeRetorno
                    // without parsing.
                    _xmlRetornoWebService = (string)tipoServiceClient.InvokeMember("tm_lote_rps_serviceconsultarRPS", System.Reflection.BindingFlags.InvokeMethod, null, oServiceClient, new object[] { numero, cidade, cnpjPrestador, HashValidador });

                    tipoService.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { _xmlRetornoWebService });

                }
                catch (Exception ex)
                {
                    // Only the last failure records a pending item, always through
                    // XmlPendenciaRetornoNFSe whatever the cause, and then rethrows.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        tipoService.InvokeMember("XmlPendenciaRetornoNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe,
                                                new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }
                    else
                        System.Threading.Thread.Sleep((Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000));

                    // A failure reaches this continue and tries again, while a success falls
                    // through to the break below and ends the loop.
                    continue;
                }

                break;
            }

        }

        /// <summary>
        /// Returns the parsed send reply and keeps it in XmlRetorno; the situation written to
        /// situacaoLote is dropped.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            string situacaoLote = String.Empty;
            RetornoXMLMemory ret = new RetornoXMLMemory();
            XmlRetorno = ret.EnviarLoteRpsResposta(retorno, out situacaoLote);

            return XmlRetorno;
        }

        /// <summary>
        /// Leitura do protocolo retornado.
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            // tipoService is taken outside the try so the catch can report to servicoNFe, and a
            // null servicoNFe throws to the caller.
            Type tipoService = servicoNFe.GetType();

            try
            {
                string arquivo = String.Empty;

                RetornoXMLMemory ret = new RetornoXMLMemory();
                // When ConsultaLoteRpsResposta fills arquivo, that text goes to XMLNFeRetorno,
                // while the method still returns XmlRetorno.
                XmlRetorno = ret.ConsultaLoteRpsResposta(retorno, out arquivo);

                if (!string.IsNullOrEmpty(arquivo))
                    tipoService.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { arquivo });
                else
                    tipoService.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });


                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno) " + XmlRetorno);

            }
            catch (Exception ex)
            {
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: " + ex.Message);

                // Any failure is reported as this fixed error fragment, both to servicoNFe and to
                // the caller.
                XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                tipoService.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Consulta a NFS-e pelo número do RPS (consultarRPS do web service).
        /// </summary>
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // Reports whether the consultarRPS call completed. The reply content is not inspected,
            // so true does not show that the note exists.
            bool consultado = false;
            string numero = docto.Numero.ToString();
            string cidade = docto.Prestador.CodMun.ToString();

            object oServiceClient = null;
            object oServiceNS = null;

            OperacoesWSNFSeFact FactWS = new OperacoesWSNFSeFact();
            FactWS.ConsultaNFSe_RPS(ref oServiceClient, ref oServiceNS);

            Type tipoServiceClient = oServiceClient.GetType();
            Type tipoService = servicoNFe.GetType();

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoServiceClient.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, oServiceClient, new object[] { Proxy.DefinirProxy() });

            int aguardaConexao = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            tipoServiceClient.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, oServiceClient, new object[] { aguardaConexao });

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    // The raw reply string is stored unparsed, as in ConsultaLote.
                    string _xmlRetornoWebService = (string)tipoServiceClient.InvokeMember("tm_lote_rps_serviceconsultarRPS", System.Reflection.BindingFlags.InvokeMethod, null, oServiceClient, new object[] { numero, cidade, cnpjPrestador, HashValidador });

                    tipoService.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { _xmlRetornoWebService });
                    consultado = true;
                }
                catch (Exception ex)
                {
                    consultado = false;
                    // On the last failure, an internet error is recorded through
                    // XmlPendenciaInternetNFSe and any other error through
                    // XmlPendenciaRetornoNFSe, and then the message is rethrown.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                            tipoService.InvokeMember("XmlPendenciaInternetNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe,
                                                    new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        else
                            tipoService.InvokeMember("XmlPendenciaRetornoNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe,
                                                    new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }
                    else
                        System.Threading.Thread.Sleep((Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000));
                }

                if (consultado)
                    break;
            }

            return consultado;
        }

        /// <summary>
        /// O web service de lote RPS da prefeitura não tem cancelamento.
        /// </summary>
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // Throws instead of returning false, so a caller that treats false as a failed
            // cancellation gets an exception instead.
            throw new NotSupportedException();
        }

        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            // Throws for the same reason, so no cancellation reply is ever parsed here.
            throw new NotSupportedException();
        }

        public bool VerificaRPSJaInformado(string retorno)
        {
            // Upper-casing the reply lets ">e10<" match as well; a null retorno throws.
            return retorno.ToUpper().Contains(">E10<") || retorno.ToUpper().Contains("RPS JÁ INFORMADO");
        }

        /// <summary>
        /// Método responsável por preencher a pasta Log/Envio
        /// com os arquivos XML que foi enviados para Prefeitura.
        /// <param name="xml">XML, um documento XML</param>
        /// <param name="nomeArquivoEnvio">Arquivo de nota</param>
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            // The batch is already a string, so ToString returns it unchanged and no serialization
            // step is needed; a null xml throws.
            string strEnvio = xml.ToString();

            // The log name comes from ExtraiNomeArq applied to nomeArquivoEnvio and EXT_NFCE_ENV +
            // ".XML", with "-NFCE-ENV-TRANSF.XML" appended, inside PastaEnviadoProcessamento.
            string arqLogPrefeitura = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\"
                                    + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";

            // The file is created, passed to GravaBackup and deleted right away, so it does not
            // stay in PastaEnviadoProcessamento.
            OperacoesArquivo.CriaArquivo(arqLogPrefeitura, strEnvio);
            OperacoesArquivo.GravaBackup(arqLogPrefeitura, "");
            OperacoesArquivo.Deleta(arqLogPrefeitura);

            // The log line repeats the same text that was written to the file.
            LogApp.WriteMsg("Enviando XML: " + xml);
        }
    }
}
