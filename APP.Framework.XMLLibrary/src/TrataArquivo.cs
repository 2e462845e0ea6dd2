/*
 * Works out, from an XML file's path, which element names should be looked for as the signed part
 * of that file. The upper-cased path is tested against a fixed sequence of ConfiguracaoEmpresa
 * constants, and the first test that matches decides the result, so the order of the tests
 * matters. Each returned string joins the result of TrataXmlns.VerificaXmlns for the same path
 * with the name of a TagAssinada member. Files sent to the per-city table depend on the configured
 * Estado and Cidade, which are shared static settings read at call time. When nothing matches, a
 * message is logged through LogApp and null is returned, so callers must handle a null array.
 */
using System;
using System.Linq;
using System.Xml.Schema;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Holds only a static lookup and has no instance state, so there is nothing to construct or
    /// initialise before calling it.
    /// </summary>
    public class TrataArquivo
    {
        /// <summary>
        /// Returns an array of candidate names, or null. Each entry calls VerificaXmlns on the same
        /// path and appends a TagAssinada member's ToString, which is the member's identifier text,
        /// so an array of five entries runs VerificaXmlns five times. A null arquivo throws at the
        /// first ToUpper call. Contains on the upper-cased path is ordinal and case-sensitive, so a
        /// constant can only match if its own letters are upper case.
        /// </summary>
        public static string[] VerificaTagAssinada (string arquivo)
        {
            //infNFe: A TAG assinada no XML da NF-e

            if (arquivo.ToUpper().Contains(APP.Database.XMLDatabase.
                ConfiguracaoEmpresa.EXT_EMISSAO + ".XML") 
                || arquivo.ToUpper().Contains(APP.Database.XMLDatabase.
                ConfiguracaoEmpresa.EXT_NFCE_ENV)
                || arquivo.ToUpper().Contains(APP.Database.XMLDatabase.
                ConfiguracaoEmpresa.EXT_SVCAN + ".XML")
                || arquivo.ToUpper().Contains(APP.Database.XMLDatabase.
                ConfiguracaoEmpresa.EXT_SVCRS + ".XML"))
            {
                // One candidate only: the VerificaXmlns result followed by "infNFe".
                return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.infNFe.ToString() };
            }
            //infCanc: A TAG assinada no XML de Pedido de Cancelamento

            if (arquivo.ToUpper().Contains(APP.Database.XMLDatabase.
                ConfiguracaoEmpresa.EXT_PEDCAN + ".XML"))
            {
                // One candidate: the VerificaXmlns result followed by "infCanc".
                return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.infCanc.ToString() };
            }
            //infEvento: A TAG assinada no XML do evento 'cancelamento' ou no evento de Carta de Correção da NFe

            if (arquivo.ToUpper().Contains(APP.Database.XMLDatabase.
                ConfiguracaoEmpresa.EXT_ENVEVENT + ".XML") 
                || arquivo.ToUpper().Contains(APP.Database.XMLDatabase.
                ConfiguracaoEmpresa.EXT_ENVEPEC + ".XML")
                || arquivo.ToUpper().Contains(APP.Database.XMLDatabase.
                ConfiguracaoEmpresa.EXT_NFCE_EVENT + ".XML"))
            {
                // One candidate: the VerificaXmlns result followed by "infEvento".
                return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.infEvento.ToString() };
            }
            //infInut: A TAG assinada no XML de Pedido de Inutilização de números da NFe

            if (arquivo.ToUpper().Contains(APP.Database.XMLDatabase.
                ConfiguracaoEmpresa.EXT_PEDINU + ".XML")
                || arquivo.ToUpper().Contains(APP.Database.XMLDatabase.
                ConfiguracaoEmpresa.EXT_NFCE_INU + ".XML"))
            {
                // One candidate: the VerificaXmlns result followed by "infInut".
                return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.infInut.ToString() };
            }
            //infDPEC: A TAG assinada no XML da DPEC

            if (arquivo.ToUpper().Contains(APP.Database.XMLDatabase.
                ConfiguracaoEmpresa.EXT_DPEC + ".XML"))
            {
                // One candidate: the VerificaXmlns result followed by "infDPEC".
                return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.infDPEC.ToString() };
            }
            // EXT_CONSNFE is tested without ".XML", so it matches anywhere in the path, but only
            // if none of the earlier tests claimed the path first.
            if (arquivo.ToUpper().Contains(APP.Database.XMLDatabase.
                ConfiguracaoEmpresa.EXT_CONSNFE))
            {
                // Three candidates, always in the order infNFe, infCanc, infEvento, so a caller
                // walking the array meets them in that order.
                return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.infNFe.ToString(), 
                    TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.infCanc.ToString(), 
                    TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.infEvento.ToString() };
            }

            // Reached only after the earlier event test failed; if a path also contained
            // EXT_ENVEVENT followed by ".XML", the earlier branch would already have returned,
            // with the same infEvento result.
            if (arquivo.ToUpper().Contains(APP.Database.XMLDatabase.ConfiguracaoEmpresa.EXT_ENVEVENTMAN + ".XML")) {

                // One candidate: the VerificaXmlns result followed by "infEvento", the same answer
                // as the earlier event group.
                return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.infEvento.ToString() };
            
            }

            // Either the EXT_ENVNFSE constant anywhere in the path or the literal "ASSINANDONFSE"
            // sends the file to the per-city table. Every branch of the switch returns, so these
            // files never reach the NFC-e test further down.
            if (arquivo.ToUpper().Contains(APP.Database.XMLDatabase.ConfiguracaoEmpresa.EXT_ENVNFSE) ||
                arquivo.ToUpper().Contains("ASSINANDONFSE"))
            {
                // The key is state and city joined with no separator and upper-cased: Estado "SP"
                // and Cidade "Sao Carlos" give "SPSAO CARLOS". Labels keep spaces and have no
                // accents, so a city stored with an accent or extra spaces falls to default.
                switch((APP.Database.XMLDatabase.ConfiguracaoEmpresa.Estado +
                    APP.Database.XMLDatabase.ConfiguracaoEmpresa.Cidade).ToUpper())
                {
                    // In C# the position of default does not matter; it is taken only when no case
                    // label equals the key.
                    default:
                        // Logs the same "1.1.2" code as the final fallback of the method, then
                        // returns null.
                        LogApp.WriteMsg("1.1.2");
                        return null;

                    // Four candidates in order: LoteRps, InfPedidoCancelamento, Protocolo,
                    // NumeroNfse.
                    case ("CEFORTALEZA"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString() };
                        
                    // Returns null without logging, unlike default, so a caller cannot tell from
                    // the result alone whether the city is listed.
                    case ("ESDOMINGOS MARTINS"):
                        return null;

                    // Five candidates, starting with InfRps before the four used by most cities.
                    case ("ESVITORIA"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString() };

                    // Two candidates: InfDeclaracaoPrestacaoServico, then InfPedidoCancelamento.
                    case ("GOJATAI"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfDeclaracaoPrestacaoServico.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString() };

                    // Same four candidates, in the same order, as the CEFORTALEZA case.
                    case ("GOMINEIROS"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString() };

                    // Five candidates, starting with InfDeclaracaoPrestacaoServico before LoteRps,
                    // InfPedidoCancelamento, Protocolo and NumeroNfse.
                    case ("MGALFENAS"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfDeclaracaoPrestacaoServico.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString() };

                    // Five entries: the usual four, followed by a fifth that is the VerificaXmlns
                    // result with no member name appended.
                    case ("MGARAXA"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) };

                    // The two stacked labels share one body, so either key returns the same five
                    // candidates.
                    case ("MGBELO HORIZONTE"):
                    case ("PRAPUCARANA"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString() };

                    // Two candidates only: LoteRps, then InfPedidoCancelamento.
                    case ("MGCONTAGEM"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString()};

                    // Listed city, null result, no log message.
                    case ("MGCONSELHEIRO LAFAIETE"):
                        return null;

                    // Four candidates: LoteRps, InfPedidoCancelamento, Protocolo, NumeroNfse.
                    case ("MGEXTREMA"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString() };

                    // Listed city with a null result and no log message, like the GUANHAES
                    // neighbours that follow.
                    case ("MGGUANHAES"):
                        return null;

                    case ("MGITUIUTABA"):
                        return null;

                    // Five candidates, led by InfDeclaracaoPrestacaoServico.
                    case ("MGMONTES CLAROS"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfDeclaracaoPrestacaoServico.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString() };

                    case ("MGPARACATU"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfDeclaracaoPrestacaoServico.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString() };

                    // Five candidates, led by InfRps.
                    case ("MGPASSOS"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString() };

                    // Null without logging.
                    case ("MGPATOS DE MINAS"):
                        return null;

                    // Five entries; the last is the VerificaXmlns result with nothing appended, as
                    // in MGARAXA.
                    case ("MGPOUSO ALEGRE"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) };

                    // Four candidates: LoteRps, InfPedidoCancelamento, Protocolo, NumeroNfse.
                    case ("MGUBERABA"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(),                         
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString() };

                    // A single candidate built from the Lote member, not LoteRps.
                    case ("MGUBERLANDIA"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Lote.ToString() };

                    // Five candidates, led by InfDeclaracaoPrestacaoServico.
                    case ("MSTRES LAGOAS"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfDeclaracaoPrestacaoServico.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString() };

                    // Four candidates: LoteRps, InfPedidoCancelamento, Protocolo, NumeroNfse.
                    case ("MTCUIABA"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString() };

                    case ("MTPRIMAVERA DO LESTE"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString() };

                    // Five candidates, led by InfRps.
                    case ("PERECIFE"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString() };                                     

                    // Four candidates, the same set and order as most other four-entry cities.
                    case ("PRCASCAVEL"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(),                         
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString()};

                    case ("PRFOZ DO IGUACU"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString() };

                    case ("PRSAO JOSE DOS PINHAIS"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString() };

                    case ("PRPARANAGUA"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString() };

                    // Five candidates, led by InfRps.
                    case ("RJANGRA DOS REIS"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString() };

                    case ("RJNITEROI"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString() };

                    // Two candidates: InfDeclaracaoPrestacaoServico, then InfPedidoCancelamento.
                    case ("SPAGUAS DE SAO PEDRO"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfDeclaracaoPrestacaoServico.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString() };

                    case ("SPANDRADINA"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString() };

                    // Three candidates. The middle one uses infRps with a lower-case first letter;
                    // enum member names are case-sensitive, so its ToString gives "infRps" rather
                    // than the "InfRps" used in other cases.
                    case ("SPARARAS"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.infRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString()};

                    case ("SPARARAQUARA"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString()};

                    // A single candidate built from the nfd member.
                    case ("SPBIRIGUI"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.nfd.ToString() };

                    // A single candidate built from Lote, as for MGUBERLANDIA.
                    case ("SPCAMPINAS"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Lote.ToString() };

                    // Three candidates: InfDeclaracaoPrestacaoServico, LoteRps,
                    // InfPedidoCancelamento.
                    case ("SPGUARARAPES"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfDeclaracaoPrestacaoServico.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString() };

                    case ("SPGUARULHOS"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString() };

                    case ("SPHORTOLANDIA"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString() };

                    case ("SPITANHAEM"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString()};

                    case ("SPOLIMPIA"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString() };
                        

                    // A single nfd candidate, the same result as SPBIRIGUI.
                    case ("SPMATAO"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.nfd.ToString() };

                    // Two candidates: LoteRps, then InfPedidoCancelamento.
                    case ("SPMIRASSOL"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString()};

                    // Three candidates, the same as SPGUARARAPES.
                    case ("SPOSASCO"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfDeclaracaoPrestacaoServico.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString() };
                        
                    
                    // A single nfd candidate.
                    case ("SPOURINHOS"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.nfd.ToString() };
                        

                    // Null without logging.
                    case ("SPPRESIDENTE PRUDENTE"):

                        return null;

                    case ("SPRIBEIRAO PRETO"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString() };

                    case ("SPRIO CLARO"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString() };

                    case ("SPSAO BERNARDO DO CAMPO"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString() };

                    // Five entries; the last is the bare VerificaXmlns result.
                    case ("SPSAO CARLOS"):
                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo)};

                    // Five entries, ending with the bare VerificaXmlns result.
                    case ("SPSAO JOSE DO RIO PRETO"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) };

                    case ("SPSAO JOSE DOS CAMPOS"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) };

                    case ("SPSAO SEBASTIAO"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) };

                    // Null without logging.
                    case ("SPSAO PEDRO"):

                        return null;

                    // Three candidates, the same as SPGUARARAPES and SPOSASCO.
                    case ("SPASSIS"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfDeclaracaoPrestacaoServico.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString() };

                    // Five entries, ending with the bare VerificaXmlns result.
                    case ("SPVOTUPORANGA"):

                        return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.LoteRps.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.InfPedidoCancelamento.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.Protocolo.ToString(),
                        TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.NumeroNfse.ToString(), 
                        TrataXmlns.VerificaXmlns(arquivo) };
                }
            }

            // Only paths that matched none of the earlier tests get here. A path containing
            // EXT_NFCE_ENV already returned from the first test with the same infNFe answer, so in
            // practice this branch serves EXT_NFCE_CONS paths.
            if (arquivo.ToUpper().Contains(APP.Database.XMLDatabase.ConfiguracaoEmpresa.EXT_NFCE_ENV)
                || arquivo.ToUpper().Contains(APP.Database.XMLDatabase.ConfiguracaoEmpresa.EXT_NFCE_CONS))
            {
                // One candidate: the VerificaXmlns result followed by "infNFe".
                return new string[] { TrataXmlns.VerificaXmlns(arquivo) + TagAssinada.infNFe.ToString() };
            }

            // Fallback for any path no test recognised: log the "1.1.2" code and return null, the
            // same outcome as the switch's default.
            LogApp.WriteMsg("1.1.2");
            return null; 
        }
    }
}
