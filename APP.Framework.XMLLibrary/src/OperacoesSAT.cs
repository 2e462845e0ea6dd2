/*
 * Drives a SAT fiscal device for sales and cancellations read from XML files, and exposes the
 * device's administrative commands. Sat() loads the file named by XMLNFeDados, turns it into a
 * device model, serializes it to UTF-8 XML, and sends it through the ISat connection chosen in the
 * constructor. It then splits the pipe-delimited reply and writes a retEmissaoSat or retCancSat
 * document through TrataRetornoSAT. Before each sale is sent, a ControleSAT record holds the
 * session number, series, document number and key, so a run that stops mid-sale can query that
 * session on the next call instead of sending again. Most administrative methods draw a fresh
 * session number from the connection and wrap the reply in a MensagemSat, and several translate
 * known return codes into text.
 */
using System;
using System.Text;
using System.Xml;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// One instance serves one input file at a time. Sat() and TrataRetornoSAT both build their
    /// output names from XMLNFeDados, so it must point at the file being processed before either
    /// runs.
    /// </summary>
    public class OperacoesSAT
    {
        /// <summary>
        /// Device driver picked once in the constructor. Every device call in this class goes
        /// through it, and most calls first ask it for a new session number with CFeNumeroSessao.
        /// </summary>
        private Sat.Interfaces.ISat conexaoSAT;
        /// <summary>
        /// Full path of the input XML. carregarDocumentoEnvio loads it, Sat() picks sale or
        /// cancellation by the extension text it contains, and output file names derive from it. It
        /// is deleted after a handled reply, or moved to the error folder when an exception is
        /// caught.
        /// </summary>
        public string XMLNFeDados { get; set; }
        /// <summary>
        /// Helper used only to produce the distribution XML after a successful sale or
        /// cancellation.
        /// </summary>
        Auxiliar aux = new Auxiliar();
        /// <summary>
        /// Persistent record of the sale in progress. Sat() treats 0 from obterSessao as no stored
        /// sale, saves one with armazenarSessao before sending, reads its key with obterChv and
        /// clears it with removerControle.
        /// </summary>
        private Sat.ControleSAT controle = new Sat.ControleSAT();
        /// <summary>
        /// Only the exact text DIMEP selects the Dimep client. Any other value, including different
        /// case or null, selects the Bematech client.
        /// </summary>
        public OperacoesSAT()
        { 
            if(Database.XMLDatabase.ConfiguracaoEmpresa.FabricanteSat == "DIMEP")
            {
                conexaoSAT = new Dimep.CFeDllClienteDimep();
            }
            else
            {
                conexaoSAT = new Dimep.CFeDllClienteBematech();
            }

        }
        /// <summary>
        /// Processes the file in XMLNFeDados end to end. The document is loaded first, so
        /// unreadable XML goes straight to the catch block. The sale branch runs when the
        /// upper-cased path contains EXT_SAT_ENV, and the cancellation branch when it contains
        /// EXT_SAT_EVENT. The two checks are independent, and a path with neither does nothing
        /// further.
        /// </summary>
        public void Sat()
        {
            try
            {
                string resposta = string.Empty;
                XmlDocument doc = carregarDocumentoEnvio();

                string stringXmlRet = "";
                string stringXmlRetSaida = "";
                string pathXmlRetSaida = "";
                string arqMsgSefaz = "";
                // _novaSessao means a new session number must be drawn just before sending.
                // _vendaInconclusiva means the sale still has to be written out and sent, as
                // opposed to recovered from an earlier session.
                bool _novaSessao = false;
                bool _vendaInconclusiva = false;

                #region SAT Envio

                // The comparison uses the upper-cased path, so it only matches if EXT_SAT_ENV is
                // configured in upper case.
                if (XMLNFeDados.ToUpper().Contains(Database.XMLDatabase.ConfiguracaoEmpresa.EXT_SAT_ENV) == true)
                {
                    string serie = string.Empty;
                    string chNFe = string.Empty;
                    int numeroDoc = 0;

                    // Series, number and key come from the NFe document so the session record can
                    // identify this sale.
                    obterDadosEnvio(out serie, out numeroDoc, out chNFe, doc);

                    LogApp.WriteMsg("Enviando nota SAT");

                    // The configured activation code goes with both the session query and the
                    // sale.
                    string _codigoSAT = Database.XMLDatabase.ConfiguracaoEmpresa.CodigoAtivacaoSat;

                    // Assume the sale has to be sent; only the recovery path below clears this.
                    _vendaInconclusiva = true;

                    // A stored session means an earlier run recorded a sale and did not finish
                    // handling its reply. A result of 0 is taken as no stored sale, so a new
                    // session number is drawn just before sending.
                    int _numeroSessao = controle.obterSessao();
                    if (_numeroSessao == 0)
                    {
                        _novaSessao = true;
                    }
                    else
                    {
                        // validarSessao receives this file's series and number. When it returns
                        // false, the method returns without sending, deleting or moving anything,
                        // so the input stays in place.
                        if (controle.validarSessao(serie, numeroDoc) == false)
                        {
                            return;
                        }

                        // Asks the device about the stored session number; the query itself runs
                        // under a new session number from the driver.
                        resposta = conexaoSAT.CFeConsultarNumeroSessao(conexaoSAT.CFeNumeroSessao(), _codigoSAT, _numeroSessao);
                        // 11003 is the code ConfigurarInterfaceDeRede reports as a missing
                        // session. A reply containing it means the sale is sent again under the
                        // stored number. Any other reply is parsed below in place of a sale reply,
                        // with the key taken from the stored record and the record cleared.
                        if (resposta.Contains("11003"))
                        {
                            _novaSessao = false;
                        }
                        else
                        {
                            _vendaInconclusiva = false;
                            chNFe = controle.obterChv();
                            controle.removerControle();
                        }
                    }

                    #region TRATANDO XML

                    // Converts the loaded NFe document into the device's sale model; the model is
                    // built even on the recovery path, where it is not sent.
                    APP.Framework.ModeloSat.MSat modeloSat = APP.Framework.XMLLibrary.Sat.TrataXMLSat.CriaModeloNFSat(doc);

                    XmlSerializer _serializer = new XmlSerializer(modeloSat.GetType());

                    // A plain StringWriter reports UTF-16, which XmlWriter copies into the XML
                    // declaration; this subclass makes it declare UTF-8.
                    var _stringWriter = new Utf8StringWriter();
                    XmlWriter Writer = XmlWriter.Create(_stringWriter);
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                    // Mapping the empty prefix to the empty namespace stops XmlSerializer adding
                    // the xsi and xsd namespace declarations to the root element.
                    ns.Add(string.Empty, string.Empty);

                    _serializer.Serialize(Writer, modeloSat, ns);

                    // docToString is what the device receives and what is saved as the sent file;
                    // the loaded doc is kept separately for the -PLUS copy.
                    string docToString = _stringWriter.ToString();

                    string pathEnviado = string.Empty;
                    string xml_path_envio = string.Empty;
                    #endregion

                    // Only a sale that has to be sent gets files and a device call. On the
                    // recovery path both paths stay empty and resposta holds the session query
                    // reply.
                    if (_vendaInconclusiva)
                    {
                        // The serialized sale goes into the processing folder under the input's
                        // base name plus EXT_SAT_ENV and .XML, and is then backed up as -Cfe
                        // Envio.
                        xml_path_envio = Database.XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + OperacoesArquivo.ExtraiNomeArq(XMLNFeDados, Database.XMLDatabase.ConfiguracaoEmpresa.EXT_SAT_ENV + ".XML") + Database.XMLDatabase.ConfiguracaoEmpresa.EXT_SAT_ENV + ".XML";
                        OperacoesArquivo.CriaArquivo(xml_path_envio, docToString);

                        // A second file holds the original loaded document with -PLUS before .XML;
                        // this path is also handed to GeraXmlDistSAT after a successful emission.
                        pathEnviado = Database.XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + OperacoesArquivo.ExtraiNomeArq(XMLNFeDados, Database.XMLDatabase.ConfiguracaoEmpresa.EXT_SAT_ENV + ".XML") + Database.XMLDatabase.ConfiguracaoEmpresa.EXT_SAT_ENV + "-PLUS.XML";
                        OperacoesArquivo.CriaArquivo(pathEnviado, doc.OuterXml);

                        OperacoesArquivo.GravaBackup(xml_path_envio, "-Cfe Envio");

                        // The status query runs on its own new session number, and only a reply
                        // containing 08000 leads to sending. Anything else is reported as a sale
                        // error 08099 with the port message. The two files just written are then
                        // deleted and the method returns, leaving the input file in place.
                        if (conexaoSAT.CFeConsultarSat(conexaoSAT.CFeNumeroSessao()).Contains("08000"))
                        {
                            if (_novaSessao)
                            {
                                // A new session number is drawn only when none was stored; a
                                // resend keeps the stored number so the device sees the same
                                // session.
                                _numeroSessao = conexaoSAT.CFeNumeroSessao();
                            }
                            // The record is saved before the sale goes out. If the process stops
                            // during CFeEnviarDadosVenda, the next run finds it through
                            // obterSessao and queries this session instead of sending a second
                            // sale.
                            controle.armazenarSessao(_numeroSessao, serie, numeroDoc, chNFe);
                            resposta = conexaoSAT.CFeEnviarDadosVenda(_numeroSessao, _codigoSAT, docToString);
                        }
                        else
                        {
                            // The environment code is 1 when Ambiente upper-cases to PRODUÇÃO and
                            // 2 for any other value. Every reply document built in this method
                            // uses the same rule.
                            stringXmlRet = FormataRetornoEnvioErro(Database.XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper() == "PRODUÇÃO" ? "1" : "2", Database.XMLDatabase.ConfiguracaoEmpresa.Versao, _numeroSessao.ToString(), "08099", "08099", "Erro ao tentar abrir a porta de comunicacao", chNFe, "", "");

                            TrataRetornoSAT(stringXmlRet, Database.XMLDatabase.ConfiguracaoEmpresa.EXT_SAT_RETENV);

                            OperacoesArquivo.Deleta(xml_path_envio);
                            OperacoesArquivo.Deleta(pathEnviado);

                            return;
                        }
                    }


                    // The raw device reply is logged only when LogRetornoSessaoSAT is exactly SIM.
                    if (Database.XMLDatabase.ConfiguracaoEmpresa.LogRetornoSessaoSAT == "SIM")
                    {
                        LogApp.WriteMsg(string.Format("Retorno da sessão {0} enviada para o SAT: {1}", _numeroSessao, resposta));
                    }


                    bool _emitido = false;
                    // A reply without a pipe is only logged. The files and input are still deleted
                    // below, and the stored session record is left as it is.
                    if (resposta.Contains('|'))
                    {
                        // Field 1 holds the return code. Only 06000 sets _emitido; every other
                        // listed code is just logged, and an unlisted code falls through with no
                        // log.
                        string[] result = resposta.Split('|');
                        switch (result[1].Trim())
                        {
                            case "06000":
                                LogApp.WriteMsg("Emitido com sucesso + conteúdo da nota.");
                                _emitido = true;
                                break;

                            case "06001":
                                LogApp.WriteMsg("Código de ativação inválido.");
                                break;

                            case "06002":
                                LogApp.WriteMsg("SAT ainda não ativado.");
                                break;

                            case "06003":
                                LogApp.WriteMsg("SAT não vinculado ao AC.");
                                break;

                            case "06004":
                                LogApp.WriteMsg("Vinculação do AC não confere.");
                                break;

                            case "06005":
                                LogApp.WriteMsg("Tamanho do CF-e-SAT superior a 1.500KB.");
                                break;

                            case "06006":
                                LogApp.WriteMsg("SAT bloqueado pelo contribuinte.");
                                break;

                            case "06007":
                                LogApp.WriteMsg("SAT bloqueado pela SEFAZ.");
                                break;

                            case "06008":
                                LogApp.WriteMsg("SAT bloqueado por falta de comunicação.");
                                break;

                            case "06009":
                                LogApp.WriteMsg("SAT bloqueado, código de ativação incorreto.");
                                break;

                            case "06010":
                                LogApp.WriteMsg("Erro de validação do conteúdo.");
                                // For a validation error, the device's own message in field 3 is
                                // logged after the fixed text.
                                if (result[3] != null)
                                    LogApp.WriteMsg(result[3]);
                                break;

                            case "06098":
                                LogApp.WriteMsg("SAT em processamento. Tente novamente.");
                                break;

                            case "06099":
                                LogApp.WriteMsg("Erro desconhecido na emissão.");
                                break;
                        }

                        #region Processando Retorno do SAT

                        if (_emitido)
                        {
                            // Field 6 is the issued CF-e in Base64, decoded as UTF-8 into
                            // arquivoCFeBase. The other fields map by position: 0 session, 1
                            // return code, 2 error code, 3 message, 4 and 5 SEFAZ code and text, 7
                            // date as yyyyMMddHHmmss, 8 query key, 9 total, 10 CPF or CNPJ, 11 QR
                            // code signature. A success reply therefore needs at least 12 fields.
                            byte[] outArray = Convert.FromBase64String(result[6]);
                            string xmlAutorizado = Encoding.UTF8.GetString(outArray);
                            // chNFe is the key read from the input or, after recovery, the one
                            // taken from the stored record.
                            stringXmlRet = FormataRetornoEnvioSucesso(Database.XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper() == "PRODUÇÃO" ? "1" : "2", Database.XMLDatabase.ConfiguracaoEmpresa.Versao, result[0], result[1], result[2], result[3], result[4], result[5], xmlAutorizado, result[7], result[8], chNFe, result[9], result[10], result[11]);
                            TrataRetornoSAT(stringXmlRet, Database.XMLDatabase.ConfiguracaoEmpresa.EXT_SAT_RETENV);
                            #region Gera distribuição XML
                            // The distribution XML is built from the -PLUS path, the serialized
                            // sale, the decoded CF-e, the query key in field 8 and the session
                            // number.
                            aux.GeraXmlDistSAT(XMLNFeDados, pathEnviado, docToString, xmlAutorizado, result[8], _numeroSessao.ToString(), chNFe);
                            #endregion
                        }
                        else
                        {
                            // If chNFe is still empty here, it is read again from the input
                            // document.
                            if (chNFe.Trim() == "")
                            {
                                obterDadosEnvio(out serie, out numeroDoc, out chNFe, doc);
                            }
                            // Error replies use fields 0 to 5 only, with the NFe key placed
                            // between the message and the SEFAZ fields.
                            stringXmlRet = FormataRetornoEnvioErro(Database.XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper() == "PRODUÇÃO" ? "1" : "2", Database.XMLDatabase.ConfiguracaoEmpresa.Versao, result[0], result[1], result[2], result[3], chNFe, result[4], result[5]);
                            TrataRetornoSAT(stringXmlRet, Database.XMLDatabase.ConfiguracaoEmpresa.EXT_SAT_RETENV);
                        }

                        #region Gera aviso SEFAZ retorno

                        // When the reply carries both a SEFAZ code and text, they are written as a
                        // retMsgSEFAZ file stamped with the current local time and backed up as
                        // -Msg Sefaz. The file itself is deleted a few lines below, so only the
                        // backup remains.
                        if (result[4] != string.Empty && result[5] != string.Empty)
                        {
                            stringXmlRetSaida = FormataRetornoMsgSefaz(DateTime.Now.ToString(), result[4], result[5]);
                            arqMsgSefaz = Database.XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + OperacoesArquivo.ExtraiNomeArq(XMLNFeDados, Database.XMLDatabase.ConfiguracaoEmpresa.EXT_SAT_ENV + ".XML") + Database.XMLDatabase.ConfiguracaoEmpresa.EXT_SAT_RETMSG + "-Msg-Sefaz.XML";

                            OperacoesArquivo.CriaArquivo(arqMsgSefaz, stringXmlRetSaida);

                            OperacoesArquivo.GravaBackup(arqMsgSefaz, "-Msg Sefaz");
                        }
                        #endregion

                        OperacoesArquivo.Deleta(pathXmlRetSaida);
                        OperacoesArquivo.Deleta(arqMsgSefaz);
                        // Any pipe-delimited reply, success or not, clears the stored session
                        // record, so the next file starts with a new session.
                        controle.removerControle();
                        #endregion
                    }
                    else
                    {
                        LogApp.WriteMsg("Retono não tratado (ausência '|')");
                    }
                    // The sent files and the input are deleted whatever the outcome once this
                    // point is reached.
                    OperacoesArquivo.Deleta(xml_path_envio);
                    OperacoesArquivo.Deleta(XMLNFeDados);
                    OperacoesArquivo.Deleta(pathEnviado);
                    // This exact text is taken as the device being unplugged or inactive, and is
                    // only logged.
                    if (resposta.Equals("Erro ao tentar abrir a porta de comunicacao"))
                    {
                        LogApp.WriteMsg("Dispositivo SAT Desplugado ou Inativo");
                    }
                }
                #endregion

                #region SAT Cancelamento
                // Cancellation branch. As in the sale branch, EXT_SAT_EVENT must be configured in
                // upper case to match.
                if (XMLNFeDados.ToUpper().Contains(Database.XMLDatabase.ConfiguracaoEmpresa.EXT_SAT_EVENT) == true)
                {
                    string chNFe = string.Empty;
                    string chCFe = string.Empty;


                    // Reads chCFe and chNFe from each evento under envEvento. When several events
                    // exist the last one found wins, and a missing element leaves its key empty.
                    foreach (XmlElement select_node in doc.GetElementsByTagName("envEvento"))
                    {
                        foreach (XmlElement an_element in select_node.GetElementsByTagName("evento"))
                        {
                            if (an_element.GetElementsByTagName("chCFe")[0] != null)
                            {
                                chCFe = an_element.GetElementsByTagName("chCFe")[0].InnerText;
                            }

                            if (an_element.GetElementsByTagName("chNFe")[0] != null)
                            {
                                chNFe = an_element.GetElementsByTagName("chNFe")[0].InnerText;
                            }
                        }
                    }



                    LogApp.WriteMsg("Cancelando nota SAT");

                    // This session number serves the status query and is the one reported if that
                    // check fails; the cancel call itself draws a new one.
                    int _numeroSessaoCanc = conexaoSAT.CFeNumeroSessao();
                    string _codigoSAT = Database.XMLDatabase.ConfiguracaoEmpresa.CodigoAtivacaoSat;

                    //Serializa o modelo de cancelamento do SAT
                    APP.Framework.ModeloSat.MSatCanc modeloSatCanc = APP.Framework.XMLLibrary.Sat.TrataXMLSat.CriaModeloCancSat(doc);

                    XmlSerializer _serializer = new XmlSerializer(modeloSatCanc.GetType());

                    var _stringWriter = new Utf8StringWriter();
                    XmlWriter Writer = XmlWriter.Create(_stringWriter);
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                    ns.Add(string.Empty, string.Empty);

                    _serializer.Serialize(Writer, modeloSatCanc, ns);
                    string docToString = _stringWriter.ToString();

                    // The cancellation file is named with EXT_SAT_EVENT, while the copy of the
                    // original document uses the sale extension and -PLUS, the same name the sale
                    // branch uses.
                    string xml_path_canc = Database.XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + OperacoesArquivo.ExtraiNomeArq(XMLNFeDados, Database.XMLDatabase.ConfiguracaoEmpresa.EXT_SAT_EVENT + ".XML") + Database.XMLDatabase.ConfiguracaoEmpresa.EXT_SAT_EVENT + ".XML";

                    string pathEnviado = Database.XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + OperacoesArquivo.ExtraiNomeArq(XMLNFeDados, Database.XMLDatabase.ConfiguracaoEmpresa.EXT_SAT_ENV + ".XML") + Database.XMLDatabase.ConfiguracaoEmpresa.EXT_SAT_ENV + "-PLUS.XML";
                    OperacoesArquivo.CriaArquivo(pathEnviado, doc.OuterXml);
                    OperacoesArquivo.CriaArquivo(xml_path_canc, docToString);

                    // The serialized cancellation is kept only as a -Cfe Envio backup; the working
                    // copy is deleted at once.
                    OperacoesArquivo.GravaBackup(xml_path_canc, "-Cfe Envio");

                    OperacoesArquivo.Deleta(xml_path_canc);

                    string respostaConsultaSat = conexaoSAT.CFeConsultarSat(_numeroSessaoCanc);

                    // The cancel is sent only when the status reply is not the port error text and
                    // contains 08000. Otherwise a retCancSat error with 08099 is written and the
                    // method returns without deleting the input or the -PLUS copy.
                    if (respostaConsultaSat != "Erro ao tentar abrir a porta de comunicacao" && respostaConsultaSat.Contains("08000"))
                    {
                        _numeroSessaoCanc = conexaoSAT.CFeNumeroSessao();
                        // The CF-e key read from the event identifies the sale to cancel, and the
                        // serialized cancellation model is sent with it.
                        resposta = conexaoSAT.CFeCancelarUltimaVenda(_numeroSessaoCanc, _codigoSAT, chCFe, docToString);
                    }
                    else
                    {
                        stringXmlRet = FormataRetornoCancelamentoErro(Database.XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper() == "PRODUÇÃO" ? "1" : "2", Database.XMLDatabase.ConfiguracaoEmpresa.Versao, _numeroSessaoCanc.ToString(), "08099", "0000", "Erro ao tentar abrir a porta de comunicacao", chNFe, chCFe, "0000", "0000");

                        TrataRetornoSAT(stringXmlRet, Database.XMLDatabase.ConfiguracaoEmpresa.EXT_SAT_RETEVENT);
                        return;
                    }


                    bool _cancelado = false;

                    if (resposta.Contains('|'))
                    {
                        string[] _retornoCancelar = resposta.Split('|');

                        // Only 07000 sets _cancelado; other listed codes are logged and unlisted
                        // codes pass without a log.
                        switch (_retornoCancelar[1].Trim())
                        {
                            case "07000":
                                LogApp.WriteMsg("Cupom cancelado com sucesso + conteúdo CF-e-SAT cancelado.");
                                _cancelado = true;
                                break;
                            case "07001":
                                LogApp.WriteMsg("Código de ativação inválido.");
                                break;
                            case "07002":
                                LogApp.WriteMsg("Cupom inválido.");
                                break;
                            case "07003":
                                LogApp.WriteMsg("SAT bloqueado pelo contribuinte.");
                                break;
                            case "07004":
                                LogApp.WriteMsg("SAT bloqueado pela SEFAZ.");
                                break;
                            case "07005":
                                LogApp.WriteMsg("SAT bloqueado por falta de comunicação.");
                                break;
                            case "07006":
                                LogApp.WriteMsg("SAT bloqueado, código de ativação incorreto.");
                                break;
                            case "07007":
                                LogApp.WriteMsg("Erro de validação do conteúdo.");
                                break;
                            case "07098":
                                LogApp.WriteMsg("SAT em processamento. Tente novamente.");
                                break;
                            case "07099":
                                LogApp.WriteMsg("Erro desconhecido no cancelamento.");
                                break;
                        }
                        if (_cancelado == true)
                        {
                            // Same field layout as a successful sale, with the CF-e key added
                            // after the NFe key in the output document.
                            byte[] outArray = Convert.FromBase64String(_retornoCancelar[6]);
                            string xmlAutorizado = Encoding.UTF8.GetString(outArray);
                            stringXmlRet = FormataRetornoCancelamentoSucesso(Database.XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper() == "PRODUÇÃO" ? "1" : "2", Database.XMLDatabase.ConfiguracaoEmpresa.Versao, _retornoCancelar[0], _retornoCancelar[1], _retornoCancelar[2], _retornoCancelar[3], _retornoCancelar[4], _retornoCancelar[5], xmlAutorizado, _retornoCancelar[7], _retornoCancelar[8], chNFe, chCFe, _retornoCancelar[9], _retornoCancelar[10], _retornoCancelar[11]);
                            TrataRetornoSAT(stringXmlRet, Database.XMLDatabase.ConfiguracaoEmpresa.EXT_SAT_RETEVENT);
                            #region Gera distribuição XML
                            aux.GeraXmlDistSAT(XMLNFeDados, pathEnviado, docToString, xmlAutorizado, _retornoCancelar[8], _numeroSessaoCanc.ToString(), chNFe);
                            #endregion
                        }
                        else
                        {
                            // The message for an unsuccessful cancel comes from the driver's
                            // CFeTrataRetornoInconclusivoCancelamento, given the return code and
                            // the device's message, rather than from field 3 directly.
                            stringXmlRet = FormataRetornoCancelamentoErro(Database.XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper() == "PRODUÇÃO" ? "1" : "2", Database.XMLDatabase.ConfiguracaoEmpresa.Versao, _retornoCancelar[0], _retornoCancelar[1], _retornoCancelar[2], conexaoSAT.CFeTrataRetornoInconclusivoCancelamento(_retornoCancelar[1], _retornoCancelar[3]), chNFe, chCFe, _retornoCancelar[4], _retornoCancelar[5]);
                            TrataRetornoSAT(stringXmlRet, Database.XMLDatabase.ConfiguracaoEmpresa.EXT_SAT_RETEVENT);
                        }

                        #region Gera aviso SEFAZ retorno

                        // Same SEFAZ notice handling as the sale branch, named with the event
                        // extension.
                        if (_retornoCancelar[4] != string.Empty && _retornoCancelar[5] != string.Empty)
                        {
                            stringXmlRetSaida = FormataRetornoMsgSefaz(DateTime.Now.ToString(), _retornoCancelar[4], _retornoCancelar[5]);
                            arqMsgSefaz = Database.XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + OperacoesArquivo.ExtraiNomeArq(XMLNFeDados, Database.XMLDatabase.ConfiguracaoEmpresa.EXT_SAT_EVENT + ".XML") + Database.XMLDatabase.ConfiguracaoEmpresa.EXT_SAT_RETMSG + "-Msg-Sefaz.XML";

                            OperacoesArquivo.CriaArquivo(arqMsgSefaz, stringXmlRetSaida);

                            OperacoesArquivo.GravaBackup(arqMsgSefaz, "-Msg Sefaz");
                        }
                        #endregion

                        OperacoesArquivo.Deleta(pathXmlRetSaida);
                        OperacoesArquivo.Deleta(arqMsgSefaz);
                    }

                    // No session record is written or cleared for a cancellation. The input and
                    // -PLUS copy are deleted even when the reply has no pipe.
                    OperacoesArquivo.Deleta(XMLNFeDados);
                    OperacoesArquivo.Deleta(pathEnviado);

                    if (resposta.Equals("Erro ao tentar abrir a porta de comunicacao"))
                    {
                        LogApp.WriteMsg("Dispositivo SAT Desplugado ou Inativo");
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Any failure here is logged and the input is moved to PastaErroEnvio. This
                // includes a reply indexed past its last field, an invalid Base64 field, a bad
                // date or an unreadable input.
                LogApp.WriteMsg("Erro ao enviar o SAT: " + ex.Message);
                OperacoesArquivo.Move(XMLNFeDados, Database.XMLDatabase.ConfiguracaoEmpresa.PastaErroEnvio + "\\");
            }
        }

        /// <summary>
        /// Builds the retEmissaoSat document for an issued sale by string concatenation, placing
        /// each value between its tags as given. data must be in yyyyMMddHHmmss form because
        /// FormataDataXML parses it.
        /// </summary>
        public static string FormataRetornoEnvioSucesso(string tpAmb, string verAplic,
           string numeroSessao, string codigoRetorno, string codigoErro, string mensagemRetorno, string codigoSefaz,
           string mensagemSefaz, string arquivoCFeBase, string data, string chaveConsulta, string chaveNFe, string valorTotalCFe,
           string CPFCNPJValue, string assinaturaQRCODE)
        {
            return string.Empty +
            string.Format("<retEmissaoSat>") +
            string.Format("<tpAmb>{0}</tpAmb>", tpAmb) +
            string.Format("<verAplic>{0}</verAplic>", verAplic) +
            string.Format("<numeroSessao>{0}</numeroSessao>", numeroSessao) +
            string.Format("<codigoRetorno>{0}</codigoRetorno>", codigoRetorno) +
            string.Format("<codigoErro>{0}</codigoErro>", codigoErro) +
            string.Format("<mensagemRetorno>{0}</mensagemRetorno>", mensagemRetorno) +
            string.Format("<codigoSefaz>{0}</codigoSefaz>", codigoSefaz) +
            string.Format("<mensagemSefaz>{0}</mensagemSefaz>", mensagemSefaz) +
            string.Format("<arquivoCFeBase>{0}</arquivoCFeBase>", arquivoCFeBase) +
            string.Format("<data>{0}</data>", FormataDataXML(data)) +
            string.Format("<chaveConsulta>{0}</chaveConsulta>", chaveConsulta) +
            string.Format("<chNFe>{0}</chNFe>", chaveNFe) +
            string.Format("<valorTotalCFe>{0}</valorTotalCFe>", valorTotalCFe) +
            string.Format("<CPFCNPJValue>{0}</CPFCNPJValue>", CPFCNPJValue) +
            string.Format("<assinaturaQRCODE>{0}</assinaturaQRCODE></retEmissaoSat>", assinaturaQRCODE);
        }

        /// <summary>
        /// Error counterpart of the sale document. It has no CF-e, query key or totals, and its
        /// date is the current local time rather than a device value.
        /// </summary>
        public static string FormataRetornoEnvioErro(string tpAmb, string verAplic,
           string numeroSessao, string codigoRetorno, string codigoErro, string mensagemRetorno, string chaveNFe,
           string codigoSefaz, string mensagemSefaz)
        {
            return string.Empty +
            string.Format("<retEmissaoSat>") +
            string.Format("<tpAmb>{0}</tpAmb>", tpAmb) +
            string.Format("<verAplic>{0}</verAplic>", verAplic) +
            string.Format("<numeroSessao>{0}</numeroSessao>", numeroSessao) +
            string.Format("<data>{0}</data>", FormataDataXML(DateTime.Now)) +
            string.Format("<codigoRetorno>{0}</codigoRetorno>", codigoRetorno) +
            string.Format("<codigoErro>{0}</codigoErro>", codigoErro) +
            string.Format("<mensagemRetorno>{0}</mensagemRetorno>", mensagemRetorno) +
            string.Format("<chNFe>{0}</chNFe>", chaveNFe) +
            string.Format("<codigoSefaz>{0}</codigoSefaz>", codigoSefaz) +
            string.Format("<mensagemSEFAZ>{0}</mensagemSEFAZ></retEmissaoSat>", mensagemSefaz);
        }

        /// <summary>
        /// Cancellation success document: the sale success fields plus chCFe after chNFe, under
        /// retCancSat.
        /// </summary>
        public static string FormataRetornoCancelamentoSucesso(string tpAmb, string verAplic,
           string numeroSessao, string codigoRetorno, string codigoErro, string mensagemRetorno, string codigoSefaz,
           string mensagemSefaz, string arquivoCFeBase, string data, string chaveConsulta, string chaveNFe, string chaveCFe, string valorTotalCFe,
           string CPFCNPJValue, string assinaturaQRCODE)
        {
            return string.Empty +
            string.Format("<retCancSat>") +
            string.Format("<tpAmb>{0}</tpAmb>", tpAmb) +
            string.Format("<verAplic>{0}</verAplic>", verAplic) +
            string.Format("<numeroSessao>{0}</numeroSessao>", numeroSessao) +
            string.Format("<codigoRetorno>{0}</codigoRetorno>", codigoRetorno) +
            string.Format("<codigoErro>{0}</codigoErro>", codigoErro) +
            string.Format("<mensagemRetorno>{0}</mensagemRetorno>", mensagemRetorno) +
            string.Format("<codigoSefaz>{0}</codigoSefaz>", codigoSefaz) +
            string.Format("<mensagemSefaz>{0}</mensagemSefaz>", mensagemSefaz) +
            string.Format("<arquivoCFeBase>{0}</arquivoCFeBase>", arquivoCFeBase) +
            string.Format("<data>{0}</data>", FormataDataXML(data)) +
            string.Format("<chaveConsulta>{0}</chaveConsulta>", chaveConsulta) +
            string.Format("<chNFe>{0}</chNFe>", chaveNFe) +
            string.Format("<chCFe>{0}</chCFe>", chaveCFe) +
            string.Format("<valorTotalCFe>{0}</valorTotalCFe>", valorTotalCFe) +
            string.Format("<CPFCNPJValue>{0}</CPFCNPJValue>", CPFCNPJValue) +
            string.Format("<assinaturaQRCODE>{0}</assinaturaQRCODE></retCancSat>", assinaturaQRCODE);
        }

        /// <summary>
        /// Cancellation error document, stamped with the current local time and carrying both the
        /// NFe and CF-e keys.
        /// </summary>
        public static string FormataRetornoCancelamentoErro(string tpAmb, string verAplic,
           string numeroSessao, string codigoRetorno, string codigoErro, string mensagemRetorno, string chaveNFe, string chaveCFe,
           string codigoSefaz, string mensagemSefaz)
        {
            return string.Empty +
            string.Format("<retCancSat>") +
            string.Format("<tpAmb>{0}</tpAmb>", tpAmb) +
            string.Format("<verAplic>{0}</verAplic>", verAplic) +
            string.Format("<numeroSessao>{0}</numeroSessao>", numeroSessao) +
            string.Format("<data>{0}</data>", FormataDataXML(DateTime.Now)) +
            string.Format("<codigoRetorno>{0}</codigoRetorno>", codigoRetorno) +
            string.Format("<codigoErro>{0}</codigoErro>", codigoErro) +
            string.Format("<mensagemRetorno>{0}</mensagemRetorno>", mensagemRetorno) +
            string.Format("<chNFe>{0}</chNFe>", chaveNFe) +
            string.Format("<chCFe>{0}</chCFe>", chaveCFe) +
            string.Format("<codigoSefaz>{0}</codigoSefaz>", codigoSefaz) +
            string.Format("<mensagemSefaz>{0}</mensagemSefaz></retCancSat>", mensagemSefaz);
        }

        /// <summary>
        /// SEFAZ notice document. dataAviso is placed as given, and Sat() passes
        /// DateTime.Now.ToString(), so its format follows the current culture.
        /// </summary>
        public static string FormataRetornoMsgSefaz(string dataAviso, string codigoSefaz, string mensagemSefaz)
        {
            return string.Empty +
            string.Format("<retMsgSEFAZ><dataAviso>{0}</dataAviso>", dataAviso) +
            string.Format("<codMensagem>{0}</codMensagem>", codigoSefaz) +
            string.Format("<textoMensagem>{0}</textoMensagem></retMsgSEFAZ>", mensagemSefaz);
        }

        /// <summary>
        /// Reads fourteen characters as year, month, day, hour, minute and second and rewrites them
        /// as yyyy-MM-ddTHH:mm:ss. Any other shape throws FormatException, which in Sat() ends in
        /// the catch block. The null provider means the current culture is used.
        /// </summary>
        public static string FormataDataXML(string pData)
        {
            string formato = "yyyyMMddHHmmss";
            return DateTime.ParseExact(pData, formato, null).ToString("yyyy-MM-ddTHH:mm:ss");
        }

        /// <summary>
        /// Overload for values already held as DateTime, used by the error documents with the
        /// current time.
        /// </summary>
        public static string FormataDataXML(DateTime pData)
        {
            return pData.ToString("yyyy-MM-ddTHH:mm:ss");
        }

        /// <summary>
        /// Activates the device with the given code, CNPJ, subcommand and state code. Sucesso
        /// becomes true only for 04000, and a listed code replaces Mensagem with its text. An
        /// unlisted code or a reply without a pipe leaves the raw reply in Mensagem.
        /// </summary>
        public Sat.MensagemSat AtivarSAT(string codigoAtivacao, string cnpj, int subComando, int cUF)
        {
            Sat.MensagemSat resposta = new Sat.MensagemSat
            {
                Mensagem = conexaoSAT.CFeAtivarSat(conexaoSAT.CFeNumeroSessao(), subComando, codigoAtivacao, cnpj, cUF),
                Sucesso = false
            };

            // Contains('|') guarantees at least two fields, so index 1 is present.
            if (resposta.Mensagem.Contains('|'))
            {
                string _resultado = resposta.Mensagem.Split('|')[1].Trim();
                switch (_resultado)
                {
                    case "04000":
                        LogApp.WriteMsg("Ativado corretamente.");
                        resposta.Mensagem = "Ativado corretamente.";
                        resposta.Sucesso = true;
                        break;
                    case "04001":
                        LogApp.WriteMsg("Erro na criação do certificado.");
                        resposta.Mensagem = "Erro na criação do certificado.";
                        break;
                    case "04002":
                        LogApp.WriteMsg("SEFAZ não reconhece este SAT (CNPJ inválido).");
                        resposta.Mensagem = "SEFAZ não reconhece este SAT (CNPJ inválido).";
                        break;
                    case "04003":
                        LogApp.WriteMsg("SAT já ativado.");
                        resposta.Mensagem = "SAT já ativado.";
                        break;
                    case "04004":
                        LogApp.WriteMsg("SAT com uso cessado.");
                        resposta.Mensagem = "SAT com uso cessado.";
                        break;
                    case "04005":
                        LogApp.WriteMsg("Erro de comunicação com a SEFAZ.");
                        resposta.Mensagem = "Erro de comunicação com a SEFAZ.";
                        break;
                    case "04006":
                        LogApp.WriteMsg("CSR ICP-BRASIL criado com sucesso.");
                        resposta.Mensagem = "CSR ICP-BRASIL criado com sucesso.";
                        break;
                    case "04007":
                        LogApp.WriteMsg("Erro na criação do CSR ICP-BRASIL.");
                        resposta.Mensagem = "Erro na criação do CSR ICP-BRASIL.";
                        break;
                    case "04098":
                        LogApp.WriteMsg("SAT em processamento. Tente novamente.");
                        resposta.Mensagem = "SAT em processamento. Tente novamente.";
                        break;
                    case "04099":
                        LogApp.WriteMsg("Erro desconhecido na ativação.");
                        resposta.Mensagem = "Erro desconhecido na ativação.";
                        break;

                    default:
                        break;
                }
            }

            return resposta;
        }

        /// <summary>
        /// Sends the certificate to the device, using the configured CodigoAtivacaoSat and
        /// Empresa.Certificado. Sucesso is true only for 05000, and other replies follow the same
        /// message rules as AtivarSAT.
        /// </summary>
        public Sat.MensagemSat ComunicarCertificadoICPBrasil(string codigoDeAtivacao, string certificado)
        {
            Sat.MensagemSat resposta = new Sat.MensagemSat
            {
                Mensagem = conexaoSAT.CFeComunicarCertificadoICPBRASIL(conexaoSAT.CFeNumeroSessao(), Database.XMLDatabase.ConfiguracaoEmpresa.CodigoAtivacaoSat, Database.XMLDatabase.Empresa.Certificado),
                Sucesso = false
            };

            if (resposta.Mensagem.Contains('|'))
            {
                string _resultado = resposta.Mensagem.Split('|')[1].Trim();
                switch (_resultado)
                {
                    case "05000":
                        LogApp.WriteMsg("Certificado transmitido com sucesso.");
                        resposta.Mensagem = "Certificado transmitido com sucesso.";
                        resposta.Sucesso = true;
                        break;
                    case "05001":
                        LogApp.WriteMsg("Código de ativação inválido.");
                        resposta.Mensagem = "Código de ativação inválido.";
                        break;
                    case "05002":
                        LogApp.WriteMsg("Erro de comunicação com a SEFAZ.");
                        resposta.Mensagem = "Erro de comunicação com a SEFAZ.";
                        break;
                    case "05003":
                        LogApp.WriteMsg("Certificado inválido");
                        resposta.Mensagem = "Certificado inválido.";
                        break;
                    case "05098":
                        LogApp.WriteMsg("SAT em processamento. Tente novamente.");
                        resposta.Mensagem = "SAT em processamento. Tente novamente.";
                        break;
                    case "05099":
                        LogApp.WriteMsg("Erro desconhecido.");
                        resposta.Mensagem = "Erro desconhecido.";
                        break;

                    default:
                        break;
                }
            }

            return resposta;
        }

        /// <summary>
        /// Changes the activation code, passing opcao, the new code and its confirmation to the
        /// driver unchanged. Only 18000 sets Sucesso.
        /// </summary>
        public Sat.MensagemSat TrocarCodigoDeAtivacao(string codigoAtivacao, int opcao, string novoCodigo, string confirmacaoNovoCodigo)
        {
            Sat.MensagemSat resposta = new Sat.MensagemSat
            {
                Mensagem = conexaoSAT.CFeTrocarCodigoDeAtivacao(conexaoSAT.CFeNumeroSessao(), codigoAtivacao, opcao, novoCodigo, confirmacaoNovoCodigo),
                Sucesso = false
            };

            if (resposta.Mensagem.Contains('|'))
            {
                string _resultado = resposta.Mensagem.Split('|')[1].Trim();
                switch (_resultado)
                {
                    case "18000":
                        LogApp.WriteMsg("Código de ativação alterado com sucesso.");
                        resposta.Mensagem = "Código de ativação alterado com sucesso.";
                        resposta.Sucesso = true;
                        break;
                    case "18001":
                        LogApp.WriteMsg("Código de ativação inválido.");
                        resposta.Mensagem = "Código de ativação inválido.";
                        break;
                    case "18002":
                        LogApp.WriteMsg("Código de ativação de emergência Incorreto.");
                        resposta.Mensagem = "Código de ativação de emergência Incorreto.";
                        break;
                    case "18098":
                        LogApp.WriteMsg("SAT em processamento. Tente novamente.");
                        resposta.Mensagem = "SAT em processamento. Tente novamente.";
                        break;
                    case "18099":
                        LogApp.WriteMsg("Erro desconhecido.");
                        resposta.Mensagem = "Erro desconhecido.";
                        break;

                    default:
                        break;
                }
            }
            return resposta;
        }

        /// <summary>
        /// Calls the signing web service at the given URL with a fixed constant and the company
        /// CNPJ, and returns its answer unchanged.
        /// </summary>
        public string Assinatura(string url)
        {
            ServiceSAT.ServiceSat _sat = new ServiceSAT.ServiceSat
            {
                Url = url
            };

            return _sat.Assina("00000000000000", Database.XMLDatabase.Empresa.Cnpj);
        }

        public Sat.MensagemSat AssociarAssinatura(string assinatura)
        {
            // signAC is the same fixed constant followed by the company CNPJ, the pair the 13004
            // message says must match the signed content.
            string _signAC = string.Format("{0}{1}", "00000000000000", Database.XMLDatabase.Empresa.Cnpj);

            Sat.MensagemSat resposta = new Sat.MensagemSat
            {
                Mensagem = conexaoSAT.CFeAssociarAssinatura(conexaoSAT.CFeNumeroSessao(), Database.XMLDatabase.ConfiguracaoEmpresa.CodigoAtivacaoSat, _signAC, assinatura),
                Sucesso = false
            };

            if (resposta.Mensagem.Contains('|'))
            {
                string[] mensgSplit = resposta.Mensagem.Split('|');
                // A first field of ERRO marks a driver-side failure. Its second field, trimmed and
                // upper-cased, becomes the message and Sucesso stays false.
                if (mensgSplit[0].ToUpper() == "ERRO")
                {
                    LogApp.WriteMsg(mensgSplit[1].Trim().ToUpper());
                    resposta.Mensagem = mensgSplit[1].Trim().ToUpper();
                }
                else
                {
                    // Otherwise field 1 is a 13xxx return code; only 13000 sets Sucesso.
                    string _resultado = resposta.Mensagem.Split('|')[1].Trim();

                    switch (_resultado)
                    {
                        case "13000":
                            LogApp.WriteMsg("Assinatura do AC Registrada.");
                            resposta.Mensagem = "Assinatura do AC Registrada.";
                            resposta.Sucesso = true;
                            break;
                        case "13001":
                            LogApp.WriteMsg("Código ativação inválido.");
                            resposta.Mensagem = "Código ativação inválido.";
                            break;
                        case "13002":
                            LogApp.WriteMsg("Erro de comunicação com a SEFAZ.");
                            resposta.Mensagem = "Erro de comunicação com a SEFAZ.";
                            break;
                        case "13003":
                            LogApp.WriteMsg("Assinatura fora do padrão informado.");
                            resposta.Mensagem = "Assinatura fora do padrão informado.";
                            break;
                        case "13004":
                            LogApp.WriteMsg("CNPJ da Software House + CNPJ do emitente assinado no campo signAC difere do informado no campo CNPJvalue.");
                            resposta.Mensagem = "CNPJ da Software House + CNPJ do emitente assinado no campo signAC difere do informado no campo CNPJvalue.";
                            break;
                        case "13098":
                            LogApp.WriteMsg("SAT em processamento. Tente novamente.");
                            resposta.Mensagem = "SAT em processamento. Tente novamente.";
                            break;
                        case "13099":
                            LogApp.WriteMsg("Erro desconhecido.");
                            resposta.Mensagem = "Erro desconhecido.";
                            break;

                        default:
                            break;
                    }
                }
            }


            return resposta;
        }

        /// <summary>
        /// Returns the device's reply as raw text without setting Sucesso, so callers must read the
        /// return code from Mensagem themselves.
        /// </summary>
        public Sat.MensagemSat ConsultarStatusOperacional()
        {
            Sat.MensagemSat resposta = new Sat.MensagemSat
            {
                Mensagem = conexaoSAT.CFeConsultarStatusOperacional(conexaoSAT.CFeNumeroSessao(), Database.XMLDatabase.ConfiguracaoEmpresa.CodigoAtivacaoSat)
            };

            return resposta;
        }

        /// <summary>
        /// Closes the driver's serial connection; no session number is needed.
        /// </summary>
        public Sat.MensagemSat FechaCom()
        {
            Sat.MensagemSat resposta = new Sat.MensagemSat
            {
                Mensagem = conexaoSAT.CFeCloseSerial() 
            };

            return resposta;
        }

        /// <summary>
        /// numeroSessao is the session being looked up. The query itself runs under a new session
        /// number from the driver, as in the sale recovery path.
        /// </summary>
        public Sat.MensagemSat ConsultarNumeroSessao(int numeroSessao)
        {
            Sat.MensagemSat resposta = new Sat.MensagemSat
            {
                Mensagem = conexaoSAT.CFeConsultarNumeroSessao(conexaoSAT.CFeNumeroSessao(), Database.XMLDatabase.ConfiguracaoEmpresa.CodigoAtivacaoSat, numeroSessao)
            };

            return resposta;
        }

        /// <summary>
        /// Sends prepared network configuration XML. Besides the 12xxx codes, the session-not-found
        /// code 11003 is also translated, and only 12000 sets Sucesso.
        /// </summary>
        public Sat.MensagemSat ConfigurarInterfaceDeRede(string dadosConfiguracao)
        {
            Sat.MensagemSat resposta = new Sat.MensagemSat
            {
                Mensagem = conexaoSAT.CFeConfigurarInterfaceDeRede(conexaoSAT.CFeNumeroSessao(), Database.XMLDatabase.ConfiguracaoEmpresa.CodigoAtivacaoSat, dadosConfiguracao),
                Sucesso = false
            };

            if (resposta.Mensagem.Contains('|'))
            {
                string _resultado = resposta.Mensagem.Split('|')[1].Trim();
                switch (_resultado)
                {
                    case "12000":
                        LogApp.WriteMsg("Rede configurada com sucesso.");
                        resposta.Mensagem = "Rede configurada com sucesso.";
                        resposta.Sucesso = true;
                        break;
                    case "12001":
                        LogApp.WriteMsg("Código de ativação inválido.");
                        resposta.Mensagem = "Código de ativação inválido.";
                        break;
                    case "12002":
                        LogApp.WriteMsg("Dados fora do padrão a ser informado.");
                        resposta.Mensagem = "Dados fora do padrão a ser informado.";
                        break;
                    case "11003":
                        LogApp.WriteMsg("Sessão não existe.");
                        resposta.Mensagem = "Sessão não existe.";
                        break;
                    case "12098":
                        LogApp.WriteMsg("SAT em processamento. Tente novamente.");
                        resposta.Mensagem = "SAT em processamento. Tente novamente.";
                        break;
                    case "12099":
                        LogApp.WriteMsg("Erro desconhecido.");
                        resposta.Mensagem = "Erro desconhecido.";
                        break;

                    default:
                        break;
                }
            }

            return resposta;
        }

        /// <summary>
        /// Extracts the device log. Every field except index 5 is copied followed by a pipe, and
        /// field 5 is decoded from Base64 and appended with no pipe after it. Removing every double
        /// pipe afterwards drops empty fields together with both separators: fields a, empty, b
        /// give a||b| and then ab|. It also removes any double pipe inside the decoded text.
        /// Sucesso is true whenever decoding succeeds, and invalid Base64 throws to the caller.
        /// </summary>
        public Sat.MensagemSat LogDeOperacoes()
        {
            Sat.MensagemSat resposta = new Sat.MensagemSat();
            string conversao = conexaoSAT.CFeExtrairLogs(conexaoSAT.CFeNumeroSessao(), Database.XMLDatabase.ConfiguracaoEmpresa.CodigoAtivacaoSat);

            string result = "";

            string[] campos = conversao.Split('|');
            for (int i = 0; i < campos.Length; i++)
            {
                if (i == 5)
                {
                    byte[] outArray = Convert.FromBase64String(campos[i]);
                    result += Encoding.UTF8.GetString(outArray);
                }
                else
                {
                    result += campos[i] + "|";
                }
            }
            result = result.Replace("||", "");

            resposta.Sucesso = true;
            resposta.Mensagem = result;

            return resposta;
        }

        /// <summary>
        /// The same status query Sat() uses as a gate before sending; the raw reply is returned.
        /// </summary>
        public Sat.MensagemSat ConsultarSat()
        {
            Sat.MensagemSat resposta = new Sat.MensagemSat
            {
                Mensagem = conexaoSAT.CFeConsultarSat(conexaoSAT.CFeNumeroSessao())
            };

            return resposta;
        }

        /// <summary>
        /// Asks the device to update its software and returns the raw reply.
        /// </summary>
        public Sat.MensagemSat AtualizarSofwareSat()
        {
            Sat.MensagemSat resposta = new Sat.MensagemSat
            {
                Mensagem = conexaoSAT.CFeAtualizarSoftwareSAT(conexaoSAT.CFeNumeroSessao(), Database.XMLDatabase.ConfiguracaoEmpresa.CodigoAtivacaoSat)
            };

            return resposta;
        }

        /// <summary>
        /// Blocks the device and returns the raw reply, with Sucesso false whatever the reply says.
        /// </summary>
        public Sat.MensagemSat BloquearSat()
        {
            Sat.MensagemSat resposta = new Sat.MensagemSat
            {
                Mensagem = conexaoSAT.CFeBloquearSAT(conexaoSAT.CFeNumeroSessao(), Database.XMLDatabase.ConfiguracaoEmpresa.CodigoAtivacaoSat),
                Sucesso = false
            };

            return resposta;
        }

        /// <summary>
        /// Unblocks the device and returns the raw reply.
        /// </summary>
        public Sat.MensagemSat DesbloquearSat()
        {
            Sat.MensagemSat resposta = new Sat.MensagemSat
            {
                Mensagem = conexaoSAT.CFeDesbloquearSAT(conexaoSAT.CFeNumeroSessao(), Database.XMLDatabase.ConfiguracaoEmpresa.CodigoAtivacaoSat)
            };
            return resposta;
        }

        /// <summary>
        /// Runs the end-to-end test with the given XML. The result keeps the raw reply, then
        /// appends each field on a new line, except field 5, which is decoded from Base64 and
        /// appended directly. A reply with fewer than six fields gets no decoding, and invalid
        /// Base64 throws to the caller.
        /// </summary>
        public Sat.MensagemSat TesteFimAFim(string xml)
        {

            Sat.MensagemSat resposta = new Sat.MensagemSat
            {
                Mensagem = conexaoSAT.CFeTesteFimAFim(conexaoSAT.CFeNumeroSessao(), Database.XMLDatabase.ConfiguracaoEmpresa.CodigoAtivacaoSat, xml),
                Sucesso = false
            };

            string[] campos = resposta.Mensagem.Split('|');
            for (int i = 0; i < campos.Length; i++)
            {
                if (i == 5)
                {
                    byte[] outArray = Convert.FromBase64String(campos[i]);
                    resposta.Mensagem = resposta.Mensagem + Encoding.UTF8.GetString(outArray);
                }
                else
                {
                    resposta.Mensagem = resposta.Mensagem + Environment.NewLine + campos[i];
                }
            }
            return resposta;
        }

        /// <summary>
        /// Same device call as the parameterless overload.
        /// </summary>
        public Sat.MensagemSat AtualizarSofwareSat(string assinatura)
        {
            Sat.MensagemSat resposta = new Sat.MensagemSat
            {
                Mensagem = conexaoSAT.CFeAtualizarSoftwareSAT(conexaoSAT.CFeNumeroSessao(),Database.XMLDatabase.ConfiguracaoEmpresa.CodigoAtivacaoSat)
            };

            return resposta;
        }

        /// <summary>
        /// Builds the configuration XML from the proxy settings in the order ip, port, user,
        /// password, each placed as given, and sends it. Unlike the single-argument overload, the
        /// reply is not translated.
        /// </summary>
        public Sat.MensagemSat ConfigurarInterfaceDeRede(string proxy_user, string proxy_senha, string proxy_porta, string proxy_ip)
        {
            string dadosConfiguracao = string.Empty;
            dadosConfiguracao += string.Format(@"<config>");
            dadosConfiguracao += string.Format(@"<proxy_ip>{0}</proxy_ip>", proxy_ip);
            dadosConfiguracao += string.Format(@"<proxy_porta>{0}</proxy_porta>", proxy_porta);
            dadosConfiguracao += string.Format(@"<proxy_user>{0}</proxy_user>", proxy_user);
            dadosConfiguracao += string.Format(@"<proxy_senha>{0}</proxy_senha>", proxy_senha);
            dadosConfiguracao += string.Format(@"</config>");

            Sat.MensagemSat resposta = new Sat.MensagemSat
            {
                Mensagem = conexaoSAT.CFeConfigurarInterfaceDeRede(conexaoSAT.CFeNumeroSessao(), Database.XMLDatabase.ConfiguracaoEmpresa.CodigoAtivacaoSat, dadosConfiguracao)
            };

            return resposta;
        }

        /// <summary>
        /// Stores a reply document in two places. A copy in the processing folder lasts only long
        /// enough to be backed up as CFe Retorno. A copy in PastaRetorno is then passed to
        /// MoveParaRetorno. Ext_Sat is appended to the base name, and only EXT_SAT_RETEVENT selects
        /// the event extension for finding that name.
        /// </summary>
        public void TrataRetornoSAT(string stringXmlRet, string Ext_Sat)
        {
            // O nome do retorno é o do arquivo enviado (venda -SAT-ENV ou cancelamento -SAT-EVENT) sem a sua extensão.
            string ExtEnvio = (Ext_Sat == Database.XMLDatabase.ConfiguracaoEmpresa.EXT_SAT_RETEVENT ? Database.XMLDatabase.ConfiguracaoEmpresa.EXT_SAT_EVENT : Database.XMLDatabase.ConfiguracaoEmpresa.EXT_SAT_ENV) + ".XML";
            string arqRetornoSat = Database.XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + OperacoesArquivo.ExtraiNomeArq(XMLNFeDados, ExtEnvio) + Ext_Sat + ".XML";
            string arqRetornoProcessado = Database.XMLDatabase.ConfiguracaoEmpresa.PastaRetorno + "\\" + OperacoesArquivo.ExtraiNomeArq(XMLNFeDados, ExtEnvio) + Ext_Sat + ".XML";

            OperacoesArquivo.CriaArquivo(arqRetornoSat, stringXmlRet);

            OperacoesArquivo.GravaBackup(arqRetornoSat, "CFe Retorno");

            OperacoesArquivo.Deleta(arqRetornoSat);

            OperacoesArquivo.CriaArquivo(arqRetornoProcessado, stringXmlRet);

            OperacoesArquivo.MoveParaRetorno(arqRetornoProcessado);
        }

        /// <summary>
        /// Used by Sat() when serializing the device models; it changes only the reported encoding.
        /// </summary>
        public class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }

        /// <summary>
        /// Fills series, number and key from the NFe in the file at XMLNFeDados, which is reloaded
        /// here in place of the document passed in. The key is the raw Id attribute of infNFe, the
        /// series is the text of ide/serie, and the number is ide/nNF parsed as Int32. With several
        /// matches the last wins, and a missing NFe or ide leaves the defaults. A missing serie or
        /// nNF child, or a non-numeric nNF, throws.
        /// </summary>
        public void obterDadosEnvio(out string serie, out int numeroDoc, out string chNFe, XmlDocument _docXML)
        {
            serie = string.Empty;
            chNFe = string.Empty;
            numeroDoc = 0;

            if (chNFe.Trim() == "")
            {
                _docXML = carregarDocumentoEnvio();
            }

            if (_docXML != null)
            {
                foreach (XmlElement elemento in _docXML.GetElementsByTagName("NFe"))
                {
                    foreach (XmlNode noinfNFe in elemento.GetElementsByTagName("infNFe"))
                    {
                        if (noinfNFe.Attributes["Id"] != null)
                        {
                            if (noinfNFe.Attributes["Id"].Name == "Id")
                            {
                                chNFe = noinfNFe.Attributes["Id"].Value;
                            }
                        }

                        foreach (XmlElement nodeIdeElem in ((XmlElement)noinfNFe).GetElementsByTagName("ide"))
                        {
                            serie = nodeIdeElem["serie"].InnerText;
                            numeroDoc = System.Convert.ToInt32(nodeIdeElem["nNF"].InnerText);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads XMLNFeDados from disk on every call; a missing file or malformed XML throws.
        /// </summary>
        private XmlDocument carregarDocumentoEnvio()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(XMLNFeDados);

            return doc;
        }
        
    }
}
