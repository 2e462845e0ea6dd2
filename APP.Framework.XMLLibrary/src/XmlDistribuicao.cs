/*
 * Builds distribution records for issued service invoices and their cancellation events, writes
 * them to the authorized-sent folder, and optionally leaves a copy for e-mail. GeraXmlDistNFSe and
 * GeraXmlDistCancelamento return at once when ConfiguracaoEmpresa.GeraXMLDistribuicaoModelo2 is
 * exactly "NÃO". Otherwise each wraps the sent document and the web service response in a proc
 * envelope, fills an MDistribuicao from that response text and from the invoice file or access
 * key, and passes it to GeraXmlDistribuicaoModelo2 to serialize to disk. From a finally block each
 * then writes the envelope to the e-mail folder, so that step runs even when the record could not
 * be built; in that case it writes whatever xmlProc held by then.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using APP.Database.XMLDatabase;
using APP.Framework.ModeloDistribuicao;
using Utf8StringWriter = APP.Framework.XMLLibrary.OperacoesSAT.Utf8StringWriter;
using Estados = APP.Framework.ModeloDistribuicao.Estados;

namespace APP.Framework.XMLLibrary
{
    public class XmlDistribuicao
    {
        private readonly AuxiliarNFSe _auxNfSe;

        public XmlDistribuicao()
        {
            _auxNfSe = new AuxiliarNFSe();
        }

        public void GeraXmlDistNFSe(string arqNFe, string retProtNfe, string chaveNFe)
        {
            //Caso nao exista cliente que utilza Distribuição de Modelo2 nos CFOPS, retorno 
            if (ConfiguracaoEmpresa.GeraXMLDistribuicaoModelo2 == "NÃO")
                return;


            string xmlProc = string.Empty;

            XmlDocument xmlDoc = new XmlDocument { XmlResolver = null };
            // Strips only this exact declaration text so the response can sit inside the envelope;
            // any other spelling of the declaration stays and would end up mid-document.
            retProtNfe = retProtNfe.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>", "");
            try
            {
                if (File.Exists(arqNFe))
                {
                    xmlDoc.Load(arqNFe);
                    TrataXMLNFSe tx = new TrataXMLNFSe();
                    // Rebuilds the EnviarLoteRps request from the invoice file with the "tipos:"
                    // prefix; its own declaration is removed on the next line for the same
                    // embedding reason.
                    MontaXmlGissOnline gis = new MontaXmlGissOnline(tx.CriaModeloNFSe(arqNFe), "tipos:");

                    var xmlEnvioNfse = gis.EnviarLoteRpsEnvio();
                    xmlEnvioNfse = xmlEnvioNfse.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "");

                    // The envelope holds the rebuilt request followed by the service response,
                    // under the nfeProc namespace with the version taken from configuration.
                    xmlProc = "<nfeProc xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"" +
                                     ConfiguracaoEmpresa.Versao + "\">" + xmlEnvioNfse +
                                     retProtNfe +
                                     "</nfeProc>";


                    
                    var distmodelo2 = new MDistribuicao();
                    distmodelo2.EmpresaFilial = ConfiguracaoEmpresa.CodEmpresa;
                    distmodelo2.Tipo = GetEnumDescription(TipoNota.NFS_E).ToUpper();
                    distmodelo2.Operacao = GetEnumDescription(TipoOperacao.VENDA_PARA_CONTRIBUINTE).ToUpper();
                    //-----------------------------------------------------------------
                    //-- Prepara dados para tag DataRecibo e NumeroRecibo
                    //-----------------------------------------------------------------
                    string codigoVerificadorMarcador = "<ns4:CodigoVerificacao>";
                    // Plain text search that depends on the exact "ns4" prefix. For
                    // "<ns4:CodigoVerificacao>AB12</ns4:CodigoVerificacao>" at position 0, the
                    // start is 0 + 23 = 23 and the end is 27, giving "AB12". A missing closing tag
                    // gives -1 for the end, a negative length, and Substring throws, which the
                    // catch below rewraps.
                    int codigoVerificadorInicio = retProtNfe.IndexOf(codigoVerificadorMarcador) + codigoVerificadorMarcador.Length;
                    int codigoVerificadorFim = retProtNfe.IndexOf("</ns4:CodigoVerificacao>", codigoVerificadorInicio);
                    distmodelo2.NumeroRecibo = retProtNfe.Substring(codigoVerificadorInicio, codigoVerificadorFim - codigoVerificadorInicio);

                    // Same search for the emission date; the text between the tags is stored
                    // unparsed.
                    string dataMarcador = "<ns4:DataEmissao>";
                    int dataInicio = retProtNfe.IndexOf(dataMarcador) + dataMarcador.Length;
                    int dataFim = retProtNfe.IndexOf("</ns4:DataEmissao>", dataInicio);
                    distmodelo2.DataRecibo = retProtNfe.Substring(dataInicio, dataFim - dataInicio);
                    //-----------------------------------------------------------------
                    distmodelo2.ChaveDocto = chaveNFe;
                    distmodelo2.ChaveConsultaDocto = chaveNFe;
                    distmodelo2.ArquivoDist = xmlProc;

                    //-- PEGA TAGS A PARTIR DA NFe ENVIADA

                    foreach (XmlNode nota in xmlDoc.GetElementsByTagName("NFe"))
                    {
                        // Loops walk every matching descendant, so when several NFe, ide, emit or
                        // dest elements exist, the last one read sets each field.
                        foreach (XmlNode infnota in ((XmlElement)nota).GetElementsByTagName("infNFe"))
                        {
                            foreach (XmlNode ide in ((XmlElement)infnota).GetElementsByTagName("ide"))
                            {
                                var ideX = (XmlElement)ide;

                                // The XmlNodeList indexer returns null when the list is empty, so
                                // these checks skip absent tags instead of throwing.
                                if (ideX.GetElementsByTagName("serie")[0] != null)
                                    distmodelo2.Serie = ideX.GetElementsByTagName("serie")[0].InnerText;
                                if (ideX.GetElementsByTagName("nNF")[0] != null)
                                    distmodelo2.Numero = ideX.GetElementsByTagName("nNF")[0].InnerText.PadLeft(9, '0');
                            }

                            foreach (XmlNode emit in ((XmlElement)infnota).GetElementsByTagName("emit"))
                            {
                                var emitX = (XmlElement)emit;

                                if (emitX.GetElementsByTagName("CNPJ")[0] != null)
                                    if (!string.IsNullOrEmpty(emitX.GetElementsByTagName("CNPJ")[0].InnerText))
                                        distmodelo2.CnpjEmitente = emitX.GetElementsByTagName("CNPJ")[0].InnerText.PadLeft(14, '0');
                            }

                            foreach (XmlNode dest in ((XmlElement)infnota).GetElementsByTagName("dest"))
                            {

                                var destX = (XmlElement)dest;

                                // CNPJ wins over CPF. CPF is read only when no CNPJ element
                                // exists, so an empty CNPJ element leaves the recipient document
                                // unset. CNPJ is padded to 14 digits, CPF to 11.
                                if (destX.GetElementsByTagName("CNPJ")[0] != null)
                                {
                                    if (!string.IsNullOrEmpty(destX.GetElementsByTagName("CNPJ")[0].InnerText))
                                        distmodelo2.CpfCnpjDestinatario =
                                            destX.GetElementsByTagName("CNPJ")[0].InnerText.PadLeft(14, '0');
                                }
                                else if (destX.GetElementsByTagName("CPF")[0] != null)
                                {
                                    if (!string.IsNullOrEmpty(destX.GetElementsByTagName("CPF")[0].InnerText))
                                        distmodelo2.CpfCnpjDestinatario =
                                            destX.GetElementsByTagName("CPF")[0].InnerText.PadLeft(11, '0');
                                }

                                if (destX.GetElementsByTagName("xNome")[0] != null)
                                    distmodelo2.RazaoSocialDestinatario = destX.GetElementsByTagName("xNome")[0].InnerText;

                                if (destX.GetElementsByTagName("xFant")[0] != null)
                                    distmodelo2.NomeDestinatario = destX.GetElementsByTagName("xFant")[0].InnerText;

                                // Only the UF of the recipient address is taken; as above, the
                                // last enderDest wins.
                                foreach (XmlNode enderDest in destX.GetElementsByTagName("enderDest"))
                                {
                                    var enderX = (XmlElement)enderDest;
                                    if (enderX.GetElementsByTagName("UF")[0] != null)
                                        distmodelo2.UfDestino = enderX.GetElementsByTagName("UF")[0].InnerText;
                                }
                            }
                        }
                    }
                    // Reached only when the invoice file exists and every extraction above
                    // succeeded.
                    GeraXmlDistribuicaoModelo2(distmodelo2, arqNFe);
                }
            }
            catch (Exception err)
            {
                // The new exception carries the original's full text, stack trace included, in its
                // message but sets no inner exception.
                throw new Exception("GeraXmlDistNFSe(string arqNFe, string retProtNfe, string chaveNFe) -> " + err);
            }
            finally
            {
                // Runs on success, on failure and when the file is missing, in which case xmlProc
                // is still empty. An exception thrown from here replaces any exception raised in
                // the try block.
                EnviaEmail(chaveNFe + ConfiguracaoEmpresa.EXT_EMISSAO, xmlProc, arqNFe);
            }
        }

        /// <summary>
        /// Builds the cancellation record mostly from the access key rather than from the event
        /// file. The file is loaded without an existence check, so a missing file surfaces as the
        /// wrapped exception below.
        /// </summary>
        public void GeraXmlDistCancelamento(string arqEvent, string retEvent, string chaveNFe)
        {
            //Caso nao exista cliente que utilza Distribuição de Modelo2 nos CFOPS, retorno 
            if (ConfiguracaoEmpresa.GeraXMLDistribuicaoModelo2 == "NÃO")
                return;

            string xmlProc = string.Empty;

            XmlDocument xmlDoc = new XmlDocument { XmlResolver = null };

            retEvent = retEvent.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>", "");

            try
            {
                xmlDoc.Load(arqEvent);
                XmlNodeList listaCancNFe = xmlDoc.GetElementsByTagName("cancNFe");
                string cancNfe = string.Empty;
                if (listaCancNFe.Count > 0)
                {
                    // Only the first cancNFe element is embedded; with none, the envelope holds
                    // just the response.
                    cancNfe = listaCancNFe[0].OuterXml;
                }

                xmlProc = "<procEventoNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"" +
                               ConfiguracaoEmpresa.VersaoEvent + "\">" + cancNfe +
                               retEvent +
                               "</procEventoNFe>";


                MDistribuicao distmodelo2 = new MDistribuicao();
                distmodelo2.EmpresaFilial = ConfiguracaoEmpresa.CodEmpresa;
                distmodelo2.Tipo = GetEnumDescription(TipoNota.NFS_E).ToUpper();
                // Fixed positions in the key: series at 22–24, number at 25–33, issuer CNPJ at
                // 6–19, and the two leading digits for the state. A key shorter than 34 characters
                // makes Substring throw.
                string serie = chaveNFe.Substring(22, 3);
                distmodelo2.Serie = serie;
                string numero = chaveNFe.Substring(25, 9);
                distmodelo2.Numero = numero;
                string cnpjTrecheChave = chaveNFe.Substring(6, 14);
                distmodelo2.CnpjEmitente = cnpjTrecheChave;
                distmodelo2.Operacao = GetEnumDescription(TipoOperacao.CANCELAMENTO_DE_NFE_AUTORIZADA).ToUpper();
                distmodelo2.NomeDestinatario = string.Empty;
                distmodelo2.RazaoSocialDestinatario = string.Empty;
                distmodelo2.CpfCnpjDestinatario = string.Empty;
                // The two leading digits are converted to int and cast to Estados, so "35…"
                // becomes (Estados)35. That value must be a defined member for GetEnumDescription
                // to find its field.
                string estado = GetEnumDescription((Estados)Convert.ToInt32(chaveNFe.Substring(0, 2)));
                distmodelo2.UfDestino = estado;
                distmodelo2.NumeroRecibo = "NÃO INFORMADO";
                // Depends on the exact "ns5" prefix. The start is the marker position plus 14, the
                // length of "<ns5:DataHora>".
                string dataMarcador = "<ns5:DataHora>";
                int dataInicio = retEvent.IndexOf(dataMarcador) + dataMarcador.Length;
                int dataFim = retEvent.IndexOf("</ns5:DataHora>", dataInicio);
                distmodelo2.DataRecibo = retEvent.Substring(dataInicio, dataFim - dataInicio);
                distmodelo2.ChaveDocto = chaveNFe;
                distmodelo2.ChaveConsultaDocto = chaveNFe;
                distmodelo2.ArquivoDist = xmlProc;

                GeraXmlDistribuicaoModelo2(distmodelo2, arqEvent);

            }
            catch (Exception ex)
            {
                throw new Exception("GeraXmlDistEvent(string arqEvent, string retEvent, string chaveNFe) -> " + ex);
            }
            finally
            {
                //APRESENTAÇÃO DO XML -
                if (xmlProc.IndexOf("Carta de Correcao") != -1)
                {
                    EnviaEmailEvento(chaveNFe + "_CORRECAO", xmlProc, arqEvent);
                }
                else
                {
                    EnviaEmailEvento(chaveNFe + "_EVENTO", xmlProc, arqEvent);
                }
            }
        }

        /// <summary>
        /// Serializes the record through a UTF-8 string writer. It then turns every escaped
        /// &amp;lt; and &amp;gt; back into markup so the embedded ArquivoDist XML appears as
        /// elements; this applies to all fields, and &amp;amp; is left escaped.
        /// </summary>
        public void GeraXmlDistribuicaoModelo2(MDistribuicao distribuicao, string arqNFe)
        {
            XmlSerializer xs = new XmlSerializer(distribuicao.GetType());
            Utf8StringWriter sw = new Utf8StringWriter();
            XmlWriter writer = XmlWriter.Create(sw);
            xs.Serialize(writer, distribuicao);
            string xml;

            xml = sw.ToString().Replace("&lt;", "<").Replace("&gt;", ">");

            // The output name comes from the source file name plus "-ProcDocto.xml", and
            // File.CreateText overwrites any existing file with that name.
            StreamWriter strmDistNFe = File.CreateText(ConfiguracaoEmpresa.PastaEnviadoAutorizado + "\\" + OperacoesArquivo.ExtraiNomeArq(arqNFe, ".XML") + "-ProcDocto.xml");

            strmDistNFe.Write(xml);
            strmDistNFe.Flush();
            strmDistNFe.Close();
            strmDistNFe.Dispose();

        }


        /// <summary>
        /// Returns the DescriptionAttribute text of an enum member, falling back to the member
        /// name. It finds the field by the name that ToString returns, so the value must be a named
        /// member of its enum.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            DescriptionAttribute[] attributes =
                (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);

            return attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }

        /// <summary>
        /// With Email_Utiliza exactly "SIM", it removes the no-e-mail marker file, makes sure the
        /// folder exists and writes the envelope as chave plus ".xml". With any other value it
        /// creates the marker with "NÃO CONFIGURADO" instead. Write errors are only logged, but a
        /// failure in File.CreateText happens outside the try and reaches the caller.
        /// </summary>
        public void EnviaEmail(string chaveNFe, string strXmlProcNfe, string arqNFe)
        {
            if (ConfiguracaoEmpresa.Email_Utiliza == "SIM")
            {
                OperacoesArquivo.Deleta(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\" + "APP NF-e.SemEmail");

                LogApp.WriteMsg(string.Format("Gerando arquivo de distribuição para anexar ao e-mail {0}", arqNFe));
                if (!Directory.Exists(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail))
                {
                    Directory.CreateDirectory(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail);
                }
                //-- Nome do arquivo -> Chave + ".xml"
                StreamWriter strmDataBaseNFe = File.CreateText(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\" + chaveNFe + ".xml");
                try
                {
                    strmDataBaseNFe.Write(strXmlProcNfe);
                }
                catch (Exception ex)
                {
                    LogApp.WriteMsg(string.Format("Erro ao gerar XML de distribuição para o e-mail. Erro {0}", ex.Message));
                }
                finally
                {
                    //-- Fechando arquivo de destino
                    if (strmDataBaseNFe != null)
                    {
                        strmDataBaseNFe.Flush();
                        strmDataBaseNFe.Close();
                        strmDataBaseNFe.Dispose();
                        strmDataBaseNFe = null;
                    }
                    LogApp.WriteMsg(string.Format("Término da geração do arquivo de distribuição para e-mail {0}", arqNFe));
                }
            }
            else
            {
                OperacoesArquivo.CriaArquivo(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\" + "APP NF-e.SemEmail", "NÃO CONFIGURADO");
            }
        }

        /// <summary>
        /// Same file writing as EnviaEmail for events, but the no-e-mail marker is neither removed
        /// nor created, and when e-mail is not configured nothing happens.
        /// </summary>
        private void EnviaEmailEvento(string chaveNFe, string _strXmlProcEventoNfe, string arqEvent)
        {
            if (ConfiguracaoEmpresa.Email_Utiliza == "SIM")
            {
                LogApp.WriteMsg(string.Format("Gerando arquivo de distribuição para anexar ao e-mail {0}", arqEvent));
                if (!Directory.Exists(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail))
                {
                    Directory.CreateDirectory(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail);
                }
                //-- Nome do arquivo -> Chave + ".xml"
                StreamWriter strmDataBaseNFe = File.CreateText(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\" + chaveNFe + ".xml");
                try
                {
                    strmDataBaseNFe.Write(_strXmlProcEventoNfe);
                }
                catch (Exception ex)
                {
                    LogApp.WriteMsg(string.Format("Erro ao gerar XML de distribuição de evento para o e-mail. Erro {0}", ex.Message));
                }
                finally
                {
                    //-- Fechando arquivo de destino
                    if (strmDataBaseNFe != null)
                    {
                        strmDataBaseNFe.Flush();
                        strmDataBaseNFe.Close();
                        strmDataBaseNFe.Dispose();
                        strmDataBaseNFe = null;
                    }
                    LogApp.WriteMsg(string.Format("Término da geração do arquivo de distribuição de evento para e-mail {0}", arqEvent));
                }
            }
        }
    }
}
