/*
 * Picks the web service client for a lot query from the company configuration's environment and
 * its state plus city, then hands it back through the servico reference. The method reads three
 * configuration values. An outer switch chooses between the test and production environments, and
 * an inner switch chooses by location. Some cases point the new client at an endpoint by setting
 * Url, while others keep whatever address the generated class carries. Every matched case also
 * sets cabecMsg to null. A final null check means the caller leaves with a non-null servico or
 * gets an exception.
 */
using System;
using System.Xml.XPath;

namespace APP.Framework.XMLLibrary
{
    public partial class OperacoesWSNFSeFact
    {
        // Consultar Lote
        public void ConsultaLote(ref object servico, ref object cabecMsg)
        {
            // The inner switch key is state and city joined with no separator, then uppercased.
            // For example, Estado "mg" and Cidade "Belo Horizonte" give "MGBELO HORIZONTE".
            // Accents survive ToUpper, so Cidade "São Carlos" gives "SPSÃO CARLOS", which matches
            // no label below, because the labels carry no accents but keep their inner spaces. A
            // null Estado or Cidade concatenates as empty, so the key then holds only the other
            // part.
            string localizacao = (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Estado + APP.Database.XMLDatabase.ConfiguracaoEmpresa.Cidade).ToUpper();

            // The environment text must spell the accented Portuguese words exactly and may differ
            // only in letter case. "Produção" becomes "PRODUÇÃO" and matches, while "Producao"
            // matches neither branch, so both switches are skipped and only the null check at the
            // end acts. ToUpper follows the current culture. A null Ambiente throws
            // NullReferenceException here, before any client is built.
            switch (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper())
            {
                // Test branch. Most clients here come from WSHomologacaoNFSe proxy classes, but
                // several cases build WSProducaoNFSe classes and assign a test Url to them. The
                // namespace of the class alone therefore does not tell which server a case
                // reaches; the Url assignment, or its absence, does.
                case "HOMOLOGAÇÃO":
                    // This inner switch has no default. A location that is not listed leaves
                    // servico and cabecMsg exactly as the caller passed them, and only a null
                    // servico is caught by the check at the end of the method.
                    switch (localizacao)
                    {
                        // Cases that only construct a proxy and assign no Url depend on the
                        // endpoint built into that generated class. Changing such a class's
                        // address changes every case that builds it.
                        case "CEFORTALEZA":
                            servico = new Framework.WSHomologacaoNFSe.CE_H_Fortaleza.ServiceGinfesImplServiceService();
                            cabecMsg = null;
                            break;
                        // Domingos Martins has its own RpsServiceService proxy in each
                        // environment. The production one lives under a namespace with a numeric
                        // suffix, while this test one has none.
                        case "ESDOMINGOS MARTINS":
                            servico = new Framework.WSHomologacaoNFSe.ES_H_DomingosMartins.RpsServiceService();
                            cabecMsg = null;
                            break;
                        case "ESVITORIA":
                            servico = new Framework.WSHomologacaoNFSe.ES_H_Vitoria.NotaFiscalService();
                            cabecMsg = null;
                            break;
                        // Jataí builds nfseWS from the test namespace here and from GO_P_Jatai in
                        // the PRODUÇÃO branch. Both are used without a Url override.
                        case "GOJATAI":
                            servico = new Framework.WSHomologacaoNFSe.GO_H_Jatai.nfseWS();
                            cabecMsg = null;
                            break;
                        case "GOSAO SIMAO":
                            // São Simão in test mode builds the eSiat proxy class filed under the
                            // Ituiutaba namespace. It gets the same address that the MGITUIUTABA
                            // case assigns further down, so both locations reach one server in
                            // this branch.
                            WSHomologacaoNFSe.MG_H_Ituiutaba.eSiat webserviceGOSaoSimao_c = new Framework.WSHomologacaoNFSe.MG_H_Ituiutaba.eSiat();
                            // Url is assigned before the object is stored in servico, because once
                            // the object is widened to object the Url member can no longer be
                            // reached without a cast. The actual request is made later, by
                            // whatever code receives servico.
                            webserviceGOSaoSimao_c.Url = "http://201.48.3.165:8080/wsgoverna/esiat.asmx";
                            servico = webserviceGOSaoSimao_c;
                            cabecMsg = null;
                            break;
                        case "GOMINEIROS":
                            // Mineiros builds the shared SaoJoseRioPreto proxy class. The same
                            // class also serves Araxá, Pouso Alegre, Araraquara, Guarulhos,
                            // Hortolândia, Olímpia, Ribeirão Preto, Rio Claro, São Bernardo do
                            // Campo, São Carlos, São José do Rio Preto, São José dos Campos, São
                            // Sebastião and Votuporanga in this branch. None of them sets a Url,
                            // so they all share one endpoint.
                            servico = new Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "MASAO LUIS":
                            servico = new Framework.WSHomologacaoNFSe.MA_H_SaoLuis.LoteRpsService();
                            cabecMsg = null;
                            break;
                        case "MSAQUIDAUANA":
                            WSProducaoNFSe.MS_P_Aquidauana.IWSPortalIntegservice webserviceMSAquidauana = new Framework.WSProducaoNFSe.MS_P_Aquidauana.IWSPortalIntegservice();
                            servico = webserviceMSAquidauana;
                            cabecMsg = null;
                            break;
                        case "MSTRES LAGOAS":
                            // A typed local is needed whenever Url is set, because Url belongs to
                            // the proxy type and not to object. After the assignment the instance
                            // is stored in servico, and its runtime type stays the proxy type.
                            WSProducaoNFSe.MS_P_TresLagoas.NfseWSService webserviceTresLagoas_c = new Framework.WSProducaoNFSe.MS_P_TresLagoas.NfseWSService();
                            webserviceTresLagoas_c.Url = "http://nfse.treslagoas.ms.gov.br:11580/pmtlsnfseletronica_homolog/ServicoWeb?wsdl";
                            servico = webserviceTresLagoas_c;
                            cabecMsg = null;
                            break;
                        case "MTCUIABA":
                            // Cuiabá in this branch builds the same Servicos class from the
                            // Cascavel test namespace that the PRCASCAVEL case builds below.
                            // Neither case overrides Url, so both reach the same endpoint. The
                            // PRODUÇÃO branch instead uses a Cuiabá-specific proxy.
                            servico = new Framework.WSHomologacaoNFSe.PR_H_Cascavel.Servicos();
                            cabecMsg = null;
                            break;
                        case "MTPRIMAVERA DO LESTE":
                            // Primavera do Leste uses a proxy whose class is named after the
                            // operation itself, ConsultarLoteRps, and gets an explicit test
                            // endpoint. Its production counterpart is a different generated type
                            // with its own address.
                            Framework.WSHomologacaoNFSe.MT_H_PrimaveraDoLesteConsLoteRps.ConsultarLoteRps webservicePrimaveraLeste_c = new WSHomologacaoNFSe.MT_H_PrimaveraDoLesteConsLoteRps.ConsultarLoteRps();
                            webservicePrimaveraLeste_c.Url = "http://homologa.e-nfs.com.br/primavera/servlet/aconsultarloterps?wsdl";
                            servico = webservicePrimaveraLeste_c;
                            cabecMsg = null;
                            break;
                        case "MGALFENAS":
                            // Alfenas builds the production-namespace proxy in test mode. The only
                            // thing separating this case from the PRODUÇÃO case is the Url, since
                            // both build the same NfseWSService class.
                            WSProducaoNFSe.MG_P_Alfenas.NfseWSService webserviceAlfenas_c = new Framework.WSProducaoNFSe.MG_P_Alfenas.NfseWSService();
                            webserviceAlfenas_c.Url = "http://e-gov.betha.com.br/e-nota-contribuinte-test-ws/nfseWS?wsdl";
                            servico = webserviceAlfenas_c;
                            cabecMsg = null;
                            break;
                        case "MGARAXA":
                            // Araxá falls into the group sharing the SaoJoseRioPreto proxy with no
                            // endpoint override. The same grouping applies in the PRODUÇÃO branch
                            // through that namespace's production class.
                            servico = new Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "MGARAGUARI":
                            // The NfseService class from the Presidente Prudente production
                            // namespace is reused for Araguari, Patrocínio and Araras. Each of
                            // those sets its own Url, so one proxy type serves several municipal
                            // servers. Presidente Prudente itself keeps the class's built-in
                            // address.
                            WSProducaoNFSe.SP_P_PresidentePrudente.NfseService webserviceAraguari_c = new Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            webserviceAraguari_c.Url = "http://187.45.245.217/ws_nfse/nfseservice.svc ";
                            servico = webserviceAraguari_c;
                            cabecMsg = null;
                            break;
                        case "MGBELO HORIZONTE"://Customizada
                            // The generated Belo Horizonte proxy is instantiated only to read its
                            // Url, which is passed to NfseWSServiceCustomizadaBH. The custom
                            // object is what ends up in servico, so the generated instance is
                            // dropped after the next line. The PRODUÇÃO case repeats this pattern
                            // with the production proxy's address.
                            Framework.WSHomologacaoNFSe.MG_H_BeloHorizonte.NfseWSService webserviceBH_c = new Framework.WSHomologacaoNFSe.MG_H_BeloHorizonte.NfseWSService();
                            servico = new NfseWSServiceCustomizadaBH(webserviceBH_c.Url);
                            cabecMsg = null;
                            break;
                        case "MGCONTAGEM":
                            // Contagem, Mirassol and Assis each use a class named
                            // basic_INFSEConsultas from their own namespace. The namespace prefix
                            // is what decides which generated type, and so which endpoint, is
                            // chosen. In production, Assis switches to an IssWebWS proxy instead.
                            servico = new Framework.WSHomologacaoNFSe.MG_H_Contagem.basic_INFSEConsultas();
                            cabecMsg = null;
                            break;
                        case "MGCONSELHEIRO LAFAIETE":
                            // Conselheiro Lafaiete appears only in this test branch. In the
                            // PRODUÇÃO branch the location matches nothing, so servico stays as
                            // passed in.
                            servico = new Framework.WSHomologacaoNFSe.MG_H_ConselheiroLafaiete.loterpswsdl();
                            cabecMsg = null;
                            break;
                        case "MGEXTREMA":
                            servico = new Framework.WSHomologacaoNFSe.MG_H_Extrema.NfseServices();
                            cabecMsg = null;
                            break;
                        case "MGGUANHAES":
                            servico = new Framework.WSHomologacaoNFSe.MG_H_Guanhaes.RpsServiceService();
                            cabecMsg = null;
                            break;
                        case "MGITUIUTABA":
                            // Ituiutaba builds the same eSiat type that GOSAO SIMAO uses above,
                            // and the next line assigns the same address as that case.
                            WSHomologacaoNFSe.MG_H_Ituiutaba.eSiat webserviceItuiutaba_c = new Framework.WSHomologacaoNFSe.MG_H_Ituiutaba.eSiat();
                            webserviceItuiutaba_c.Url = "http://201.48.3.165:8080/wsgoverna/esiat.asmx";
                            servico = webserviceItuiutaba_c;
                            cabecMsg = null;
                            break;
                        case "MGMONTES CLAROS":
                            // Montes Claros keeps a typed local but sets no Url. The result is
                            // equivalent to building the NfseWebService directly into servico.
                            Framework.WSHomologacaoNFSe.MG_H_MontesClaros.NfseWebService webserviceMontesClaros_c = new Framework.WSHomologacaoNFSe.MG_H_MontesClaros.NfseWebService();
                            servico = webserviceMontesClaros_c;
                            cabecMsg = null;
                            break;
                        case "MGPARACATU":
                            servico = new Framework.WSHomologacaoNFSe.MG_H_Paracatu.NfseServiceImplPctuService();
                            cabecMsg = null;
                            break;
                        case "MGPASSOS":
                            servico = new Framework.WSHomologacaoNFSe.MG_H_Passos.NfseServices();
                            cabecMsg = null;
                            break;
                        case "MGPATOS DE MINAS":
                            // Patos de Minas gets an eISSWService proxy in test mode. The PRODUÇÃO
                            // branch builds an eSiat proxy instead, so the runtime type of servico
                            // for this city depends on the environment.
                            servico = new Framework.WSHomologacaoNFSe.MG_H_PatosDeMinas.eISSWService();
                            cabecMsg = null;
                            break;
                        case "MGPATROCINIO":
                            WSProducaoNFSe.SP_P_PresidentePrudente.NfseService webservicePatrocinio_c = new Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            webservicePatrocinio_c.Url = "http://187.45.245.217/ws_nfse/nfseservice.svc";
                            servico = webservicePatrocinio_c;
                            cabecMsg = null;
                            break;
                        case "MGPOUSO ALEGRE":
                            servico = new Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "MGUBERABA":
                            servico = new Framework.WSHomologacaoNFSe.MG_H_Uberaba.NfseServices();
                            cabecMsg = null;
                            break;
                        case "MGVARGINHA":
                            // The ws_nfe proxy from the Varginha production namespace is pointed
                            // at a test address here. The SPTAUBATE case reuses the same class
                            // with a different path. In the PRODUÇÃO branch Varginha keeps the
                            // class's own address, while Taubaté overrides it.
                            WSProducaoNFSe.MG_P_Varginha.ws_nfe webserviceVarginha_c = new Framework.WSProducaoNFSe.MG_P_Varginha.ws_nfe();
                            webserviceVarginha_c.Url = "https://nfehomologacao.etransparencia.com.br/mg.varginha/webservice/aws_nfe.aspx?wsdl";
                            servico = webserviceVarginha_c;
                            cabecMsg = null;
                            break;
                        case "PRAPUCARANA":
                            servico = new Framework.WSHomologacaoNFSe.PR_H_Apucarana.Nfse();
                            cabecMsg = null;
                            break;
                        case "PRCASCAVEL":
                            servico = new Framework.WSHomologacaoNFSe.PR_H_Cascavel.Servicos();
                            cabecMsg = null;
                            break;
                        case "PRFOZ DO IGUACU":
                            servico = new Framework.WSHomologacaoNFSe.PR_H_FozIguacu.NFSEWS();
                            cabecMsg = null;
                            break;
                        case "PRLONDRINA":
                            // Londrina uses the PR_P_Londrina103 proxy in both environments. Only
                            // the assigned Url differs between the two cases.
                            WSProducaoNFSe.PR_P_Londrina103.ModuloEmissorNFSe webserviceLondrina_c = new Framework.WSProducaoNFSe.PR_P_Londrina103.ModuloEmissorNFSe();
                            webserviceLondrina_c.Url = "http://testeiss.londrina.pr.gov.br/ws/v1_03/sigiss_ws.php?wsdl";
                            servico = webserviceLondrina_c;
                            cabecMsg = null;
                            break;
                        case "PRSAO JOSE DOS PINHAIS":
                            servico = new Framework.WSHomologacaoNFSe.PR_H_SaoJoseDosPinhais.nfse();
                            cabecMsg = null;
                            break;
                        case "RJANGRA DOS REIS":
                            // Angra dos Reis builds the same RJ_P_AngradosReis.Nfse class in this
                            // branch and in the PRODUÇÃO branch, and neither case sets a Url.
                            servico = new Framework.WSProducaoNFSe.RJ_P_AngradosReis.Nfse();
                            cabecMsg = null;
                            break;
                        case "RJNITEROI":
                            servico = new Framework.WSHomologacaoNFSe.RJ_H_Niteroi.NfseServices();
                            cabecMsg = null;
                            break;
                        case "SPAGUAS DE SAO PEDRO":
                            servico = new Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro.IssWebWS();
                            cabecMsg = null;
                            break;
                        case "SPANDRADINA":
                            // Andradina and Itanhaém in test mode use classes named
                            // hConsultarNfsePorRps. Their production counterparts are named
                            // ConsultarNfsePorRps, without the leading letter.
                            servico = new Framework.WSHomologacaoNFSe.SP_H_AndradinaCons.hConsultarNfsePorRps();
                            cabecMsg = null;
                            break;
                        case "SPARACATUBA":
                            servico = new Framework.WSHomologacaoNFSe.SP_H_Aracatuba.Nfse();
                            cabecMsg = null;
                            break;
                        case "SPARARAS":
                            WSProducaoNFSe.SP_P_PresidentePrudente.NfseService webserviceAraras_c = new Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            webserviceAraras_c.Url = "http://200.144.16.82:8080/ws_homologacao/nfseservice.svc";
                            servico = webserviceAraras_c;
                            cabecMsg = null;
                            break;
                        case "SPARARAQUARA":
                            servico = new Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPBAURU"://Customizada
                            // The custom Bauru client is constructed with an empty argument and
                            // then given its endpoint through Url. The PRODUÇÃO case follows the
                            // same two steps with a different address.
                            NfseWSServiceCustomizadaBAURU webserviceBauru_c = new NfseWSServiceCustomizadaBAURU("");
                            webserviceBauru_c.Url = "https://testebauru.sigiss.com.br/testebauru/ws/sigiss_ws.php";
                            servico = webserviceBauru_c;
                            cabecMsg = null;
                            break;
                        case "SPCAMPINAS":
                            servico = new Framework.WSHomologacaoNFSe.SP_H_Campinas.LoteRpsService();
                            cabecMsg = null;
                            break;
                        case "SPGUARARAPES":
                            // Guararapes receives an explicit test endpoint on its IssWebWS proxy.
                            // The production case uses a separate generated IssWebWS type with its
                            // own Url.
                            WSHomologacaoNFSe.SP_H_Guararapes.IssWebWS webserviceGuararapes_c = new Framework.WSHomologacaoNFSe.SP_H_Guararapes.IssWebWS();
                            webserviceGuararapes_c.Url = "http://fi1.fiorilli.com.br:5663/IssWeb-ejb/IssWebWS/IssWebWS?wsdl";
                            servico = webserviceGuararapes_c;
                            cabecMsg = null;
                            break;
                        case "SPGUARULHOS":
                            servico = new Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPHORTOLANDIA":
                            servico = new Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPITANHAEM":
                            servico = new Framework.WSHomologacaoNFSe.SP_H_ItanhaemCons.hConsultarNfsePorRps();
                            cabecMsg = null;
                            break;
                        case "SPOLIMPIA":
                            servico = new Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPMATAO":
                            // Matão and Ourinhos each build a WSSaidaService from their own
                            // namespace. In production, Ourinhos additionally overrides Url, while
                            // Matão does not.
                            servico = new Framework.WSHomologacaoNFSe.SP_H_MataoSaida.WSSaidaService();
                            cabecMsg = null;
                            break;
                        case "SPMIRASSOL":
                            servico = new Framework.WSHomologacaoNFSe.SP_H_Mirassol.basic_INFSEConsultas();
                            cabecMsg = null;
                            break;
                        case "SPOSASCO":
                            // Osasco builds the NotaFiscalEletronicaServico class from the
                            // production namespace and sets its Url explicitly.
                            WSProducaoNFSe.SP_P_Osasco.NotaFiscalEletronicaServico webserviceOsasco_c = new Framework.WSProducaoNFSe.SP_P_Osasco.NotaFiscalEletronicaServico();
                            webserviceOsasco_c.Url = "https://nfe.osasco.sp.gov.br/EISSNFEWebServices/NotaFiscalEletronica.svc?wsdl";
                            servico = webserviceOsasco_c;
                            cabecMsg = null;
                            break;
                        case "SPOURINHOS":
                            servico = new Framework.WSHomologacaoNFSe.SP_H_OurinhosSaida.WSSaidaService();
                            cabecMsg = null;
                            break;
                        case "SPPRESIDENTE PRUDENTE":
                            // Presidente Prudente is the only location using this NfseService
                            // class that does not assign a Url. It relies on the generated
                            // default, unlike Araguari, Patrocínio and Araras.
                            WSProducaoNFSe.SP_P_PresidentePrudente.NfseService webservicePresPrudenteServ = new Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            servico = webservicePresPrudenteServ;
                            cabecMsg = null;
                            break;
                        case "SPRIBEIRAO PRETO":
                            // The APP.Framework prefix here and the shorter Framework prefix in
                            // neighbouring cases name the same type. Lookup from inside
                            // APP.Framework.XMLLibrary resolves Framework to APP.Framework.
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPRIO CLARO":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO BERNARDO DO CAMPO":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO CARLOS":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO JOSE DO RIO PRETO":
                            servico = new Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO JOSE DOS CAMPOS":
                            servico = new Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO PEDRO":
                            // São Pedro gets a proxy only in test mode. The PRODUÇÃO case for the
                            // same location sets servico to null, which ends in the exception
                            // below.
                            servico = new Framework.WSHomologacaoNFSe.SP_H_SaoPedro.webservice();
                            cabecMsg = null;
                            break;
                        case "SPSAO SEBASTIAO":
                            servico = new Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPTAUBATE":
                            WSProducaoNFSe.MG_P_Varginha.ws_nfe webserviceTaubate_c = new Framework.WSProducaoNFSe.MG_P_Varginha.ws_nfe();
                            webserviceTaubate_c.Url = "https://nfehomologacao.etransparencia.com.br/sp.taubate/webservice/aws_nfe.aspx?wsdl";
                            servico = webserviceTaubate_c;
                            cabecMsg = null;
                            break;
                        case "SPVALENTIM GENTIL":
                            // Valentim Gentil uses the ValentimGentil1 test namespace and the
                            // ValentimGentil production namespace. Both provide a class named
                            // WebservicePrefeitura.
                            servico = new Framework.WSHomologacaoNFSe.SP_H_ValentimGentil1.WebservicePrefeitura();
                            cabecMsg = null;
                            break;
                        case "SPASSIS":
                            servico = new Framework.WSHomologacaoNFSe.SP_H_Assis.basic_INFSEConsultas();
                            cabecMsg = null;
                            break;
                        case "SPVOTUPORANGA":
                            servico = new Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                    }
                    // Ends the test branch. C# rejects falling through from one switch section
                    // into the next, so the PRODUÇÃO section is never reached from here.
                    break;
                // Production branch. It has the same shape as the test branch but a different set
                // of locations. Venda Nova Imigrante, Uberlândia, Recife, Barretos and Birigui
                // appear only here. Conselheiro Lafaiete, Guanhães's test type and others differ
                // between branches, so a location may succeed in one environment and throw in the
                // other.
                case "PRODUÇÃO":
                    switch (localizacao)
                    {
                        case "CEFORTALEZA":
                            servico = new Framework.WSProducaoNFSe.CE_P_Fortaleza.ServiceGinfesImplServiceService();
                            cabecMsg = null;
                            break;
                        case "ESDOMINGOS MARTINS":
                            servico = new Framework.WSProducaoNFSe.ES_P_DomingosMartins01.RpsServiceService();
                            cabecMsg = null;
                            break;
                        // Venda Nova Imigrante has no test case. With the environment set to
                        // HOMOLOGAÇÃO it matches nothing there, and the null check decides the
                        // outcome.
                        case "ESVENDA NOVA IMIGRANTE":
                            servico = new Framework.WSProducaoNFSe.ES_P_VendaNovaImigrante.RpsServiceService();
                            cabecMsg = null;
                            break;
                        case "ESVITORIA":
                            // Vitória in production builds the class from the WSHomologacaoNFSe
                            // namespace. It differs from the test case only by the Url assigned on
                            // the next line.
                            WSHomologacaoNFSe.ES_H_Vitoria.NotaFiscalService webserviceVitoria_c = new Framework.WSHomologacaoNFSe.ES_H_Vitoria.NotaFiscalService();
                            webserviceVitoria_c.Url = "https://wsnfse.vitoria.es.gov.br/producao/";
                            servico = webserviceVitoria_c;
                            cabecMsg = null;
                            break;
                        case "GOJATAI":
                            servico = new Framework.WSProducaoNFSe.GO_P_Jatai.nfseWS();
                            cabecMsg = null;
                            break;
                        case "GOSAO SIMAO":
                            // São Simão in production has its own eSiat type under GO_P_SaoSimao,
                            // unlike the test case, which borrows the Ituiutaba type.
                            WSProducaoNFSe.GO_P_SaoSimao.eSiat webserviceGOSaoSimao_p = new Framework.WSProducaoNFSe.GO_P_SaoSimao.eSiat();
                            webserviceGOSaoSimao_p.Url = "http://200.146.202.60/wsgoverna/esiat.asmx";
                            servico = webserviceGOSaoSimao_p;
                            cabecMsg = null;
                            break;
                        case "GOMINEIROS":
                            servico = new Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "MASAO LUIS":
                            // São Luís gets an explicit production endpoint on its LoteRpsService
                            // proxy, while the test case keeps the test class's default.
                            WSProducaoNFSe.MA_P_SaoLuis.LoteRpsService webserviceSaoLuis_p = new Framework.WSProducaoNFSe.MA_P_SaoLuis.LoteRpsService();
                            webserviceSaoLuis_p.Url = "https://stm.semfaz.saoluis.ma.gov.br/WsNFe2/LoteRps?wsdl";
                            servico = webserviceSaoLuis_p;
                            cabecMsg = null;
                            break;
                        case "MGALFENAS":
                            WSProducaoNFSe.MG_P_Alfenas.NfseWSService webserviceAlfenas_p = new Framework.WSProducaoNFSe.MG_P_Alfenas.NfseWSService();
                            webserviceAlfenas_p.Url = "http://e-gov.betha.com.br/e-nota-contribuinte-ws/nfseWS?wsdl";
                            servico = webserviceAlfenas_p;
                            cabecMsg = null;
                            break;
                        case "MGARAXA":
                            servico = new Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "MGARAGUARI":
                            WSProducaoNFSe.SP_P_PresidentePrudente.NfseService webserviceAraguari_p = new Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            webserviceAraguari_p.Url = "http://187.45.245.217/ws_araguari/nfseservice.svc";
                            servico = webserviceAraguari_p;
                            cabecMsg = null;
                            break;
                        case "MGBELO HORIZONTE"://Customizada
                            WSProducaoNFSe.MG_P_BeloHorizonte.NfseWSService webserviceBH_p = new Framework.WSProducaoNFSe.MG_P_BeloHorizonte.NfseWSService();
                            // As in the test branch, the generated proxy only supplies its Url to
                            // the custom Belo Horizonte client, which is what servico receives.
                            servico = new NfseWSServiceCustomizadaBH(webserviceBH_p.Url);
                            cabecMsg = null;
                            break;
                        case "MGCONTAGEM":
                            servico = new Framework.WSProducaoNFSe.MG_P_Contagem.basic_INFSEConsultas();
                            cabecMsg = null;
                            break;
                        case "MGEXTREMA":
                            servico = new Framework.WSProducaoNFSe.MG_P_Extrema.NfseServices();
                            cabecMsg = null;
                            break;
                        case "MGGUANHAES":
                            // Guanhães uses the MG_P_Ganhaes namespace as written, and the test
                            // branch uses MG_H_Guanhaes. Both provide RpsServiceService.
                            servico = new Framework.WSProducaoNFSe.MG_P_Ganhaes.RpsServiceService();
                            cabecMsg = null;
                            break;
                        case "MGITUIUTABA":
                            WSProducaoNFSe.MG_P_Ituiutaba.eSiat webserviceItuiutaba_p = new Framework.WSProducaoNFSe.MG_P_Ituiutaba.eSiat();
                            webserviceItuiutaba_p.Url = "http://201.48.3.165:8080/wsgoverna/esiat.asmx";
                            servico = webserviceItuiutaba_p;
                            cabecMsg = null;
                            break;
                        case "MGMONTES CLAROS":
                            Framework.WSProducaoNFSe.MG_P_MontesClaros.NfseWebService webserviceMontesClaros_p = new Framework.WSProducaoNFSe.MG_P_MontesClaros.NfseWebService();
                            servico = webserviceMontesClaros_p;
                            cabecMsg = null;
                            break;
                        case "MGPARACATU":
                            WSProducaoNFSe.MG_P_Paracatu.NfseServiceImplPctuService webserviceParacatu_p = new Framework.WSProducaoNFSe.MG_P_Paracatu.NfseServiceImplPctuService();
                            webserviceParacatu_p.Url = "https://ws.govdigital.com.br/ws/pctu?wsdl";
                            servico = webserviceParacatu_p;
                            cabecMsg = null;
                            break;
                        case "MGPASSOS":
                            servico = new Framework.WSProducaoNFSe.MG_P_Passos.NfseServices();
                            cabecMsg = null;
                            break;
                        case "MGPATOS DE MINAS":
                            // Patos de Minas in production builds the eSiat type from the
                            // Ituiutaba production namespace and sets its own address. This is a
                            // different type from the eISSWService built in the test branch.
                            WSProducaoNFSe.MG_P_Ituiutaba.eSiat webservicePatosMinas_p = new Framework.WSProducaoNFSe.MG_P_Ituiutaba.eSiat();
                            webservicePatosMinas_p.Url = "http://187.72.229.145:8089/webservice/";
                            servico = webservicePatosMinas_p;
                            cabecMsg = null;
                            break;
                        case "MGPATROCINIO":
                            WSProducaoNFSe.SP_P_PresidentePrudente.NfseService webservicePatrocinio_p = new Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            webservicePatrocinio_p.Url = "http://wspatrocinio.simplissweb.com.br/nfseservice.svc";
                            servico = webservicePatrocinio_p;
                            cabecMsg = null;
                            break;
                        case "MGPOUSO ALEGRE":
                            servico = new Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "MGUBERABA":
                            servico = new Framework.WSProducaoNFSe.MG_P_Uberaba.NfseServices();
                            cabecMsg = null;
                            break;
                        case "MGUBERLANDIA":
                            // Uberlândia exists only in this branch. It reuses the LoteRpsService
                            // class from the Campinas production namespace, and the assigned Url
                            // is what directs it to the municipal server rather than Campinas's.
                            WSProducaoNFSe.SP_P_Campinas.LoteRpsService webserviceUberlandia_p = new Framework.WSProducaoNFSe.SP_P_Campinas.LoteRpsService();
                            webserviceUberlandia_p.Url = "http://udigital.uberlandia.mg.gov.br/WsNFe2/LoteRps.jws?wsdl";
                            servico = webserviceUberlandia_p;
                            cabecMsg = null;
                            break;
                        case "MGVARGINHA":
                            servico = new Framework.WSProducaoNFSe.MG_P_Varginha.ws_nfe();
                            cabecMsg = null;
                            break;
                        case "MSAQUIDAUANA":
                            WSProducaoNFSe.MS_P_Aquidauana.IWSPortalIntegservice webserviceAquidauana_p = new Framework.WSProducaoNFSe.MS_P_Aquidauana.IWSPortalIntegservice();
                            servico = webserviceAquidauana_p;
                            cabecMsg = null;
                            break;
                        case "MSTRES LAGOAS":
                            WSProducaoNFSe.MS_P_TresLagoas.NfseWSService webserviceTresLagoas_p = new Framework.WSProducaoNFSe.MS_P_TresLagoas.NfseWSService();
                            webserviceTresLagoas_p.Url = "http://nfse.treslagoas.ms.gov.br/pmtlsnfseletronica/ServicoWeb?wsdl";
                            servico = webserviceTresLagoas_p;
                            cabecMsg = null;
                            break;
                        case "MTCUIABA":
                            // Cuiabá in production builds its own Servicos type from MT_P_Cuiaba,
                            // not the Cascavel class used in the test branch.
                            servico = new Framework.WSProducaoNFSe.MT_P_Cuiaba.Servicos();
                            cabecMsg = null;
                            break;
                        case "MTPRIMAVERA DO LESTE":
                            Framework.WSProducaoNFSe.MT_P_PrimaveraDoLesteConsLoteRps.ConsultarLoteRps webservicePrimaveraLeste_p = new Framework.WSProducaoNFSe.MT_P_PrimaveraDoLesteConsLoteRps.ConsultarLoteRps();
                            webservicePrimaveraLeste_p.Url = "https://www.e-nfs.com.br/e-nfs_primavera/servlet/aconsultarloterps";
                            servico = webservicePrimaveraLeste_p;
                            cabecMsg = null;
                            break;
                        case "PRAPUCARANA":
                            servico = new Framework.WSProducaoNFSe.PR_P_Apucarana.Nfse();
                            cabecMsg = null;
                            break;
                        case "PRCASCAVEL":
                            servico = new Framework.WSProducaoNFSe.PR_P_Cascavel.Servicos();
                            cabecMsg = null;
                            break;
                        case "PRFOZ DO IGUACU":
                            servico = new Framework.WSProducaoNFSe.PR_P_FozIguacu.NFSEWS();
                            cabecMsg = null;
                            break;
                        case "PRLONDRINA":
                            WSProducaoNFSe.PR_P_Londrina103.ModuloEmissorNFSe webserviceLondrina_p = new Framework.WSProducaoNFSe.PR_P_Londrina103.ModuloEmissorNFSe();
                            webserviceLondrina_p.Url = "http://iss.londrina.pr.gov.br/ws/v1_03/sigiss_ws.php?wsdl";
                            servico = webserviceLondrina_p;
                            cabecMsg = null;
                            break;
                        case "PRSAO JOSE DOS PINHAIS":
                            servico = new Framework.WSProducaoNFSe.PR_P_SaoJoseDosPinhais.nfse();
                            cabecMsg = null;
                            break;
                        case "PERECIFE":
                            // Recife appears only in production, with the Nfse_v01 proxy and no
                            // Url override.
                            servico = new Framework.WSProducaoNFSe.PE_P_Recife.Nfse_v01();
                            cabecMsg = null;
                            break;
                        case "RJANGRA DOS REIS":
                            servico = new Framework.WSProducaoNFSe.RJ_P_AngradosReis.Nfse();
                            cabecMsg = null;
                            break;
                        case "RJNITEROI":
                            servico = new Framework.WSProducaoNFSe.RJ_P_Niteroi.NfseServices();
                            cabecMsg = null;
                            break;
                        case "SPAGUAS DE SAO PEDRO":
                            // Águas de São Pedro in production builds the test-namespace IssWebWS
                            // class and assigns a production address. The test case builds the
                            // same class without an override.
                            WSHomologacaoNFSe.SP_H_AguasSaoPedro.IssWebWS webserviceAguasSaoPedro_p = new Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro.IssWebWS();
                            webserviceAguasSaoPedro_p.Url = "http://189.19.16.230:8080/IssWeb-ejb/IssWebWS/IssWebWS?wsdl";
                            servico = webserviceAguasSaoPedro_p;
                            cabecMsg = null;
                            break;
                        case "SPANDRADINA":
                            servico = new Framework.WSProducaoNFSe.SP_P_AndradinaCons.ConsultarNfsePorRps();
                            cabecMsg = null;
                            break;
                        case "SPARACATUBA":
                            servico = new Framework.WSProducaoNFSe.SP_P_Aracatuba.Nfse();
                            cabecMsg = null;
                            break;
                        case "SPARARAS":
                            WSProducaoNFSe.SP_P_PresidentePrudente.NfseService webserviceAraras_p = new Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            webserviceAraras_p.Url = "http://200.144.16.82:8080/ws_araras/nfseservice.svc";
                            servico = webserviceAraras_p;
                            cabecMsg = null;
                            break;
                        case "SPARARAQUARA":
                            servico = new Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPASSIS":
                            // Assis switches proxy type between environments: basic_INFSEConsultas
                            // in test mode and this IssWebWS type, with its own Url, in
                            // production.
                            WSProducaoNFSe.SP_P_Assis.IssWebWS webserviceAssis_p = new Framework.WSProducaoNFSe.SP_P_Assis.IssWebWS();
                            webserviceAssis_p.Url = "http://pmassis.dyndns-server.com/IssWeb-ejb/IssWebWS/IssWebWS?wsdl";
                            servico = webserviceAssis_p;
                            cabecMsg = null;
                            break;
                        case "SPBARRETOS":
                            // Barretos appears only in production. It uses a typed local but no
                            // Url, so the generated default address applies.
                            WSProducaoNFSe.SP_P_Barretos.WebServiceSigISS webserviceBarretos_p = new Framework.WSProducaoNFSe.SP_P_Barretos.WebServiceSigISS();
                            servico = webserviceBarretos_p;
                            cabecMsg = null;
                            break;
                        case "SPBAURU"://Customizada
                            NfseWSServiceCustomizadaBAURU webserviceBauru_p = new NfseWSServiceCustomizadaBAURU("");
                            webserviceBauru_p.Url = "https://bauru.sigiss.com.br/bauru/ws/sigiss_ws.php";
                            servico = webserviceBauru_p;
                            cabecMsg = null;
                            break;
                        case "SPBIRIGUI":
                            // Birigui appears only in production and uses a WSSaidaService proxy,
                            // the same class name used by Matão and Ourinhos under their own
                            // namespaces.
                            servico = new Framework.WSProducaoNFSe.SP_P_BiriguiSaida.WSSaidaService();
                            cabecMsg = null;
                            break;
                        case "SPCAMPINAS":
                            servico = new Framework.WSProducaoNFSe.SP_P_Campinas.LoteRpsService();
                            cabecMsg = null;
                            break;
                        case "SPGUARARAPES":
                            WSProducaoNFSe.SP_P_Guararapes.IssWebWS webserviceGuararapes_p = new Framework.WSProducaoNFSe.SP_P_Guararapes.IssWebWS();
                            webserviceGuararapes_p.Url = "http://177.154.46.80:5657/IssWeb-ejb/IssWebWS/IssWebWS?wsdl";
                            servico = webserviceGuararapes_p;
                            cabecMsg = null;
                            break;
                        case "SPGUARULHOS":
                            servico = new Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPHORTOLANDIA":
                            servico = new Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPITANHAEM":
                            servico = new Framework.WSProducaoNFSe.SP_P_ItanhaemCons.ConsultarNfsePorRps();
                            cabecMsg = null;
                            break;
                        case "SPOLIMPIA":
                            servico = new Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPMATAO":
                            servico = new Framework.WSProducaoNFSe.SP_P_MataoSaida.WSSaidaService();
                            cabecMsg = null;
                            break;
                        case "SPMIRASSOL":
                            servico = new Framework.WSProducaoNFSe.SP_P_Mirassol.basic_INFSEConsultas();
                            cabecMsg = null;
                            break;
                        case "SPOSASCO":
                            WSProducaoNFSe.SP_P_Osasco.NotaFiscalEletronicaServico webserviceOsasco_p = new Framework.WSProducaoNFSe.SP_P_Osasco.NotaFiscalEletronicaServico();
                            webserviceOsasco_p.Url = "https://nfe.osasco.sp.gov.br/EISSNFEWebServices/NotaFiscalEletronica.svc?wsdl";
                            servico = webserviceOsasco_p;
                            cabecMsg = null;
                            break;
                        case "SPOURINHOS":
                            // Ourinhos in production overrides Url on its WSSaidaService, while
                            // the test case relies on the test class's built-in address.
                            WSProducaoNFSe.SP_P_OurinhosSaida.WSSaidaService webserviceOurinhos_p = new Framework.WSProducaoNFSe.SP_P_OurinhosSaida.WSSaidaService();
                            webserviceOurinhos_p.Url = "http://200.152.64.29:8080/tbw/services/WSSaida?wsdl";
                            servico = webserviceOurinhos_p;
                            cabecMsg = null;
                            break;
                        case "SPPRESIDENTE PRUDENTE":
                            WSProducaoNFSe.SP_P_PresidentePrudente.NfseService webservicePresPrudenteServ_p = new Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            servico = webservicePresPrudenteServ_p;
                            cabecMsg = null;
                            break;
                        case "SPRIBEIRAO PRETO":
                            servico = new Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPRIO CLARO":
                            servico = new Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO BERNARDO DO CAMPO":
                            servico = new Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO CARLOS":
                            servico = new Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO JOSE DO RIO PRETO":
                            servico = new Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO JOSE DOS CAMPOS":
                            servico = new Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO SEBASTIAO":
                            servico = new Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO PEDRO":
                            // Setting servico to null here overrides anything the caller passed
                            // in. This guarantees the check after the switch throws for São Pedro
                            // in production, while cabecMsg is still cleared first.
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "SPTAUBATE":
                            WSProducaoNFSe.MG_P_Varginha.ws_nfe webserviceTaubate_p = new Framework.WSProducaoNFSe.MG_P_Varginha.ws_nfe();
                            // Taubaté reuses the Varginha ws_nfe class with its own production
                            // path. Both of Taubaté's cases set a Url, while Varginha's production
                            // case does not.
                            webserviceTaubate_p.Url = "https://nfe.etransparencia.com.br/sp.taubate/webservice/aws_nfe.aspx?wsdl";
                            servico = webserviceTaubate_p;
                            cabecMsg = null;
                            break;
                        case "SPVALENTIM GENTIL":
                            servico = new Framework.WSProducaoNFSe.SP_P_ValentimGentil.WebservicePrefeitura();
                            cabecMsg = null;
                            break;
                        case "SPVOTUPORANGA":
                            servico = new Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                    }
                    // Ends the production branch. After both switches, the method has either
                    // assigned servico in a matched case or left it as it came in.
                    break;
            }

            // The check runs on the final value of servico, whichever branch ran. It catches an
            // unmatched location or environment only when the caller passed null. A non-null
            // incoming servico survives an unmatched key and is returned unchanged, with cabecMsg
            // also untouched.
            if (servico == null)
            {
                // The exception is the base Exception type with a Portuguese message. Callers can
                // only tell this case apart from other failures by the message text, not by the
                // type.
                throw new Exception("Webservice não informado.");
            }
        }
    }
}
