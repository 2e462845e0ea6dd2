/*
 * Chooses the generated SOAP client proxy and its matching header object for an electronic invoice
 * status query, based on the company settings held in Database.XMLDatabase.ConfiguracaoEmpresa. It
 * first branches on the environment (homologation or production), then on the emission type (SCAN
 * or DPEC contingency), and otherwise on the two-letter state code in Estado. Both results come
 * back through the ref parameters typed as object, so the caller must cast them to the concrete
 * proxy and header classes, which differ from state to state. Several states share one proxy
 * class, and some of them override its Url after construction. When no proxy ends up in servico,
 * the method throws instead of returning.
 */
using System;

namespace APP.Framework.XMLLibrary
{
    ///<summary>
    ///Classe que implementa os serviços de consulta da NFe versao 3.10, sobrescrevendo os métodos que estão nessa versão
    ///</summary>
    public partial class WSOperacoes_v310 : WSOperacoes
    {
        ///<summary>
        ///Método para consultar a situação da NFE
        ///</summary>
        public void NfeConsultaNF(ref object servico, ref object cabecMsg)
        {
            // Ambiente is upper-cased before it is compared with the accented literal, so
            // "homologação" and "Homologação" both match. An unaccented value such as
            // "HOMOLOGACAO" matches neither this literal nor the production one, so no branch
            // assigns anything. ToUpper uses the current culture, and it throws
            // NullReferenceException if Ambiente is null.
            if (Database.XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                ///Entra aqui caso o tipo de emissão for o scan
                ///não segue o padrão do SCAN, por isso colocada a nova URL
                if (Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    // The check uses Contains, so any TipoEmissao that includes "(SCAN)" after
                    // upper-casing lands here. It is tested before "(DPEC)", so a value that holds
                    // both markers takes the SCAN branch.
                    HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2 NfeConsultaProtocolo = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2();
                    // The proxy class from the SVRS homologation package is reused, but its Url is
                    // replaced before it is handed back. The caller therefore gets an object that
                    // is already aimed at the SCAN address, and that address is separate from the
                    // SVRS default.
                    NfeConsultaProtocolo.Url = "https://hom.nfe.fazenda.gov.br/SCAN/NfeConsulta2/NfeConsulta2.asmx";
                    servico = NfeConsultaProtocolo;

                    // The header always comes from the same generated package as the proxy, and
                    // every branch in this method keeps that pairing.
                    cabecMsg = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.nfeCabecMsg();
                }

                ///Entra aqui caso o tipo de contingencia seja dpec, onde só tem produção
                else if (Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    // Both outputs are cleared, so the final null check always throws for DPEC in
                    // homologation. This path never returns a client.
                    servico = null;
                    cabecMsg = null;
                }
                else
                {
                    // A C# switch on a string compares ordinally and is case-sensitive. Only
                    // uppercase codes such as "SP" match, so "sp" or " SP" falls through to
                    // default.
                    switch (Database.XMLDatabase.ConfiguracaoEmpresa.Estado)
                    {
                        //AC
                        case "AC":
                            // AC, AL, AP, DF, PB, RJ, RO, RR, SC, SE and TO all get the SVRS
                            // homologation proxy with its built-in Url left untouched, paired with
                            // the SVRS header.
                            servico = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //AL
                        case "AL":
                            servico = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //AP
                        case "AP":
                            servico = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //AM
                        case "AM":
                            // AM, ES, MA, PA, PI, RN and RS reuse the same SVRS proxy class but
                            // set Url explicitly. MA, PA, PI and RN share one address, while AM,
                            // ES and RS each point somewhere different. The header type stays SVRS
                            // in every one of these cases.
                            HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2 servicoPL_008i2_AM_HOM = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2();
                            servicoPL_008i2_AM_HOM.Url = "https://homnfe.sefaz.am.gov.br/services2/services/NfeConsulta2";
                            servico = servicoPL_008i2_AM_HOM;
                            cabecMsg = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //BA
                        case "BA":
                            // BA has its own package, and its proxy class is NfeConsulta rather
                            // than NfeConsulta2. A caller that casts servico must therefore handle
                            // this type separately.
                            servico = new Framework.HomologaWebServices.BA_310_H_NfeConsulta.NfeConsulta();
                            cabecMsg = new Framework.HomologaWebServices.BA_310_H_NfeConsulta.nfeCabecMsg();
                            break;

                        //CE_JULHO_2011
                        case "CE":
                            // CE, GO, MS and PE in homologation use packages whose names carry 200
                            // instead of 310. Each keeps its default Url and uses the header from
                            // its own package.
                            servico = new HomologaWebServices.CE_200_H_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.HomologaWebServices.CE_200_H_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //DF
                        case "DF":
                            servico = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //ES
                        case "ES":
                            // ES keeps the SVRS proxy and header types but gets an address of its
                            // own, which differs from the one MA, PA, PI and RN share.
                            HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2 servicoES_HOM = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2();
                            servicoES_HOM.Url = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx";
                            servico = servicoES_HOM;
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //GO
                        case "GO":
                            servico = new HomologaWebServices.GO_200_H_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.HomologaWebServices.GO_200_H_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //MA
                        case "MA":
                            HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2 servicoPL_008i2_MA_HOM = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2();
                            servicoPL_008i2_MA_HOM.Url = "https://hom.sefazvirtual.fazenda.gov.br/NfeConsulta2/NfeConsulta2.asmx";
                            servico = servicoPL_008i2_MA_HOM;
                            cabecMsg = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //MS_JULHO_2011
                        case "MS":
                            servico = new Framework.HomologaWebServices.MS_200_H_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.HomologaWebServices.MS_200_H_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //MT_JULHO_2011
                        case "MT":
                            // MT uses its own 200 package with the Url overridden. The assigned
                            // address keeps a "?wsdl" query string as written.
                            HomologaWebServices.MT_200_H_NfeConsulta.NfeConsulta2 grupoMT = new Framework.HomologaWebServices.MT_200_H_NfeConsulta.NfeConsulta2();
                            grupoMT.Url = "https://homologacao.sefaz.mt.gov.br/nfews/v2/services/NfeConsulta2?wsdl";
                            servico = grupoMT;
                            cabecMsg = new Framework.HomologaWebServices.MT_200_H_NfeConsulta.nfeCabecMsg();
                            break;

                        //MG
                        case "MG":
                            // MG has no homologation client, so both outputs are nulled. The final
                            // check then throws with "(MG)" in the message.
                            servico = null;
                            cabecMsg = null;
                            break;

                        //PA
                        case "PA":
                            HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2 servicoPL_008i2_PA_HOM = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2();
                            servicoPL_008i2_PA_HOM.Url = "https://hom.sefazvirtual.fazenda.gov.br/NfeConsulta2/NfeConsulta2.asmx";
                            servico = servicoPL_008i2_PA_HOM;
                            cabecMsg = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //PB
                        case "PB":
                            servico = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //PR
                        case "PR":
                            // In homologation PR reuses the SP 310 proxy class with its Url
                            // replaced, and takes the SP header too. In production PR gets a
                            // distinct NfeConsulta3 type instead.
                            HomologaWebServices.SP_310_H_NfeConsulta.NfeConsulta2 grupoPR = new Framework.HomologaWebServices.SP_310_H_NfeConsulta.NfeConsulta2();
                            grupoPR.Url = "https://homologacao.nfe.fazenda.pr.gov.br/nfe/NFeConsulta3?wsdl";
                            servico = grupoPR;

                            cabecMsg = new Framework.HomologaWebServices.SP_310_H_NfeConsulta.nfeCabecMsg();
                            break;

                        //PE
                        case "PE":
                            // PE takes the proxy and header from its ConsultaProtocolo 200
                            // package, at the default Url.
                            servico = new HomologaWebServices.PE_200_H_NfeConsultaProtocolo.NfeConsulta2();
                            cabecMsg = new Framework.HomologaWebServices.PE_200_H_NfeConsultaProtocolo.nfeCabecMsg();
                            break;

                        //PI
                        case "PI":
                            HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2 servicoPL_008i2_PI_HOM = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2();
                            servicoPL_008i2_PI_HOM.Url = "https://hom.sefazvirtual.fazenda.gov.br/NfeConsulta2/NfeConsulta2.asmx";
                            servico = servicoPL_008i2_PI_HOM;
                            cabecMsg = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //RJ
                        case "RJ":
                            servico = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //RN
                        case "RN":
                            HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2 servicoPL_008i2_RN_HOM = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2();
                            servicoPL_008i2_RN_HOM.Url = "https://hom.sefazvirtual.fazenda.gov.br/NfeConsulta2/NfeConsulta2.asmx";
                            servico = servicoPL_008i2_RN_HOM;
                            cabecMsg = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //RS
                        case "RS":
                            HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2 servicoPL_008i2_RS_HOM = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2();
                            servicoPL_008i2_RS_HOM.Url = "https://homologacao.nfe.sefaz.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx";
                            servico = servicoPL_008i2_RS_HOM;
                            cabecMsg = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //RO
                        case "RO":
                            servico = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.nfeCabecMsg();
                            break;


                        //RR
                        case "RR":
                            servico = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //SC
                        case "SC":
                            servico = new HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //SP_AGOSTO_2011
                        case "SP":
                            // SP uses the same SP 310 package as PR, but here the Url is left at
                            // its default.
                            servico = new Framework.HomologaWebServices.SP_310_H_NfeConsulta.NfeConsulta2();
                            cabecMsg = new Framework.HomologaWebServices.SP_310_H_NfeConsulta.nfeCabecMsg();
                            break;

                        //SE
                        case "SE":
                            servico = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //TO
                        case "TO":
                            servico = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.nfeCabecMsg();
                            break;


                        // The default case assigns nothing, so both parameters keep whatever the
                        // caller passed in. A non-null servico from the caller therefore survives
                        // an unknown state without triggering the exception.
                        default:
                            break;

                    }
                }

            }
            // This is a separate if rather than an else. Because Ambiente cannot equal both
            // literals, at most one of the two blocks runs for any call.
            if (Database.XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                ///Entra aqui caso o tipo de emissão for o scan
                if (Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    // Production SCAN returns a proxy from the SCAN 200 package with cabecMsg set
                    // explicitly to null. The final check looks only at servico, so this path
                    // returns normally. Callers must accept a null header here.
                    servico = new Framework.WebServices.SCAN_200_P_NfeConsultaNF.NfeConsulta2();
                    cabecMsg = null;
                }

                ///Entra aqui caso o tipo de contingencia seja dpec, onde só tem produção
                else if (Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    // Production DPEC also clears both outputs, so it ends in the exception below
                    // just like the homologation case.
                    servico = null;
                    cabecMsg = null;
                }
                else
                {
                    // The same case-sensitive ordinal matching applies here, and unknown codes
                    // reach the default case.
                    switch (Database.XMLDatabase.ConfiguracaoEmpresa.Estado)
                    {
                        //AC
                        case "AC":
                            // AC, AL, AP, DF, ES, PB, RJ, RO, RR, SC, SE and TO use the SVRS
                            // production proxy at its default Url with the SVRS header. ES differs
                            // from homologation, where it had a Url override.
                            servico = new Framework.WebServices.SVRS_310_P_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.WebServices.SVRS_310_P_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //AL
                        case "AL":
                            servico = new Framework.WebServices.SVRS_310_P_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.WebServices.SVRS_310_P_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //AP
                        case "AP":
                            servico = new Framework.WebServices.SVRS_310_P_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.WebServices.SVRS_310_P_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //AM
                        case "AM":
                            // AM gets no production client and throws, although in homologation AM
                            // receives a proxy. The outcome for the same state therefore depends
                            // on Ambiente.
                            servico = null;
                            cabecMsg = null;
                            break;

                        //BA
                        case "BA":
                            // BA production again uses an NfeConsulta class rather than
                            // NfeConsulta2, from its own 310 package.
                            servico = new Framework.WebServices.BA_310_P_NfeConsultaNF.NfeConsulta();
                            cabecMsg = new Framework.WebServices.BA_310_P_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //CE
                        case "CE":
                            // CE production switches to a 310 package of its own, with an explicit
                            // Url that ends in "?wsdl".
                            WebServices.CE_310_P_NfeConsultaNF.NfeConsulta2 grupoCE = new Framework.WebServices.CE_310_P_NfeConsultaNF.NfeConsulta2();
                            grupoCE.Url = "https://nfe.sefaz.ce.gov.br/nfe2/services/NfeConsulta2?wsdl";
                            servico = grupoCE;
                            cabecMsg = new Framework.WebServices.CE_310_P_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //DF
                        case "DF":
                            servico = new Framework.WebServices.SVRS_310_P_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.WebServices.SVRS_310_P_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //ES
                        case "ES":
                            servico = new Framework.WebServices.SVRS_310_P_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.WebServices.SVRS_310_P_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //GO
                        case "GO":
                            // GO reuses the SP 310 production proxy class and header, and
                            // overrides the Url with its own address.
                            Framework.WebServices.SP_310_P_NfeConsultaNF.NfeConsulta2 servicoGO = new Framework.WebServices.SP_310_P_NfeConsultaNF.NfeConsulta2();
                            servicoGO.Url = "https://nfe.sefaz.go.gov.br/nfe/services/v2/NfeConsulta2?wsdl";
                            servico = servicoGO;
                            cabecMsg = new Framework.WebServices.SP_310_P_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //MA
                        case "MA":
                            // MA, PA, PI and RN in production share the SVAN 200 package at its
                            // default Url. In homologation these same states used overridden SVRS
                            // proxies.
                            servico = new Framework.WebServices.SVAN_200_P_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.WebServices.SVAN_200_P_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //MS_JULHO_2011
                        case "MS":
                            // MS and PE in production use ConsultaProtocolo packages, each with
                            // its own proxy and header types.
                            servico = new Framework.WebServices.MS_200_P_NfeConsultaProtocolo.NfeConsulta2();
                            cabecMsg = new Framework.WebServices.MS_200_P_NfeConsultaProtocolo.nfeCabecMsg();
                            break;

                        //MT_JULHO_2011
                        case "MT":
                            // MT production mirrors the homologation case: it uses its own 200
                            // package with an overridden Url.
                            WebServices.MT_200_P_NfeConsultaNF.NfeConsulta2 grupoMT = new Framework.WebServices.MT_200_P_NfeConsultaNF.NfeConsulta2();
                            grupoMT.Url = "https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeConsulta2?wsdl";
                            servico = grupoMT;
                            cabecMsg = new Framework.WebServices.MT_200_P_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //MG
                        case "MG":
                            // MG borrows the RS 200 proxy class and header with its Url replaced.
                            // RS itself uses the same class at the default Url.
                            Framework.WebServices.RS_200_P_NfeConsultaNF.NfeConsulta2 servicoMG = new Framework.WebServices.RS_200_P_NfeConsultaNF.NfeConsulta2();
                            servicoMG.Url = "https://nfe.fazenda.mg.gov.br/nfe2/services/NfeConsulta2";
                            servico = servicoMG;
                            cabecMsg = new Framework.WebServices.RS_200_P_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //PA
                        case "PA":
                            servico = new Framework.WebServices.SVAN_200_P_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.WebServices.SVAN_200_P_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //PB
                        case "PB":
                            servico = new Framework.WebServices.SVRS_310_P_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.WebServices.SVRS_310_P_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //PR
                        case "PR":
                            // PR production returns NfeConsulta3, a proxy type that no other state
                            // in this method uses.
                            servico = new Framework.WebServices.PR_310_P_NfeConsultaNF.NfeConsulta3();
                            cabecMsg = new Framework.WebServices.PR_310_P_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //PE
                        case "PE":
                            servico = new Framework.WebServices.PE_200_P_NfeConsultaProtocolo.NfeConsulta2();
                            cabecMsg = new Framework.WebServices.PE_200_P_NfeConsultaProtocolo.nfeCabecMsg();
                            break;

                        //PI
                        case "PI":
                            servico = new Framework.WebServices.SVAN_200_P_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.WebServices.SVAN_200_P_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //RJ
                        case "RJ":
                            servico = new Framework.WebServices.SVRS_310_P_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.WebServices.SVRS_310_P_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //RN
                        case "RN":
                            servico = new Framework.WebServices.SVAN_200_P_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.WebServices.SVAN_200_P_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //RS
                        case "RS":
                            // RS production uses the RS 200 package unchanged. MG also relies on
                            // that package, but through a Url override.
                            servico = new Framework.WebServices.RS_200_P_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.WebServices.RS_200_P_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //RO
                        case "RO":
                            servico = new Framework.WebServices.SVRS_310_P_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.WebServices.SVRS_310_P_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //RR
                        case "RR":
                            servico = new Framework.WebServices.SVRS_310_P_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.WebServices.SVRS_310_P_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //SC
                        case "SC":
                            servico = new Framework.WebServices.SVRS_310_P_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.WebServices.SVRS_310_P_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //SP_AGOSTO_2011 
                        case "SP":
                            servico = new Framework.WebServices.SP_310_P_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.WebServices.SP_310_P_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //SE
                        case "SE":
                            servico = new Framework.WebServices.SVRS_310_P_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.WebServices.SVRS_310_P_NfeConsultaNF.nfeCabecMsg();
                            break;

                        //TO
                        case "TO":
                            servico = new Framework.WebServices.SVRS_310_P_NfeConsultaNF.NfeConsulta2();
                            cabecMsg = new Framework.WebServices.SVRS_310_P_NfeConsultaNF.nfeCabecMsg();
                            break;

                        // As in homologation, an unknown state leaves the caller's values in place
                        // rather than clearing them.
                        default:
                            break;

                    }
                }
            }

            // Only servico is tested, so a null cabecMsg on its own passes, as in production SCAN.
            // With null passed in by the caller, this throws for DPEC, homologation MG, production
            // AM, unknown states and any Ambiente that matches neither literal.
            if (servico == null)
            {
                // The state code is concatenated raw into the message, so homologation MG yields
                // text ending in "(MG)", and a null Estado shows as "()". The exception is the
                // base System.Exception type, so callers have to catch Exception to handle it.
                throw new Exception("Método NfeConsultaNF não está implementado para o estado (" + Database.XMLDatabase.ConfiguracaoEmpresa.Estado + ")");
            }
        }
    }
}
