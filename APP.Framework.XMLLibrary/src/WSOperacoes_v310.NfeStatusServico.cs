/*
 * Picks the status-service SOAP proxy and its matching header object for the configured company,
 * and hands both back through two ref Object parameters. The choice reads three settings from
 * APP.Database.XMLDatabase.ConfiguracaoEmpresa in turn. Ambiente selects the homologation or
 * production namespaces. A "(SCAN)" marker in TipoEmissao overrides the per-state choice, and
 * otherwise Estado picks a switch case. Some cases build a proxy and replace its Url with a fixed
 * endpoint, while the rest keep the Url the proxy type gives itself. A final check throws when
 * servico is still null, with a message naming the state.
 */
using APP.Framework.HomologaWebServices.BA_310_H_NfeStatusServico;
using APP.Framework.HomologaWebServices.GO_200_H_NfeStatusServico;
using APP.Framework.HomologaWebServices.MS_200_H_NfeStatusServico;
using APP.Framework.HomologaWebServices.MT_200_H_NfeStatusServico;
using APP.Framework.HomologaWebServices.PE_200_H_NfeStatusServico;
using APP.Framework.HomologaWebServices.PR_310_H_NfeStatusServico;
using APP.Framework.HomologaWebServices.SP_310_H_NfeStatusServico;
using APP.Framework.HomologaWebServices.SVRS_310_H_NfeStatusServico;
using APP.Framework.WebServices.BA_310_P_NfeStatusServico;
using APP.Framework.WebServices.MT_200_P_NfeStatusServico;
using APP.Framework.WebServices.PE_200_P_NfeStatusServico;
using APP.Framework.WebServices.PR_310_P_NfeStatusServico;
using APP.Framework.WebServices.RS_200_P_NfeStatusServico;
using APP.Framework.WebServices.SCAN_200_P_NfeStatusServico;
using APP.Framework.WebServices.SP_310_P_NfeStatusServico;
using APP.Framework.WebServices.SVAN_200_P_NfeStatusServico;
using APP.Framework.WebServices.SVRS_310_P_NfeStatusServico;
using System;

namespace APP.Framework.XMLLibrary
{
    public partial class WSOperacoes_v310 : WSOperacoes
    {

        #region Metodos

        #region NfeStatusServico
        /// <summary>
        /// Both parameters are ref Object so that unrelated proxy types (NfeStatusServico2,
        /// NfeStatusServico3 and the BA NfeStatusServico) can come back through one signature, and
        /// the caller has to cast them. In every assigning branch the header comes from the same
        /// namespace as the proxy. The incoming values matter only when no branch assigns: then the
        /// caller's own objects are left in place and decide whether the final check throws.
        /// </summary>
        public void NfeStatusServico(ref Object servico, ref Object cabecMsg)
        {
            // Ambiente is upper-cased before an exact comparison, so "homologação" also matches,
            // but the accented characters must be present. A value without them, or with
            // surrounding spaces, matches neither this block nor the production one. A null
            // Ambiente throws NullReferenceException here before either output is touched.
            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                // This is a substring test on the upper-cased emission type, and it runs before
                // the state switch. Any TipoEmissao containing "(scan)" in any letter case gets
                // this proxy whatever Estado holds. A null TipoEmissao throws
                // NullReferenceException, but only inside the environment block that matched.
                if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2 webServiceRetorno = new HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2();
                    // The SVRS homologation proxy type is reused here and pointed at a different
                    // endpoint by assigning Url before the object is returned. In production the
                    // SCAN branch instead uses a dedicated SCAN namespace and leaves its Url
                    // alone.
                    webServiceRetorno.Url = "https://hom.nfe.fazenda.gov.br/SCAN/NfeStatusServico2/NfeStatusServico2.asmx";

                    servico = webServiceRetorno;
                    // The header is taken from the same SVRS namespace as the proxy type, not from
                    // a separate SCAN namespace, so the pair stays type-consistent with the proxy
                    // actually built.
                    cabecMsg = new HomologaWebServices.SVRS_310_H_NfeStatusServico.nfeCabecMsg();
                }
                else
                {
                    // Estado is compared exactly and case-sensitively, without the ToUpper applied
                    // to the other two settings, so "sp" or a null Estado reaches default. All
                    // case sections share the switch block's scope, which is why each case that
                    // declares a local to set Url gives it a distinct name (webServiceRetornoES,
                    // webServiceRetornoMA and so on).
                    switch (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Estado)
                    {
                        // SVRS-tagged cases differ in behaviour. AC, AL, AP, DF, RJ, RO, RR, SC,
                        // SE and TO keep the SVRS proxy's own Url, while MA, PA, PI and RN assign
                        // one explicitly. Moving a state between these groups means adding or
                        // removing the Url assignment, not just changing the type.
                        case "AC":
                            //#SVRS
                            servico = new HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "AL":
                            //#SVRS
                            servico = new HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "AP":
                            //#SVRS
                            servico = new HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "AM":
                            //#NAOPASSAR
                            HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2 webServiceRetorno = new HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2();
                            // AM builds the same SVRS homologation proxy type as its neighbours
                            // but overrides its address with a state-specific endpoint. As a
                            // result, its request goes to that endpoint and not to the one the
                            // type would use by default.
                            webServiceRetorno.Url = "https://homnfe.sefaz.am.gov.br/services2/services/NfeStatusServico2";

                            servico = webServiceRetorno;
                            // The header stays in the SVRS namespace to match the proxy type, even
                            // though the endpoint belongs to another host.
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "BA":
                            //#BA
                            servico = new HomologaWebServices.BA_310_H_NfeStatusServico.NfeStatusServico();
                            // BA is the only state whose proxy type is named NfeStatusServico
                            // without a numeric suffix, in both environments, so casts of servico
                            // must allow for it.
                            cabecMsg = new HomologaWebServices.BA_310_H_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "CE":
                            //#CE
                            servico = new HomologaWebServices.CE_200_H_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new HomologaWebServices.CE_200_H_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "DF":
                            //#SVRS
                            servico = new HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "ES":
                            //#NAOPASSAR
                            HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2 webServiceRetornoES = new HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2();
                            // ES also reuses the SVRS homologation type with its own endpoint. The
                            // production ES case does the same with its production endpoint, so
                            // the two addresses are maintained separately.
                            webServiceRetornoES.Url = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/NfeStatusServico/NfeStatusServico2.asmx";

                            servico = webServiceRetornoES;
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "GO":
                            //#GO
                            servico = new HomologaWebServices.GO_200_H_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new HomologaWebServices.GO_200_H_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "MA":
                            //#SVRS
                            HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2 webServiceRetornoMA = new HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2();
                            // MA, PA, PI and RN all assign this same endpoint string, so changing
                            // it means editing all four cases consistently.
                            webServiceRetornoMA.Url = "https://hom.sefazvirtual.fazenda.gov.br/NfeStatusServico2/NfeStatusServico2.asmx";

                            servico = webServiceRetornoMA;
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "MS":
                            //#MS
                            servico = new HomologaWebServices.MS_200_H_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new HomologaWebServices.MS_200_H_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "MT":
                            //#MT
                            servico = new HomologaWebServices.MT_200_H_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new HomologaWebServices.MT_200_H_NfeStatusServico.nfeCabecMsg();
                            break;
                        // MG in homologation sets both outputs to null. The final check then
                        // throws the "not implemented" exception for MG. Unlike default, this case
                        // also discards anything the caller passed in.
                        case "MG":
                            //#NAOTEMHOM
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "PA":
                            //#SVRS
                            HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2 webServiceRetornoPA = new HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2();
                            webServiceRetornoPA.Url = "https://hom.sefazvirtual.fazenda.gov.br/NfeStatusServico2/NfeStatusServico2.asmx";

                            servico = webServiceRetornoPA;
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeStatusServico.nfeCabecMsg();
                            break;
                        // PB produces exactly the same pair as the SVRS cases that keep the
                        // proxy's default Url, despite the different tag above it.
                        case "PB":
                            //#NAOPASSAR
                            servico = new HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeStatusServico.nfeCabecMsg();
                            break;
                        // PR is the only state built with the NfeStatusServico3 type, in
                        // homologation and in production, so code that casts servico to
                        // NfeStatusServico2 fails for PR.
                        case "PR":
                            //#PR
                            servico = new HomologaWebServices.PR_310_H_NfeStatusServico.NfeStatusServico3();
                            cabecMsg = new HomologaWebServices.PR_310_H_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "PE":
                            //#PE
                            servico = new HomologaWebServices.PE_200_H_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new HomologaWebServices.PE_200_H_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "PI":
                            //#SVRS
                            HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2 webServiceRetornoPI = new HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2();
                            webServiceRetornoPI.Url = "https://hom.sefazvirtual.fazenda.gov.br/NfeStatusServico2/NfeStatusServico2.asmx";

                            servico = webServiceRetornoPI;
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "RJ":
                            //#SVRS
                            servico = new HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "RN":
                            //#SVRS
                            HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2 webServiceRetornoRN = new HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2();
                            webServiceRetornoRN.Url = "https://hom.sefazvirtual.fazenda.gov.br/NfeStatusServico2/NfeStatusServico2.asmx";

                            servico = webServiceRetornoRN;
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "RS":
                            //#NAOPASSAR
                            HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2 webServiceRetornoRS = new HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2();
                            // RS in homologation uses the SVRS proxy type with its own endpoint
                            // assigned here, while RS in production uses a separate RS namespace
                            // without overriding Url.
                            webServiceRetornoRS.Url = "https://homologacao.nfe.sefaz.rs.gov.br/ws/NfeStatusServico/NfeStatusServico2.asmx";

                            servico = webServiceRetornoRS;
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "RO":
                            //#SVRS
                            servico = new HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "RR":
                            //#SVRS
                            servico = new HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "SC":
                            //#SVRS
                            servico = new HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "SP":
                            //#SP
                            servico = new HomologaWebServices.SP_310_H_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new HomologaWebServices.SP_310_H_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "SE":
                            //#SVRS
                            servico = new HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "TO":
                            //#SVRS
                            servico = new HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeStatusServico.nfeCabecMsg();
                            break;
                        // Codes not listed reach this default and leave both ref values exactly as
                        // the caller passed them. The null check after the production block
                        // therefore throws only if servico came in as null.
                        default:
                            break;
                    }
                }
            }

            // This is an independent if, not an else. Ambiente cannot equal both strings, so at
            // most one block assigns anything. A value matching neither skips both blocks and goes
            // straight to the null check with the caller's original values.
            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    // The production SCAN proxy comes from its own namespace and keeps its own
                    // Url. The homologation SCAN branch, by contrast, borrows the SVRS type and
                    // overrides the address.
                    servico = new WebServices.SCAN_200_P_NfeStatusServico.NfeStatusServico2();
                    cabecMsg = new WebServices.SCAN_200_P_NfeStatusServico.nfeCabecMsg();
                }
                else
                {
                    // The production list covers the same state codes as homologation but maps
                    // several differently. AM yields null and so throws, while MG gets a proxy.
                    // MA, PA, PI and RN use the SVAN namespace with its default Url instead of
                    // SVRS with an assigned Url.
                    switch (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Estado)
                    {
                        case "AC":
                            //#SVRS
                            servico = new WebServices.SVRS_310_P_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "AL":
                            //#SVRS
                            servico = new WebServices.SVRS_310_P_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "AP":
                            //#SVRS
                            servico = new WebServices.SVRS_310_P_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeStatusServico.nfeCabecMsg();
                            break;
                        // AM in production nulls both outputs, so the final check throws for AM
                        // here even though homologation returns a proxy for it.
                        case "AM":
                            //#NAOPASSAR
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "BA":
                            //#BA
                            servico = new WebServices.BA_310_P_NfeStatusServico.NfeStatusServico();
                            cabecMsg = new WebServices.BA_310_P_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "CE":
                            //#CE
                            servico = new WebServices.CE_200_P_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new WebServices.CE_200_P_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "DF":
                            //#SVRS
                            servico = new WebServices.SVRS_310_P_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "ES":
                            //#NAOPASSAR
                            WebServices.SVRS_310_P_NfeStatusServico.NfeStatusServico2 webServiceRetornoESP = new WebServices.SVRS_310_P_NfeStatusServico.NfeStatusServico2();
                            // ES in production reuses the SVRS production proxy type and sends to
                            // the endpoint assigned on this line.
                            webServiceRetornoESP.Url = "https://nfe.sefazvirtual.rs.gov.br/ws/NfeStatusServico/NfeStatusServico2.asmx";

                            servico = webServiceRetornoESP;
                            cabecMsg = new WebServices.SVRS_310_P_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "GO":
                            //#NAOPASSAR
                            WebServices.SP_310_P_NfeStatusServico.NfeStatusServico2 webServiceRetornoGO = new WebServices.SP_310_P_NfeStatusServico.NfeStatusServico2();
                            // GO in production reuses the SP production proxy type with the GO
                            // endpoint assigned here, and its header is taken from the SP
                            // namespace to match that type. Homologation GO, by contrast, uses a
                            // dedicated GO namespace.
                            webServiceRetornoGO.Url = "https://nfe.sefaz.go.gov.br/nfe/services/v2/NfeStatusServico2?wsdl";

                            servico = webServiceRetornoGO;
                            cabecMsg = new WebServices.SP_310_P_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "MA":
                            //#SVAN
                            servico = new WebServices.SVAN_200_P_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new WebServices.SVAN_200_P_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "MS":
                            //#MS
                            servico = new WebServices.MS_200_P_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new WebServices.MS_200_P_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "MT":
                            //#MT
                            servico = new WebServices.MT_200_P_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new WebServices.MT_200_P_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "MG":
                            //#RS
                            WebServices.RS_200_P_NfeStatusServico.NfeStatusServico2 nfeStatusServico2MG = new WebServices.RS_200_P_NfeStatusServico.NfeStatusServico2();
                            // MG in production reuses the RS production proxy type with an MG
                            // endpoint. The header comes from the RS namespace so that it matches
                            // the proxy type.
                            nfeStatusServico2MG.Url = "https://nfe.fazenda.mg.gov.br/nfe2/services/NfeStatus2";
                            servico = nfeStatusServico2MG;
                            cabecMsg = new WebServices.RS_200_P_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "PA":
                            //#SVAN
                            servico = new WebServices.SVAN_200_P_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new WebServices.SVAN_200_P_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "PB":
                            //#NAOPASSAR
                            servico = new WebServices.SVRS_310_P_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "PR":
                            //#PR
                            servico = new WebServices.PR_310_P_NfeStatusServico.NfeStatusServico3();
                            cabecMsg = new WebServices.PR_310_P_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "PE":
                            //#PE
                            servico = new WebServices.PE_200_P_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new WebServices.PE_200_P_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "PI":
                            //#SVAN
                            servico = new WebServices.SVAN_200_P_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new WebServices.SVAN_200_P_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "RJ":
                            //#SVRS
                            servico = new WebServices.SVRS_310_P_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "RN":
                            //#SVAN
                            servico = new WebServices.SVAN_200_P_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new WebServices.SVAN_200_P_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "RS":
                            //#NAOPASSAR
                            servico = new WebServices.RS_200_P_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new WebServices.RS_200_P_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "RO":
                            //#SVRS
                            servico = new WebServices.SVRS_310_P_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "RR":
                            //#SVRS
                            servico = new WebServices.SVRS_310_P_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "SC":
                            //#SVRS
                            servico = new WebServices.SVRS_310_P_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "SP":
                            //#SP
                            servico = new WebServices.SP_310_P_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new WebServices.SP_310_P_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "SE":
                            //#SVRS
                            servico = new WebServices.SVRS_310_P_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeStatusServico.nfeCabecMsg();
                            break;
                        case "TO":
                            //#SVRS
                            servico = new WebServices.SVRS_310_P_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeStatusServico.nfeCabecMsg();
                            break;
                        // Unlisted production codes leave both ref values untouched, exactly as
                        // the homologation default does.
                        default:
                            break;
                    }
                }
            }

            // Only servico is checked. Every branch in this method that assigns servico also
            // assigns cabecMsg, and the null cases set both to null, so the two are null together
            // unless no branch ran and the caller passed mismatched values. Reaching this point
            // with a non-null servico means the caller gets a pair without any exception.
            if (servico == null)
            {
                // The message is built by concatenating Estado, and C# string concatenation treats
                // null as empty. For example, homologation with Estado "MG" gives "...para o
                // estado (MG)", while a null Estado gives "()". The thrown type is the base
                // Exception, so callers cannot catch this case by a narrower type.
                throw new Exception("Método NfeStatusServico não está implementado para o estado (" + APP.Database.XMLDatabase.ConfiguracaoEmpresa.Estado + ")");
            }
        }
        #endregion

        #endregion

    }
}
