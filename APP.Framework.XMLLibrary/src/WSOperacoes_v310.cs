/*
 * Chooses, from the company settings in APP.Database.XMLDatabase.ConfiguracaoEmpresa, which
 * web-service proxy and matching message-header object to use for a taxpayer registration lookup
 * or an invoice submission. Each public method reads three settings in turn: Ambiente picks the
 * homologation or production family of proxies, TipoEmissao can divert to a contingency proxy, and
 * Estado picks a per-state case. The result comes back through two ref object parameters, so the
 * caller must cast them to whatever concrete type the chosen branch created. The constructor
 * checks that Estado is set, and each method throws when it ends with a null proxy.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ModeloDistribuicao = APP.Framework.ModeloDistribuicao;
using WebServices_v310_BA = APP.Framework.WebServices.BA_310_P_NfeInutilizacao;
using WebServices_v310_PR = APP.Framework.WebServices.PR_310_P_NfeInutilizacao;
using WebServices_v310_SP = APP.Framework.WebServices.SP_310_P_NfeInutilizacao;
using WebServices_v310_H_BA = APP.Framework.HomologaWebServices.BA_310_H_NfeInutilizacao;
using WebServices_v310_H_PR = APP.Framework.HomologaWebServices.PR_310_H_NfeInutilizacao;
using WebServices_v310_H_SP = APP.Framework.HomologaWebServices.SP_310_H_NfeInutilizacao;
using ModeloNFSe = APP.Framework.ModeloNFSe;

namespace APP.Framework.XMLLibrary
{
    public partial class WSOperacoes_v310 : WSOperacoes
    {
        /// <summary>
        /// Checks the configuration once, when the instance is built, so neither method ever
        /// switches on a null or empty Estado. A non-empty code that matches no case in the
        /// switches below, such as a lowercase "sp", still passes here and is caught only later, by
        /// the null check at the end of each method.
        /// </summary>
        public WSOperacoes_v310()
        {

            // Only Estado is checked. Ambiente and TipoEmissao are read later with ToUpper, so if
            // either is null, the methods fail with a NullReferenceException instead of this
            // message. Each method reads the settings again on every call rather than keeping a
            // copy, so a change made to the configuration after construction is seen by later
            // calls.
            if (string.IsNullOrEmpty(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Estado))
            {
                // A plain Exception with a Portuguese message is thrown, so a caller can tell this
                // failure apart from others only by the message text.
                throw new Exception("Configuração do parâmetro do estado inválida");
            }
        }

        /// <summary>
        /// Resolves the proxy for a registration lookup. The outputs are overwritten only when
        /// Ambiente equals one of the two expected values and Estado matches a case. Otherwise the
        /// values the caller passed in come back unchanged, and only servico is tested at the end.
        /// If the caller passes null for servico, an unmatched configuration ends in the exception;
        /// a non-null value passed in is returned as it was.
        /// </summary>
        public void ConsultaCadastro(ref object servico, ref object cabecMsg)
        {
            //Estados oficiais
            //AC, AL, AP, AM, BA, CE, DF, ES, GO, MA, MS, MT, MG, PA, PB, PR, PE, PI, RJ, RN, RS, RO, RR, SC, SP, SE, TO

            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                // ToUpper makes the marker test case-insensitive, and Contains lets the marker sit
                // anywhere in the text, so a TipoEmissao such as "Contingência (scan)" enters this
                // branch.
                if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    //Implementações WSs HOMOLOGAÇÃO SCAN
                    servico = null;
                    // Under SCAN no lookup proxy is assigned in either environment. Both outputs
                    // are nulled, so the final check throws for every state.
                    cabecMsg = null;
                
                }
                else
                {
                    // Estado is compared exactly as stored, so the comparison is case-sensitive.
                    // There is no default branch, so a code outside the 27 cases leaves servico
                    // and cabecMsg as the caller passed them.
                    switch (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Estado)
                    {
                        // In homologation only MT, PR and SP get a proxy. Every other case, this
                        // one included, nulls both outputs, so the method throws with the state
                        // code in its message.
                        case "AC": //AC - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "AL": //AL - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "AP": //AP - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "AM": //AM - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "BA": //BA - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        // CE is nulled here, although the production switch gives it a proxy, so a
                        // CE company can only run a registration lookup with Ambiente set to
                        // production.
                        case "CE": //CE - Não implementado
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "DF": //DF - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "ES": //ES - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "GO": //GO - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "MA": //MA - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "MG": //MG - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "MS": //MS - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        // The proxy and header come from the same MT homologation namespace, so
                        // the caller can cast each one to the types of that single namespace.
                        case "MT": //MT - Implementado
                            servico = new HomologaWebServices.MT_310_H_ConsultaCadastro.CadConsultaCadastro2();
                            cabecMsg = new HomologaWebServices.MT_310_H_ConsultaCadastro.nfeCabecMsg();
                            break;
                        case "PA": //PA - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "PB": //PB - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        // In homologation PR gets both a proxy and a header, unlike the production
                        // PR case, which leaves the header null.
                        case "PR": //PR - Implementado
                            servico = new HomologaWebServices.PR_310_H_ConsultaCadastro.CadConsultaCadastro2();
                            cabecMsg = new HomologaWebServices.PR_310_H_ConsultaCadastro.nfeCabecMsg();
                            break;
                        case "PE": //PE - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "PI": //PI - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "RJ": //RJ - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "RN": //RN - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        // RS is nulled in homologation, but the production switch gives it a
                        // proxy.
                        case "RS": //RS - Não implementado
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "RO": //RO - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "RR": //RR - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "SC": //SC - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        // The SP proxy here is a class of its own, while in NfeRecepcao the SP
                        // authorization proxy is also reused for several other states.
                        case "SP": //SP - Implementado
                            servico = new HomologaWebServices.SP_310_H_ConsultaCadastro.CadConsultaCadastro2();
                            cabecMsg = new HomologaWebServices.SP_310_H_ConsultaCadastro.nfeCabecMsg();
                            break;
                        case "SE": //SE - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "TO": //TO - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                    }
                }
            }

            // This is a separate if rather than an else-if, but the two target strings differ, so
            // at most one block runs. If Ambiente is neither value, for example "TESTE", this
            // method assigns nothing. ToUpper uses the current culture, so the accented Ç and Ã
            // have to come out in upper case: "produção" turns into "PRODUÇÃO" and matches.
            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                // This is the same case-insensitive Contains test as in homologation. Production
                // SCAN is also nulled, so SCAN never yields a lookup proxy.
                if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    //Implementações WSs PRODUÇÃO SCAN
                    servico = null;
                    // Nulling both outputs here, instead of leaving them as the caller passed
                    // them, makes sure the final check throws even when the caller supplied a
                    // non-null servico.
                    cabecMsg = null;
                    
                }
                else
                {

                    // In production, six states get a proxy: CE, MT, PE and RS from namespaces
                    // named with _200_, and PR and SP from namespaces named with _310_. The
                    // remaining 21 states are nulled.
                    switch (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Estado)
                    {
                        case "AC": //AC - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "AL": //AL - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "AP": //AP - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "AM": //AM - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "BA": //BA - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        // CE uses the CadConsultaCadastro2 class from its own production
                        // namespace, with a header from that same namespace.
                        case "CE": //CE - Implementado
                            servico = new WebServices.CE_200_P_NfeConsultaCadastro.CadConsultaCadastro2();
                            cabecMsg = new WebServices.CE_200_P_NfeConsultaCadastro.nfeCabecMsg();
                            break;
                        case "DF": //DF - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "ES": //ES - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "GO": //GO - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "MA": //MA - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "MG": //MG - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "MS": //MS - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        // MT's production proxy comes from a different namespace family than its
                        // homologation proxy, so the concrete type the caller receives changes
                        // with Ambiente.
                        case "MT": //MT - Implementado
                            servico = new WebServices.MT_200_P_NfeConsultaCadastro.CadConsultaCadastro2();
                            cabecMsg = new WebServices.MT_200_P_NfeConsultaCadastro.nfeCabecMsg();
                            break;
                        case "PA": //PA - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "PB": //PB - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        // Only servico is set, and cabecMsg is left null. The final check tests
                        // servico alone, so for PR the method returns normally with a null header,
                        // and any caller that uses cabecMsg must handle null here.
                        case "PR": //PR - Implementado
                            servico = new WebServices.PR_310_P_NfeConsultaCadastro.CadConsultaCadastro2();
                            cabecMsg = null;
                            break;
                        // PE has a lookup proxy only in production. Its homologation case nulls
                        // both outputs and throws.
                        case "PE": //PE - Implementado
                            servico = new WebServices.PE_200_P_NfeConsultaCadastro.CadConsultaCadastro2();
                            cabecMsg = new WebServices.PE_200_P_NfeConsultaCadastro.nfeCabecMsg();
                            break;
                        case "PI": //PI - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "RJ": //RJ - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "RN": //RN - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        // RS uses its production namespace for both proxy and header.
                        case "RS": //RS - Implementado
                            servico = new WebServices.RS_200_P_NfeConsultaCadastro.CadConsultaCadastro2();
                            cabecMsg = new WebServices.RS_200_P_NfeConsultaCadastro.nfeCabecMsg();
                            break;
                        case "RO": //RO - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "RR": //RR - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "SC": //SC - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        // SP is the only state whose production proxy and header both come from a
                        // 310-named namespace.
                        case "SP": //SP - Implementado
                            servico = new WebServices.SP_310_P_NfeConsultaCadastro.CadConsultaCadastro2();
                            cabecMsg = new WebServices.SP_310_P_NfeConsultaCadastro.nfeCabecMsg();
                            break;
                        case "SE": //SE - Não existe
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "TO": //TO - Não existe 
                            servico = null;
                            cabecMsg = null;
                            break;
                    }
                }
            }

            // Only servico decides success. This catches every nulled case and, when the caller
            // passed null, an Ambiente or Estado that matched nothing. For example, with Ambiente
            // "HOMOLOGAÇÃO", TipoEmissao "Normal" and Estado "BA", the BA case runs, both outputs
            // become null, and the exception is thrown with "(BA)" in its message.
            if (servico == null)
            {
                // The message includes the raw Estado value, so an unexpected code, such as one in
                // lower case, shows up exactly as it is stored in the configuration.
                throw new Exception("Método ConsultaCadastro não está implementado para o estado (" + APP.Database.XMLDatabase.ConfiguracaoEmpresa.Estado + ")");
            }
        }

        /// <summary>
        /// Resolves the proxy for invoice submission. Unlike ConsultaCadastro, every listed state
        /// gets a non-null proxy and header in both environments: its own proxy, a shared one from
        /// the SVRS or SVAN namespaces, or the SP proxy pointed at another endpoint. So the final
        /// exception is reached only when Ambiente or Estado match nothing and the caller passed a
        /// null servico.
        /// </summary>
        public void NfeRecepcao(ref object servico, ref object cabecMsg)
        {
            //Estados oficiais
            //AC, AL, AP, AM, BA, CE, DF, ES, GO, MA, MS, MT, MG, PA, PB, PR, PE, PI, RJ, RN, RS, RO, RR, SC, SP, SE, TO

            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                // SCAN is tested before DPEC, so a TipoEmissao that contains both markers takes
                // the SCAN proxy.
                if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    //Implementações WSs HOMOLOGAÇÃO SCAN
                    servico = new HomologaWebServices.SCAN_310_H_NfeAutorizacao.NfeAutorizacao();
                    // In homologation, SCAN uses an NfeAutorizacao proxy from a 310-named
                    // namespace, while production SCAN uses an NfeRecepcao2 proxy. The caller
                    // therefore gets different concrete types for the same TipoEmissao, depending
                    // on Ambiente.
                    cabecMsg = new HomologaWebServices.SCAN_310_H_NfeAutorizacao.nfeCabecMsg();
                    
                }
                else if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    // DPEC uses the proxy type SCERecepcaoRFB with a sceCabecMsg header rather
                    // than an nfeCabecMsg. Code that casts cabecMsg has to allow for this type as
                    // well.
                    servico = new HomologaWebServices.DPEC_200_H_RecepcaoDPEC.SCERecepcaoRFB();
                    cabecMsg = new HomologaWebServices.DPEC_200_H_RecepcaoDPEC.sceCabecMsg();
                    
                }
                else
                {
                    // Each of the 27 cases assigns both outputs, so for any listed state this
                    // switch always leaves a non-null proxy and header. There is no default
                    // branch, so an unlisted code leaves the caller's values untouched.
                    switch (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Estado)
                    {
                        // Fifteen states share the SVRS homologation proxy and header in this
                        // switch: AC, AL, AP, DF, ES, PA, PB, PI, RJ, RN, RO, RR, SC, SE and TO.
                        case "AC": //AC - Não existe
                            servico = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "AL": //AL - Não existe
                            servico = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "AP": //AP - Não existe
                            servico = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        // AM takes its proxy and header from a namespace of its own, which has NFC
                        // in its name.
                        case "AM": //AM - Implementado
                            servico = new HomologaWebServices.AM_310_H_NFC_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new HomologaWebServices.AM_310_H_NFC_NfeAutorizacao.nfeCabecMsg();
                            break;
                        // BA has no proxy class of its own here. The SP homologation proxy is
                        // created and its Url replaced, so the SP message contract is sent to the
                        // BA endpoint. The header is taken from the SP namespace so that it
                        // matches the proxy type.
                        case "BA":
                            var aBA = new HomologaWebServices.SP_310_H_NfeAutorizacao.NfeAutorizacao();
                            aBA.Url = "https://hnfe.sefaz.ba.gov.br/webservices/NfeAutorizacao/NfeAutorizacao.asmx";
                            servico = aBA;
                            cabecMsg = new HomologaWebServices.SP_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        // CE has its own homologation namespace for authorization, even though its
                        // homologation registration lookup is nulled.
                        case "CE":
                            servico = new HomologaWebServices.CE_310_H_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new HomologaWebServices.CE_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "DF": //DF - Não existe
                            servico = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "ES": //ES - Não existe
                            servico = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        // GO gets its own proxy in homologation, but in production it reuses the
                        // SP proxy with a replaced Url.
                        case "GO": //GO - Implementado
                            servico = new HomologaWebServices.GO_310_H_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new HomologaWebServices.GO_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        // MA is the only state sent to the SVAN proxy in homologation. In
                        // production, PA, PI and RN join it there.
                        case "MA": //MA - Não
                            servico = new HomologaWebServices.SVAN_310_H_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new HomologaWebServices.SVAN_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        // MS follows the same pattern as BA: an SP proxy with its Url overwritten
                        // before it is handed to the caller, and a header from the SP namespace.
                        case "MS": //MS - Implementado
                            var aMS = new HomologaWebServices.SP_310_H_NfeAutorizacao.NfeAutorizacao();
                            aMS.Url = "https://homologacao.nfe.ms.gov.br/homologacao/services2/NfeAutorizacao?wsdl";
                            servico = aMS;
                            cabecMsg = new HomologaWebServices.SP_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "MT": //MT - Implementado
                            servico = new HomologaWebServices.MT_310_H_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new HomologaWebServices.MT_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        // MG also reuses the SP proxy with a different Url. Because of this,
                        // servico's concrete type is the SP class for MG, and casts made on that
                        // type name succeed for MG too.
                        case "MG": //MG - Implementado
                            var aMG = new HomologaWebServices.SP_310_H_NfeAutorizacao.NfeAutorizacao();
                            aMG.Url = "https://hnfe.fazenda.mg.gov.br/nfe2/services/NfeAutorizacao?wsdl";
                            servico = aMG;
                            cabecMsg = new HomologaWebServices.SP_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        // PA uses SVRS in homologation but SVAN in production, so its endpoint
                        // family changes with Ambiente.
                        case "PA": //PA - Não
                            servico = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "PB": //PB - Não
                            servico = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        // PR's proxy class is NfeAutorizacao3 rather than NfeAutorizacao, so a
                        // caller casting servico must allow for this class name. This holds in
                        // both environments.
                        case "PR": //PR - Implementado
                            servico = new HomologaWebServices.PR_310_H_NfeAutorizacao.NfeAutorizacao3();
                            cabecMsg = new HomologaWebServices.PR_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "PE":
                            servico = new HomologaWebServices.PE_310_H_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new HomologaWebServices.PE_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        // PI uses SVRS here but SVAN in production.
                        case "PI": //PI - Não existe
                            servico = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "RJ": //RJ - Não existe
                            servico = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        // RN also moves from SVRS in homologation to SVAN in production.
                        case "RN": //RN - Não existe
                            servico = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        // RS uses its own namespace in both environments, for both proxy and
                        // header.
                        case "RS": //RS - Implementado
                            servico = new HomologaWebServices.RS_310_H_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new HomologaWebServices.RS_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "RO": //RO - Não existe
                            servico = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "RR": //RR - Não existe
                            servico = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "SC": //SC - Não existe
                            servico = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        // SP uses its proxy unchanged, with the Url the class already carries. BA,
                        // MS and MG replace that Url on their own instances.
                        case "SP": //SP - Implementado
                            servico = new HomologaWebServices.SP_310_H_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new HomologaWebServices.SP_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "SE": //SE - Não existe
                            servico = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "TO": //TO - Não
                            servico = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                    }
                }
            }

            // As in ConsultaCadastro, this block is independent of the homologation one, and only
            // one of the two can match.
            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                // SCAN is checked first here as well, so a TipoEmissao containing both "(SCAN)"
                // and "(DPEC)" resolves to the SCAN proxy.
                if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    //Implementações WSs PRODUÇÃO SCAN
                    servico = new WebServices.SCAN_200_P_NfeRecepcao.NfeRecepcao2();
                    // Production SCAN returns an NfeRecepcao2 proxy from a 200-named namespace
                    // instead of an authorization proxy. A caller that handles both environments
                    // must expect either type.
                    cabecMsg = new WebServices.SCAN_200_P_NfeRecepcao.nfeCabecMsg();
                    
                }
                else if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    // The production DPEC pair again uses an sceCabecMsg header, which matches the
                    // homologation DPEC branch in shape.
                    servico = new WebServices.DPEC_200_P_NfeRecepcaoDPEC.SCERecepcaoRFB();
                    cabecMsg = new WebServices.DPEC_200_P_NfeRecepcaoDPEC.sceCabecMsg();
                    
                }
                else
                {
                    // Production routing differs from homologation in four states. GO moves from
                    // its own proxy to the SP proxy with a replaced Url, and PA, PI and RN move
                    // from SVRS to SVAN.
                    switch (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Estado)
                    {
                        case "AC": //AC - Não existe
                            servico = new WebServices.SVRS_310_P_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new WebServices.SVRS_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "AL": //AL - Não existe
                            servico = new WebServices.SVRS_310_P_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new WebServices.SVRS_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "AP": //AP - Não existe
                            servico = new WebServices.SVRS_310_P_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new WebServices.SVRS_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "AM": //AM - Implementado
                            servico = new WebServices.AM_310_P_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new WebServices.AM_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        // The BA production proxy is an SP production instance whose Url is
                        // overwritten, with a header from the SP production namespace.
                        case "BA":
                            var aBA = new WebServices.SP_310_P_NfeAutorizacao.NfeAutorizacao();
                            aBA.Url = "https://nfe.sefaz.ba.gov.br/webservices/NfeAutorizacao/NfeAutorizacao.asmx";
                            servico = aBA;
                            cabecMsg = new WebServices.SP_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        // CE's production namespace is CE_310_PNFeAutorizacao, which is spelled
                        // differently from the other namespaces, so any code that builds these
                        // names as text would not find it.
                        case "CE": //CE - Implementado

                            servico = new WebServices.CE_310_PNFeAutorizacao.NfeAutorizacao();
                            cabecMsg = new WebServices.CE_310_PNFeAutorizacao.nfeCabecMsg();
                            break;
                        case "DF": //DF - Não existe
                            servico = new WebServices.SVRS_310_P_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new WebServices.SVRS_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "ES": //ES - Não existe
                            servico = new WebServices.SVRS_310_P_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new WebServices.SVRS_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        // In production, GO is the fourth state served by the SP proxy with a
                        // replaced Url, along with BA, MS and MG.
                        case "GO": //GO - Implementado
                            var aGO = new WebServices.SP_310_P_NfeAutorizacao.NfeAutorizacao();
                            aGO.Url = "https://nfe.sefaz.go.gov.br/nfe/services/v2/NfeAutorizacao?wsdl";
                            servico = aGO;
                            cabecMsg = new WebServices.SP_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "MA": //MA - Não
                            servico = new WebServices.SVAN_310_P_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new WebServices.SVAN_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        // MS production uses the SP production class with a replaced Url, in the
                        // same way as its homologation case.
                        case "MS": //MS - Implementado
                            var aMS = new WebServices.SP_310_P_NfeAutorizacao.NfeAutorizacao();
                            aMS.Url = "https://nfe.fazenda.ms.gov.br/producao/services2/NfeAutorizacao?wsdl";
                            servico = aMS;
                            cabecMsg = new WebServices.SP_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "MT": //MT - Implementado
                            servico = new WebServices.MT_310_P_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new WebServices.MT_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        // MG production follows the same SP-with-Url pattern.
                        case "MG": //MG - Implementado
                            var aMG = new WebServices.SP_310_P_NfeAutorizacao.NfeAutorizacao();
                            aMG.Url = "https://nfe.fazenda.mg.gov.br/nfe2/services/NfeAutorizacao?wsdl";
                            servico = aMG;
                            cabecMsg = new WebServices.SP_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        // PA is sent to SVAN in production, unlike in homologation.
                        case "PA": //PA - Não
                            servico = new WebServices.SVAN_310_P_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new WebServices.SVAN_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "PB": //PB - Não
                            servico = new WebServices.SVRS_310_P_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new WebServices.SVRS_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        // PR's production proxy is again the NfeAutorizacao3 class, and here it
                        // comes with a non-null header.
                        case "PR": //PR - Implementado
                            servico = new WebServices.PR_310_P_NfeAutorizacao.NfeAutorizacao3();
                            cabecMsg = new WebServices.PR_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "PE": //PE - Implementado
                            servico = new WebServices.PE_310_P_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new WebServices.PE_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        // PI moves to SVAN in production.
                        case "PI": //PI - Não
                            servico = new WebServices.SVAN_310_P_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new WebServices.SVAN_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "RJ": //RJ - Não existe
                            servico = new WebServices.SVRS_310_P_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new WebServices.SVRS_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        // RN moves to SVAN in production.
                        case "RN": //RN - Não existe
                            servico = new WebServices.SVAN_310_P_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new WebServices.SVAN_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "RS": //RS - Implementado
                            servico = new WebServices.RS_310_P_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new WebServices.RS_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "RO": //RO - Não existe
                            servico = new WebServices.SVRS_310_P_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new WebServices.SVRS_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "RR": //RR - Não existe
                            servico = new WebServices.SVRS_310_P_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new WebServices.SVRS_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "SC": //SC - Não existe
                            servico = new WebServices.SVRS_310_P_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new WebServices.SVRS_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        // The unmodified SP production proxy. Four other states in this switch
                        // share its class with their own Url.
                        case "SP": //SP - Implementado
                            servico = new WebServices.SP_310_P_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new WebServices.SP_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "SE": //SE - Não existe
                            servico = new WebServices.SVRS_310_P_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new WebServices.SVRS_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        // TO stays on SVRS in both environments.
                        case "TO": //TO - Não existe   
                            servico = new WebServices.SVRS_310_P_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new WebServices.SVRS_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                    }
                }
            }

            // For any listed state with a recognised Ambiente, servico is always non-null at this
            // point. So this check fires only for an unlisted Estado, or for an Ambiente matching
            // neither value, and only when the caller passed null.
            if (servico == null)
            {
                // The message names the method and the stored state code, which tells apart a
                // failed submission from a failed registration lookup.
                throw new Exception("Método NfeRecepcao não está implementado para o estado (" + APP.Database.XMLDatabase.ConfiguracaoEmpresa.Estado + ")");
            }
        }

    }
}
