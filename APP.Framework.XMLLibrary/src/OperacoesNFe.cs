/*
 * Routes fiscal document files through web-service exchanges. Each public method reads the file
 * path in XMLNFeDados and picks an operation from markers in the upper-cased path. It calls the
 * service through InvocaWebMetodo or the NFS-e operation objects, then moves or renames the input
 * and answer files into configured folders by result. The three string properties and the status
 * fields inside aux carry state between steps, so a status check must follow the call whose result
 * it reads. Sending methods leave files in the processing folder under names that LeRetornoEnvio,
 * LeRetornoDPEC and LeRetornoNFSe rebuild later.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;

using APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;
using APP.Framework.ArmazenaXML.APPServiceNfe;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Callers set XMLNFeDados to the file to handle before calling an operation. The operations
    /// read XMLNFeRetorno as the service answer after each call. In several branches they also
    /// overwrite XMLNFeDadosEnvio and even XMLNFeDados itself, so after a call these properties
    /// describe that call rather than the caller's original input.
    /// </summary>
    public class OperacoesNFe
    {
        #region Atributos

        /// <summary>
        /// Atributo que representa o conteúdo do XML de envio da nota
        /// </summary>
        public string XMLNFeDados { get; set; }

        /// <summary>
        /// Atributo que representa o conteúdo do XML de retorno da nota
        /// </summary>
        public string XMLNFeRetorno { get; set; }

        /// <summary>
        /// Atributo que representa o conteúdo do XML de envio da nota SVC RS AN
        /// </summary>
        public string XMLNFeDadosEnvio { get; set; }       

        /// <summary>
        /// Shared helper that builds requests, parses answers and files results. The branches below
        /// read aux.DadosStat and aux.DadosxMotivo right after calling LeRecibo, LeReciboDPEC or
        /// LeReciboConsulta. Those values are expected to come from that preceding call, so the
        /// parse call must come before the status tests.
        /// </summary>
        private Auxiliar aux = new Auxiliar();
        /// <summary>
        /// NFS-e counterpart of aux. It builds the return XML written to the return folder
        /// (MontaXmlRetorno, MontaXmlRetornoCanc), reads the document key from a data file
        /// (ChaveNfe, ChaveNfeCanc) and writes the NFS-e pending-status files.
        /// </summary>
        private AuxiliarNFSe auxNFSe = new AuxiliarNFSe();

        #endregion

        #region Métodos Publicos

        /// <summary>
        /// Método responsável por montar o cabeçalho
        /// </summary>
        public string CabecMsg(string _versaoDados)
        {
            // Only _versaoDados is passed to the helper; XMLNFeDados appears in the log line alone
            // and plays no part in the call.
            LogApp.WriteMsg("Montando CabecMsg: " + this.XMLNFeDados);
            return this.aux.CabecMsg(_versaoDados);
        }

        /// <summary>
        /// Método que monta o enviNFeDados.
        /// </summary>
        public string EnviNFe(string xmlDados)
        {
            // The string is logged and handed to aux unchanged, and aux's result is returned as
            // is.
            LogApp.WriteMsg("Montando enviNFe: " + xmlDados);
            return this.aux.EnviNFe(xmlDados);
        }

        /// <summary>
        /// Método que monta o enviNFeDados.
        /// </summary>
        public System.Xml.XmlNode EnviNFe(System.Xml.XmlNode xmlDados)
        {
            // Unlike the string overload, the log shows the current XMLNFeDados path rather than
            // the node being wrapped; the node itself goes to aux unchanged.
            LogApp.WriteMsg("Montando enviNFe: " + this.XMLNFeDados);
            return this.aux.EnviNFe(xmlDados);
        }

        #region NFS-e

        /// <summary>
        /// Método que monta a consulta de protocolo
        /// </summary>
        public void ConsultarProtocoloNFSe()
        {
            // Without the protocol-query marker in the upper-cased path nothing runs, not even the
            // log, so other files pass through this method untouched.
            if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_CONSPROTNFSE))
            {
                LogApp.WriteMsg("Enviando Consulta de protocolo: " + this.XMLNFeDados);
                OperacoesNFSeFact opnSeFact = new OperacoesNFSeFact();
                // Both operation objects come from one factory instance: the additional-operations
                // object performs the protocol query, and the main one decodes the receipt
                // afterwards.
                OperacoesNFSeAdicionais opnAdcionais = opnSeFact.NFSeOperacaoesAdicionais();
                OperacoesNFSe opNfse = opnSeFact.NFSeOperacaoes();
                try
                {
                    TrataXMLNFSe trataXMLNFSe = new TrataXMLNFSe();
                    // The protocol model is parsed from the file at XMLNFeDados; if parsing
                    // throws, the catch below moves the file to the send-error folder.
                    APP.Framework.ModeloNFSe.MProtocoloNFSe modelo = trataXMLNFSe.CriarModeloProtocolo(this.XMLNFeDados);

                    // This instance is passed along and XMLNFeRetorno is read as soon as the call
                    // returns true, so the answer is expected there. A false result skips the
                    // receipt handling and sends the data file to the send-error folder.
                    if (opnAdcionais.ConsultarProtocolo(this, modelo,
                        ConfiguracaoEmpresa.EXT_ENVNFSE,
                        ConfiguracaoEmpresa.EXT_RETENVNFSE))
                    {
                        string retorno = opNfse.LeReciboEnvio(this.XMLNFeRetorno);
                        // Only a result containing "103|" is kept as pending. The raw answer is
                        // saved in the processing folder as the ExtraiNomeArq name +
                        // EXT_RETENVNFSE + .XML, and the data file is moved beside it, leaving the
                        // pair for a later read.
                        if (retorno.Contains("103|"))//Arquivo nao enviado ainda
                        {                               
                            OperacoesArquivo.CriaArquivo(ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" +
                                OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_ENVNFSE + ".XML") +
                                ConfiguracaoEmpresa.EXT_RETENVNFSE + ".XML", this.XMLNFeRetorno);
                            OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\");
                        }
                        else
                        {
                            // Any other result reaches this branch, including one containing
                            // "000|", because this method has no separate test for it. The return
                            // XML is built from the parsed result with the key from
                            // modelo.LoteRPS.chNFe and sent on by MoveParaRetorno. The data file
                            // goes to the send-error folder.
                            string destino = ConfiguracaoEmpresa.PastaRetorno + "\\" +
                                OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_ENVNFSE + ".XML") +
                                ConfiguracaoEmpresa.EXT_RETENVNFSE + ".XML";

                            OperacoesArquivo.CriaArquivo(destino, this.auxNFSe.MontaXmlRetorno("", retorno, modelo.LoteRPS.chNFe));
                            OperacoesArquivo.MoveParaRetorno(destino);
                            OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                        }
                    }
                    else
                    {
                        OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    }
                }
                catch (Exception exc)
                {
                    // Both catch branches move the data file to the send-error folder. They differ
                    // only in the log text, which appends the inner exception's message when there
                    // is one, in the form "outer - inner".
                    if (exc.InnerException != null)
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação de consulta protocolo: " + exc.Message + " - " + exc.InnerException.Message);
                        OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    }
                    else
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação de consulta protocolo: " + exc.Message);
                        OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    }
                }
            }
        }

        /// <summary>
        /// Método que monta o envio lote de RPS NFS-e.
        /// </summary>
        public void EnvioNFSe()
        {
            #region Envio RPS NFS-e

            // The three NFS-e flows form an else-if chain checked in this order: envio,
            // cancelamento, consulta por RPS. The first marker found in the upper-cased path wins,
            // and a path with none of them falls through without a log line.
            if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_ENVNFSE))
            {
                LogApp.WriteMsg("Enviando nota fiscal de serviço: " + this.XMLNFeDados);
                OperacoesNFSeFact opnSeFact = new OperacoesNFSeFact();
                OperacoesNFSe opNfse = opnSeFact.NFSeOperacaoes();
                try
                {
                    TrataXMLNFSe trataXMLNFSe = new TrataXMLNFSe();
                    // Parsed from the file at XMLNFeDados; if this throws, the catch below handles
                    // it like any other send failure.
                    APP.Framework.ModeloNFSe.MDoctoNFSe modelo = trataXMLNFSe.CriaModeloNFSe(this.XMLNFeDados);

                    // RecepcaoLote receives this instance, and its answer is read from
                    // XMLNFeRetorno once it returns true. A false result moves the data file
                    // straight to the send-error folder.
                    if (opNfse.RecepcaoLote(this, modelo,
                        ConfiguracaoEmpresa.EXT_ENVNFSE,
                        ConfiguracaoEmpresa.EXT_RETENVNFSE))
                    {
                        // LeReciboEnvio reduces the raw answer to a result string that is tested
                        // by substring. The order is "000|", then "103|", then the
                        // RPS-already-informed check, then everything else as a rejection.
                        // Reordering these tests changes which branch an answer holding several of
                        // these fragments takes.
                        string retorno = opNfse.LeReciboEnvio(this.XMLNFeRetorno);
                        if (retorno.Contains("000|")) //Enviado com sucesso
                        {
                            // Accepted at once: the data file moves to PastaEnvio and this branch
                            // writes no return file.
                            OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaEnvio + "\\");
                        }
                        else if (retorno.Contains("103|"))//Arquivo nao enviado ainda
                        {
                            // LeRetornoNFSe later rebuilds this path from the same data file name:
                            // processing folder + the ExtraiNomeArq name for the envio suffix +
                            // EXT_RETENVNFSE + .XML. The two naming rules must stay in step, or
                            // the later read misses this answer.
                            OperacoesArquivo.CriaArquivo(ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" +
                                OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_ENVNFSE + ".XML") +
                                ConfiguracaoEmpresa.EXT_RETENVNFSE + ".XML", this.XMLNFeRetorno);
                            OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\");
                        }
                        else if (opNfse.VerificaRPSJaInformado(retorno))
                        {
                            // The file is renamed in its current folder, not moved, with the
                            // consulta por RPS marker in place of the envio suffix. A name K from
                            // ExtraiNomeArq becomes K + EXT_CONSNFSE + .XML, so the next pass
                            // through this method takes the consulta branch for it.
                            string arqProc = OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_ENVNFSE + ".XML") + ConfiguracaoEmpresa.EXT_CONSNFSE + ".XML";

                            OperacoesArquivo.Renomeia(this.XMLNFeDados, arqProc);
                        }
                        else
                        {
                            // Rejection path: the raw answer is logged in full here because only
                            // the parsed result string goes into the return file below.
                            LogApp.WriteMsg("Conteúdo XMLNFeRetorno: " + this.XMLNFeRetorno);

                            string destino = ConfiguracaoEmpresa.PastaRetorno + "\\" +
                                OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_ENVNFSE + ".XML") +
                                ConfiguracaoEmpresa.EXT_RETENVNFSE + ".XML";

                            // The key comes from ChaveNfe on the data file, not from the model.
                            // The return XML gets an empty first argument and the parsed result as
                            // the second.
                            OperacoesArquivo.CriaArquivo(destino, this.auxNFSe.MontaXmlRetorno("", retorno, this.auxNFSe.ChaveNfe(this.XMLNFeDados)));
                            OperacoesArquivo.MoveParaRetorno(destino);
                            OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                        }
                    }
                    else
                    {
                        // A false result from RecepcaoLote writes no return file; the data file
                        // only moves to the send-error folder.
                        OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    }
                }
                catch (Exception exc)
                {
                    // The inner-exception test comes first. An expired-certificate message
                    // therefore gets its special handling only when the exception has no inner
                    // exception, and the message must equal the literal text exactly.
                    if (exc.InnerException != null)
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação de envio de NFS-e: " + exc.Message + " - " + exc.InnerException.Message);
                        OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    }
                    else if (exc.Message == "Certificado Digital Vencido: 0")
                    {
                        // RegistraCertificadoVencido records the failure and moves the data file
                        // to the send-error folder itself, so this branch needs no Move of its
                        // own.
                        this.RegistraCertificadoVencido(XMLNFeDados);
                    }
                    else
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação de envio de NFS-e: " + exc.Message);
                        OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    }
                }
                // Placed after the try/catch, so the end line is logged for failed sends as well
                // as successful ones.
                LogApp.WriteMsg("Término do envio da nota fiscal de serviço: " + this.XMLNFeDados);
            }
            #endregion

            #region Cancelamento NFS-e
            else if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_NFSECAN))
            {
                // Cancel flow: the answer is backed up first and then parsed by
                // LeRetornoCancelamento. Its result picks between the authorized-processed folder
                // and the send-error folder.
                LogApp.WriteMsg("Cancelando nota fiscal de serviço: " + this.XMLNFeDados);
                OperacoesNFSeFact opnSeFact = new OperacoesNFSeFact();
                OperacoesNFSe opNfse = opnSeFact.NFSeOperacaoes();
                // Declared outside the try but only used inside it, for the temporary backup path.
                string retCance = string.Empty;
                try
                {
                    TrataXMLNFSe trataXMLNFSe = new TrataXMLNFSe();
                    APP.Framework.ModeloNFSe.MDoctoNFSe modelo = trataXMLNFSe.CriaModeloCancNFSe(this.XMLNFeDados);

                    // CancelaNFSe receives this instance and the cancel suffixes; the answer it
                    // leaves in XMLNFeRetorno is what gets backed up and parsed below.
                    if (opNfse.CancelaNFSe(this, modelo,
                        ConfiguracaoEmpresa.EXT_NFSECAN,
                        ConfiguracaoEmpresa.EXT_RETNFSECAN))
                    {
                        retCance = ConfiguracaoEmpresa.PastaBackupEnvio + "\\" +
                            OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_NFSECAN + ".XML") +
                            ConfiguracaoEmpresa.EXT_RETNFSECAN + ".XML";

                        // The raw answer is written, passed to GravaBackup and deleted again. The
                        // backup copy is left to GravaBackup, and nothing stays under this name in
                        // PastaBackupEnvio.
                        OperacoesArquivo.CriaArquivo(retCance, this.XMLNFeRetorno);

                        OperacoesArquivo.GravaBackup(retCance, "");
                        OperacoesArquivo.Deleta(retCance);

                        // This instance is passed too, so the parser works from the same answer
                        // string that was just backed up.
                        string retorno = opNfse.LeRetornoCancelamento(this, this.XMLNFeRetorno);

                        string destino = ConfiguracaoEmpresa.PastaRetorno + "\\" +
                            OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_NFSECAN + ".XML") +
                            ConfiguracaoEmpresa.EXT_RETNFSECAN + ".XML";

                        // Only "100" counts as a successful cancel. With "100" but an empty
                        // XMLNFeRetorno nothing is written or moved, and the data file stays where
                        // it is.
                        if (retorno == "100")
                        {
                            if (!this.XMLNFeRetorno.Equals(string.Empty))
                            {
                                // On success the raw answer goes in as the first argument, and the
                                // key comes from ChaveNfeCanc, the cancel-specific key reader.
                                OperacoesArquivo.CriaArquivo(destino, this.auxNFSe.MontaXmlRetornoCanc(this.XMLNFeRetorno, "", auxNFSe.ChaveNfeCanc(this.XMLNFeDados)));
                                OperacoesArquivo.MoveParaRetorno(destino);
                                OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaEnviadoAutorizadoProcessados + "\\");
                            }
                        }
                        else
                        {
                            // Failure path: the parsed code is passed as the second argument with
                            // an empty first one. The key lookup is logged separately before being
                            // repeated for the file.
                            LogApp.WriteMsg("MontaXmlRetornoCanc: " + this.XMLNFeDados);
                            LogApp.WriteMsg("Retorno da chave: " + auxNFSe.ChaveNfeCanc(this.XMLNFeDados));

                            OperacoesArquivo.CriaArquivo(destino, this.auxNFSe.MontaXmlRetornoCanc("", retorno, auxNFSe.ChaveNfeCanc(this.XMLNFeDados)));
                            OperacoesArquivo.MoveParaRetorno(destino);
                            OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                        }
                    }
                    else
                    {
                        // A false result from CancelaNFSe sends the data file to the send-error
                        // folder without writing a return file.
                        OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    }
                }
                catch (Exception exc)
                {
                    // For the exact expired-certificate message the error is only logged and the
                    // data file is left in place. Any other failure moves it to the send-error
                    // folder first.
                    if (exc.Message == "Certificado Digital Vencido: 0")
                        LogApp.WriteMsg("Erro ao enviar solicitação de envio de NFS-e: " + exc.Message);
                    else
                    {
                        OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                        LogApp.WriteMsg("Erro ao enviar solicitação de envio de NFS-e: " + exc.Message);
                    }

                }
                LogApp.WriteMsg("Término do cancelamento da nota fiscal de serviço: " + this.XMLNFeDados);
            }
            #endregion

            #region Consulta NFS-e por RPS
            else if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_CONSNFSE))
            {
                // Consulta por RPS: the answer is parsed by LeReciboConsultaLote, and the result
                // picks between an authorization return and an error return in the return folder.
                LogApp.WriteMsg("Consultando nota fiscal de serviço por RPS: " + this.XMLNFeDados);
                OperacoesNFSeFact opnSeFact = new OperacoesNFSeFact();
                OperacoesNFSe opNfse = opnSeFact.NFSeOperacaoes();
                string retCons = string.Empty;
                try
                {
                    TrataXMLNFSe trataXMLNFSe = new TrataXMLNFSe();
                    // Uses the same model builder as the envio branch (CriaModeloNFSe), not the
                    // cancel one.
                    APP.Framework.ModeloNFSe.MDoctoNFSe modelo = trataXMLNFSe.CriaModeloNFSe(this.XMLNFeDados);

                    // If the call returns false there is no else branch: nothing is written or
                    // moved, and the data file stays put.
                    if (opNfse.ConsultaNFSe_RPS(
                        this,
                        modelo,
                        ConfiguracaoEmpresa.EXT_CONSNFSE,
                        ConfiguracaoEmpresa.EXT_RETCONSNFSE))
                    {
                        // The result string is compared to "100" below. The key from ChaveNfe on
                        // the data file is reused for both return layouts.
                        string retorno = opNfse.LeReciboConsultaLote(this, this.XMLNFeRetorno);
                        string chave = auxNFSe.ChaveNfe(this.XMLNFeDados);

                        LogApp.WriteMsg("Retorno da consulta: " + this.XMLNFeDados + " Ret: " + retorno + " Autorização: " + this.XMLNFeRetorno);
                        if (retorno == "100")
                        {
                            if (!this.XMLNFeRetorno.Equals(string.Empty))
                            {
                                OperacoesArquivo.Deleta(retCons);
                                retCons = ConfiguracaoEmpresa.PastaRetorno + "\\" +
                                    OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_CONSNFSE + ".XML") +
                                    ConfiguracaoEmpresa.EXT_RETCONSNFSE + ".XML";

                                // An answer containing "DataCanc" is written with the cancel
                                // layout (MontaXmlRetornoCanc), and otherwise with the regular
                                // layout. Both use the raw answer as the first argument.
                                if (this.XMLNFeRetorno.Contains("DataCanc"))//Nota cancelada, emitir somente o DANFSE (nota cancelada)
                                {
                                    OperacoesArquivo.CriaArquivo(retCons, this.auxNFSe.MontaXmlRetornoCanc(this.XMLNFeRetorno, "", chave));
                                }
                                else
                                {
                                    OperacoesArquivo.CriaArquivo(retCons, this.auxNFSe.MontaXmlRetorno(this.XMLNFeRetorno, "", chave));
                                }

                                OperacoesArquivo.MoveParaRetorno(retCons);
                                OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaEnviadoAutorizadoProcessados + "\\");
                            }
                        }
                        else
                        {
                            OperacoesArquivo.Deleta(retCons);
                            // Non-"100" results get an error return in the return folder, and the
                            // data file moves to the send-error folder.
                            retCons = ConfiguracaoEmpresa.PastaRetorno + "\\" +
                                OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_CONSNFSE + ".XML") +
                                ConfiguracaoEmpresa.EXT_RETCONSNFSE + ".XML";

                            // For these configured cities, or with Varitus set to "SIM", the
                            // parsed result string goes into the return XML. Elsewhere the raw
                            // answer XMLNFeRetorno is passed in the same second position.
                            if (ConfiguracaoEmpresa.Cidade == "VARGINHA" ||
                                ConfiguracaoEmpresa.Cidade == "VARITUS" ||
                                ConfiguracaoEmpresa.Varitus == "SIM")
                            {
                                OperacoesArquivo.CriaArquivo(retCons, this.auxNFSe.MontaXmlRetorno("", retorno, chave));
                            }
                            else
                            {
                                OperacoesArquivo.CriaArquivo(retCons, this.auxNFSe.MontaXmlRetorno("", XMLNFeRetorno, chave));
                            }

                            OperacoesArquivo.MoveParaRetorno(retCons);
                            OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");

                        }
                    }
                }
                catch (Exception excConsRps)
                {
                    // retCons may hold a built return path or still be empty, depending on how far
                    // the try got; the data file goes to the send-error folder in both cases.
                    OperacoesArquivo.Deleta(retCons);
                    OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    LogApp.WriteMsg("Erro ao enviar solicitação de consulta NFS-e por RPS: " + excConsRps.Message);
                }
                LogApp.WriteMsg("Término da consulta de nota fiscal de serviço por RPS: " + this.XMLNFeDados);
            }
            #endregion
        }
        #endregion NFS-e

        #region NF-e

        /// <summary>
        /// Método que monta o Envio de Nota.
        /// </summary>
        public void EnvioNFe()
        {
            #region Objeto

            // The service and invoker are created once per call and used by whichever branch
            // matches.
            WSOperacoes ws = WSOperacoesFact.CriaWsOperacoes();

            // Each branch first lets its ws method fill these two by ref with the service object
            // and header for that operation, then passes them to Invocar. The ws call sits before
            // each try, so a failure there reaches the caller instead of the error-folder
            // handling.
            object autorizado = null, cabecMsg = null;

            InvocaWebMetodo invocar = WSOperacoesFact.CriaInvocaWebMetodo();

            #endregion

            #region Consulta NF-e

            // Branches form an else-if chain on markers in the upper-cased path: consulta, DPEC,
            // inutilização, cancelamento, evento, EPEC, manifestação, emissão, status, destinadas,
            // download, SVC-RS, SVC-AN. The first match wins, so a name carrying two markers is
            // handled by the earlier branch. A name with none does nothing.
            if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_CONSNFE))
            {
                LogApp.WriteMsg("Enviando consulta NF: " + this.XMLNFeDados);

                ws.NfeConsultaNF(ref autorizado, ref cabecMsg);

                try
                {
                    // aux builds the query from the data file, with a target path in the
                    // signed-files folder under the same file name, before the invoke.
                    this.aux.MontaConsultaNF(this.XMLNFeDados, ConfiguracaoEmpresa.PastaAssinados + "\\" + OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ""), true);

                    if (invocar.Invocar(this, ConfiguracaoEmpresa.VersaoConsulta,
                            autorizado, cabecMsg,
                            ConfiguracaoEmpresa.MetodoConsultaNF,
                            ConfiguracaoEmpresa.EXT_CONSNFE,
                            ConfiguracaoEmpresa.EXT_RETCONSNFE))
                    {
                        // The answer path is rebuilt from the data file: return folder + the name
                        // for the consulta suffix + EXT_RETCONSNFE + .XML. The answer is moved to
                        // the processing folder, and TrataRetornoConsultaNF then reads it from
                        // there.
                        string retorno = OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_CONSNFE + ".XML");
                        retorno = ConfiguracaoEmpresa.PastaRetorno + "\\" + retorno + ConfiguracaoEmpresa.EXT_RETCONSNFE + ".XML";
                        OperacoesArquivo.Move(retorno, ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\");

                        string retMonta = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + OperacoesArquivo.ExtraiNomeArq(retorno, "");

                        this.aux.TrataRetornoConsultaNF(retMonta, false);
                    }
                    // Inside the try but after the if, so the data file is deleted whether the
                    // invoke returned true or false. Only an exception sends it to the error
                    // folder instead.
                    OperacoesArquivo.Deleta(this.XMLNFeDados);
                }
                catch (Exception exc)
                {
                    OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    LogApp.WriteMsg("Erro ao invocar Web-Service ConsultaNF: " + exc.Message);
                }

                LogApp.WriteMsg("Fim da consulta NF: " + this.XMLNFeDados);
            }
            #endregion

            #region Envio DPEC

            else if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_DPEC))
            {
                LogApp.WriteMsg("Enviando DPEC: " + this.XMLNFeDados);

                string tpEmis = ConfiguracaoEmpresa.TipoEmissao;
                // TipoEmissao is switched to "(DPEC)" only around the ws setup call and restored
                // right after, before the invoke. Later code then sees the configured value again.
                ConfiguracaoEmpresa.TipoEmissao = "(DPEC)";

                ws.NfeRecepcao(ref autorizado, ref cabecMsg);

                ConfiguracaoEmpresa.TipoEmissao = tpEmis;

                try
                {
                    if (invocar.Invocar(this, ConfiguracaoEmpresa.Versao,
                            autorizado, cabecMsg,
                            ConfiguracaoEmpresa.MetodoRecepcaoDPEC,
                            ConfiguracaoEmpresa.EXT_DPEC,
                            ConfiguracaoEmpresa.EXT_RETDPEC))
                    {
                        // LeReciboDPEC parses the answer, and the DadosStat tests below depend on
                        // it having run first.
                        this.aux.LeReciboDPEC(this.XMLNFeRetorno);

                        string tmpOrigem = ConfiguracaoEmpresa.PastaRetorno + "\\";

                        // With status "661" the final return XML is written through XmlRetorno.
                        // Then the data file and its answer move together to the processing
                        // folder.
                        if (this.aux.DadosStat == "661")
                        {
                            this.XmlRetorno(ConfiguracaoEmpresa.EXT_DPEC + ".XML", ConfiguracaoEmpresa.EXT_RETDPEC + ".XML");

                            OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\");
                            OperacoesArquivo.Move(tmpOrigem + OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_DPEC + ".XML") +
                                ConfiguracaoEmpresa.EXT_RETDPEC + ".XML",
                                ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\");
                        }
                        else
                            if (this.aux.DadosStat == "124" ||
                                this.aux.DadosStat == "485")
                            {
                                // Statuses "124" and "485" move the same pair to the processing
                                // folder but skip XmlRetorno.
                                OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\");
                                OperacoesArquivo.Move(tmpOrigem + OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_DPEC + ".XML") +
                                    ConfiguracaoEmpresa.EXT_RETDPEC + ".XML",
                                    ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\");
                            }
                            else
                                if (Convert.ToInt32(this.aux.DadosStat) > 200)
                            {
                                // Any other status above 200 sends only the data file to the
                                // send-error folder. Statuses at or below 200 outside the cases
                                // above leave both files in place. A non-numeric status makes
                                // Convert.ToInt32 throw, and the catch treats that as a send
                                // failure.
                                OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                            }
                    }
                }
                catch (Exception exc)
                {
                    OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service Envio: " + exc.Message);
                }

                LogApp.WriteMsg("Fim do envio DPEC: " + this.XMLNFeDados);
            }

            #endregion

            #region Inutilização

            else if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_PEDINU))
            {
                LogApp.WriteMsg("Enviando inutilização: " + this.XMLNFeDados);

                ws.NfeInutilizacao(ref autorizado, ref cabecMsg);

                try
                {
                    // The envio path is saved before the invoke, so code that reads
                    // XMLNFeDadosEnvio during or after it sees this file.
                    this.XMLNFeDadosEnvio = this.XMLNFeDados;
                    // Computed before the invoke so LerRetornoInut can file the answer in the
                    // processing folder as the ExtraiNomeArq name + EXT_RETINU + .XML.
                    string arqTmp = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" +
                        OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_PEDINU + ".XML")
                        + ConfiguracaoEmpresa.EXT_RETINU + ".XML";
                    if (invocar.Invocar(this, ConfiguracaoEmpresa.VersaoInut,
                            autorizado, cabecMsg,
                            ConfiguracaoEmpresa.MetodoInutilizacao,
                            ConfiguracaoEmpresa.EXT_PEDINU,
                            ConfiguracaoEmpresa.EXT_RETINU))
                    {
                        // LerRetornoInut gets the answer, the data path and that target path, and
                        // does the result routing itself. A false invoke leaves the data file
                        // untouched.
                        this.aux.LerRetornoInut(this.XMLNFeRetorno, this.XMLNFeDados, arqTmp);
                    }
                }
                catch (Exception exc)
                {
                    OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    LogApp.WriteMsg("Erro ao invocar Web-Service Inutilização: " + exc.Message);
                }

                LogApp.WriteMsg("Fim do envio inutilização: " + this.XMLNFeDados);
            }

            #endregion

            #region Cancelamento

            else if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_PEDCAN))
            {
                LogApp.WriteMsg("Enviando cancelamento: " + this.XMLNFeDados);

                ws.NfeCancelamento(ref autorizado, ref cabecMsg);

                try
                {
                    if (invocar.Invocar(this, ConfiguracaoEmpresa.VersaoCanc,
                            autorizado, cabecMsg,
                            ConfiguracaoEmpresa.MetodoCancelamento,
                            ConfiguracaoEmpresa.EXT_PEDCAN,
                            ConfiguracaoEmpresa.EXT_RETCAN))
                    {
                        // Same backup pattern as the other event-like branches: the answer is
                        // written to the backup folder as name + EXT_RETCAN + .XML, passed to
                        // GravaBackup, then deleted.
                        string arqRetornoBackup = ConfiguracaoEmpresa.PastaBackupEnvio + "\\" +
                            OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_PEDCAN + ".XML")
                            + ConfiguracaoEmpresa.EXT_RETCAN + ".XML";

                        OperacoesArquivo.CriaArquivo(arqRetornoBackup, this.XMLNFeRetorno);

                        OperacoesArquivo.GravaBackup(arqRetornoBackup, "");
                        OperacoesArquivo.Deleta(arqRetornoBackup);

                        // LerRetornoCanc receives both the answer and the data path. This method
                        // moves the data file only when an exception occurs.
                        this.aux.LerRetornoCanc(this.XMLNFeRetorno, this.XMLNFeDados);
                    }
                }
                catch (Exception exc)
                {
                    OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service Cancelamento: " + exc.Message);
                }

                LogApp.WriteMsg("Fim do cancelamento: " + this.XMLNFeDados);
            }

            #endregion

            #region Evento NF-e

            else if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_ENVEVENT) && !this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_ENVEVENTMAN))
            {
                // Names that also carry the manifestação marker are excluded here. When they
                // contain the evento marker as well, they fall through to the manifestação branch
                // further down.
                LogApp.WriteMsg("Enviando evento de nota fiscal: " + this.XMLNFeDados);

                ws.NfeRecepcaoEvento(ref autorizado, ref cabecMsg);

                try
                {
                    if (invocar.Invocar(this, ConfiguracaoEmpresa.VersaoEvent,
                            autorizado, cabecMsg,
                            ConfiguracaoEmpresa.MetodoEvento,
                            ConfiguracaoEmpresa.EXT_ENVEVENT,
                            ConfiguracaoEmpresa.EXT_RETEVENT))
                    {
                        string arqRetornoBackup = ConfiguracaoEmpresa.PastaBackupEnvio + "\\" +
                            OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_ENVEVENT + ".XML")
                            + ConfiguracaoEmpresa.EXT_RETEVENT + ".XML";

                        OperacoesArquivo.CriaArquivo(arqRetornoBackup, this.XMLNFeRetorno);

                        OperacoesArquivo.GravaBackup(arqRetornoBackup, "");
                        OperacoesArquivo.Deleta(arqRetornoBackup);

                        // The same reader serves the EPEC, manifestação and NFC-e event branches,
                        // each passing its own answer and data path.
                        this.aux.LerRetornoEvent(this.XMLNFeRetorno, this.XMLNFeDados);
                    }
                }
                catch (Exception exc)
                {
                    OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service de Evento: " + exc.Message);
                }

                LogApp.WriteMsg("Fim do evento: " + this.XMLNFeDados);
            }

            #endregion

            #region Evento de EPEC

            else if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_ENVEPEC) && !this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_ENVEVENTMAN))
            {
                // Excludes the manifestação marker just as the evento branch does. EPEC has its
                // own ws setup method but shares the event version and web method name.
                LogApp.WriteMsg("Enviando evento de nota fiscal EPEC: " + this.XMLNFeDados);

                ws.nfeRecepcaoEventoEPEC(ref autorizado, ref cabecMsg);

                try
                {
                    // Saved because the catch below may call XmlErroNaoCatalogado, which writes
                    // from XMLNFeDadosEnvio.
                    this.XMLNFeDadosEnvio = this.XMLNFeDados;

                    if (invocar.Invocar(this, ConfiguracaoEmpresa.VersaoEvent,
                            autorizado, cabecMsg,
                            ConfiguracaoEmpresa.MetodoEvento,
                            ConfiguracaoEmpresa.EXT_ENVEPEC,
                            ConfiguracaoEmpresa.EXT_RETEPEC))
                    {
                        string arqRetornoBackup = ConfiguracaoEmpresa.PastaBackupEnvio + "\\" +
                            OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_ENVEPEC + ".XML")
                            + ConfiguracaoEmpresa.EXT_RETEPEC + ".XML";

                        OperacoesArquivo.CriaArquivo(arqRetornoBackup, this.XMLNFeRetorno);

                        OperacoesArquivo.GravaBackup(arqRetornoBackup, "");
                        OperacoesArquivo.Deleta(arqRetornoBackup);

                        this.aux.LerRetornoEvent(this.XMLNFeRetorno, this.XMLNFeDados);
                    }
                }
                catch (Exception exc)
                {
                    // Only this exact message produces a catalogued return file, written with a
                    // fixed status and motivo under the EPEC return suffix. The data file moves to
                    // the send-error folder either way.
                    if (exc.Message == "INCONSISTÊNCIA NO ARQUIVO DE ENVIO")
                    {
                        this.XmlErroNaoCatalogado(ConfiguracaoEmpresa.EXT_ENVEPEC + ".XML", ConfiguracaoEmpresa.EXT_RETEPEC + ".XML", "884", "INCONSISTÊNCIA ENTRE CNPJ DO EMISSOR COM O DESTINATÁRIO.", OperacoesWebNFeEnum.NfeRecepcaoEvento);
                    }

                    OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service de Evento EPEC: " + exc.Message);
                }

                LogApp.WriteMsg("Fim do evento EPEC: " + this.XMLNFeDados);
            }

            #endregion

            #region Evento NF-e Manifestação

            else if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_ENVEVENTMAN))
            {
                // Uses its own ws setup, web method and suffixes, but the same
                // backup-then-LerRetornoEvent handling as the evento branch.
                LogApp.WriteMsg("Enviando manifestação de nota fiscal: " + this.XMLNFeDados);

                ws.NfeRecepcaoEventoManifesto(ref autorizado, ref cabecMsg);

                try
                {
                    if (invocar.Invocar(this, ConfiguracaoEmpresa.VersaoEvent,
                            autorizado, cabecMsg,
                            ConfiguracaoEmpresa.MetodoEventoManifesto,
                            ConfiguracaoEmpresa.EXT_ENVEVENTMAN,
                            ConfiguracaoEmpresa.EXT_RETEVENTMAN))
                    {
                        string arqRetornoBackup = ConfiguracaoEmpresa.PastaBackupEnvio + "\\" +
                            OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_ENVEVENTMAN + ".XML")
                            + ConfiguracaoEmpresa.EXT_RETEVENTMAN + ".XML";

                        OperacoesArquivo.CriaArquivo(arqRetornoBackup, this.XMLNFeRetorno);

                        OperacoesArquivo.GravaBackup(arqRetornoBackup, "");
                        OperacoesArquivo.Deleta(arqRetornoBackup);

                        this.aux.LerRetornoEvent(this.XMLNFeRetorno, this.XMLNFeDados);
                    }
                }
                catch (Exception exc)
                {
                    OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service de Evento: " + exc.Message);
                }

                LogApp.WriteMsg("Fim da manifestação: " + this.XMLNFeDados);
            }

            #endregion

            #region Recepção do Lote

            else if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_EMISSAO))
            {
                LogApp.WriteMsg("Enviando emissão: " + this.XMLNFeDados);
                ws.NfeRecepcao(ref autorizado, ref cabecMsg);

                LogApp.WriteMsg("Definiu o objeto da recepção do lote: " + this.XMLNFeDados);
                try
                {
                    // Saved before the invoke because XmlErroNaoCatalogado below writes its error
                    // return from XMLNFeDadosEnvio.
                    this.XMLNFeDadosEnvio = this.XMLNFeDados;

                    LogApp.WriteMsg("Iniciando o invoke da recepção do lote: " + this.XMLNFeDados);
                    if (invocar.Invocar(this, ConfiguracaoEmpresa.Versao,
                            autorizado, cabecMsg,
                            ConfiguracaoEmpresa.MetodoRecepcao,
                            ConfiguracaoEmpresa.EXT_EMISSAO,
                            ConfiguracaoEmpresa.EXT_RETEMISSAO))
                    {
                        LogApp.WriteMsg("Incrementa ID do lote: " + this.XMLNFeDados);
                        // The lote id is incremented only after a successful invoke and before the
                        // receipt is read. A failed or thrown invoke leaves the counter unchanged.
                        ConfiguracaoEmpresa.IncIdLote();
                        LogApp.WriteMsg("Lendo recibo do retorno: " + this.XMLNFeDados);
                        // Parsed first because the status test below reads aux.DadosStat and the
                        // error path reads aux.DadosxMotivo.
                        this.aux.LeRecibo(this.XMLNFeRetorno);

                        LogApp.WriteMsg("Verificando se o lote foi recebido: " + this.XMLNFeDados);
                        string tmpOrigem = ConfiguracaoEmpresa.PastaRetorno + "\\";
                        // Status "103" is the only success case here. The data file and its answer
                        // move to the processing folder, where LeRetornoEnvio later rebuilds the
                        // receipt path as name + EXT_RETEMISSAO + .XML.
                        if (this.aux.DadosStat == "103")
                        {
                            LogApp.WriteMsg("Lote recebido com sucesso: " + this.XMLNFeDados);
                            OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\");
                            // The answer path is rebuilt from the data file's name string; the
                            // Move on the line above does not change that string, so the same name
                            // is still derived.
                            OperacoesArquivo.Move(tmpOrigem + OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_EMISSAO + ".XML") +
                                ConfiguracaoEmpresa.EXT_RETEMISSAO + ".XML",
                                ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\");
                        }
                        else
                        {
                            LogApp.WriteMsg("Lote **não** recebido: " + this.XMLNFeDados);

                            // Any other status writes an uncatalogued-error return carrying the
                            // service's status and motivo, then sends the data file to the
                            // send-error folder. The answer file itself is not moved by this
                            // branch.
                            this.XmlErroNaoCatalogado(ConfiguracaoEmpresa.EXT_EMISSAO + ".XML", ConfiguracaoEmpresa.EXT_RETEMISSAO + ".XML", this.aux.DadosStat, this.aux.DadosxMotivo, OperacoesWebNFeEnum.NfeRecepcao);
                            OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                        }
                    }
                    LogApp.WriteMsg("Terminou o invoke da recepção do lote: " + this.XMLNFeDados);
                }
                catch (Exception exc)
                {
                    OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service Envio: " + exc.Message);
                }

                LogApp.WriteMsg("Fim do envio Emissão: " + this.XMLNFeDados);
            }

            #endregion

            #region Status do Serviço

            else if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_STATUS))
            {
                LogApp.WriteMsg("Enviando status do serviço: " + this.XMLNFeDados);

                ws.NfeStatusServico(ref autorizado, ref cabecMsg);

                try
                {
                    // The web method name depends on the state: "nfeStatusServicoNF" for BA and
                    // "nfeStatusServicoNF2" otherwise. The invoke's boolean result is not checked,
                    // and the request file is deleted right after.
                    invocar.Invocar(this, ConfiguracaoEmpresa.Versao,
                            autorizado, cabecMsg,
                            ConfiguracaoEmpresa.Estado == "BA" ? "nfeStatusServicoNF" : "nfeStatusServicoNF2",
                            ConfiguracaoEmpresa.EXT_STATUS,
                            ConfiguracaoEmpresa.EXT_RETSTATUS);
                    OperacoesArquivo.Deleta(this.XMLNFeDados);
                }
                catch (Exception exc)
                {
                    OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    LogApp.WriteMsg("Erro ao invocar Web-Service Status do Serviço: " + exc.Message);
                }

                LogApp.WriteMsg("Fim do envio status do serviço: " + this.XMLNFeDados);
            }

            #endregion

            #region Consulta Distribuição DF-e

            else if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_CONSDEST))
            {
                LogApp.WriteMsg("Consulta dos documentos de manifesto: " + this.XMLNFeDados);
                ws.NfeConsultaNFEDest(ref autorizado, ref cabecMsg);
                try
                {
                    // When Manifesto_Utiliza isn't "SIM" no request is sent, but the data file is
                    // still deleted after the try/catch.
                    if (ConfiguracaoEmpresa.Manifesto_Utiliza == "SIM")
                    {
                        if (invocar.Invocar(this, ConfiguracaoEmpresa.VersaoManifesto,
                                autorizado, cabecMsg,
                                ConfiguracaoEmpresa.MetodoConsultaManifesto,
                                ConfiguracaoEmpresa.EXT_CONSDEST,
                                ConfiguracaoEmpresa.EXT_RETCONDEST))
                        {
                            string arqRetornoBackup = ConfiguracaoEmpresa.PastaBackupEnvio + "\\" +
                                OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_CONSDEST + ".XML")
                                + ConfiguracaoEmpresa.EXT_RETCONDEST + ".XML";

                            OperacoesArquivo.CriaArquivo(arqRetornoBackup, this.XMLNFeRetorno);

                            OperacoesArquivo.GravaBackup(arqRetornoBackup, "");
                            OperacoesArquivo.Deleta(arqRetornoBackup);

                            this.aux.LerRetornoConsManifesto(this.XMLNFeRetorno, this.XMLNFeDados);
                        }
                    }
                }
                catch (Exception exc)
                {
                    OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service Manifesto: " + exc.Message);
                }
                // Sits after the try/catch, so it also runs after the catch has moved the file to
                // the error folder.
                OperacoesArquivo.Deleta(this.XMLNFeDados);
                LogApp.WriteMsg("Término da consulta dos documentos de manifesto: " + this.XMLNFeDados);
            }

            #endregion

            #region Download de XML

            else if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_EVENTPEDDOW))
            {
                LogApp.WriteMsg("Download de XML de Nota Fiscal: " + this.XMLNFeDados);
                ws.NfeDownloadNF(ref autorizado, ref cabecMsg);
                try
                {
                    // Download uses its own version (VersaoManifestoDow) and web method. The
                    // answer is backed up and handed to LerRetornoDowXML, and the request file is
                    // deleted afterwards, as in the destinadas branch.
                    if (invocar.Invocar(this, ConfiguracaoEmpresa.VersaoManifestoDow,
                            autorizado, cabecMsg,
                            ConfiguracaoEmpresa.MetodoDowloadXML,
                            ConfiguracaoEmpresa.EXT_EVENTPEDDOW,
                            ConfiguracaoEmpresa.EXT_EVENTRETDOW))
                    {
                        string arqRetornoBackup = ConfiguracaoEmpresa.PastaBackupEnvio + "\\" +
                            OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_EVENTPEDDOW + ".XML")
                            + ConfiguracaoEmpresa.EXT_EVENTRETDOW + ".XML";

                        OperacoesArquivo.CriaArquivo(arqRetornoBackup, this.XMLNFeRetorno);

                        OperacoesArquivo.GravaBackup(arqRetornoBackup, "");
                        OperacoesArquivo.Deleta(arqRetornoBackup);

                        this.aux.LerRetornoDowXML(this.XMLNFeRetorno, this.XMLNFeDados);
                    }
                }
                catch (Exception exc)
                {
                    OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service Download de XML: " + exc.Message);
                }
                OperacoesArquivo.Deleta(this.XMLNFeDados);
                LogApp.WriteMsg("Fim do download de XML de nota fiscal: " + this.XMLNFeDados);
            }

            #endregion

            #region Envio SCV

            else if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_SVCRS))
            {
                LogApp.WriteMsg("Enviando emissão:" + this.XMLNFeDados);

                // SVC-RS emission mirrors the emissão branch except for the ws setup and the
                // data-file marker. The answer still uses EXT_RETEMISSAO, the suffix that
                // LeRetornoEnvio's SVC-RS branch rebuilds.
                ws.SVC_RS_NFEAutorizacao(ref autorizado, ref cabecMsg);

                LogApp.WriteMsg("Definiu o objeto da recepção do lote: " + this.XMLNFeDados);
                try
                {
                    this.XMLNFeDadosEnvio = this.XMLNFeDados;

                    LogApp.WriteMsg("Iniciando o invoke da recepção do lote: " + this.XMLNFeDados);
                    if (invocar.Invocar(this, ConfiguracaoEmpresa.Versao,
                            autorizado, cabecMsg,
                            ConfiguracaoEmpresa.MetodoRecepcao,
                            ConfiguracaoEmpresa.EXT_SVCRS,
                            ConfiguracaoEmpresa.EXT_RETEMISSAO))
                    {
                        LogApp.WriteMsg("Incrementa ID do lote: " + this.XMLNFeDados);
                        ConfiguracaoEmpresa.IncIdLote();
                        LogApp.WriteMsg("Lendo recibo do retorno: " + this.XMLNFeDados);
                        this.aux.LeRecibo(this.XMLNFeRetorno);

                        LogApp.WriteMsg("Verificando se o lote foi recebido: " + this.XMLNFeDados);
                        string tmpOrigem = ConfiguracaoEmpresa.PastaRetorno + "\\";
                        if (this.aux.DadosStat == "103")
                        {
                            LogApp.WriteMsg("Lote recebido com sucesso: " + this.XMLNFeDados);
                            OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\");
                            OperacoesArquivo.Move(tmpOrigem + OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_SVCRS + ".XML") +
                                ConfiguracaoEmpresa.EXT_RETEMISSAO + ".XML",
                                ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\");
                        }
                        else
                        {
                            LogApp.WriteMsg("Lote **não** recebido: " + this.XMLNFeDados);

                            this.XmlErroNaoCatalogado(ConfiguracaoEmpresa.EXT_SVCRS + ".XML", ConfiguracaoEmpresa.EXT_RETEMISSAO + ".XML", this.aux.DadosStat, this.aux.DadosxMotivo, OperacoesWebNFeEnum.NfeRecepcao);
                            OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                        }
                    }
                    LogApp.WriteMsg("Terminou o invoke da recepção do lote: " + this.XMLNFeDados);
                }
                catch (Exception exc)
                {
                    OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service Envio: " + exc.Message);
                }

                LogApp.WriteMsg("Fim do envio Emissão: " + this.XMLNFeDados);
            }
            #endregion Envio SVCRS

            #region Envio SVC_AN

            else if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_SVCAN))
            {
                LogApp.WriteMsg("Enviando emissão: " + this.XMLNFeDados);

                // SVC-AN twin of the branch above, differing only in its ws setup method and the
                // EXT_SVCAN marker.
                ws.SVC_AN_NFEAutorizacao(ref autorizado, ref cabecMsg);

                LogApp.WriteMsg("Definiu o objeto da recepção do lote: " + this.XMLNFeDados);
                try
                {
                    this.XMLNFeDadosEnvio = this.XMLNFeDados;

                    LogApp.WriteMsg("Iniciando o invoke da recepção do lote: " + this.XMLNFeDados);
                    if (invocar.Invocar(this, ConfiguracaoEmpresa.Versao,
                            autorizado, cabecMsg,
                            ConfiguracaoEmpresa.MetodoRecepcao,
                            ConfiguracaoEmpresa.EXT_SVCAN,
                            ConfiguracaoEmpresa.EXT_RETEMISSAO))
                    {
                        LogApp.WriteMsg("Incrementa ID do lote: " + this.XMLNFeDados);
                        ConfiguracaoEmpresa.IncIdLote();
                        LogApp.WriteMsg("Lendo recibo do retorno: " + this.XMLNFeDados);
                        this.aux.LeRecibo(this.XMLNFeRetorno);

                        LogApp.WriteMsg("Verificando se o lote foi recebido: " + this.XMLNFeDados);
                        string tmpOrigem = ConfiguracaoEmpresa.PastaRetorno + "\\";
                        if (this.aux.DadosStat == "103")
                        {
                            LogApp.WriteMsg("Lote recebido com sucesso: " + this.XMLNFeDados);
                            OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\");
                            OperacoesArquivo.Move(tmpOrigem + OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_SVCAN + ".XML") +
                                ConfiguracaoEmpresa.EXT_RETEMISSAO + ".XML",
                                ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\");
                        }
                        else
                        {
                            LogApp.WriteMsg("Lote **não** recebido: " + this.XMLNFeDados);

                            this.XmlErroNaoCatalogado(ConfiguracaoEmpresa.EXT_SVCAN + ".XML", ConfiguracaoEmpresa.EXT_RETEMISSAO + ".XML", this.aux.DadosStat, this.aux.DadosxMotivo, OperacoesWebNFeEnum.NfeRecepcao);
                            OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                        }
                    }
                    LogApp.WriteMsg("Terminou o invoke da recepção do lote: " + this.XMLNFeDados);
                }
                catch (Exception exc)
                {
                    OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service Envio: " + exc.Message);
                }

                LogApp.WriteMsg("Fim do envio Emissão: " + this.XMLNFeDados);
            }

            #endregion Envio SVC_AN
        }

        /// <summary>
        /// Método que monta o enviNFeDados.
        /// </summary>
        public System.Xml.XmlNode EnviNFCe(System.Xml.XmlNode xmlDados)
        {
            LogApp.WriteMsg("Montando enviNFe: " + this.XMLNFeDados);
            // Unlike EnviNFe(XmlNode), this passes the current XMLNFeDados path to aux together
            // with the node.
            return this.aux.EnviNFCe(this.XMLNFeDados, xmlDados);
        }

        /// <summary>
        /// Método que monta o Envio para o NFC-e.
        /// </summary>
        public void EnvioNFCe()
        {
            #region Objeto

            // The NFC-e service set comes from its own factory method; the invoker is the same
            // kind used for NF-e.
            WSOperacoesNfce ws = WSOperacoesFact.CriaWsOperacoesNfce();

            object autorizado = null, cabecMsg = null;

            InvocaWebMetodo invocar = WSOperacoesFact.CriaInvocaWebMetodo();

            #endregion

            #region Recepção

            // Else-if chain in this order: envio, recibo query, consulta, evento, inutilização.
            // The first marker found in the upper-cased path wins.
            if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_NFCE_ENV))
            {
                LogApp.WriteMsg("Enviando emissão NFCE: " + this.XMLNFeDados);

                ws.NFC_NfeAutorizacao(ref autorizado, ref cabecMsg);

                try
                {
                    this.XMLNFeDadosEnvio = this.XMLNFeDados;
                    if (invocar.Invocar(this, ConfiguracaoEmpresa.Versao,
                            autorizado, cabecMsg,
                            ConfiguracaoEmpresa.MetodoRecepcao,
                            ConfiguracaoEmpresa.EXT_NFCE_ENV,
                            ConfiguracaoEmpresa.EXT_NFCE_RETENV))
                    {
                        // As for NF-e, the lote id moves on only after a successful invoke.
                        ConfiguracaoEmpresa.IncIdLote();
                        this.aux.LeRecibo(this.XMLNFeRetorno);

                        string tmpOrigem = ConfiguracaoEmpresa.PastaRetorno + "\\";
                        // Status "103" sends the data file and its answer (name + EXT_NFCE_RETENV
                        // + .XML) to the processing folder. That is where LeRetornoEnvio's NFC-e
                        // branch looks for the receipt.
                        if (this.aux.DadosStat == "103")
                        {
                            OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\");
                            OperacoesArquivo.Move(tmpOrigem + OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") +
                                ConfiguracaoEmpresa.EXT_NFCE_RETENV + ".XML",
                                ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\");
                        }
                        else
                        {
                            this.XmlErroNaoCatalogado(ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML", ConfiguracaoEmpresa.EXT_NFCE_RETENV + ".XML", this.aux.DadosStat, this.aux.DadosxMotivo, OperacoesWebNFeEnum.NfeRecepcao);
                            OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                        }
                    }
                }
                catch (Exception exc)
                {
                    OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service Envio da NFC: " + exc.Message);
                }

                LogApp.WriteMsg("Fim da emissão NFCE: " + this.XMLNFeDados);
            }

            #endregion

            #region Consulta NF-e

            else if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_NFCE_CONSRECIBO))
            {
                // A name with the recibo-query marker is only logged: no request is sent, and the
                // file is neither moved nor deleted. Because this test comes before the plain
                // consulta test, such names never reach that branch.
                LogApp.WriteMsg("Enviando consulta do recibo da NFCE: " + this.XMLNFeDados);
                LogApp.WriteMsg("Fim da consulta do recibo da NFCE: " + this.XMLNFeDados);
            }

            else if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_NFCE_CONS))
            {
                LogApp.WriteMsg("Enviando consulta do NFCE: " + this.XMLNFeDados);

                ws.NFC_NfeConsulta(ref autorizado, ref cabecMsg);

                try
                {
                    // Same as the NF-e consulta: aux builds the query with a target in the
                    // signed-files folder, and the answer is moved to processing before
                    // TrataRetornoConsultaNF reads it.
                    this.aux.MontaConsultaNF(this.XMLNFeDados, ConfiguracaoEmpresa.PastaAssinados + "\\" + OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ""), true);

                    if (invocar.Invocar(this, ConfiguracaoEmpresa.VersaoConsulta,
                            autorizado, cabecMsg,
                            ConfiguracaoEmpresa.MetodoConsultaNF,
                            ConfiguracaoEmpresa.EXT_NFCE_CONS,
                            ConfiguracaoEmpresa.EXT_NFCE_RETCONS))
                    {
                        string retorno = OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_NFCE_CONS + ".XML");
                        retorno = ConfiguracaoEmpresa.PastaRetorno + "\\" + retorno + ConfiguracaoEmpresa.EXT_NFCE_RETCONS + ".XML";
                        OperacoesArquivo.Move(retorno, ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\");

                        string retMonta = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + OperacoesArquivo.ExtraiNomeArq(retorno, "");

                        this.aux.TrataRetornoConsultaNF(retMonta, false);
                    }
                    // Deleted whether or not the invoke returned true; only an exception moves the
                    // file to the error folder instead.
                    OperacoesArquivo.Deleta(this.XMLNFeDados);

                }
                catch (Exception exc)
                {
                    OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    LogApp.WriteMsg("Erro ao invocar Web-Service Consulta do NFC: " + exc.Message);
                }

                LogApp.WriteMsg("Fim da consulta  do NFCE: " + this.XMLNFeDados);
            }

            #endregion

            #region Evento NF-e

            else if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_NFCE_EVENT))
            {
                LogApp.WriteMsg("Enviando evento do NFCE: " + this.XMLNFeDados);

                ws.NFC_RecepcaoEvento(ref autorizado, ref cabecMsg);

                try
                {
                    if (invocar.Invocar(this, ConfiguracaoEmpresa.VersaoEvent,
                            autorizado, cabecMsg,
                            ConfiguracaoEmpresa.MetodoEvento,
                            ConfiguracaoEmpresa.EXT_NFCE_EVENT,
                            ConfiguracaoEmpresa.EXT_NFCE_RETEVENT))
                    {
                        // The NFC-e event uses the same backup-then-LerRetornoEvent pattern as
                        // NF-e events, with the NFC-e suffixes.
                        string arqRetornoBackup = ConfiguracaoEmpresa.PastaBackupEnvio + "\\" +
                            OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_NFCE_EVENT + ".XML")
                            + ConfiguracaoEmpresa.EXT_NFCE_RETEVENT + ".XML";

                        OperacoesArquivo.CriaArquivo(arqRetornoBackup, this.XMLNFeRetorno);

                        OperacoesArquivo.GravaBackup(arqRetornoBackup, "");
                        OperacoesArquivo.Deleta(arqRetornoBackup);

                        this.aux.LerRetornoEvent(this.XMLNFeRetorno, this.XMLNFeDados);
                    }
                }
                catch (Exception exc)
                {
                    OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service de Evento do NFC: " + exc.Message);
                }

                LogApp.WriteMsg("Fim do evento do NFCE: " + this.XMLNFeDados);
            }

            #endregion

            #region Inutilização

            else if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_NFCE_INU))
            {
                LogApp.WriteMsg("Enviando inutilização da NFCE: " + this.XMLNFeDados);

                ws.NFC_NfeInutilizacao(ref autorizado, ref cabecMsg);

                try
                {
                    this.XMLNFeDadosEnvio = this.XMLNFeDados;
                    // Computed before the invoke so LerRetornoInut can file the answer in the
                    // processing folder as name + EXT_NFCE_RETINU + .XML.
                    string arqTmp = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" +
                        OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_NFCE_INU + ".XML")
                        + ConfiguracaoEmpresa.EXT_NFCE_RETINU + ".XML";

                    if (invocar.Invocar(this, ConfiguracaoEmpresa.VersaoInut,
                            autorizado, cabecMsg,
                            ConfiguracaoEmpresa.MetodoInutilizacao,
                            ConfiguracaoEmpresa.EXT_NFCE_INU,
                            ConfiguracaoEmpresa.EXT_NFCE_RETINU))
                    {
                        this.aux.LerRetornoInut(this.XMLNFeRetorno, this.XMLNFeDados, arqTmp);
                    }

                }
                catch (Exception exc)
                {
                    OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    LogApp.WriteMsg("Erro ao invocar Web-Service Inutilização da NFC: " + exc.Message);
                }

                LogApp.WriteMsg("Fim da inutilizaçao da NFCE: " + this.XMLNFeDados);
            }
            #endregion
        }

        /// <summary>
        /// Método responsável por registrar um arquivo devido ao erro do schema
        /// </summary>
        /// <param name="arquivoXml"></param>
        /// <param name="falha"></param>
        public void RegistraFalhaSchema(string arquivoXml, string falha)
        {
            // Maps the file's marker to the operation and the suffix pair used for the error
            // return, testing cancelamento, then inutilização, then emissão. The first match wins.
            // Other kinds register nothing but are still moved below.
            if (arquivoXml.ToUpper().Contains(ConfiguracaoEmpresa.EXT_PEDCAN))
            {
                this.aux.RegistraFalhaSchema(arquivoXml, OperacoesWebNFeEnum.NfeCancelamento, ConfiguracaoEmpresa.EXT_PEDCAN + ".XML", ConfiguracaoEmpresa.EXT_RETCAN + ".XML", falha);
            }
            else
                if (arquivoXml.ToUpper().Contains(ConfiguracaoEmpresa.EXT_PEDINU))
            {
                this.aux.RegistraFalhaSchema(arquivoXml, OperacoesWebNFeEnum.NfeInutilizacao, ConfiguracaoEmpresa.EXT_PEDINU + ".XML", ConfiguracaoEmpresa.EXT_RETINU + ".XML", falha);
            }
            else
                if (arquivoXml.ToUpper().Contains(ConfiguracaoEmpresa.EXT_EMISSAO))
            {
                this.aux.RegistraFalhaSchema(arquivoXml, OperacoesWebNFeEnum.NfeRecepcao, ConfiguracaoEmpresa.EXT_EMISSAO + ".XML", ConfiguracaoEmpresa.EXT_RETEMISSAO + ".XML", falha);
            }

            // The move uses the instance's XMLNFeDados rather than arquivoXml. The caller in
            // AssinaXml passes XMLNFeDados as arquivoXml, so both refer to the same file there.
            OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroSchema + "\\");
        }

        /// <summary>
        /// Método responsável por registrar um arquivo devido ao certificado digital vencido
        /// </summary>
        /// <param name="arquivoXml"></param>
        public void RegistraCertificadoVencido(string arquivoXml)
        {
                // These tests are independent ifs, not an else-if chain, so a name carrying
                // several markers registers once per matching marker. The NFS-e envio and cancel
                // markers map to the NfeRecepcao and NfeCancelamento operations.
                if (arquivoXml.ToUpper().Contains(ConfiguracaoEmpresa.EXT_PEDCAN))
                {
                    this.aux.RegistraCertificadoVencido(arquivoXml, OperacoesWebNFeEnum.NfeCancelamento, ConfiguracaoEmpresa.EXT_PEDCAN + ".XML", ConfiguracaoEmpresa.EXT_RETCAN + ".XML");
                }
                if (arquivoXml.ToUpper().Contains(ConfiguracaoEmpresa.EXT_PEDINU))
                {
                    this.aux.RegistraCertificadoVencido(arquivoXml, OperacoesWebNFeEnum.NfeInutilizacao, ConfiguracaoEmpresa.EXT_PEDINU + ".XML", ConfiguracaoEmpresa.EXT_RETINU + ".XML");
                }
                if (arquivoXml.ToUpper().Contains(ConfiguracaoEmpresa.EXT_EMISSAO))
                {
                    this.aux.RegistraCertificadoVencido(arquivoXml, OperacoesWebNFeEnum.NfeRecepcao, ConfiguracaoEmpresa.EXT_EMISSAO + ".XML", ConfiguracaoEmpresa.EXT_RETEMISSAO + ".XML");
                }
                if (arquivoXml.ToUpper().Contains(ConfiguracaoEmpresa.EXT_ENVNFSE))
                {
                    this.aux.RegistraCertificadoVencido(arquivoXml, OperacoesWebNFeEnum.NfeRecepcao, ConfiguracaoEmpresa.EXT_ENVNFSE + ".XML", ConfiguracaoEmpresa.EXT_RETENVNFSE + ".XML");

                }
                if (arquivoXml.ToUpper().Contains(ConfiguracaoEmpresa.EXT_NFSECAN))
                {
                    this.aux.RegistraCertificadoVencido(arquivoXml, OperacoesWebNFeEnum.NfeCancelamento, ConfiguracaoEmpresa.EXT_NFSECAN, ConfiguracaoEmpresa.EXT_RETNFSECAN);

                }
                
            // As in RegistraFalhaSchema, the file moved is XMLNFeDados, and both callers in this
            // class pass that same path. The destination is the send-error folder, not the
            // schema-error folder.
            OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
        }

        /// <summary>
        /// Método que lê os retornos de envios do web-service de autorização
        /// </summary>
        public void LeRetornoEnvio()
        {
            // Reads the authorization result of a lote sent earlier. The branch is chosen from the
            // data file's marker: NFC-e, SVC-AN, SVC-RS, and otherwise regular emissão, which also
            // takes any path without those markers.
            LogApp.WriteMsg("Lendo retorno do envio xxxx: " + this.XMLNFeDados);

            string arqRecibo = string.Empty;
            if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_NFCE_ENV))
            {
                // Must match what EnvioNFCe left in the processing folder: the ExtraiNomeArq name
                // for the NFC-e envio suffix + EXT_NFCE_RETENV + .XML.
                arqRecibo = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" +
                    OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML")
                    + ConfiguracaoEmpresa.EXT_NFCE_RETENV + ".XML";


                WSOperacoesNfce ws = WSOperacoesFact.CriaWsOperacoesNfce();

                object autorizado = null, cabecMsg = null;

                InvocaWebMetodo invocar = WSOperacoesFact.CriaInvocaWebMetodo();

                ws.NFC_NfeRetAutorizacao(ref autorizado, ref cabecMsg);

                try
                {
                    // The data path is saved in XMLNFeDadosEnvio, and XMLNFeDados is replaced with
                    // the receipt query built from the receipt. Invocar then gets this instance
                    // with XMLNFeDados pointing at the query. From here on the original path lives
                    // in XMLNFeDadosEnvio.
                    this.XMLNFeDadosEnvio = this.XMLNFeDados;
                    this.XMLNFeDados = this.aux.MontaRetRecepcao(arqRecibo);
                    // The envio suffix passed here is the literal "_CONSRECIBO" rather than a
                    // configured constant; the return suffix is the NFC-e envio return suffix.
                    if (invocar.Invocar(this, ConfiguracaoEmpresa.Versao,
                            autorizado, cabecMsg,
                            ConfiguracaoEmpresa.MetodoRetRecepcao,
                            "_CONSRECIBO",
                            ConfiguracaoEmpresa.EXT_NFCE_RETENV))
                    {
                        // Receives the answer, the original data path and the receipt path;
                        // DadosStat is read right after it.
                        this.aux.LeReciboConsulta(this.XMLNFeRetorno, this.XMLNFeDadosEnvio, arqRecibo);

                        // Routing for the original data file: "100" or "150" go to
                        // authorized-processed, 204 is renamed and put back in PastaEnvio, 225 or
                        // 242 go to schema error, 301 or 302 to denied, and other codes above 200
                        // to send error. Codes at or below 200 outside these cases leave it in
                        // place.
                        if (this.aux.DadosStat == "100" || this.aux.DadosStat == "150")
                        {
                            OperacoesArquivo.Move(this.XMLNFeDadosEnvio, ConfiguracaoEmpresa.PastaEnviadoAutorizadoProcessados + "\\");
                        }
                        else
                        if (Convert.ToInt32(this.aux.DadosStat) == 204)
                        {
                            // A name K from ExtraiNomeArq becomes K + EXT_NFCE_CONS + .XML. It is
                            // renamed in its folder and then moved to PastaEnvio, so the next
                            // EnvioNFCe pass takes the consulta branch for it.
                            string arqProc = OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDadosEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + ConfiguracaoEmpresa.EXT_NFCE_CONS + ".XML";

                            OperacoesArquivo.Renomeia(this.XMLNFeDadosEnvio, arqProc);

                            OperacoesArquivo.Move(OperacoesArquivo.ExtrairDiretorio(this.XMLNFeDadosEnvio) + arqProc, ConfiguracaoEmpresa.PastaEnvio + "\\");
                        }else
                            if (Convert.ToInt32(this.aux.DadosStat) == 225 || Convert.ToInt32(this.aux.DadosStat) == 242)
                        {
                            OperacoesArquivo.Move(this.XMLNFeDadosEnvio, ConfiguracaoEmpresa.PastaErroSchema + "\\");
                        }
                        else if (Convert.ToInt32(this.aux.DadosStat) == 301 || Convert.ToInt32(this.aux.DadosStat) == 302)
                        {
                            OperacoesArquivo.Move(this.XMLNFeDadosEnvio, ConfiguracaoEmpresa.PastaEnviadoDenegado + "\\");
                        }
                        else if (Convert.ToInt32(this.aux.DadosStat) > 200)
                        {
                            OperacoesArquivo.Move(this.XMLNFeDadosEnvio, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                        }

                    }
                    // These deletes run after the routing whether or not the invoke returned true.
                    // They target the original path (which a branch may already have moved), the
                    // receipt and the generated query file.
                    OperacoesArquivo.Deleta(this.XMLNFeDadosEnvio);
                    OperacoesArquivo.Deleta(arqRecibo);
                    OperacoesArquivo.Deleta(this.XMLNFeDados);

                }
                catch (Exception exc)
                {
                    // On an exception the original goes to the send-error folder, and the receipt
                    // and query files are deleted. A non-numeric DadosStat reaching
                    // Convert.ToInt32 also ends here.
                    OperacoesArquivo.Move(this.XMLNFeDadosEnvio, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    OperacoesArquivo.Deleta(arqRecibo);
                    OperacoesArquivo.Deleta(this.XMLNFeDados);
                    LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service RetRecepcao: " + exc.Message);
                }

            }
            else
                if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_SVCAN))
            {
                // Matches what EnvioNFe's SVC-AN branch left in processing: the name for the
                // EXT_SVCAN suffix + EXT_RETEMISSAO + .XML.
                arqRecibo = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" +
                        OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_SVCAN + ".XML")
                        + ConfiguracaoEmpresa.EXT_RETEMISSAO + ".XML";

                WSOperacoes ws = WSOperacoesFact.CriaWsOperacoes();

                object autorizado = null, cabecMsg = null;

                InvocaWebMetodo invocar = WSOperacoesFact.CriaInvocaWebMetodo();

                ws.SVC_AN_NfeRetAutorizacao(ref autorizado, ref cabecMsg);

                // Saved before the try, so the catch can move the original even when building the
                // query fails.
                this.XMLNFeDadosEnvio = this.XMLNFeDados;

                try
                {

                    XMLNFeDados = this.aux.MontaRetRecepcao(arqRecibo);

                    if (invocar.Invocar(this, ConfiguracaoEmpresa.Versao,
                            autorizado, cabecMsg,
                            ConfiguracaoEmpresa.MetodoRetRecepcao,
                            "_CONSRECIBO",
                            ConfiguracaoEmpresa.EXT_RETEMISSAO))
                    {
                        this.aux.LeReciboConsulta(this.XMLNFeRetorno, this.XMLNFeDadosEnvio, arqRecibo);

                        if (this.aux.DadosStat == "100" || this.aux.DadosStat == "150")
                        {
                            OperacoesArquivo.Move(this.XMLNFeDadosEnvio, ConfiguracaoEmpresa.PastaEnviadoAutorizadoProcessados + "\\");
                        }
                        else if (Convert.ToInt32(this.aux.DadosStat) == 204)
                        {
                            // The 204 rename uses EXT_CONSNFE, the NF-e consulta marker, so the
                            // renamed file is picked up by EnvioNFe's consulta branch rather than
                            // EnvioNFCe's.
                            string arqProc = OperacoesArquivo.ExtraiNomeArq(XMLNFeDadosEnvio, ConfiguracaoEmpresa.EXT_SVCAN + ".XML") + ConfiguracaoEmpresa.EXT_CONSNFE + ".XML";

                            OperacoesArquivo.Renomeia(XMLNFeDadosEnvio, arqProc);

                            OperacoesArquivo.Move(OperacoesArquivo.ExtrairDiretorio(XMLNFeDadosEnvio) + arqProc, ConfiguracaoEmpresa.PastaEnvio + "\\");
                        }
                        else if (Convert.ToInt32(this.aux.DadosStat) == 225 || Convert.ToInt32(this.aux.DadosStat) == 242)
                        {
                            OperacoesArquivo.Move(XMLNFeDadosEnvio, ConfiguracaoEmpresa.PastaErroSchema + "\\");
                        }
                        else if (Convert.ToInt32(this.aux.DadosStat) == 301 || Convert.ToInt32(this.aux.DadosStat) == 302)
                        {
                            OperacoesArquivo.Move(XMLNFeDadosEnvio, ConfiguracaoEmpresa.PastaEnviadoDenegado + "\\");
                        }
                        else if (Convert.ToInt32(this.aux.DadosStat) > 200)
                        {
                            OperacoesArquivo.Move(this.XMLNFeDadosEnvio, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                        }
                    }
                    OperacoesArquivo.Deleta(this.XMLNFeDadosEnvio);
                    OperacoesArquivo.Deleta(arqRecibo);
                    OperacoesArquivo.Deleta(this.XMLNFeDados);
                }
                catch (Exception exc)
                {
                    OperacoesArquivo.Move(this.XMLNFeDadosEnvio, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    OperacoesArquivo.Deleta(arqRecibo);
                    OperacoesArquivo.Deleta(this.XMLNFeDados);
                    LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service RetRecepcao: " + exc.Message);
                }
            }
            else
                if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_SVCRS))
            {
                // SVC-RS counterpart of the SVC-AN branch, with its own marker and ws setup but
                // the same EXT_RETEMISSAO answer suffix.
                arqRecibo = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" +
                        OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_SVCRS + ".XML")
                        + ConfiguracaoEmpresa.EXT_RETEMISSAO + ".XML";

                WSOperacoes ws = WSOperacoesFact.CriaWsOperacoes();

                object autorizado = null, cabecMsg = null;

                InvocaWebMetodo invocar = WSOperacoesFact.CriaInvocaWebMetodo();
                
                ws.SVC_RS_NfeRetAutorizacao(ref autorizado, ref cabecMsg);

                this.XMLNFeDadosEnvio = this.XMLNFeDados;

                try
                {

                    XMLNFeDados = this.aux.MontaRetRecepcao(arqRecibo);

                    if (invocar.Invocar(this, ConfiguracaoEmpresa.Versao,
                            autorizado, cabecMsg,
                            ConfiguracaoEmpresa.MetodoRetRecepcao,
                            "_CONSRECIBO",
                            ConfiguracaoEmpresa.EXT_RETEMISSAO))
                    {
                        this.aux.LeReciboConsulta(this.XMLNFeRetorno, this.XMLNFeDadosEnvio, arqRecibo);

                        if (this.aux.DadosStat == "100" || this.aux.DadosStat == "150")
                        {
                            OperacoesArquivo.Move(this.XMLNFeDadosEnvio, ConfiguracaoEmpresa.PastaEnviadoAutorizadoProcessados + "\\");
                        }
                        else if (Convert.ToInt32(this.aux.DadosStat) == 204)
                        {
                            string arqProc = OperacoesArquivo.ExtraiNomeArq(XMLNFeDadosEnvio, ConfiguracaoEmpresa.EXT_SVCRS + ".XML") + ConfiguracaoEmpresa.EXT_CONSNFE + ".XML";

                            OperacoesArquivo.Renomeia(XMLNFeDadosEnvio, arqProc);

                            OperacoesArquivo.Move(OperacoesArquivo.ExtrairDiretorio(XMLNFeDadosEnvio) + arqProc, ConfiguracaoEmpresa.PastaEnvio + "\\");
                        }
                        else if (Convert.ToInt32(this.aux.DadosStat) == 225 || Convert.ToInt32(this.aux.DadosStat) == 242)
                        {
                            OperacoesArquivo.Move(XMLNFeDadosEnvio, ConfiguracaoEmpresa.PastaErroSchema + "\\");
                        }
                        else if (Convert.ToInt32(this.aux.DadosStat) == 301 || Convert.ToInt32(this.aux.DadosStat) == 302)
                        {
                            OperacoesArquivo.Move(XMLNFeDadosEnvio, ConfiguracaoEmpresa.PastaEnviadoDenegado + "\\");
                        }
                        else if (Convert.ToInt32(this.aux.DadosStat) > 200)
                        {
                            OperacoesArquivo.Move(this.XMLNFeDadosEnvio, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                        }
                    }
                    OperacoesArquivo.Deleta(this.XMLNFeDadosEnvio);
                    OperacoesArquivo.Deleta(arqRecibo);
                    OperacoesArquivo.Deleta(this.XMLNFeDados);
                }
                catch (Exception exc)
                {
                    OperacoesArquivo.Move(this.XMLNFeDadosEnvio, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    OperacoesArquivo.Deleta(arqRecibo);
                    OperacoesArquivo.Deleta(this.XMLNFeDados);
                    LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service RetRecepcao: " + exc.Message);
                }
            }
            else
            {
                // Fallback for any other data file, handled as a regular emissão. The receipt path
                // uses EXT_EMISSAO and EXT_RETEMISSAO, matching what EnvioNFe's emissão branch
                // leaves in processing.
                arqRecibo = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" +
                    OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_EMISSAO + ".XML")
                    + ConfiguracaoEmpresa.EXT_RETEMISSAO + ".XML";

                WSOperacoes ws = WSOperacoesFact.CriaWsOperacoes();

                object autorizado = null, cabecMsg = null;

                InvocaWebMetodo invocar = WSOperacoesFact.CriaInvocaWebMetodo();

                ws.NfeRetRecepcao(ref autorizado, ref cabecMsg);

                this.XMLNFeDadosEnvio = this.XMLNFeDados;

                try
                {

                    XMLNFeDados = this.aux.MontaRetRecepcao(arqRecibo);

                    if (invocar.Invocar(this, ConfiguracaoEmpresa.Versao,
                            autorizado, cabecMsg,
                            ConfiguracaoEmpresa.MetodoRetRecepcao,
                            "_CONSRECIBO",
                            ConfiguracaoEmpresa.EXT_RETEMISSAO))
                    {
                        this.aux.LeReciboConsulta(this.XMLNFeRetorno, this.XMLNFeDadosEnvio, arqRecibo);

                        if (this.aux.DadosStat == "100" || this.aux.DadosStat == "150")
                        {
                            OperacoesArquivo.Move(this.XMLNFeDadosEnvio, ConfiguracaoEmpresa.PastaEnviadoAutorizadoProcessados + "\\");
                        }else
                            if (Convert.ToInt32(this.aux.DadosStat) == 204)
                        {
                            // Same 204 handling as the SVC branches: renamed to the NF-e consulta
                            // marker and returned to PastaEnvio.
                            string arqProc = OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDadosEnvio, ConfiguracaoEmpresa.EXT_EMISSAO + ".XML") + ConfiguracaoEmpresa.EXT_CONSNFE + ".XML";
                            
                            OperacoesArquivo.Renomeia(this.XMLNFeDadosEnvio, arqProc);

                            OperacoesArquivo.Move(OperacoesArquivo.ExtrairDiretorio(this.XMLNFeDadosEnvio) + arqProc, ConfiguracaoEmpresa.PastaEnvio + "\\");
                        }
                        else
                            if (Convert.ToInt32(this.aux.DadosStat) == 225 || Convert.ToInt32(this.aux.DadosStat) == 242)
                        {
                            OperacoesArquivo.Move(this.XMLNFeDadosEnvio, ConfiguracaoEmpresa.PastaErroSchema + "\\");
                        }
                        else if (Convert.ToInt32(this.aux.DadosStat) == 301 || Convert.ToInt32(this.aux.DadosStat) == 302)
                        {
                            OperacoesArquivo.Move(this.XMLNFeDadosEnvio, ConfiguracaoEmpresa.PastaEnviadoDenegado + "\\");
                        }
                        else if (Convert.ToInt32(this.aux.DadosStat) > 200)
                        {
                            OperacoesArquivo.Move(this.XMLNFeDadosEnvio, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                        }


                    }
                    OperacoesArquivo.Deleta(this.XMLNFeDadosEnvio);
                    OperacoesArquivo.Deleta(arqRecibo);
                    OperacoesArquivo.Deleta(this.XMLNFeDados);
                }
                catch (Exception exc)
                {
                    OperacoesArquivo.Move(this.XMLNFeDadosEnvio, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    OperacoesArquivo.Deleta(arqRecibo);
                    OperacoesArquivo.Deleta(this.XMLNFeDados);
                    LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service RetRecepcao: " + exc.Message);
                }
            }
        }

        /// <summary>
        /// Método que lê os retornos de envios do web-service de autorização do DPEC
        /// </summary>
        public void LeRetornoDPEC()
        {
            LogApp.WriteMsg("Lendo retorno do envio DPEC: " + this.XMLNFeDados);

            WSOperacoes ws = WSOperacoesFact.CriaWsOperacoes();

            object autorizado = null, cabecMsg = null;

            InvocaWebMetodo invocar = WSOperacoesFact.CriaInvocaWebMetodo();

            // The same TipoEmissao swap as in the DPEC send; it applies only to the ws setup call.
            string tpEmis = ConfiguracaoEmpresa.TipoEmissao;
            ConfiguracaoEmpresa.TipoEmissao = "(DPEC)";

            ws.NfeRetRecepcao(ref autorizado, ref cabecMsg);

            ConfiguracaoEmpresa.TipoEmissao = tpEmis;

            this.XMLNFeDadosEnvio = this.XMLNFeDados;

            // The answer that EnvioNFe's DPEC branch moved into processing: the name for the
            // EXT_DPEC suffix + EXT_RETDPEC + .XML.
            string arqTmp = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" +
                OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_DPEC + ".XML")
                + ConfiguracaoEmpresa.EXT_RETDPEC + ".XML";

            try
            {
                // XMLNFeDados is replaced with the query built from that answer; the original path
                // was saved in XMLNFeDadosEnvio just above.
                this.XMLNFeDados = this.aux.MontaRetDPEC(arqTmp);

                // For this call the envio suffix is EXT_CONSRECIBODPEC while the return suffix
                // stays EXT_RETDPEC.
                if (invocar.Invocar(this, ConfiguracaoEmpresa.Versao,
                        autorizado, cabecMsg,
                        ConfiguracaoEmpresa.MetodoRetRecepcaoDPEC,
                        ConfiguracaoEmpresa.EXT_CONSRECIBODPEC,
                        ConfiguracaoEmpresa.EXT_RETDPEC))
                {
                    this.aux.LeReciboConsultaDPEC(this.XMLNFeRetorno);

                    // "125" or "124" moves the original to the authorized-processed folder, and
                    // any other parsed status moves it to the send-error folder. A false invoke
                    // moves nothing.
                    if (this.aux.DadosStat == "125"
                        || this.aux.DadosStat == "124")
                    {
                        OperacoesArquivo.Move(this.XMLNFeDadosEnvio, ConfiguracaoEmpresa.PastaEnviadoAutorizadoProcessados + "\\");
                    }
                    else
                    {
                        OperacoesArquivo.Move(this.XMLNFeDadosEnvio, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    }
                }
                // The three files are then deleted, the original by its old path, whatever the
                // invoke returned.
                OperacoesArquivo.Deleta(this.XMLNFeDadosEnvio);
                OperacoesArquivo.Deleta(arqTmp);
                OperacoesArquivo.Deleta(this.XMLNFeDados);

            }
            catch (Exception exc)
            {
                OperacoesArquivo.Move(this.XMLNFeDadosEnvio, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                OperacoesArquivo.Deleta(arqTmp);
                OperacoesArquivo.Deleta(this.XMLNFeDados);
                LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service RetRecepcao: " + exc.Message);
            }
        }

        /// <summary>
        /// Obtem o XML de protocolo final e o move para a pasta de retorno
        /// </summary>
        /// <param name="finalArqEnvio">final do arquivo de envio</param>
        /// <param name="finalArqRetorno">final do arquivo de retorno</param>
        public void XmlRetornoLote(string finalArqEnvio, string finalArqRetorno)
        {
            LogApp.WriteMsg("Gravando retorno XML do Lote: " + this.XMLNFeDados);

            try
            {
                // Delegates with both current strings. A failure is logged with the data path and
                // rethrown, so the caller still receives the exception.
                this.aux.XmlRetornoLote(finalArqEnvio, finalArqRetorno, this.XMLNFeRetorno, this.XMLNFeDados);
            }
            catch (Exception exc)
            {
                LogApp.WriteMsg("Erro ao executar a função XmlRetornoLote(), gravando retorno XML do Lote: " + this.XMLNFeDados);
                throw exc;
            }
        }

        /// <summary>
        /// Obtem o XML de protocolo final e o move para a pasta de retorno
        /// </summary>
        /// <param name="finalArqEnvio">final do arquivo de envio</param>
        /// <param name="finalArqRetorno">final do arquivo de retorno</param>
        public void XmlRetorno(string finalArqEnvio, string finalArqRetorno)
        {
            try
            {
                // Same delegation as XmlRetornoLote without the start log; EnvioNFe's DPEC branch
                // calls it on status "661".
                this.aux.XmlRetorno(finalArqEnvio, finalArqRetorno, this.XMLNFeRetorno, this.XMLNFeDados);
            }
            catch (Exception exc)
            {
                LogApp.WriteMsg("Erro ao executar a função XmlRetorno(), gravando retorno XML: " + this.XMLNFeDados);
                throw exc;
            }
        }

        /// <summary>
        /// Grava um NFS-e com status "Pendência de envio" na pasta de retorno
        /// </summary>
        /// <param name="finalArqEnvio">nome do arquivo de envio</param>
        /// <param name="finalArqRetorno">nome do arquivo a ser criado de retorno</param>
        public void XmlPendenciaEnvioServicoIsentoNFSe(string finalArqEnvio, string finalArqRetorno)
        {
            LogApp.WriteMsg("Gravando retorno de pendência de envio XML: " + this.XMLNFeDados);
            try
            {
                // NFS-e variant through auxNFSe that passes only the data path, with no answer and
                // no exception.
                this.auxNFSe.XmlPendenciaEnvioServicoIsento(finalArqEnvio, finalArqRetorno, this.XMLNFeDados);
            }
            catch (Exception exc)
            {
                LogApp.WriteMsg("Problemas ao executar a funcão XmlPendenciaEnvio(), pendência de envio XML: " + this.XMLNFeDados + exc.Message);
                throw exc;
            }
        }

        /// <summary>
        /// Grava um arquivo com status "Pendência de envio" na pasta de retorno
        /// </summary>
        /// <param name="finalArqEnvio">nome do arquivo de envio</param>
        /// <param name="finalArqRetorno">nome do arquivo a ser criado de retorno</param>
        public void XmlPendenciaEnvio(string finalArqEnvio, string finalArqRetorno, Exception exOriginal)
        {
            LogApp.WriteMsg("Gravando retorno de pendência de envio XML: " + this.XMLNFeDados);
            try
            {
                // The original exception is forwarded to aux together with the data path. A
                // failure while writing is logged and rethrown.
                this.aux.XmlPendenciaEnvio(finalArqEnvio, finalArqRetorno, this.XMLNFeDados, exOriginal);
            }
            catch (Exception exc)
            {
                LogApp.WriteMsg("Problemas ao executar a funcão XmlPendenciaEnvio(), pendência de envio XML: " + this.XMLNFeDados + exc.Message);
                throw exc;
            }
        }

        /// <summary>
        /// Grava um arquivo com informação de tempo de vida do processamento no arquivo de retorno
        /// </summary>
        /// <param name="finalArqEnvio">nome do arquivo de envio</param>
        /// <param name="finalArqRetorno">nome do arquivo a ser criado de retorno</param>
        /// <param name="operacao"></param>
        public void XmlTempoVidaProcessamento(string finalArqEnvio, string finalArqRetorno, OperacoesWebNFeEnum operacao)
        {
            LogApp.WriteMsg("Gravando retorno de tempo de vida de processamento: " + this.XMLNFeDados);
            try
            {
                // During LeRetornoEnvio XMLNFeDados points at the generated query. For
                // NfeRetRecepcao the original file in XMLNFeDadosEnvio is used instead; other
                // operations use XMLNFeDados.
                if (operacao == OperacoesWebNFeEnum.NfeRetRecepcao)
                {
                    this.aux.XmlTempoVidaProcessamento(finalArqEnvio, finalArqRetorno, this.XMLNFeDadosEnvio, operacao);
                }
                else
                {
                    this.aux.XmlTempoVidaProcessamento(finalArqEnvio, finalArqRetorno, this.XMLNFeDados, operacao);
                }
            }
            catch (Exception exc)
            {
                LogApp.WriteMsg("Problemas ao executar a funcão XmlTempoVidaProcessamento(), retorno de tempo de vida de processamento: " + this.XMLNFeDados + exc.Message);
                throw exc;
            }
        }

        /// <summary>
        /// Grava um arquivo com status "Pendência de envio" na pasta de retorno
        /// </summary>
        /// <param name="finalArqEnvio">nome do arquivo de envio</param>
        /// <param name="finalArqRetorno">nome do arquivo a ser criado de retorno</param>
        public void XmlPendenciaEnvioEvento(string finalArqEnvio, string finalArqRetorno, Exception exOriginal)
        {
            LogApp.WriteMsg("Gravando retorno de pendência de envio XML: " + this.XMLNFeDados);
            try
            {
                // Event variant of XmlPendenciaEnvio with the same arguments, delegated to aux's
                // event writer.
                this.aux.XmlPendenciaEnvioEvento(finalArqEnvio, finalArqRetorno, this.XMLNFeDados, exOriginal);
            }
            catch (Exception exc)
            {
                LogApp.WriteMsg("Problemas ao executar a funcão XmlPendenciaEnvioEvento(), pendência de envio XML: " + this.XMLNFeDados + exc.Message);
                throw exc;
            }
        }

        /// <summary>
        /// Grava um arquivo com status "Pendência de Internet" na pasta de retorno
        /// </summary>
        /// <param name="finalArqEnvio">nome do arquivo de envio</param>
        /// <param name="finalArqRetorno">nome do arquivo a ser criado de retorno</param>
        public void XmlPendenciaInternet(string finalArqEnvio, string finalArqRetorno)
        {
            LogApp.WriteMsg("Gravando retorno de pendência de internet XML: " + this.XMLNFeDados);
            try
            {
                // Passes only the two suffixes and the current data path, with no exception.
                this.aux.XmlPendenciaInternet(finalArqEnvio, finalArqRetorno, this.XMLNFeDados);
            }
            catch (Exception exc)
            {
                LogApp.WriteMsg("Problemas ao executar a funcão XmlPendenciaInternet(), pendência de internet XML: " + this.XMLNFeDados + exc.Message);
                throw exc;
            }
        }

        /// <summary>
        /// Grava um arquivo com status "Pendência de Envio" na pasta de retorno
        /// </summary>
        /// <param name="finalArqEnvio">nome do arquivo de envio</param>
        /// <param name="finalArqRetorno">nome do arquivo a ser criado de retorno</param>
        public void XmlPendenciaRetorno(string finalArqEnvio, string finalArqRetorno, Exception exOriginal)
        {
            LogApp.WriteMsg("Gravando retorno de pendência de retorno XML: " + this.XMLNFeDados);
            try
            {
                // Passes EXT_EMISSAO + .XML as the envio suffix and XMLNFeDadosEnvio, the original
                // path saved by the receipt-reading methods, rather than XMLNFeDados.
                this.aux.XmlPendenciaRetorno(ConfiguracaoEmpresa.EXT_EMISSAO + ".XML", finalArqRetorno, this.XMLNFeDadosEnvio, exOriginal);
            }
            catch (Exception exc)
            {
                LogApp.WriteMsg("Problemas ao executar a função XmlPendenciaRetorno(), pendência de retorno XML: " + this.XMLNFeDados + exc.Message);
                throw exc;
            }
        }

        /// <summary>
        /// Grava um arquivo com erros que as rotinas limites e tratadas são geradas
        /// </summary>
        /// <param name="finalArqEnvio">nome do arquivo de envio</param>
        /// <param name="finalArqRetorno">nome do arquivo a ser criado</param>
        public void XmlErroNaoCatalogado(string finalArqEnvio, string finalArqRetorno, string status, string motivo, OperacoesWebNFeEnum operacao)
        {
            LogApp.WriteMsg("Gravando retorno de erro não catalogado: " + this.XMLNFeDados);
            try
            {
                // Writes from XMLNFeDadosEnvio, so callers must set it first. The emissão, SVC,
                // NFC-e and EPEC branches do so before their invoke.
                this.aux.XmlErroNaoCatalogado(finalArqEnvio, finalArqRetorno, this.XMLNFeDadosEnvio, status, motivo, operacao);
            }
            catch (Exception exc)
            {
                LogApp.WriteMsg("Problemas ao executar a função XmlErroNaoCatalogado(): " + this.XMLNFeDados + exc.Message);
                throw exc;
            }

        }

        /// <summary>
        /// Grava um arquivo com status "Pendência de envio" na pasta de retorno
        /// </summary>
        /// <param name="finalArqEnvio">nome do arquivo de envio</param>
        /// <param name="finalArqRetorno">nome do arquivo a ser criado de retorno</param>
        public void XmlPendenciaEnvioCan(string finalArqEnvio, string finalArqRetorno, Exception exOriginal)
        {
            LogApp.WriteMsg("Gravando retorno de pendência de envio XML: " + this.XMLNFeDados);
            try
            {
                // Cancel variant: passes the current data path and the original exception to aux's
                // cancel writer.
                this.aux.XmlPendenciaEnvioCan(finalArqEnvio, finalArqRetorno, this.XMLNFeDados, exOriginal);
            }
            catch (Exception exc)
            {
                LogApp.WriteMsg("Problemas ao executar a funcão XmlPendenciaEnvioCan(), pendência de envio XML: " + this.XMLNFeDados + exc.Message);
                throw exc;
            }
        }

        /// <summary>
        /// Grava um arquivo com status "Pendência de Envio" na pasta de retorno
        /// </summary>
        /// <param name="finalArqEnvio">nome do arquivo de envio</param>
        /// <param name="finalArqRetorno">nome do arquivo a ser criado de retorno</param>
        public void XmlPendenciaRetornoInutilizacao(string finalArqEnvio, string finalArqRetorno, Exception exOriginal)
        {
            LogApp.WriteMsg("Gravando retorno de pendência de inutilização XML: " + this.XMLNFeDados);
            try
            {
                // Like XmlPendenciaRetorno, the envio suffix is EXT_EMISSAO + .XML and the path is
                // XMLNFeDadosEnvio.
                this.aux.XmlPendenciaRetornoInutilizacao(ConfiguracaoEmpresa.EXT_EMISSAO + ".XML", finalArqRetorno, this.XMLNFeDadosEnvio, exOriginal);
            }
            catch (Exception exc)
            {
                LogApp.WriteMsg("Problemas ao executar a função XmlPendenciaRetorno(), pendência de inutilização XML: " + this.XMLNFeDados + exc.Message);
                throw exc;
            }
        }

        /// <summary>
        /// Método que trata o retorno do status
        /// </summary>
        public void TrataStatusConsulta()
        {
            LogApp.WriteMsg("Tratando status da consulta: " + this.XMLNFeRetorno);
            // Passes the answer held in XMLNFeRetorno, not the data path.
            this.aux.TrataStatusConsulta(this.XMLNFeRetorno);
        }

        /// <summary>
        /// Método que retira o fator da chave de acesso do arquivo XML
        /// </summary>
        public void AssinaXml()
        {
            LogApp.WriteMsg("Tratamento do fator: " + this.XMLNFeDados);
            // Every file passes through RetiraFator and AjustaFuso before the routing below,
            // including the kinds that are not signed.
            this.aux.RetiraFator(this.XMLNFeDados);

            LogApp.WriteMsg("Tratamento do fuso: " + this.XMLNFeDados); 
            this.aux.AjustaFuso(this.XMLNFeDados, true);

            // These kinds are moved to the signed-files folder without a signature.
            if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_CONSNFE) ||
                this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_STATUS) ||
                this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_CONSDEST) ||
                this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_ENVNFSE) ||
                this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_NFSECAN) ||
                this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_CONSNFSE) ||
                this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_EVENTPEDDOW)||
                this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_CONSPROTNFSE))
            {
                OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaAssinados + "\\");
            }
            else
            if (this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_SAT_ENV) ||
                this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_SAT_EVENT))
            {
                // SAT envio and event files skip signing and go straight to the processing folder.
                OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\");
            }
            else
            {
                try
                {
                    // Signing gets the data path; this method moves nothing after a successful
                    // signature.
                    Assinatura.AssinaXml(this.XMLNFeDados, true);
                }
                catch (Exception exc)
                {
                    // The exact expired-certificate message routes to RegistraCertificadoVencido,
                    // which uses the send-error folder. Anything else is registered as a schema
                    // failure with the message and goes to the schema-error folder.
                    if (exc.Message == "Certificado Digital Vencido: 0")
                    {
                        this.RegistraCertificadoVencido(this.XMLNFeDados);
                        LogApp.WriteMsg("Falha na assinatura do xml-> Certificado Digital Vencido");
                    }
                    else
                    {
                        this.RegistraFalhaSchema(this.XMLNFeDados, exc.Message);
                        LogApp.WriteMsg("Falha no schema-> "+exc.Message);
                    }
                }
            }          
        }

        /// <summary>
        /// Método que monta a string do conteúdo da nota para envio
        /// Manual de integração Versão 3.10 em seu Anexo II
        /// </summary>
        public void ArmazenaXml()
        {
            // Expect100Continue is a process-wide ServicePointManager setting. It is turned off
            // around the storage call and set back to the saved value after the try/catch.
            var defaultExpectStatus = ServicePointManager.Expect100Continue;
            ServicePointManager.Expect100Continue = false;

            try
            {
                XmlDocument doc = new XmlDocument();
                // The document is loaded first, so a malformed file raises XmlException, which the
                // catch moves to the storage-error folder.
                doc.Load(this.XMLNFeDados);

                // Files whose path contains "PROCDOCTO" bypass storage and go to the imported
                // folder. When GeraXMLDistribuicaoModelo2 is "SIM", they are stored like the rest.
                if (!this.XMLNFeDados.ToUpper().Contains("PROCDOCTO") || ConfiguracaoEmpresa.GeraXMLDistribuicaoModelo2 == "SIM")
                {
                    if (ConfiguracaoEmpresa.Arm_Utiliza.Equals("SIM"))
                    {
                        APP.Framework.ArmazenaXML.ConfigStorage configArmazenaXML = new ArmazenaXML.ConfigStorage();
                        ServiceNFe appServiceNFe = configArmazenaXML.APPStorageService;

                        // NFS-e files are skipped when ArmazenaNFSe is "NÃO"; the method returns
                        // without moving them.
                        if (this.XMLNFeDados.ToUpper().Contains("NFSE") &&
                           ConfiguracaoEmpresa.ArmazenaNFSe.ToUpper() == "NÃO")
                        {
                            return;
                        }

                        LogApp.WriteMsg(string.Format("Enviando XML {0} para armazenamento", XMLNFeDados));

                        // GeraXMLDistribuicaoModelo2 chooses between model 2 and model 1 of the
                        // storage call. Both use the same credentials and move the file to the
                        // stored folder on success.
                        if (ConfiguracaoEmpresa.GeraXMLDistribuicaoModelo2 == "SIM")
                        {
                            LogApp.WriteMsg("Armazenamento utilizando o modelo 2 do XML Distribuicao");

                            // Arm_EmpWS is converted with Convert.ToInt32, so a non-numeric value
                            // throws and lands in the catch, where the file is not moved.
                            if (appServiceNFe.APPXML_ArmazenaModelo2(ConfiguracaoEmpresa.Arm_UsuarioWS, ConfiguracaoEmpresa.Arm_SenhaWS, Convert.ToInt32(ConfiguracaoEmpresa.Arm_EmpWS), doc))
                            {
                                OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaEnviadoAutorizadoArmazenados + "\\");
                            }
                            else
                            {
                                // A false answer from the service becomes an exception whose
                                // message matches neither move condition in the catch, so the file
                                // stays in place and only the log records it.
                                throw new Exception("Não foi possível armazenar o XML: " + this.XMLNFeDados);
                            }
                            LogApp.WriteMsg(string.Format("Término do envio do XML {0} para armazenamento", XMLNFeDados));
                        }else
                        {
                            LogApp.WriteMsg("Armazenamento utilizando o modelo 1 do XML Distribuicao");

                            if (appServiceNFe.APPXML_Armazena(ConfiguracaoEmpresa.Arm_UsuarioWS, ConfiguracaoEmpresa.Arm_SenhaWS, Convert.ToInt32(ConfiguracaoEmpresa.Arm_EmpWS), doc))
                            {
                                OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaEnviadoAutorizadoArmazenados + "\\");
                            }
                            else
                            {
                                throw new Exception("Não foi possível armazenar o XML: " + this.XMLNFeDados);
                            }
                            LogApp.WriteMsg(string.Format("Término do envio do XML {0} para armazenamento", XMLNFeDados));
                        }
                    }
                    else
                    {
                        LogApp.WriteMsg(string.Format("Ignorando armazenamento do XML {0}", XMLNFeDados));
                        // With storage turned off, the file still moves to the stored folder.
                        OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaEnviadoAutorizadoArmazenados + "\\");
                    }
                }else
                {                    
                    // Imported files go to their own folder without contacting the service.
                    OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaEnviadoAutorizadoArmazenadosImportados + "\\");
                }
            }
            catch (Exception exc)
            {
                // Only malformed XML, or a message containing the null-reference text, moves the
                // file to the storage-error folder. Other failures leave it where it was.
                if (exc is XmlException ||
                    exc.Message.ToUpper().Contains("OBJECT REFERENCE NOT SET TO AN INSTANCE OF AN OBJECT"))
                {
                    OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaEnviadoAutorizadoArmazenadosErro + "\\");
                }
                LogApp.WriteMsg("Erro ao enviar XML para Web-Service de armazenamento: " + exc.Message);
            }

            ServicePointManager.Expect100Continue = defaultExpectStatus;           
        }

        /// <summary>
        /// Método que monta a string do conteúdo da nota para envio
        /// Manual de integração Versão 3.10 em seu Anexo II
        /// </summary>
        public void EnvioEmail()
        {

            string[] fileEntry;

            // Declared outside the try so the catch can delete leftovers by the same prefix.
            string nomeArq="";
            try
            {
                #region Renomeando o arquivo conf
                //rotina de imposição do padrão no nome do arquivo criado
                if (!this.XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_EMISSAO) &&
                    !this.XMLNFeDados.ToUpper().Contains("_CANCELAMENTO"))
                {
                    // Confs that are neither emissão nor cancelamento are renamed to carry
                    // EXT_EMISSAO, together with their PDF and XML. A name K becomes K +
                    // EXT_EMISSAO + .pdf, .XML or .conf, and XMLNFeDados is updated to the renamed
                    // conf so the rest of the method uses the new prefix.
                    nomeArq = OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ".conf");

                    // These searches use the exact name with no wildcard, so only K.pdf and K.xml
                    // themselves are renamed.
                    fileEntry = System.IO.Directory.GetFiles(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\", nomeArq + ".pdf");

                    foreach (string i in fileEntry)
                    {
                        OperacoesArquivo.Renomeia(i, nomeArq + ConfiguracaoEmpresa.EXT_EMISSAO + ".pdf");
                    }

                    fileEntry = System.IO.Directory.GetFiles(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\", nomeArq + ".xml");

                    foreach (string i in fileEntry)
                    {
                        OperacoesArquivo.Renomeia(i, nomeArq + ConfiguracaoEmpresa.EXT_EMISSAO + ".XML");
                    }

                    OperacoesArquivo.Renomeia(this.XMLNFeDados, nomeArq + ConfiguracaoEmpresa.EXT_EMISSAO + ".conf");
                    this.XMLNFeDados = ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\" + nomeArq + ConfiguracaoEmpresa.EXT_EMISSAO + ".conf";
                }
                #endregion

                // Recomputed from the possibly renamed conf; this prefix drives every later file
                // search.
                nomeArq = OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ".conf");

                if (ConfiguracaoEmpresa.Email_Utiliza.Equals("SIM"))
                {
                    LogApp.WriteMsg("Enviando email : " + this.XMLNFeDados);
                    string email = string.Empty;

                    // The sender is Email_Usuario when it already holds an @, and otherwise
                    // Email_Usuario + "@" + Email_Smtp. A non-blank Email_ResponderPara then
                    // replaces it.
                    if (ConfiguracaoEmpresa.Email_Usuario.Contains("@"))
                    {
                        email = ConfiguracaoEmpresa.Email_Usuario;
                    }
                    else
                    {
                        email = ConfiguracaoEmpresa.Email_Usuario + "@" + ConfiguracaoEmpresa.Email_Smtp;
                    }
                    
                    // Responder para
                    if (!ConfiguracaoEmpresa.Email_ResponderPara.Trim().Equals(string.Empty))
                    {
                        email = ConfiguracaoEmpresa.Email_ResponderPara.Trim();
                    }                    

                    //gravar PDF
                    fileEntry = System.IO.Directory.GetFiles(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\", nomeArq + "*.pdf");

                    // PDFs matching the prefix with a wildcard are copied into the Enviados
                    // subfolder.
                    foreach (string i in fileEntry)
                    {
                        OperacoesArquivo.Copia(i, ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\Enviados\\");
                    }

                    //gravar XML
                    fileEntry = System.IO.Directory.GetFiles(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\", nomeArq + ".xml");

                    foreach (string i in fileEntry)
                    {
                        OperacoesArquivo.Copia(i, ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\Enviados\\");
                    }

                    // The attachments are everything in Enviados that starts with the prefix, so
                    // files with the same prefix copied there by earlier runs are attached too.
                    fileEntry = System.IO.Directory.GetFiles(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\Enviados\\", nomeArq + "*.*");

                    XmlDocument doc = new XmlDocument();
                    // The conf itself is loaded as XML; its resumo and emails elements supply the
                    // body and the recipients.
                    doc.Load(this.XMLNFeDados);

                    string corpo = string.Empty;

                    //resumo
                    foreach (XmlElement lista in doc.GetElementsByTagName("resumo"))
                    {
                        string chave = lista.GetElementsByTagName("chave")[0].InnerText;
                        corpo += "<br />Prezado Cliente,";
                        // A path containing "_CORRECAO" switches the text to the correction
                        // letter. Each resumo element appends a full block, so two resumo elements
                        // give two blocks. A missing child tag makes the [0] lookup return null,
                        // and reading InnerText then throws into the catch.
                        if (this.XMLNFeDados.ToUpper().Trim().Contains("_CORRECAO"))//CC-e
                        {
                            corpo += "<br /><br />Segue anexo arquivo XML referente a Carta de Correção Eletrônica";
                        }
                        else
                        {
                            corpo += "<br /><br />Segue anexo arquivo XML referente a Nota Fiscal Eletrônica";
                        }
                        corpo += "<br /><br />" + lista.GetElementsByTagName("chave")[0].InnerText;
                        corpo += "<br /><br />emitida por " + lista.GetElementsByTagName("emitente")[0].InnerText;
                        corpo += "<br /><br />Resumo da Nota";
                        corpo += "<br /><br />Número Documento: " + lista.GetElementsByTagName("numerodoc")[0].InnerText;
                        corpo += "<br />Série: " + lista.GetElementsByTagName("seriedoc")[0].InnerText;
                        corpo += "<br />Data de emissão: " + lista.GetElementsByTagName("dataemissao")[0].InnerText;
                        corpo += "<br />Valor Total: " + lista.GetElementsByTagName("valortotal")[0].InnerText;
                        corpo += "<br />Emitente: " + lista.GetElementsByTagName("emitente")[0].InnerText;
                        corpo += "<br />CNPJ emitente: " + lista.GetElementsByTagName("cnpjemitente")[0].InnerText;
                        corpo += "<br />Destinatário: " + lista.GetElementsByTagName("destinatario")[0].InnerText;
                        corpo += "<br />CNPJ/CPF Destinatário: " + lista.GetElementsByTagName("cnpjdestinatario")[0].InnerText;
                        corpo += "<br /><br />Envio de e-mail automático.";
                        corpo += "<br />Favor não responder.";
                    }

                    // Fallback body when the conf has no resumo element: fixed HTML with the key
                    // taken from the file prefix and the company's trade name.
                    if (corpo.Equals(string.Empty))
                    {
                        corpo += "<p>";
                        corpo += "Caro cliente,";
                        corpo += "</p>";
                        corpo += "<p>";
                        corpo += "Segue em anexo Nota Fiscal Eletrônica.";
                        corpo += "</p>";
                        corpo += "<p>";
                        // With a prefix K + EXT_EMISSAO, the key shown is K, since Replace removes
                        // the marker.
                        corpo += "Chave: " + nomeArq.Replace(ConfiguracaoEmpresa.EXT_EMISSAO, "");
                        corpo += "</p>";
                        corpo += "<p>";
                        corpo += "Emitida por " + APP.Database.XMLDatabase.Empresa.NomeFantasia;
                        corpo += "</p>";
                        corpo += "<p>";
                        corpo += "Para visualizar esta NF-e em seu computador,";
                        corpo += "</p>";
                        corpo += "<p>";
                        corpo += "acesse o site da Secretaria da Fazenda, http://www.nfe.fazenda.gov.br/portal/consulta.aspx?tipoConsulta=completa.";
                        corpo += "</p>";
                        corpo += "<p>";
                        corpo += "Atenciosamente,";
                        corpo += "</p>";
                        corpo += "<p>";
                        corpo += "<a href='http://www.emissor-nfe.example'>Emissor NF-e</a>";
                        corpo += "</p>";
                    }                   

                    string numeroDocEmail = string.Empty;
                    //emails
                    foreach (XmlElement lista in doc.GetElementsByTagName("resumo"))
                    {
                        // When there are several resumo elements, the last one's numerodoc is used
                        // in the subject.
                        numeroDocEmail = lista.GetElementsByTagName("numerodoc")[0].InnerText;
                    }

                    foreach (XmlElement lista in doc.GetElementsByTagName("emails"))
                    {
                        // One message is sent per child of each emails element, with that child's
                        // text as the only recipient. The first failed send throws, so later
                        // recipients are skipped and the catch runs.
                        for (int i = 0; i < lista.ChildNodes.Count; i++)
                        {
                            // A path with "_CORRECAO" and "_EVENTO" and numerodoc 15 gives the
                            // subject "Carta de Correção referente a Nota Fiscal Eletrônica Nº 15
                            // - (EVENTO)". "_CANCELAMENTO" is tested before "_EVENTO", and with
                            // neither the suffix is "(EMISSÃO)". A malformed address makes the
                            // MailAddress constructor throw into the catch.
                            string emailDest = lista.ChildNodes[i].InnerText;

                            //enviar email para nf-e
                            if (!aux.EnviaEmail(new MailAddressCollection(){
                                    new MailAddress(emailDest)
                                },
                                null,
                                new MailAddress(email),
                                string.Format((this.XMLNFeDados.ToUpper().Contains("_CORRECAO") ? "Carta de Correção referente a " : "") + "Nota Fiscal Eletrônica Nº " + numeroDocEmail + " - ({0})", (this.XMLNFeDados.ToUpper().Contains("_CANCELAMENTO") ? "CANCELAMENTO" :
                                    this.XMLNFeDados.ToUpper().Contains("_EVENTO") ? "EVENTO" : "EMISSÃO")),
                                corpo,
                                (this.XMLNFeDados.ToUpper().Contains("_CORRECAO") ? "Carta de Correção Eletronica" : "Nota Fiscal Eletronica"),
                                fileEntry,
                                numeroDocEmail))
                            {
                                throw new Exception("Falha no envio");
                            }
                        }
                    }

                    // gravar conf q esta impresso
                    fileEntry = System.IO.Directory.GetFiles(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\", nomeArq + ".conf");

                    // After sending, the conf is also copied to Enviados. Then the conf and PDF
                    // originals for the prefix are deleted; the XML in the e-mail folder is not
                    // deleted on this path.
                    foreach (string i in fileEntry)
                    {
                        OperacoesArquivo.Copia(i, ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\Enviados\\");                        
                    }

                    doc = null;

                    OperacoesArquivo.Deleta(this.XMLNFeDados);

                    fileEntry = System.IO.Directory.GetFiles(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\", nomeArq + "*.conf");

                    foreach (string i in fileEntry)
                    {
                        OperacoesArquivo.Deleta(i);                        
                    }

                    fileEntry = System.IO.Directory.GetFiles(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\", nomeArq + "*.pdf");

                    foreach (string i in fileEntry)
                    {
                        OperacoesArquivo.Deleta(i);
                    }

                    LogApp.WriteMsg(string.Format("Término do envio do email {0} ", XMLNFeDados));
                }
                else
                {
                    // With e-mail turned off, the conf, XML and PDF files for the prefix are
                    // deleted without any copy to Enviados.
                    LogApp.WriteMsg(string.Format("Ignorando o envio do email {0} ", XMLNFeDados));

                    OperacoesArquivo.Deleta(XMLNFeDados);
                    fileEntry = System.IO.Directory.GetFiles(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\", nomeArq + "*.conf");

                    foreach (string i in fileEntry)
                    {
                        OperacoesArquivo.Deleta(i);
                    }

                    fileEntry = System.IO.Directory.GetFiles(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\", nomeArq + "*.xml");

                    foreach (string i in fileEntry)
                    {
                        OperacoesArquivo.Deleta(i);
                    }

                    fileEntry = System.IO.Directory.GetFiles(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\", nomeArq + "*.pdf");

                    foreach (string i in fileEntry)
                    {
                        OperacoesArquivo.Deleta(i);
                    }
                }
            }
            catch (Exception exc)
            {
                // On failure the conf and PDF files for the prefix are deleted, XML files are
                // left, and nothing is copied to Enviados.
                LogApp.WriteMsg("Erro ao enviar e-mail: " + exc.Message);
                OperacoesArquivo.Deleta(XMLNFeDados);
                fileEntry = System.IO.Directory.GetFiles(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\", nomeArq + "*.conf");

                foreach (string i in fileEntry)
                {
                    OperacoesArquivo.Deleta(i);
                }
                fileEntry = System.IO.Directory.GetFiles(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\", nomeArq + "*.pdf");

                foreach (string i in fileEntry)
                {
                    OperacoesArquivo.Deleta(i);
                }
            }           

        }
        #endregion NF-e

        #endregion

        #region Métodos NFS-e

        /// <summary>
        /// Método que lê os retornos de envios do web-service de autorização da NFS-e
        /// </summary>
        public void LeRetornoNFSe()
        {
            // Reads the result of an NFS-e lote that EnvioNFSe left pending in the processing
            // folder after a "103|" answer.
            LogApp.WriteMsg("Lendo retorno da nota fiscal de serviço: " + this.XMLNFeDados);

            OperacoesNFSeFact opnSeFact = new OperacoesNFSeFact();
            OperacoesNFSe opNfse = opnSeFact.NFSeOperacaoes();

            // The path EnvioNFSe wrote after a "103|" answer: processing folder + name +
            // EXT_RETENVNFSE + .XML.
            string arqTmp = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" +
            OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_ENVNFSE + ".XML")
            + ConfiguracaoEmpresa.EXT_RETENVNFSE + ".XML";
            // Handed to GravaBackup before the query, ahead of any of the deletes below.
            OperacoesArquivo.GravaBackup(arqTmp, "");

            try
            {
                // Cleared so that an answer left on this instance by an earlier call can't be read
                // as this lote's.
                XMLNFeRetorno = string.Empty;
                TrataXMLNFSe trataXMLNFSe = new TrataXMLNFSe();
                APP.Framework.ModeloNFSe.MDoctoNFSe modelo = trataXMLNFSe.CriaModeloNFSe(this.XMLNFeDados);
                LogApp.WriteMsg("Consultando lote da nota fiscal de serviço: " + this.XMLNFeDados);
                // ConsultaLote receives this instance and the pending-answer path; XMLNFeRetorno
                // is logged and parsed right after it.
                opNfse.ConsultaLote(this, arqTmp, modelo,
                        ConfiguracaoEmpresa.EXT_ENVNFSE,
                        ConfiguracaoEmpresa.EXT_RETENVNFSE);

                LogApp.WriteMsg("Lendo recibo do lote da nota fiscal de serviço: " + this.XMLNFeDados);

                LogApp.WriteMsg("XMLNFeRetorno: " + this.XMLNFeRetorno);

                string retorno = opNfse.LeReciboConsultaLote(this, this.XMLNFeRetorno);

                LogApp.WriteMsg("RETORNO LeReciboConsultaLote em LeRetornoNFSe" + retorno);

                // Key read from the data file, used for the return XML in both the success and the
                // error layouts below.
                string chave = auxNFSe.ChaveNfe(this.XMLNFeDados);

                LogApp.WriteMsg("Retorno: " + this.XMLNFeDados + " Ret: " + retorno + " Autorização: " + this.XMLNFeRetorno);

                // "100" with a non-empty answer replaces the pending file with an authorization
                // return in the return folder and moves the data file to authorized-processed.
                // "100" with an empty answer leaves everything as it is.
                if (retorno == "100")
                {
                    if (!this.XMLNFeRetorno.Equals(string.Empty))
                    {
                        OperacoesArquivo.Deleta(arqTmp);
                        arqTmp = ConfiguracaoEmpresa.PastaRetorno + "\\" +
                            OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_ENVNFSE + ".XML")
                            + ConfiguracaoEmpresa.EXT_RETENVNFSE + ".XML";

                        OperacoesArquivo.CriaArquivo(arqTmp, this.auxNFSe.MontaXmlRetorno(this.XMLNFeRetorno, "", chave));
                        OperacoesArquivo.MoveParaRetorno(arqTmp);
                        OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaEnviadoAutorizadoProcessados + "\\");
                    }
                }
                else
                {
                    OperacoesArquivo.Deleta(arqTmp);
                    // RPS already informed: the data file is renamed to the consulta por RPS
                    // marker in its folder and moved to PastaEnvio. A later EnvioNFSe pass then
                    // takes its consulta branch for it.
                    if (opNfse.VerificaRPSJaInformado(this.XMLNFeRetorno))//A - RPS já informado
                    {                        
                        LogApp.WriteMsg("LAÇO DO RPS JA INFORMADO");
                        string arqProc = OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_ENVNFSE + ".XML")
                            + ConfiguracaoEmpresa.EXT_CONSNFSE + ".XML";
                        OperacoesArquivo.Renomeia(this.XMLNFeDados, arqProc);
                        OperacoesArquivo.Move(OperacoesArquivo.ExtrairDiretorio(this.XMLNFeDados) + arqProc, ConfiguracaoEmpresa.PastaEnvio + "\\");
                    }else
                    {
                        // This check names Varginha alone, unlike the three-way test in
                        // EnvioNFSe's consulta branch. For it the parsed result goes into the
                        // return XML; elsewhere the raw answer is passed in that position.
                        if (ConfiguracaoEmpresa.Cidade == "VARGINHA")
                        {
                            LogApp.WriteMsg("LAÇO DO RPS NÃO INFORMADO - ATRIBUINDO O CONTEÚDO " + retorno+"NO XML DE RETORNO PARA O DANFE");
                        }

                        arqTmp = ConfiguracaoEmpresa.PastaRetorno + "\\" +
                            OperacoesArquivo.ExtraiNomeArq(this.XMLNFeDados, ConfiguracaoEmpresa.EXT_ENVNFSE + ".XML")
                            + ConfiguracaoEmpresa.EXT_RETENVNFSE + ".XML";
                        
                        if (ConfiguracaoEmpresa.Cidade == "VARGINHA")
                        {
                            //returno não informado - atribui o campo autorização para ser exibido no danfse no lugar do nro da chave de consulta, gerando assim um erro.
                            OperacoesArquivo.CriaArquivo(arqTmp, this.auxNFSe.MontaXmlRetorno("", retorno, chave));
                        }else
                        {
                            OperacoesArquivo.CriaArquivo(arqTmp, this.auxNFSe.MontaXmlRetorno("", XMLNFeRetorno, chave));
                        }                            
                        
                        OperacoesArquivo.MoveParaRetorno(arqTmp);
                        OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception deletes the pending answer file and sends the data file to the
                // send-error folder.
                OperacoesArquivo.Deleta(arqTmp);
                OperacoesArquivo.Move(this.XMLNFeDados, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                LogApp.WriteMsg("Erro ao enviar solicitação consulta Lote: " + exc.Message);
            }
            LogApp.WriteMsg("Término da leitura da nota fiscal de serviço: " + this.XMLNFeDados);
        }

        /// <summary>
        /// Grava um arquivo com status "Pendência de envio" na pasta de retorno
        /// </summary>
        /// <param name="finalArqEnvio">nome do arquivo de envio</param>
        /// <param name="finalArqRetorno">nome do arquivo a ser criado de retorno</param>
        public void XmlPendenciaEnvioNFSe(string finalArqEnvio, string finalArqRetorno)
        {
            LogApp.WriteMsg("Gravando retorno de pendência de envio NFS-e: " + this.XMLNFeDados);
            try
            {
                // Delegates to auxNFSe with only the data path; a failure is logged and rethrown.
                this.auxNFSe.XmlPendenciaEnvio(finalArqEnvio, finalArqRetorno, this.XMLNFeDados);
            }
            catch (Exception exc)
            {
                LogApp.WriteMsg("Problemas ao executar a funcão XmlPendenciaEnvioNFSe(), pendência de envio NFS-e: " + this.XMLNFeDados + exc.Message);
                throw exc;
            }
        }

        /// <summary>
        /// Grava um arquivo com status "Pendência de Internet" na pasta de retorno
        /// </summary>
        /// <param name="finalArqEnvio">nome do arquivo de envio</param>
        /// <param name="finalArqRetorno">nome do arquivo a ser criado de retorno</param>
        public void XmlPendenciaInternetNFSe(string finalArqEnvio, string finalArqRetorno)
        {
            LogApp.WriteMsg("Gravando retorno de pendência de internet NFS-e: " + this.XMLNFeDados);
            try
            {
                // NFS-e internet-pending writer, with the same arguments as the NF-e variant but
                // through auxNFSe.
                this.auxNFSe.XmlPendenciaInternet(finalArqEnvio, finalArqRetorno, this.XMLNFeDados);
            }
            catch (Exception exc)
            {
                LogApp.WriteMsg("Problemas ao executar a funcão XmlPendenciaInternetNFSe(), pendência de internet NFS-e: " + this.XMLNFeDados + exc.Message);
                throw exc;
            }
        }

        /// <summary>
        /// Grava um arquivo com status "Pendência de Envio" na pasta de retorno
        /// </summary>
        /// <param name="finalArqEnvio">nome do arquivo de envio</param>
        /// <param name="finalArqRetorno">nome do arquivo a ser criado de retorno</param>
        public void XmlPendenciaRetornoNFSe(string finalArqEnvio, string finalArqRetorno)
        {
            LogApp.WriteMsg("Gravando retorno de pendência de retorno NFS-e: " + this.XMLNFeDados);
            try
            {
                // As in the NF-e variant, EXT_EMISSAO + .XML is passed as the envio suffix, but
                // here with the current XMLNFeDados instead of XMLNFeDadosEnvio.
                this.auxNFSe.XmlPendenciaRetorno(ConfiguracaoEmpresa.EXT_EMISSAO + ".XML", finalArqRetorno, this.XMLNFeDados);
            }
            catch (Exception exc)
            {
                LogApp.WriteMsg("Problemas ao executar a função XmlPendenciaRetornoNFSe(), pendência de retorno NFS-e: " + this.XMLNFeDados + exc.Message);
                throw exc;
            }
        }

        #endregion
    }
}
