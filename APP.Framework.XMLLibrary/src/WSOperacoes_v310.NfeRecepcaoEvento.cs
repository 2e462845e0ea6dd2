/*
 * Chooses, from the static company configuration, the SOAP proxy and its matching header object
 * for sending an NF-e event, and returns both through ref parameters typed as object. Each method
 * reads ConfiguracaoEmpresa.Ambiente and, where relevant, TipoEmissao and Estado at call time, so
 * the configuration must be loaded before any call. NfeRecepcaoEvento picks per state;
 * nfeRecepcaoEventoEPEC and NfeRecepcaoEventoManifesto always use the AN_200 pair for the
 * environment. In every branch the header comes from the same namespace as the proxy, so the two
 * objects fit together.
 */
using System;
using System.Linq;
using APP.Framework.WebServices;
using APP.Framework.HomologaWebServices;
using APP.Database.XMLDatabase;

namespace APP.Framework.XMLLibrary
{ 
     public partial class WSOperacoes_v310:WSOperacoes
    {



        /// <summary>
        /// Both outputs are assigned together in every branch that assigns them. If no branch
        /// assigns servico, it keeps the value passed in, so the exception at the end is thrown
        /// only when that incoming value is null.
        /// </summary>
        public void NfeRecepcaoEvento(ref object servico, ref object cabecMsg)
        {
            string estado;
            // ToUpper applies the current culture, so "Homologação" becomes "HOMOLOGAÇÃO" and
            // matches. If Ambiente is null, ToUpper throws a NullReferenceException before any
            // proxy is chosen.
            if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                // Contains runs on the uppercased text, so "Contingência (scan)" matches as well.
                // The SCAN and DPEC cases both leave servico and cabecMsg null and end in the
                // exception below, so the order of these two tests does not change the outcome.
                if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    servico = null;
                    cabecMsg = null;
                }
                else if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    servico = null;
                    cabecMsg = null;
                }
                else
                {
                    // Estado is compared exactly, case-sensitive and without trimming. For
                    // example, "go" or "GO " matches no case here, falls out of the switch with
                    // nothing assigned, and leaves servico as the caller passed it.
                    estado = ConfiguracaoEmpresa.Estado;
                    switch (estado)
                    {
                        // These states use the SVRS_200 homologation proxy with the address built
                        // into that class.
                        case "AC":
                            servico = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "AL":
                            servico = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "AP":
                            servico = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        // For AM, BA, ES, MA, PA, PI, RN and RS, the SVRS_200 proxy class is
                        // reused and its Url is replaced right after construction. Only the
                        // endpoint changes; the SOAP action, namespace and header type stay those
                        // of SVRS_200.
                        case "AM":
                            HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento AMhom_2_0_NfeRecepcaoEvento = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            AMhom_2_0_NfeRecepcaoEvento.Url = "https://homnfe.sefaz.am.gov.br/services2/services/RecepcaoEvento";
                            servico = AMhom_2_0_NfeRecepcaoEvento;
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "BA":
                            HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento BAhom_2_0_NfeRecepcaoEvento = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            BAhom_2_0_NfeRecepcaoEvento.Url = "https://hnfe.sefaz.ba.gov.br/webservices/sre/recepcaoevento.asmx";
                            servico = BAhom_2_0_NfeRecepcaoEvento;
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        // CE, GO, MS, MT, MG, PR, PE and SP each get a proxy from a namespace of
                        // their own, paired with that namespace's nfeCabecMsg.
                        case "CE":
                            servico = new HomologaWebServices.CE_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new HomologaWebServices.CE_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "DF":
                            servico = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "ES":
                            HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento ESHom_2_0_NfeRecepcaoEvento = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();

                            ESHom_2_0_NfeRecepcaoEvento.Url = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx";
                            servico = ESHom_2_0_NfeRecepcaoEvento;
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;

                        case "GO":
                            // GO uses the proxy from SefazGO.cs without changing its Url, and the
                            // header comes from the same GO namespace.
                            servico = new HomologaWebServices.GO_200_H_NfeRecepcaoEvento.NfeRecepcaoEvento();
                            cabecMsg = new HomologaWebServices.GO_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "MA":
                            HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento vanMa = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            // MA, PA, PI and RN all receive this same replacement address in
                            // homologation, while in production they go to the SVAN_200 proxy.
                            vanMa.Url = "https://hom.sefazvirtual.fazenda.gov.br/RecepcaoEvento/RecepcaoEvento.asmx";
                            servico = vanMa;
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "MS":
                            servico = new HomologaWebServices.MS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new HomologaWebServices.MS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "MT":
                            servico = new HomologaWebServices.MT_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new HomologaWebServices.MT_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "MG":
                            servico = new HomologaWebServices.MG_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new HomologaWebServices.MG_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "PA":
                            HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento vanPa = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            vanPa.Url = "https://hom.sefazvirtual.fazenda.gov.br/RecepcaoEvento/RecepcaoEvento.asmx";
                            servico = vanPa;
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "PB":
                            servico = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "PR":
                            // PR and SP are the only homologation cases built from namespaces
                            // marked 310. Every other homologation case uses a 200 namespace.
                            servico = new HomologaWebServices.PR_310_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new HomologaWebServices.PR_310_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "PE":
                            servico = new HomologaWebServices.PE_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new HomologaWebServices.PE_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "PI":
                            HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento vanPi = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            vanPi.Url = "https://hom.sefazvirtual.fazenda.gov.br/RecepcaoEvento/RecepcaoEvento.asmx";
                            servico = vanPi;
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "RJ":
                            servico = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "RN":
                            HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento vanRn = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            vanRn.Url = "https://hom.sefazvirtual.fazenda.gov.br/RecepcaoEvento/RecepcaoEvento.asmx";
                            servico = vanRn;
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "RS":
                            HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento RSHom_2_0_NfeRecepcaoEvento = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            RSHom_2_0_NfeRecepcaoEvento.Url = "https://homologacao.nfe.sefaz.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx";
                            servico = RSHom_2_0_NfeRecepcaoEvento;
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "RO":
                            servico = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "RR":
                            servico = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "SC":
                            servico = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "SP":
                            servico = new HomologaWebServices.SP_310_H_RecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new HomologaWebServices.SP_310_H_RecepcaoEvento.nfeCabecMsg();
                            break;
                        case "SE":
                            servico = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "TO":
                            servico = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            // This switch has no default, unlike the production switch below. An
                            // unlisted state therefore keeps whatever servico held on entry.
                            break;
                    }
                }
            }
            else if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                // Production applies the same SCAN and DPEC gate as homologation, and both cases
                // lead to the null check at the end.
                if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    servico = null;
                    cabecMsg = null;
                }
                else if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    servico = null;
                    cabecMsg = null;
                }
                else
                {
                    // The AN_200 production pair is assigned before the switch as a fallback. A
                    // state code that matches no case keeps this pair, so in production an unknown
                    // state never reaches the exception. For example, Estado "XX" leaves servico
                    // as AN_200_P_NfeRecepcaoEvento.RecepcaoEvento.
                    servico = new WebServices.AN_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                    cabecMsg = new WebServices.AN_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                    
                    estado = ConfiguracaoEmpresa.Estado;
                    switch (estado)
                    {
                        case "AC":
                            // These states use the SVRS_310 production proxy with its built-in
                            // address.
                            servico = new WebServices.SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "AL":
                            servico = new WebServices.SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "AP":
                            servico = new WebServices.SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "AM":
                            servico = new WebServices.AM_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.AM_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "BA":
                            servico = new WebServices.BA_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.BA_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "CE":
                            servico = new WebServices.CE_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.CE_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "DF":
                            servico = new WebServices.SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "ES":
                            servico = new WebServices.SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "GO":
                            // GO production reuses the SP_310 proxy class with its Url replaced by
                            // the Goiás address, and the header comes from SP_310's namespace. The
                            // message therefore follows the SP_310 binding while it is delivered
                            // to Goiás.
                            WebServices.SP_310_P_RecepcaoEvento.RecepcaoEvento goP_2_0_NfeRecepcaoEvento = new WebServices.SP_310_P_RecepcaoEvento.RecepcaoEvento();
                            goP_2_0_NfeRecepcaoEvento.Url = "https://nfe.sefaz.go.gov.br/nfe/services/v2/RecepcaoEvento?wsdl";
                            servico = goP_2_0_NfeRecepcaoEvento;
                            cabecMsg = new WebServices.SP_310_P_RecepcaoEvento.nfeCabecMsg();
                            break;
                        case "MA":
                            // MA, PA, PI and RN use the SVAN_200 production proxy, not the
                            // overridden SVRS_200 used for them in homologation.
                            servico = new WebServices.SVAN_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.SVAN_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "MS":
                            servico = new WebServices.MS_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.MS_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "MT":
                            servico = new WebServices.MT_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.MT_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "MG":
                            // MG reuses the RS_200 proxy class with its own address and the RS_200
                            // header. The RS case below uses the same class with its built-in
                            // address.
                            WebServices.RS_200_P_NfeRecepcaoEvento.RecepcaoEvento mgP = new WebServices.RS_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                            mgP.Url = "https://nfe.fazenda.mg.gov.br/nfe2/services/RecepcaoEvento";
                            servico = mgP;
                            cabecMsg = new WebServices.RS_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "PA":
                            servico = new WebServices.SVAN_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.SVAN_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "PB":
                            servico = new WebServices.SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "PR":
                            servico = new WebServices.PR_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.PR_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "PE":
                            servico = new WebServices.PE_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.PE_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "PI":
                            servico = new WebServices.SVAN_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.SVAN_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "RJ":
                            servico = new WebServices.SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "RN":
                            servico = new WebServices.SVAN_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.SVAN_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "RS":
                            servico = new WebServices.RS_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.RS_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "RO":
                            servico = new WebServices.SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "RR":
                            servico = new WebServices.SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "SC":
                            servico = new WebServices.SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "SP":
                            servico = new WebServices.SP_310_P_RecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.SP_310_P_RecepcaoEvento.nfeCabecMsg();
                            break;
                        case "SE":
                            servico = new WebServices.SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "TO":
                            servico = new WebServices.SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;

                        // The default case keeps the AN_200 fallback set before the switch.
                        default:
                            break;
                    }
                }
            }


            // This check is reached for SCAN or DPEC in either environment, for an Ambiente that
            // is neither of the two names, and for an unmatched homologation state, and it throws
            // only if servico is null at that point. The message names Estado even when the
            // emission type was the cause.
            if (servico == null)
            {
                throw new Exception("Método NfeRecepcaoEvento não está implementado para o estado (" + ConfiguracaoEmpresa.Estado + ")");
            }
        }

        /// <summary>
        /// No emission-type or state check runs here, and both outputs are always assigned. Any
        /// Ambiente that does not uppercase exactly to "HOMOLOGAÇÃO", whether "PRODUÇÃO" or any
        /// other text, gets the production AN_200 pair, and a null Ambiente throws when ToUpper is
        /// called.
        /// </summary>
        public void nfeRecepcaoEventoEPEC(ref object servico, ref object cabecMsg)
        {
            if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                servico = new HomologaWebServices.AN_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                cabecMsg = new HomologaWebServices.AN_200_H_NfeRecepcaoEvento.nfeCabecMsg();
            }
            else
            {
                servico = new WebServices.AN_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                cabecMsg = new WebServices.AN_200_P_NfeRecepcaoEvento.nfeCabecMsg();
            }
        }

        /// <summary>
        /// This method uses the same environment and emission-type gate as NfeRecepcaoEvento but
        /// ignores Estado. Every state gets the AN_200 pair for its environment.
        /// </summary>
        public void NfeRecepcaoEventoManifesto(ref object servico, ref object cabecMsg)
        {
            if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                // As in NfeRecepcaoEvento, SCAN and DPEC give no proxy, and the call ends in the
                // exception below.
                if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    servico = null;
                    cabecMsg = null;
                }
                else if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    servico = null;
                    cabecMsg = null;
                }
                else
                {
                    servico = new HomologaWebServices.AN_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                    cabecMsg = new HomologaWebServices.AN_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                }
            }
            else if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                // The production branch mirrors homologation. An Ambiente matching neither name
                // assigns nothing and leaves the incoming values in place.
                if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    servico = null;
                    cabecMsg = null;
                }
                else if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    servico = null;
                    cabecMsg = null;
                }
                else
                {
                    servico = new WebServices.AN_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                    cabecMsg = new WebServices.AN_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                }
            }

            if (servico == null)
            {
                // The text names NfeRecepcaoEvento and the state, so the same message can come
                // from this method or from NfeRecepcaoEvento.
                throw new Exception("Método NfeRecepcaoEvento não está implementado para o estado (" + ConfiguracaoEmpresa.Estado + ")");
            }
        }
    }
}
