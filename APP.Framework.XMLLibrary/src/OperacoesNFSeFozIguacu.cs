/*
 * Sends NFS-e operations to a remote web service: it builds the request XML with MontaXMLAbrasf004
 * from an MDoctoNFSe, signs the send and cancel requests through a temporary file, and invokes the
 * service object that OperacoesWSNFSeFact supplies. That service object and the caller's
 * servicoNFe are only known at run time, so every property and method on them is reached through
 * reflection. Each remote call goes through the same retry loop, driven by
 * ConfiguracaoEmpresa.Tentativas and Intervalo. A successful response is written into
 * servicoNFe.XMLNFeRetorno; after the last failed attempt the code logs, records a pending file on
 * servicoNFe (except in ConsultaNFSe_RPS) and rethrows. XmlEnvio and XmlRetorno are overwritten by
 * each call, and consultaLote is the flag SituacaoLote sets for ConsultaLote to read right after
 * it.
 */
using System;
using System.IO;
using System.Linq;
using APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;
using System.Xml;
using System.Threading;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Namespace:  APP.Framework.XMLLibrary
    /// Classe : OperacoesNFSeFozIguacu 
    /// Objetivo : Rotinas de manipulações NFSe
    /// </summary>
    public class OperacoesNFSeFozIguacu : OperacoesNFSe
    {
        /// <summary>
        /// Only SituacaoLote assigns this flag, and only to true, for situations "3" and "4".
        /// ConsultaLote reads it right after calling SituacaoLote to decide whether to fetch the
        /// full lot result.
        /// </summary>
        private bool consultaLote;

        /// <summary>
        /// XML que será enviado
        /// </summary>
        private string XmlEnvio = String.Empty;

        /// <summary>
        /// XML de retorno que será utilizado pelo TSSNFSe.dll e pelo TSSForAll.dll
        /// </summary>
        private string XmlRetorno = String.Empty;

        /// <summary>
        /// Monta o XML que será utilizado no cabeçalho da mensagem de comunicação.
        /// Esta tag não será enviada.
        /// </summary>
        private string XmlCabec = String.Empty;
        

        /// <summary>
        /// Construtor que monta o xml de cabeçalho.
        /// </summary>
        public OperacoesNFSeFozIguacu()
        {
            // Fixed header that declares data version 1.00; it is kept separate from XmlEnvio.
            XmlCabec = @"<cabecalho xmlns=""http://www.abrasf.org.br/nfse.xsd"" versao=""1.00""><versaoDados>1.00</versaoDados></cabecalho>";
        }

        /// <summary>
        /// Funcionalidade destinada ao envio de notas de serviço para o web-service, faz a monatagem do arquivo de envio com as tag determinar pelo manual do webservices da prefeitura. 
        /// </summary>
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // The lot-send request is built from the document; the signed version replaces this
            // text further down.
            MontaXMLAbrasf004 montaXML = new MontaXMLAbrasf004(docto);
            XmlEnvio = montaXML.EnviarLoteRpsEnvio();

            // Seeded with the current millisecond; the number only serves to vary the temporary
            // file name.
            Random ranNumber = new Random(DateTime.Now.Millisecond);

           
            // Plain concatenation with a backslash, so a folder "C:\Proc" and a draw of 123 give
            // "C:\Proc\AssinandoNFSe.tmp123".
            string vArqTmp = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + @"AssinandoNFSe.tmp" + ranNumber.Next();

            //Rotina que faz assinatura digital no arquivo XML
            OperacoesArquivo.CriaArquivo(vArqTmp, XmlEnvio);
            // Signing works on the file on disk, which is why the XML is first written to the
            // temporary path.
            Assinatura.AssinaXml(vArqTmp, false);

            Auxiliar objauxiliar = new Auxiliar();
            // This is called with the temporary file path after signing and before deletion, and
            // the node sent to RecebeLoteRPS comes from here, so the order of these steps must be
            // kept.
            XmlNode No = objauxiliar.StringToXmlNode(vArqTmp);

            StreamReader objReader;
            objReader = new StreamReader(vArqTmp);
            // XmlEnvio is replaced by the signed text, which is what GeraXmlPrefeitura later backs
            // up.
            XmlEnvio = objReader.ReadToEnd();
            objReader.Close();
            objReader.Dispose();
            objReader = null;

            // The temporary file is removed once both the node and the text have been read from
            // it.
            OperacoesArquivo.Deleta(vArqTmp);           


            bool bRetorno = false;
            object servicoWeb = null;
            object metodo = null;

            // The factory fills servicoWeb by ref; its concrete type is not known here, so every
            // later access goes through InvokeMember.
            OperacoesWSNFSeFact webService = new OperacoesWSNFSeFact();
            webService.RecepcaoLote(ref servicoWeb, ref metodo);
            Type tipoWebService = servicoWeb.GetType();
            // The caller's servicoNFe object exposes XMLNFeDados, XMLNFeRetorno and the
            // pending-file methods, all reached through reflection.
            Type objeto_servicoNFe = servicoNFe.GetType();

            //Configura as propriedades que serão utilizadas na chamada do webservices.
            Certificado.RelacionarCertObj(servicoWeb);
            // Exact, case-sensitive comparison: only the value "SIM" turns the proxy on, so "sim"
            // leaves it off.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoWebService.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, servicoWeb, new object[] { Proxy.DefinirProxy() });
            }

            // The setting is in seconds and Timeout expects milliseconds, so "30" becomes 30000. A
            // non-numeric setting makes Convert.ToInt32 throw before any request is sent.
            Int32 iTempo = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoWebService.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, servicoWeb, new object[] { iTempo });

            // XMLNFeDados supplies the name of the send file, which is used only to name the
            // backup copy.
            string uri_envioNFe = objeto_servicoNFe.InvokeMember("XMLNFeDados", System.Reflection.BindingFlags.GetProperty, null, servicoNFe, null).ToString();
            // The signed request is backed up before the first attempt, so a copy exists even if
            // every attempt fails.
            GeraXmlPrefeitura(this.XmlEnvio, uri_envioNFe);

            //Envia requisições na quantidade de vezes de acordo com as tentativas
            for (int x = 1; x <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); x++)
            {

                try
                {
                    // Throwing here sends a missing connection through the same catch as a service
                    // error; the catch later recognises this message text.
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET"+Environment.NewLine+"Nota: "+docto.Numero);

                    // InvokeMember wraps exceptions raised by the remote method in
                    // TargetInvocationException, which is why the catch prefers InnerException.
                    XmlNode retornoWebService = (XmlNode)tipoWebService.InvokeMember("RecebeLoteRPS", System.Reflection.BindingFlags.InvokeMethod, null, servicoWeb, new object[] { No });
                    // The raw response XML is handed back to the caller; it is parsed later by
                    // LeReciboEnvio.
                    objeto_servicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { retornoWebService.OuterXml });

                    bRetorno = true;
                }
                catch (Exception ex)
                {
                    bRetorno = false;

                    // Only the last attempt logs, records a pending file and rethrows; earlier
                    // attempts just wait and retry.
                    if (x == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        // The upper-cased message is matched against the text thrown by the
                        // connection check, so only that case is recorded as an Internet pending
                        // file. Service errors wrapped by reflection carry a different outer
                        // message and go to XmlPendenciaEnvioNFSe.
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                            objeto_servicoNFe.InvokeMember("XmlPendenciaInternetNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        else
                            objeto_servicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        // A new Exception is thrown carrying only the message text, taken from the
                        // inner exception when there is one, so the caller sees the service's own
                        // message instead of the reflection wrapper's.
                        if (ex.InnerException == null)
                        {
                            throw new Exception(ex.Message);
                        }
                        else
                        {
                            throw new Exception(ex.InnerException.Message);
                        }
                    }
                    else
                    {
                        // Intervalo is in seconds, so "5" waits 5000 ms; no wait follows the last
                        // attempt, because that attempt throws.
                        Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }


                // Leaves the loop on the first success. Since the last failure throws, false can
                // only come back when the loop never ran.
                if (bRetorno)
                    break;
            }

            return bRetorno; 
        }

        /// <summary>
        /// Faz a comunicação com webservice para obter o resultado do processamento do lote de nota de serviço.
        /// </summary>
        public void SituacaoLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            //Carregar o arquivo de retorno
            XmlDocument xmlRetorno = new XmlDocument();
            // arqRetorno is the saved response of an earlier lot send; only its protocol is needed
            // here.
            xmlRetorno.Load(arqRetorno);

            string protocolo = String.Empty;
            string numeroLote = String.Empty; 

            RetornoXMLAbrasf004 xmlBuilderRetorno = new RetornoXMLAbrasf004();
            // Fills numeroLote and protocolo by ref; only protocolo is used to build the status
            // query.
            xmlBuilderRetorno.EnviarLoteRpsResposta(xmlRetorno.OuterXml, ref  numeroLote, ref  protocolo);
            
            //Montar o XML de envio
            MontaXMLAbrasf004 montaXML = new MontaXMLAbrasf004(docto);
            // Unlike the send and cancel requests, this query is not signed before being sent.
            XmlEnvio = montaXML.ConsultarSituacaoLoteRpsEnvio(protocolo);

            Auxiliar objAux = new Auxiliar();
            // The string overload is given the XML text itself, not a file path.
            XmlNode No = objAux.StringToXmlNode(XmlEnvio, false);

            object servicoWeb = null;
            object metodo = null;

            OperacoesWSNFSeFact webService = new OperacoesWSNFSeFact();
            webService.SituacaoLote(ref servicoWeb, ref metodo);
            Type tipoWebService = servicoWeb.GetType();
            Type objeto_servicoNFe = servicoNFe.GetType();


            //Configura as propriedades que serão utilizadas na chamada do webservices.
            Certificado.RelacionarCertObj(servicoWeb);
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoWebService.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, servicoWeb, new object[] { Proxy.DefinirProxy() });
            }

            Int32 iTempo = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoWebService.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, servicoWeb, new object[] { iTempo });

            // Each status reply of "2" uses up one attempt. If every attempt returns "2", the loop
            // ends quietly, with XMLNFeRetorno not set and consultaLote unchanged.
            for (int x = 1; x <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); x++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    XmlNode retornoWebService = (XmlNode)tipoWebService.InvokeMember("ConsultarSituacaoLoteRPS", System.Reflection.BindingFlags.InvokeMethod, null, servicoWeb, new object[] { No });

                    //Retornar de acordo com a situação informada
                    string situacao = String.Empty;
                    // Extracts the situation code from the reply into situacao by ref.
                    xmlBuilderRetorno.ConsultarSituacaoLoteRpsResposta(retornoWebService.OuterXml, ref situacao);
                    
                    // With "3" or "4" the method returns without storing the reply, leaving the
                    // fetch to ConsultaLote. Any other value, including an empty string, stores
                    // this status reply as the result.
                    switch (situacao)
                    { 
                        case "2":
                            //Lote não processado, realizar outra tentativa.
                            Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                            break;
                        case "3":
                            //Lote processado com erro
                            consultaLote = true;
                            return;
                        case "4":
                            //Lote processado com sucesso com a alerta
                            consultaLote = true;
                            return;
                        default:
                            //Lote processado com sucesso, configurar o retorno 
                            objeto_servicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { retornoWebService.OuterXml });
                            return;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure on the last attempt is recorded with XmlPendenciaRetornoNFSe,
                    // whatever its cause.
                    if (x == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        objeto_servicoNFe.InvokeMember("XmlPendenciaRetornoNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        if (ex.InnerException == null)
                        {
                            throw new Exception(ex.Message);
                        }
                        else
                        {
                            throw new Exception(ex.InnerException.Message);
                        }
                    }
                    else
                    {
                        Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }
            }
        }

        /// <summary>
        /// Faz uma consulta na Nota de serviço pela referencia de RPS. 
        /// </summary>
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            bool bRetorno = false;

            MontaXMLAbrasf004 montaXML = new MontaXMLAbrasf004(docto);
            // The query by RPS reference is built from the document and, like the status query, is
            // sent unsigned.
            XmlEnvio = montaXML.ConsultarNfseRpsEnvio();

            Auxiliar objAux = new Auxiliar();
            XmlNode No = objAux.StringToXmlNode(XmlEnvio, false);
       
            object servicoWeb = null;
            object metodo = null;

            OperacoesWSNFSeFact webService = new OperacoesWSNFSeFact();
            // The service object comes from the same factory method RecepcaoLote uses; the member
            // invoked on it further down is ConsultarNFSEPorRPS.
            webService.RecepcaoLote(ref servicoWeb, ref metodo);

            Type tipoWebService = servicoWeb.GetType();
            Type objeto_servicoNFe = servicoNFe.GetType();

            //Configura as propriedades que serão utilizadas na chamada do webservices.
            Certificado.RelacionarCertObj(servicoWeb);
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoWebService.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, servicoWeb, new object[] { Proxy.DefinirProxy() });
            }

            Int32 iTempo = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoWebService.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, servicoWeb, new object[] { iTempo });

            //Envia requisições na quantidade de vezes de acordo com as tentativas
            for (int x = 1; x <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); x++)
            {

                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    // The full request XML is logged on every attempt, not just the first.
                    LogApp.WriteMsg("Enviando consulta de NFS-e por RPS: " + XmlEnvio);
                    XmlNode retornoWebService = (XmlNode)tipoWebService.InvokeMember("ConsultarNFSEPorRPS", System.Reflection.BindingFlags.InvokeMethod, null, servicoWeb, new object[] { No });
                    objeto_servicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { retornoWebService.OuterXml });

                    bRetorno = true;
                }
                catch (Exception ex)
                {
                    bRetorno = false;

                    // On the last attempt this method only logs and rethrows; it records no
                    // pending file.
                    if (x == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        if (ex.InnerException == null)
                        {
                            throw new Exception(ex.Message);
                        }
                        else
                        {
                            throw new Exception(ex.InnerException.Message);
                        }
                    }
                    else
                    {
                        Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }


                if (bRetorno)
                    break;
            }
            // True once a response is stored; false only when Tentativas allows no attempt.
            return bRetorno;
        }

        /// <summary>
        /// Faz a consulta de lote baseado na situação do lote.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {

            // SituacaoLote may throw or store the final reply itself. The full lot is fetched only
            // when it reported situation "3" or "4" through the flag.
            SituacaoLote(servicoNFe, arqRetorno, docto, finalArqEnvio, finalArqRetorno);
            if(!consultaLote)
                return;

            //Carregar o arquivo de retorno
            XmlDocument xmlRetorno = new XmlDocument();
            // The same saved send response is read again to recover the protocol for the lot
            // query.
            xmlRetorno.Load(arqRetorno);

            string protocolo = String.Empty;
            string numeroLote = String.Empty;

            RetornoXMLAbrasf004 xmlBuilderRetorno = new RetornoXMLAbrasf004();
            xmlBuilderRetorno.EnviarLoteRpsResposta(xmlRetorno.OuterXml, ref  numeroLote, ref  protocolo);

            //Montar o XML de envio
            MontaXMLAbrasf004 montaXML = new MontaXMLAbrasf004(docto);
            // Builds the request that asks for the processed lot by protocol.
            XmlEnvio = montaXML.ConsultarLoteRps(protocolo);

            Auxiliar objAux = new Auxiliar();
            XmlNode No = objAux.StringToXmlNode(XmlEnvio, false);

            object servicoWeb = null;
            object metodo = null;

            OperacoesWSNFSeFact webService = new OperacoesWSNFSeFact();
            // Uses the same factory method as the status query to obtain the service object.
            webService.SituacaoLote(ref servicoWeb, ref metodo);
            Type tipoWebService = servicoWeb.GetType();
            Type objeto_servicoNFe = servicoNFe.GetType();


            //Configura as propriedades que serão utilizadas na chamada do webservices.
            Certificado.RelacionarCertObj(servicoWeb);
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoWebService.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, servicoWeb, new object[] { Proxy.DefinirProxy() });
            }

            Int32 iTempo = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoWebService.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, servicoWeb, new object[] { iTempo });

            for (int x = 1; x <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); x++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    XmlNode retornoWebService = (XmlNode)tipoWebService.InvokeMember("ConsultarLoteRPS", System.Reflection.BindingFlags.InvokeMethod, null, servicoWeb, new object[] { No });

                    objeto_servicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { retornoWebService.OuterXml });
                   
                    // Leaves the loop as soon as the lot response is stored, so no flag variable
                    // is needed here.
                    break;

                }
                catch (Exception ex)
                {
                    if (x == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        // On the last attempt the pending file is recorded before the exception is
                        // rethrown.
                        objeto_servicoNFe.InvokeMember("XmlPendenciaRetornoNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        if (ex.InnerException == null)
                        {
                            throw new Exception(ex.Message);
                        }
                        else
                        {
                            throw new Exception(ex.InnerException.Message);
                        }
                    }
                    else
                    {
                        Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

            }

        }

        /// <summary>
        /// Efetua o cancelamento da NFSe na prefeitura. 
        /// </summary>
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            //Primeiro montamos o XML de envio
            MontaXMLAbrasf004 montaXML = new MontaXMLAbrasf004(docto);
            // The cancellation request is built from the document and then signed through a
            // temporary file, exactly as in RecepcaoLote.
            XmlEnvio = montaXML.CancelarNfseEnvio();
           
            Random ranNumber = new Random(DateTime.Now.Millisecond);

            // The same temporary-name scheme as the send: folder, backslash, fixed name and a
            // random number.
            string vArqTmp = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + @"AssinandoNFSe.tmp" + ranNumber.Next();

            //Aponta assinatura digital no txt-nfse e gera documento assinado em temp
            OperacoesArquivo.CriaArquivo(vArqTmp, XmlEnvio);
            Assinatura.AssinaXml(vArqTmp, false);

            Auxiliar objauxiliar = new Auxiliar();
            // Reads the signed temporary file before deletion; the node sent as CancelamentoNFSE
            // comes from here.
            XmlNode No = objauxiliar.StringToXmlNode(vArqTmp);

            StreamReader objReader;
            objReader = new StreamReader(vArqTmp);
            XmlEnvio = objReader.ReadToEnd();
            objReader.Close();
            objReader.Dispose();
            objReader = null;

            // Unlike RecepcaoLote, no backup copy of the signed cancellation is written.
            OperacoesArquivo.Deleta(vArqTmp);

            bool bRetorno = false;
            object servicoWeb = null;
            object metodo = null;

            OperacoesWSNFSeFact webService = new OperacoesWSNFSeFact();
            // The service object comes from the factory method named for lot sending;
            // CancelamentoNFSE is then invoked on it.
            webService.RecepcaoLote(ref servicoWeb, ref metodo);

            Type tipoWebService = servicoWeb.GetType();
            Type objeto_servicoNFe = servicoNFe.GetType();

            //Configura as propriedades que serão utilizadas na chamada do webservices.
            Certificado.RelacionarCertObj(servicoWeb);
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoWebService.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, servicoWeb, new object[] { Proxy.DefinirProxy() });
            }

            Int32 iTempo = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoWebService.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, servicoWeb, new object[] { iTempo });

            //Envia requisições na quantidade de vezes de acordo com as tentativas
            for (int x = 1; x <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); x++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    // The raw cancellation response is stored; LeRetornoCancelamento parses it
                    // later.
                    XmlNode retornoWebService = (XmlNode)tipoWebService.InvokeMember("CancelamentoNFSE", System.Reflection.BindingFlags.InvokeMethod, null, servicoWeb, new object[] { No });
                    objeto_servicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { retornoWebService.OuterXml });

                    bRetorno = true;
                }
                catch (Exception ex)
                {
                    bRetorno = false;

                    if (x == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        // The same message test as in RecepcaoLote decides between the Internet
                        // and the send pending files.
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                            objeto_servicoNFe.InvokeMember("XmlPendenciaInternetNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        else
                            objeto_servicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        if (ex.InnerException == null)
                        {
                            throw new Exception(ex.Message);
                        }
                        else
                        {
                            throw new Exception(ex.InnerException.Message);
                        }
                    }
                    else
                    {
                        Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

                if (bRetorno)
                    break;
            }

            // As in RecepcaoLote, false means the loop never ran, since a failure on the last
            // attempt throws.
            return bRetorno;
        }

         
        /// <summary>
        /// Le o id do retorno que será enviado ao TSSNFSe.DLL.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            string protocolo = String.Empty;
            string numeroLote = String.Empty; 


            RetornoXMLAbrasf004 xmlBuilderRetorno = new RetornoXMLAbrasf004();
            // The string returned by the parser is both kept in XmlRetorno and returned; the lot
            // number and protocol it fills are discarded.
            this.XmlRetorno = xmlBuilderRetorno.EnviarLoteRpsResposta(retorno, ref numeroLote, ref protocolo); 
            return this.XmlRetorno;
        }

        /// <summary>
        /// Le o retorno da consulta de lote para retornar para a TOTVS. Este retorno é utilizado pela TSSNFSe.dll e a TSSForAll.dll.
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            // GetType is called outside the try, so a null servicoNFe raises an exception from
            // this method instead of producing the error reply.
            Type objeto_servicoNFe = servicoNFe.GetType();

            try
            {
                string strXml = String.Empty; 

                RetornoXMLAbrasf004 xmlBuilderRetorno = new RetornoXMLAbrasf004();
                // The parser returns a summary and may also fill strXml with extra XML;
                // XMLNFeRetorno gets strXml when it is non-empty, otherwise the summary.
                this.XmlRetorno = xmlBuilderRetorno.ConsultaLoteRpsResposta(retorno, ref strXml); 

                if (!String.IsNullOrEmpty(strXml))
                {
                    objeto_servicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { strXml }); ;
                }
                else 
                {
                    objeto_servicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { this.XmlRetorno });
                }

                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno) " + XmlRetorno);
            }
            catch (Exception ex)
            {
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: " + ex.Message);

                // Any parse or reflection failure is replaced by fixed error 200, which is both
                // stored on servicoNFe and returned.
                XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                objeto_servicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Le o retorno dos cancelamentos de NFS-e
        /// </summary>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            try
            {
                string noRetorno = String.Empty;

                //Configurar caminho do retorno conforme o XSD
                RetornoXMLAbrasf004 xmlBuilderRetorno = new RetornoXMLAbrasf004();
                // The parser returns a summary and may fill noRetorno; the choice below mirrors
                // LeReciboConsultaLote.
                this.XmlRetorno = xmlBuilderRetorno.CancelarNfseResposta(retorno, ref noRetorno);

                Type objeto_servicoNFe = servicoNFe.GetType();

                //Neste caso não tem a nota no retorno, mas caso seja implementado alguma nota de retorno será sempre utilizado
                if (!string.IsNullOrEmpty(noRetorno))
                {
                    objeto_servicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { noRetorno });
                }
                else
                {
                    objeto_servicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { this.XmlRetorno });
                }
            }
            catch (Exception ex)
            {
                // The exception message becomes the error description. Unlike
                // LeReciboConsultaLote, XMLNFeRetorno is not set in this case.
                XmlRetorno = "<Erro>200</Erro><DescErro>" + ex.Message + "</DescErro>";
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Este método carrega o XML e verifica se o RPS já foi enviado
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            // The check is case-insensitive through ToUpper, so a reply holding an element with
            // value E10, or the text "Rps já informado", returns true. A null reply throws.
            if (retorno.ToUpper().Contains(">E10<") || retorno.ToUpper().Contains("RPS JÁ INFORMADO"))
                return true;    
            
            return false;
        }

        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            // The XML arrives as an object and is turned into text with ToString.
            string xmlEnvio = xml.ToString();
            // The backup name comes from ExtraiNomeArq applied to nomeArquivoEnvio with the
            // EXT_NFCE_ENV + ".XML" ending, followed by "-NFCE-ENV-TRANSF.XML", inside
            // PastaEnviadoProcessamento.
            string arqEnvioTransf = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";
            // The file is written, handed to GravaBackup and then deleted, so only the backup copy
            // remains.
            OperacoesArquivo.CriaArquivo(arqEnvioTransf, xmlEnvio);
            OperacoesArquivo.GravaBackup(arqEnvioTransf, "");
            OperacoesArquivo.Deleta(arqEnvioTransf);

            // The whole request XML is written to the log.
            LogApp.WriteMsg("Enviando XML: " + xml);
        }
    }
}
