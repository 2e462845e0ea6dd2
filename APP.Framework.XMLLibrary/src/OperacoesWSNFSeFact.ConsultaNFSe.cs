/*
 * Picks and creates the web-service client object used to query issued service invoices (NFSe),
 * based on the company's environment and on its state and city. The environment chooses one of two
 * nested switches, and the state-plus-city key chooses the proxy class within it. Some cases use
 * the proxy's built-in endpoint; others replace its Url. Each case that matches sets cabecMsg to
 * null. A Varitus flag of "SIM" then replaces the city's choice, and the method throws if servico
 * is still null at the end.
 */
using System;
using APP.Framework.WSHomologacaoNFSe.CE_H_Fortaleza;
using APP.Framework.WSHomologacaoNFSe.ES_H_DomingosMartins;
using APP.Framework.WSHomologacaoNFSe.ES_H_Vitoria;
using APP.Framework.WSHomologacaoNFSe.GO_H_Jatai;
using APP.Framework.WSHomologacaoNFSe.MA_H_SaoLuis;
using APP.Framework.WSHomologacaoNFSe.XX_H_VaritusCons;
using APP.Framework.WSHomologacaoNFSe.MG_H_BeloHorizonte;
using APP.Framework.WSHomologacaoNFSe.MG_H_Contagem;
using APP.Framework.WSHomologacaoNFSe.MG_H_ConselheiroLafaiete;
using APP.Framework.WSHomologacaoNFSe.MG_H_Extrema;
using APP.Framework.WSHomologacaoNFSe.MG_H_Guanhaes;
using APP.Framework.WSHomologacaoNFSe.MG_H_Ituiutaba;
using APP.Framework.WSHomologacaoNFSe.MG_H_Uberaba;
using APP.Framework.WSHomologacaoNFSe.MG_H_MontesClaros;
using APP.Framework.WSHomologacaoNFSe.MG_H_Paracatu;
using APP.Framework.WSHomologacaoNFSe.MG_H_Passos;
using APP.Framework.WSHomologacaoNFSe.MG_H_PatosDeMinas;
using APP.Framework.WSHomologacaoNFSe.MT_H_PrimaveraDoLesteConsNfse;
using APP.Framework.WSHomologacaoNFSe.PR_H_Apucarana;
using APP.Framework.WSHomologacaoNFSe.PR_H_Cascavel;
using APP.Framework.WSHomologacaoNFSe.PR_H_FozIguacu;
using APP.Framework.WSHomologacaoNFSe.PR_H_SaoJoseDosPinhais;
using APP.Framework.WSHomologacaoNFSe.RJ_H_Niteroi;
using APP.Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro;
using APP.Framework.WSHomologacaoNFSe.SP_H_Andradina;
using APP.Framework.WSHomologacaoNFSe.SP_H_AndradinaCons;
using APP.Framework.WSHomologacaoNFSe.SP_H_Aracatuba;
using APP.Framework.WSHomologacaoNFSe.SP_H_Assis;
using APP.Framework.WSHomologacaoNFSe.SP_H_Campinas;
using APP.Framework.WSHomologacaoNFSe.SP_H_Guararapes;
using APP.Framework.WSHomologacaoNFSe.SP_H_ItanhaemCons;
using APP.Framework.WSHomologacaoNFSe.SP_H_MataoSaida;
using APP.Framework.WSHomologacaoNFSe.SP_H_Mirassol;
using APP.Framework.WSHomologacaoNFSe.SP_H_OurinhosSaida;
using APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto;
using APP.Framework.WSHomologacaoNFSe.SP_H_SaoPedro;
using APP.Framework.WSHomologacaoNFSe.SP_H_ValentimGentil1;

using APP.Framework.WSProducaoNFSe.CE_P_Fortaleza;
using APP.Framework.WSProducaoNFSe.ES_P_DomingosMartins01;
using APP.Framework.WSProducaoNFSe.ES_P_VendaNovaImigrante;
using APP.Framework.WSProducaoNFSe.GO_P_Jatai;
using APP.Framework.WSProducaoNFSe.GO_P_SaoSimao;
using APP.Framework.WSProducaoNFSe.XX_P_VaritusCons;
using APP.Framework.WSProducaoNFSe.MG_P_Alfenas;
using APP.Framework.WSProducaoNFSe.MG_P_BeloHorizonte;
using APP.Framework.WSProducaoNFSe.MG_P_Contagem;
using APP.Framework.WSProducaoNFSe.MG_P_Extrema;
using APP.Framework.WSProducaoNFSe.MG_P_Ganhaes;
using APP.Framework.WSProducaoNFSe.MG_P_Ituiutaba;
using APP.Framework.WSProducaoNFSe.MG_P_Uberaba;
using APP.Framework.WSProducaoNFSe.MG_P_MontesClaros;
using APP.Framework.WSProducaoNFSe.MG_P_Paracatu;
using APP.Framework.WSProducaoNFSe.MG_P_Passos;
using APP.Framework.WSProducaoNFSe.MG_P_PatosDeMinas;
using APP.Framework.WSProducaoNFSe.MG_P_Varginha;
using APP.Framework.WSProducaoNFSe.MT_P_Cuiaba;
using APP.Framework.WSProducaoNFSe.MT_P_PrimaveraDoLesteConsNfse;
using APP.Framework.WSProducaoNFSe.MS_P_Aquidauana;
using APP.Framework.WSProducaoNFSe.MS_P_TresLagoas;
using APP.Framework.WSProducaoNFSe.PE_P_Recife;
using APP.Framework.WSProducaoNFSe.PR_P_Apucarana;
using APP.Framework.WSProducaoNFSe.PR_P_Cascavel;
using APP.Framework.WSProducaoNFSe.PR_P_FozIguacu;
using APP.Framework.WSProducaoNFSe.PR_P_Londrina103;
using APP.Framework.WSProducaoNFSe.PR_P_SaoJoseDosPinhais;
using APP.Framework.WSProducaoNFSe.RJ_P_Niteroi;
using APP.Framework.WSProducaoNFSe.RJ_P_AngradosReis;
using APP.Framework.WSProducaoNFSe.SP_P_AndradinaCons;
using APP.Framework.WSProducaoNFSe.SP_P_Aracatuba;
using APP.Framework.WSProducaoNFSe.SP_P_Assis;
using APP.Framework.WSProducaoNFSe.SP_P_Barretos;
using APP.Framework.WSProducaoNFSe.SP_P_BiriguiSaida;
using APP.Framework.WSProducaoNFSe.SP_P_Bauru;
using APP.Framework.WSProducaoNFSe.SP_P_Campinas;
using APP.Framework.WSProducaoNFSe.SP_P_Guararapes;
using APP.Framework.WSProducaoNFSe.SP_P_ItanhaemCons;
using APP.Framework.WSProducaoNFSe.SP_P_Osasco;
using APP.Framework.WSProducaoNFSe.SP_P_MataoSaida;
using APP.Framework.WSProducaoNFSe.SP_P_Mirassol;
using APP.Framework.WSProducaoNFSe.SP_P_OurinhosSaida;
using APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente;
using APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto;
using APP.Framework.WSProducaoNFSe.SP_P_SaoPedroCons;
using APP.Framework.WSProducaoNFSe.SP_P_ValentimGentil;

using APP.Database.XMLDatabase;

namespace APP.Framework.XMLLibrary
{
    public partial class OperacoesWSNFSeFact
    {
        /// <summary>
        ///  Este método seleciona o webservice de consulta de NFSe conforme o ambiente e a cidade da empresa
        /// </summary>
        /// <param name="servico">retorna o objeto do webservice</param>
        /// <param name="cabecMsg">retorna a string de cabeçalho para o webservice (null nas cidades atendidas)</param>
        public void ConsultaNFSe(ref object servico, ref object cabecMsg)
        {
            // The state and city are joined with no separator and upper-cased to form the key the
            // inner switches match. For example, Estado "SP" and Cidade "Sao Carlos" give "SPSAO
            // CARLOS". The case labels keep the space between words but hold no accented letters,
            // so a city stored as "São Carlos" gives "SPSÃO CARLOS" and matches no case. A null
            // Estado or Cidade is joined as an empty string, so nothing throws here, but the key
            // then lacks that part.
            string NomeCidade = (ConfiguracaoEmpresa.Estado + ConfiguracaoEmpresa.Cidade).ToUpper();
            // The flag is read once and later compared to "SIM" with an exact, case-sensitive
            // match. Any other value, including null or "sim", leaves the city's choice in place.
            string Varitus = ConfiguracaoEmpresa.Varitus;

            // ToUpper uses the current culture, and the result is compared with labels that
            // contain accented letters. So "homologação" becomes "HOMOLOGAÇÃO" and matches, while
            // "HOMOLOGACAO" without the cedilla and tilde matches neither label. When neither
            // label matches, servico keeps the value the caller passed in. A null Ambiente throws
            // a NullReferenceException at this call.
            switch (ConfiguracaoEmpresa.Ambiente.ToUpper())
            {
                // Test branch. Most cases use classes from the homologation namespace. Several use
                // production-namespace classes, either with Url pointed at a test address or with
                // the class's own default endpoint.
                case "HOMOLOGAÇÃO":

                    // If the key matches no case, servico and cabecMsg are left as passed in. A
                    // local declared in one case section is in scope for this whole switch block,
                    // so each typed local in this block needs a distinct name. The production
                    // switch below is a separate block and reuses several of the same names.
                    switch (NomeCidade)
                    {
                        // Every call builds a new proxy instance, and nothing is cached between
                        // calls.
                        case "CEFORTALEZA":
                            servico = new APP.Framework.WSHomologacaoNFSe.CE_H_Fortaleza.ServiceGinfesImplServiceService();
                            cabecMsg = null; break;
                        case "ESDOMINGOS MARTINS":
                            servico = new APP.Framework.WSHomologacaoNFSe.ES_H_DomingosMartins.RpsServiceService();
                            cabecMsg = null; break;
                        case "ESVITORIA":
                            servico = new APP.Framework.WSHomologacaoNFSe.ES_H_Vitoria.NotaFiscalService();
                            cabecMsg = null; break;
                        case "GOJATAI":
                            servico = new APP.Framework.WSHomologacaoNFSe.GO_H_Jatai.nfseWS();
                            cabecMsg = null; break;

                        // São Simão in test reuses the Ituiutaba test proxy class and overrides
                        // its Url, so one generated class serves two municipalities. The address
                        // set here is the same one the Ituiutaba case sets below.
                        case "GOSAO SIMAO":
                            servico = new APP.Framework.WSHomologacaoNFSe.MG_H_Ituiutaba.eSiat();
                            ((APP.Framework.WSHomologacaoNFSe.MG_H_Ituiutaba.eSiat)servico).Url = "http://201.48.3.165:8080/wsgoverna/esiat.asmx";
                            cabecMsg = null; break;

                        // Mineiros gets the São José do Rio Preto test proxy class with its
                        // default endpoint. Many other cities below do the same, so adding another
                        // city served by this class needs only a new case label.
                        case "GOMINEIROS":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;

                        // São Luís in test uses the class's default endpoint. The production case
                        // sets an explicit Url instead.
                        case "MASAO LUIS":
                            servico = new APP.Framework.WSHomologacaoNFSe.MA_H_SaoLuis.LoteRpsService();
                            cabecMsg = null; break;
                        // This test case creates a production-namespace class and leaves its Url
                        // alone, so calls go to whatever endpoint that class was generated with.
                        // The production case below builds the same class the same way.
                        case "MSAQUIDAUANA":
                            servico = new APP.Framework.WSProducaoNFSe.MS_P_Aquidauana.IWSPortalIntegservice();
                            cabecMsg = null; break;

                        // This is the same production-namespace class the production case uses.
                        // Replacing Url with the test address is the only thing that makes this
                        // case differ from the production one.
                        case "MSTRES LAGOAS":
                            servico = new APP.Framework.WSProducaoNFSe.MS_P_TresLagoas.NfseWSService();
                            ((APP.Framework.WSProducaoNFSe.MS_P_TresLagoas.NfseWSService)servico).Url = "http://nfse.treslagoas.ms.gov.br:11580/pmtlsnfseletronica_homolog/ServicoWeb?wsdl";
                            cabecMsg = null; break;

                        // Cuiabá in test uses the Cascavel test proxy class with its default
                        // endpoint. In production, Cuiabá has its own MT_P_Cuiaba class.
                        case "MTCUIABA":
                            servico = new APP.Framework.WSHomologacaoNFSe.PR_H_Cascavel.Servicos();
                            cabecMsg = null; break;

                        // A typed local lets Url be set without a cast before the object is stored
                        // in the object-typed servico. The production case follows the same steps
                        // with its own class and address.
                        case "MTPRIMAVERA DO LESTE":
                            APP.Framework.WSHomologacaoNFSe.MT_H_PrimaveraDoLesteConsNfse.ConsultarNfse
                                objConsultarNfse = new APP.Framework.WSHomologacaoNFSe.MT_H_PrimaveraDoLesteConsNfse.ConsultarNfse();
                            objConsultarNfse.Url = "http://homologa.e-nfs.com.br/primavera/servlet/aconsultarnfse?wsdl"; ;
                            servico = objConsultarNfse;
                            cabecMsg = null; break;

                        // Alfenas uses the production-namespace class in both environments. Only
                        // the Url string separates the test endpoint from the production one.
                        case "MGALFENAS":
                            APP.Framework.WSProducaoNFSe.MG_P_Alfenas.NfseWSService objMG_P_Alfenas = new APP.Framework.WSProducaoNFSe.MG_P_Alfenas.NfseWSService();
                            objMG_P_Alfenas.Url = "http://e-gov.betha.com.br/e-nota-contribuinte-test-ws/nfseWS?wsdl";
                            servico = objMG_P_Alfenas;
                            cabecMsg = null; break;

                        // Araxá gets the same São José do Rio Preto test class as Mineiros.
                        case "MGARAXA":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;

                        // Araguari in test reuses the Presidente Prudente production class with a
                        // replaced Url. Patrocínio and Araras below follow the same pattern, each
                        // with its own address.
                        case "MGARAGUARI":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            ((APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService)servico).Url = "http://187.45.245.217/ws_nfse/nfseservice.svc ";
                            cabecMsg = null; break;

                        // The generated Belo Horizonte proxy is created only so its default Url
                        // can be read. That Url is handed to NfseWSServiceCustomizadaBH, and the
                        // customized object is what the caller receives, not the generated proxy.
                        // The production case does the same with the production class.
                        case "MGBELO HORIZONTE":
                            APP.Framework.WSHomologacaoNFSe.MG_H_BeloHorizonte.NfseWSService nfseService = new APP.Framework.WSHomologacaoNFSe.MG_H_BeloHorizonte.NfseWSService();
                            servico = new NfseWSServiceCustomizadaBH(nfseService.Url);
                            cabecMsg = null; break;

                        // Contagem in test uses the basic_INFSEConsultas class, as Mirassol and
                        // Assis do from their own namespaces.
                        case "MGCONTAGEM":
                            servico = new APP.Framework.WSHomologacaoNFSe.MG_H_Contagem.basic_INFSEConsultas();
                            cabecMsg = null; break;

                        // Conselheiro Lafaiete appears only in this test switch. In production,
                        // the key matches nothing unless Varitus is "SIM".
                        case "MGCONSELHEIRO LAFAIETE":
                            servico = new APP.Framework.WSHomologacaoNFSe.MG_H_ConselheiroLafaiete.loterpswsdl();
                            cabecMsg = null; break;

                        case "MGEXTREMA":
                            servico = new APP.Framework.WSHomologacaoNFSe.MG_H_Extrema.NfseServices();
                            cabecMsg = null; break;

                        // Guanhães in test uses the class's default endpoint. The production case
                        // uses a class from the MG_P_Ganhaes namespace.
                        case "MGGUANHAES":
                            servico = new APP.Framework.WSHomologacaoNFSe.MG_H_Guanhaes.RpsServiceService();
                            cabecMsg = null; break;

                        // Ituiutaba in test sets the same address as the São Simão test case
                        // above, and also the same address as the Ituiutaba production case.
                        case "MGITUIUTABA":
                            servico = new APP.Framework.WSHomologacaoNFSe.MG_H_Ituiutaba.eSiat();
                            ((APP.Framework.WSHomologacaoNFSe.MG_H_Ituiutaba.eSiat)servico).Url = "http://201.48.3.165:8080/wsgoverna/esiat.asmx";
                            cabecMsg = null; break;

                        // The typed local is stored without further setup, so this has the same
                        // effect as assigning the new instance directly.
                        case "MGMONTES CLAROS":
                            APP.Framework.WSHomologacaoNFSe.MG_H_MontesClaros.NfseWebService objNfseWebService = new APP.Framework.WSHomologacaoNFSe.MG_H_MontesClaros.NfseWebService();
                            servico = objNfseWebService;
                            cabecMsg = null; break;

                        case "MGPARACATU":
                            servico = new APP.Framework.WSHomologacaoNFSe.MG_H_Paracatu.NfseServiceImplPctuService();
                            cabecMsg = null; break;

                        case "MGPASSOS":
                            servico = new APP.Framework.WSHomologacaoNFSe.MG_H_Passos.NfseServices();
                            cabecMsg = null; break;

                        // Patos de Minas in test uses the eISSWService class. In production, it
                        // uses the Ituiutaba eSiat class with an explicit Url, so the two
                        // environments hand back different proxy types.
                        case "MGPATOS DE MINAS":
                            servico = new APP.Framework.WSHomologacaoNFSe.MG_H_PatosDeMinas.eISSWService();
                            cabecMsg = null; break;

                        // This sets the same address as the Araguari test case above, using the
                        // same production-namespace class.
                        case "MGPATROCINIO":
                            APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService objPatrocinioHomologacao = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            objPatrocinioHomologacao.Url = "http://187.45.245.217/ws_nfse/nfseservice.svc";
                            servico = objPatrocinioHomologacao;
                            cabecMsg = null; break;

                        // Pouso Alegre joins the group served by the São José do Rio Preto test
                        // class.
                        case "MGPOUSO ALEGRE":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;

                        case "MGUBERABA":
                            servico = new APP.Framework.WSHomologacaoNFSe.MG_H_Uberaba.NfseServices();
                            cabecMsg = null; break;

                        // Varginha in test uses its production-namespace class with Url switched
                        // to a test address. The production case keeps the class's default
                        // endpoint, and Taubaté below reuses this class with its own address.
                        case "MGVARGINHA":
                            APP.Framework.WSProducaoNFSe.MG_P_Varginha.ws_nfe objWSVarginha = new APP.Framework.WSProducaoNFSe.MG_P_Varginha.ws_nfe();
                            objWSVarginha.Url = "https://nfehomologacao.etransparencia.com.br/mg.varginha/webservice/aws_nfe.aspx?wsdl";
                            servico = objWSVarginha;
                            cabecMsg = null; break;

                        // Apucarana in test uses the class's default endpoint, as does its
                        // production counterpart.
                        case "PRAPUCARANA":
                            servico = new APP.Framework.WSHomologacaoNFSe.PR_H_Apucarana.Nfse();
                            cabecMsg = null; break;

                        case "PRCASCAVEL":
                            servico = new APP.Framework.WSHomologacaoNFSe.PR_H_Cascavel.Servicos();
                            cabecMsg = null; break;

                        case "PRFOZ DO IGUACU":
                            servico = new APP.Framework.WSHomologacaoNFSe.PR_H_FozIguacu.NFSEWS();
                            cabecMsg = null; break;

                        // Londrina uses the production-namespace class in both environments. The
                        // Url assignment is what selects the test endpoint here.
                        case "PRLONDRINA":
                            APP.Framework.WSProducaoNFSe.PR_P_Londrina103.ModuloEmissorNFSe objLondrina103 = new APP.Framework.WSProducaoNFSe.PR_P_Londrina103.ModuloEmissorNFSe();
                            objLondrina103.Url = "http://testeiss.londrina.pr.gov.br/ws/v1_03/sigiss_ws.php?wsdl";
                            servico = objLondrina103;
                            cabecMsg = null; break;
                        // São José dos Pinhais uses the class's default endpoint in both
                        // environments.
                        case "PRSAO JOSE DOS PINHAIS":
                            servico = new APP.Framework.WSHomologacaoNFSe.PR_H_SaoJoseDosPinhais.nfse();
                            cabecMsg = null; break;

                        case "RJNITEROI":
                            servico = new APP.Framework.WSHomologacaoNFSe.RJ_H_Niteroi.NfseServices();
                            cabecMsg = null; break;

                        // Angra dos Reis builds the same production class with its default
                        // endpoint in both environments, so test and production calls reach the
                        // same place.
                        case "RJANGRA DOS REIS":
                            servico = new APP.Framework.WSProducaoNFSe.RJ_P_AngradosReis.Nfse();
                            cabecMsg = null; break;

                        // Águas de São Pedro in test uses the class's default endpoint. The
                        // production case reuses this same test-namespace class and overrides its
                        // Url.
                        case "SPAGUAS DE SAO PEDRO":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro.IssWebWS();
                            cabecMsg = null; break;

                        // Andradina uses a query-by-RPS class: hConsultarNfsePorRps here, and
                        // ConsultarNfsePorRps in production.
                        case "SPANDRADINA":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_AndradinaCons.hConsultarNfsePorRps();
                            cabecMsg = null; break;

                        case "SPARACATUBA":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_Aracatuba.Nfse();
                            cabecMsg = null; break;

                        // Araras follows the Araguari pattern, using the Presidente Prudente
                        // production class with a test Url.
                        case "SPARARAS":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            ((APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService)servico).Url = "http://200.144.16.82:8080/ws_homologacao/nfseservice.svc";
                            cabecMsg = null; break;

                        // From here on, every case that creates the São José do Rio Preto test
                        // class with no further setup belongs to the shared group described at
                        // Mineiros.
                        case "SPARARAQUARA":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;

                        // The customized Bauru class is built with an empty string. The address it
                        // ends up with is the one assigned on the next line, and production
                        // follows the same two steps with its own address.
                        case "SPBAURU":
                            servico = new NfseWSServiceCustomizadaBAURU("");
                            ((NfseWSServiceCustomizadaBAURU)servico).Url = "https://testebauru.sigiss.com.br/testebauru/ws/sigiss_ws.php";
                            cabecMsg = null; break;

                        case "SPCAMPINAS":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_Campinas.LoteRpsService();
                            cabecMsg = null; break;

                        // Guararapes in test overrides the Url of its test-namespace class. The
                        // production case uses a different namespace's class with a different
                        // address.
                        case "SPGUARARAPES":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_Guararapes.IssWebWS();
                            ((APP.Framework.WSHomologacaoNFSe.SP_H_Guararapes.IssWebWS)servico).Url = "http://fi1.fiorilli.com.br:5663/IssWeb-ejb/IssWebWS/IssWebWS?wsdl";
                            cabecMsg = null; break;

                        case "SPGUARULHOS":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;

                        case "SPHORTOLANDIA":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;

                        // The name is partially qualified (WSHomologacaoNFSe...) and resolves
                        // through the enclosing APP.Framework namespace, so it refers to the same
                        // type as the fully qualified form.
                        case "SPITANHAEM":
                            WSHomologacaoNFSe.SP_H_ItanhaemCons.hConsultarNfsePorRps objWSSaida_SP_H_Itanhaem = new WSHomologacaoNFSe.SP_H_ItanhaemCons.hConsultarNfsePorRps();
                            servico = objWSSaida_SP_H_Itanhaem;
                            cabecMsg = null; break;

                        case "SPOLIMPIA":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;

                        // Matão uses its class's default endpoint in both environments.
                        case "SPMATAO":
                            APP.Framework.WSHomologacaoNFSe.SP_H_MataoSaida.WSSaidaService objWSSaidaMataoSPHomologacao = new APP.Framework.WSHomologacaoNFSe.SP_H_MataoSaida.WSSaidaService();
                            servico = objWSSaidaMataoSPHomologacao;
                            cabecMsg = null; break;

                        case "SPMIRASSOL":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_Mirassol.basic_INFSEConsultas();
                            cabecMsg = null; break;

                        // The test case uses the production-namespace class and sets the same
                        // address string as the production case. Test and production queries for
                        // Osasco therefore reach the same endpoint.
                        case "SPOSASCO":
                            APP.Framework.WSProducaoNFSe.SP_P_Osasco.NotaFiscalEletronicaServico objWSOsascoPodecao = new APP.Framework.WSProducaoNFSe.SP_P_Osasco.NotaFiscalEletronicaServico();
                            objWSOsascoPodecao.Url = "https://nfe.osasco.sp.gov.br/EISSNFEWebServices/NotaFiscalEletronica.svc?wsdl";
                            servico = objWSOsascoPodecao;
                            cabecMsg = null; break;

                        // Ourinhos in test keeps the class's default endpoint. The production case
                        // sets an explicit Url.
                        case "SPOURINHOS":
                            WSHomologacaoNFSe.SP_H_OurinhosSaida.WSSaidaService objWSSaida_SP_H_Ourinhos = new WSHomologacaoNFSe.SP_H_OurinhosSaida.WSSaidaService();
                            servico = objWSSaida_SP_H_Ourinhos;
                            cabecMsg = null; break;

                        // This builds the same production class with its default endpoint as the
                        // production case does. Presidente Prudente gets an identical object in
                        // both environments.
                        case "SPPRESIDENTE PRUDENTE":
                            APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService service = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            servico = service;
                            cabecMsg = null; break;

                        // Ribeirão Preto joins the shared São José do Rio Preto test class group.
                        case "SPRIBEIRAO PRETO":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;

                        case "SPRIO CLARO":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;

                        // São Bernardo do Campo joins the shared São José do Rio Preto test class
                        // group.
                        case "SPSAO BERNARDO DO CAMPO":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;

                        case "SPSAO CARLOS":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;

                        // This is the city whose namespace names the shared class, and it uses it
                        // the same way as the other members of the group.
                        case "SPSAO JOSE DO RIO PRETO":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;

                        case "SPSAO JOSE DOS CAMPOS":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;

                        // São Pedro in test uses a class from SP_H_SaoPedro. Production uses a
                        // class from SP_P_SaoPedroCons.
                        case "SPSAO PEDRO":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoPedro.webservice();
                            cabecMsg = null; break;

                        case "SPSAO SEBASTIAO":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;

                        // Taubaté reuses the Varginha production-namespace class with its own test
                        // address. Production does the same with a production address.
                        case "SPTAUBATE":
                            APP.Framework.WSProducaoNFSe.MG_P_Varginha.ws_nfe objWSTAUBATE = new APP.Framework.WSProducaoNFSe.MG_P_Varginha.ws_nfe();
                            objWSTAUBATE.Url = "https://nfehomologacao.etransparencia.com.br/sp.taubate/webservice/aws_nfe.aspx?wsdl";
                            servico = objWSTAUBATE;
                            cabecMsg = null; break;

                        // Valentim Gentil in test uses a class from the SP_H_ValentimGentil1
                        // namespace, with its default endpoint.
                        case "SPVALENTIM GENTIL":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_ValentimGentil1.WebservicePrefeitura();
                            cabecMsg = null; break;

                        // Assis in test gets a basic_INFSEConsultas instance, while production
                        // gets an IssWebWS instance. Code that calls the returned object has to
                        // handle whichever type arrives.
                        case "SPASSIS":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_Assis.basic_INFSEConsultas();
                            cabecMsg = null; break;

                        // Votuporanga joins the shared São José do Rio Preto test class group.
                        case "SPVOTUPORANGA":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;

                        // This key is reached when Estado and Cidade join to "XXVARITUS". It
                        // yields the same class that the Varitus flag below forces for any city.
                        case "XXVARITUS":
                            servico = new APP.Framework.WSHomologacaoNFSe.XX_H_VaritusCons.varitus();
                            cabecMsg = null; break;

                    }



                    // This runs after the city switch and replaces whatever it chose, discarding
                    // any proxy already created there. With Varitus "SIM", a company whose city
                    // has no case still gets a proxy and so avoids the exception at the end.
                    if (Varitus == "SIM")
                    {
                        servico = new APP.Framework.WSHomologacaoNFSe.XX_H_VaritusCons.varitus();
                        cabecMsg = null;
                    }



                    // This ends the homologation section. Without the break, control would fall
                    // into the production label, which C# rejects at compile time.
                    break;
                // Production branch. Most cases use production-namespace classes, but Vitória and
                // Águas de São Pedro reuse test-namespace classes with their Url pointed at a
                // production address.
                case "PRODUÇÃO":

                    // The scoping rule of the test switch applies here too. Typed locals in this
                    // block must have distinct names from one another, though they may repeat
                    // names used in the test block.
                    switch (NomeCidade)
                    {
                        case "CEFORTALEZA":
                            servico = new APP.Framework.WSProducaoNFSe.CE_P_Fortaleza.ServiceGinfesImplServiceService();
                            cabecMsg = null; break;
                        case "ESDOMINGOS MARTINS":
                            servico = new APP.Framework.WSProducaoNFSe.ES_P_DomingosMartins01.RpsServiceService();
                            cabecMsg = null; break;
                        // Venda Nova do Imigrante has a case only in this production switch.
                        case "ESVENDA NOVA IMIGRANTE":
                            servico = new APP.Framework.WSProducaoNFSe.ES_P_VendaNovaImigrante.RpsServiceService();
                            cabecMsg = null; break;
                        // Vitória creates the test-namespace class and overrides its Url. The test
                        // case uses the same class with its default endpoint, so the Url
                        // assignment is the only difference between the two environments.
                        case "ESVITORIA":
                            APP.Framework.WSHomologacaoNFSe.ES_H_Vitoria.NotaFiscalService objNotaFiscalService = new APP.Framework.WSHomologacaoNFSe.ES_H_Vitoria.NotaFiscalService();
                            objNotaFiscalService.Url = @"https://wsnfse.vitoria.es.gov.br/producao/";
                            servico = objNotaFiscalService;
                            cabecMsg = null; break;
                        case "GOJATAI":
                            servico = new APP.Framework.WSProducaoNFSe.GO_P_Jatai.nfseWS();
                            cabecMsg = null; break;
                        // São Simão in production has its own eSiat class from the GO_P_SaoSimao
                        // namespace, with an explicit Url. In test, it borrows the Ituiutaba
                        // class.
                        case "GOSAO SIMAO":
                            APP.Framework.WSProducaoNFSe.GO_P_SaoSimao.eSiat eSiat_SaoSimao = new APP.Framework.WSProducaoNFSe.GO_P_SaoSimao.eSiat();
                            eSiat_SaoSimao.Url = "http://200.146.202.60/wsgoverna/esiat.asmx";
                            servico = eSiat_SaoSimao;
                            cabecMsg = null; break;
                        // Mineiros uses the São José do Rio Preto production class, and many
                        // cities below share it, mirroring the test group.
                        case "GOMINEIROS":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;
                        // São Luís in production sets an explicit Url on its class, unlike the
                        // test case, which keeps the default.
                        case "MASAO LUIS":
                            APP.Framework.WSProducaoNFSe.MA_P_SaoLuis.LoteRpsService objLoteRpsServiceSaoLuis = new APP.Framework.WSProducaoNFSe.MA_P_SaoLuis.LoteRpsService();
                            objLoteRpsServiceSaoLuis.Url = @"https://stm.semfaz.saoluis.ma.gov.br/WsNFe2/LoteRps?wsdl";
                            servico = objLoteRpsServiceSaoLuis;
                            cabecMsg = null; break;
                        // This uses the same class as the Alfenas test case. Only the address
                        // string differs.
                        case "MGALFENAS":
                            APP.Framework.WSProducaoNFSe.MG_P_Alfenas.NfseWSService objMG_P_Alfenas = new APP.Framework.WSProducaoNFSe.MG_P_Alfenas.NfseWSService();
                            objMG_P_Alfenas.Url = "http://e-gov.betha.com.br/e-nota-contribuinte-ws/nfseWS?wsdl";
                            servico = objMG_P_Alfenas;
                            cabecMsg = null; break;
                        case "MGARAXA":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;
                        // The Araguari production address differs from its test address, though
                        // both cases use the same Presidente Prudente class.
                        case "MGARAGUARI":
                            APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService objPresidentePrudente = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            objPresidentePrudente.Url = "http://187.45.245.217/ws_araguari/nfseservice.svc";
                            servico = objPresidentePrudente;
                            cabecMsg = null; break;
                        // As in test, the generated proxy is used only for its default Url, and
                        // NfseWSServiceCustomizadaBH is what gets returned.
                        case "MGBELO HORIZONTE":
                            APP.Framework.WSProducaoNFSe.MG_P_BeloHorizonte.NfseWSService nfseService1 = new APP.Framework.WSProducaoNFSe.MG_P_BeloHorizonte.NfseWSService();
                            servico = new NfseWSServiceCustomizadaBH(nfseService1.Url);
                            cabecMsg = null; break;
                        case "MGCONTAGEM":
                            servico = new APP.Framework.WSProducaoNFSe.MG_P_Contagem.basic_INFSEConsultas();
                            cabecMsg = null; break;
                        case "MGEXTREMA":
                            servico = new APP.Framework.WSProducaoNFSe.MG_P_Extrema.NfseServices();
                            cabecMsg = null; break;
                        case "MGGUANHAES":
                            servico = new APP.Framework.WSProducaoNFSe.MG_P_Ganhaes.RpsServiceService();
                            cabecMsg = null; break;
                        // The Url here is the same string the Ituiutaba test case sets.
                        case "MGITUIUTABA":
                            servico = new APP.Framework.WSProducaoNFSe.MG_P_Ituiutaba.eSiat();
                            ((APP.Framework.WSProducaoNFSe.MG_P_Ituiutaba.eSiat)servico).Url = "http://201.48.3.165:8080/wsgoverna/esiat.asmx";
                            cabecMsg = null; break;
                        case "MGMONTES CLAROS":
                            APP.Framework.WSProducaoNFSe.MG_P_MontesClaros.NfseWebService objNfseWebService = new APP.Framework.WSProducaoNFSe.MG_P_MontesClaros.NfseWebService();
                            servico = objNfseWebService;
                            cabecMsg = null; break;
                        // Paracatu in production replaces the class's Url. The test case keeps its
                        // own class's default endpoint.
                        case "MGPARACATU":
                            APP.Framework.WSProducaoNFSe.MG_P_Paracatu.NfseServiceImplPctuService objParacatu = new APP.Framework.WSProducaoNFSe.MG_P_Paracatu.NfseServiceImplPctuService();
                            objParacatu.Url = "https://ws.govdigital.com.br/ws/pctu?wsdl";
                            servico = objParacatu;
                            cabecMsg = null; break;
                        case "MGPASSOS":
                            servico = new APP.Framework.WSProducaoNFSe.MG_P_Passos.NfseServices();
                            cabecMsg = null; break;
                        // A class from the Ituiutaba production namespace is reused for Patos de
                        // Minas, with its own address. This returns a different type from the
                        // eISSWService used in test.
                        case "MGPATOS DE MINAS":
                            APP.Framework.WSProducaoNFSe.MG_P_Ituiutaba.eSiat objMG_P_Ituiutaba = new APP.Framework.WSProducaoNFSe.MG_P_Ituiutaba.eSiat();
                            objMG_P_Ituiutaba.Url = "http://187.72.229.145:8089/webservice/";
                            servico = objMG_P_Ituiutaba;
                            cabecMsg = null; break;
                        // Patrocínio's production address differs from its test address, and both
                        // cases use the Presidente Prudente class.
                        case "MGPATROCINIO":
                            APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService objPatrocinio = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            objPatrocinio.Url = "http://wspatrocinio.simplissweb.com.br/nfseservice.svc";
                            servico = objPatrocinio;
                            cabecMsg = null; break;
                        case "MGPOUSO ALEGRE":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;
                        case "MGUBERABA":
                            servico = new APP.Framework.WSProducaoNFSe.MG_P_Uberaba.NfseServices();
                            cabecMsg = null; break;
                        // Uberlândia has a case only in production, where it reuses the Campinas
                        // production class with its own Url. In test, the key matches nothing and
                        // the method throws unless Varitus is "SIM".
                        case "MGUBERLANDIA":
                            APP.Framework.WSProducaoNFSe.SP_P_Campinas.LoteRpsService objMG_P_Uberlandia = new APP.Framework.WSProducaoNFSe.SP_P_Campinas.LoteRpsService();
                            objMG_P_Uberlandia.Url = "http://udigital.uberlandia.mg.gov.br/WsNFe2/LoteRps.jws?wsdl";
                            servico = objMG_P_Uberlandia;
                            cabecMsg = null; break;
                        // Varginha in production keeps the class's default endpoint, while its
                        // test case overrides the Url.
                        case "MGVARGINHA":
                            servico = new APP.Framework.WSProducaoNFSe.MG_P_Varginha.ws_nfe();
                            cabecMsg = null; break;

                        // This builds the same class, with the same default endpoint, as the
                        // Aquidauana test case.
                        case "MSAQUIDAUANA":
                            APP.Framework.WSProducaoNFSe.MS_P_Aquidauana.IWSPortalIntegservice objMS_P_Aquidauana = new APP.Framework.WSProducaoNFSe.MS_P_Aquidauana.IWSPortalIntegservice();
                            servico = objMS_P_Aquidauana;
                            cabecMsg = null; break;
                        // The address here drops the port and the test path that the Três Lagoas
                        // test case uses.
                        case "MSTRES LAGOAS":
                            APP.Framework.WSProducaoNFSe.MS_P_TresLagoas.NfseWSService obgMS_P_Treslagoas = new APP.Framework.WSProducaoNFSe.MS_P_TresLagoas.NfseWSService();
                            obgMS_P_Treslagoas.Url = "http://nfse.treslagoas.ms.gov.br/pmtlsnfseletronica/ServicoWeb?wsdl";
                            servico = obgMS_P_Treslagoas;
                            cabecMsg = null; break;
                        case "MTCUIABA":
                            servico = new APP.Framework.WSProducaoNFSe.MT_P_Cuiaba.Servicos();
                            cabecMsg = null; break;
                        // Primavera do Leste mirrors the test case: a typed local, an explicit
                        // production Url, then storage into servico.
                        case "MTPRIMAVERA DO LESTE":
                            APP.Framework.WSProducaoNFSe.MT_P_PrimaveraDoLesteConsNfse.ConsultarNfse
                                objConsultarNfse = new APP.Framework.WSProducaoNFSe.MT_P_PrimaveraDoLesteConsNfse.ConsultarNfse();
                            objConsultarNfse.Url = "https://www.e-nfs.com.br/e-nfs_primavera/servlet/aconsultarnfse?wsdl"; ;
                            servico = objConsultarNfse;
                            cabecMsg = null; break;
                        case "PRAPUCARANA":
                            servico = new APP.Framework.WSProducaoNFSe.PR_P_Apucarana.Nfse();
                            cabecMsg = null; break;
                        case "PRCASCAVEL":
                            servico = new APP.Framework.WSProducaoNFSe.PR_P_Cascavel.Servicos();
                            cabecMsg = null; break;
                        case "PRFOZ DO IGUACU":
                            servico = new APP.Framework.WSProducaoNFSe.PR_P_FozIguacu.NFSEWS();
                            cabecMsg = null; break;
                        // Londrina in production uses the same class as in test, with the
                        // production address.
                        case "PRLONDRINA":
                            APP.Framework.WSProducaoNFSe.PR_P_Londrina103.ModuloEmissorNFSe objLondrina103 = new APP.Framework.WSProducaoNFSe.PR_P_Londrina103.ModuloEmissorNFSe();
                            objLondrina103.Url = "http://iss.londrina.pr.gov.br/ws/v1_03/sigiss_ws.php?wsdl";
                            servico = objLondrina103;
                            cabecMsg = null; break;
                        case "PRSAO JOSE DOS PINHAIS":
                            servico = new APP.Framework.WSProducaoNFSe.PR_P_SaoJoseDosPinhais.nfse();
                            cabecMsg = null; break;
                        // Recife has a case only in production, using the Nfse_v01 class with its
                        // default endpoint.
                        case "PERECIFE":
                            servico = new APP.Framework.WSProducaoNFSe.PE_P_Recife.Nfse_v01();
                            cabecMsg = null; break;

                        case "RJNITEROI":
                            servico = new APP.Framework.WSProducaoNFSe.RJ_P_Niteroi.NfseServices();
                            cabecMsg = null; break;
                        case "RJANGRA DOS REIS":
                            servico = new APP.Framework.WSProducaoNFSe.RJ_P_AngradosReis.Nfse();
                            cabecMsg = null; break;
                        // The test-namespace class is reused here, and the Url assignment is what
                        // directs it to the production address.
                        case "SPAGUAS DE SAO PEDRO":
                            APP.Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro.IssWebWS objWSIssWeb = new APP.Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro.IssWebWS();
                            objWSIssWeb.Url = "http://189.19.16.230:8080/IssWeb-ejb/IssWebWS/IssWebWS?wsdl";
                            servico = objWSIssWeb;
                            cabecMsg = null; break;
                        case "SPANDRADINA":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_AndradinaCons.ConsultarNfsePorRps();
                            cabecMsg = null; break;
                        case "SPARACATUBA":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_Aracatuba.Nfse();
                            cabecMsg = null; break;
                        // Araras in production uses the Presidente Prudente class with its own
                        // production address.
                        case "SPARARAS":
                            APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService objAraras = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            objAraras.Url = "http://200.144.16.82:8080/ws_araras/nfseservice.svc";
                            servico = objAraras;
                            cabecMsg = null; break;
                        case "SPARARAQUARA":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;
                        // Assis in production uses the IssWebWS class with an explicit Url. The
                        // test case returns a basic_INFSEConsultas instead.
                        case "SPASSIS":
                            APP.Framework.WSProducaoNFSe.SP_P_Assis.IssWebWS objWSSaida_SP_P_Assis = new APP.Framework.WSProducaoNFSe.SP_P_Assis.IssWebWS();
                            objWSSaida_SP_P_Assis.Url = "http://pmassis.dyndns-server.com/IssWeb-ejb/IssWebWS/IssWebWS?wsdl";
                            servico = objWSSaida_SP_P_Assis;
                            cabecMsg = null; break;
                        // Barretos has a case only in production, using the class's default
                        // endpoint.
                        case "SPBARRETOS":
                            APP.Framework.WSProducaoNFSe.SP_P_Barretos.WebServiceSigISS objWSSaida_SP_P_Barretos = new APP.Framework.WSProducaoNFSe.SP_P_Barretos.WebServiceSigISS();
                            servico = objWSSaida_SP_P_Barretos;
                            cabecMsg = null; break;
                        // The same customized Bauru class is used as in test. Only the Url
                        // assigned on the next line differs.
                        case "SPBAURU":
                            servico = new NfseWSServiceCustomizadaBAURU("");
                            ((NfseWSServiceCustomizadaBAURU)servico).Url = "https://bauru.sigiss.com.br/bauru/ws/sigiss_ws.php";
                            cabecMsg = null; break;
                        // Birigui has a case only in production, using the class's default
                        // endpoint.
                        case "SPBIRIGUI":
                            APP.Framework.WSProducaoNFSe.SP_P_BiriguiSaida.WSSaidaService objBiriguiSaidaPodecao = new APP.Framework.WSProducaoNFSe.SP_P_BiriguiSaida.WSSaidaService();
                            servico = objBiriguiSaidaPodecao;
                            cabecMsg = null; break;
                        case "SPCAMPINAS":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_Campinas.LoteRpsService();
                            cabecMsg = null; break;
                        // Guararapes in production overrides the Url of a class from the
                        // SP_P_Guararapes namespace.
                        case "SPGUARARAPES":
                            APP.Framework.WSProducaoNFSe.SP_P_Guararapes.IssWebWS objWSIssWebGuararapes = new APP.Framework.WSProducaoNFSe.SP_P_Guararapes.IssWebWS();
                            objWSIssWebGuararapes.Url = "http://177.154.46.80:5657/IssWeb-ejb/IssWebWS/IssWebWS?wsdl";
                            servico = objWSIssWebGuararapes;
                            cabecMsg = null; break;
                        case "SPGUARULHOS":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;
                        case "SPHORTOLANDIA":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;
                        // Like the test case, the name here is partially qualified and resolves
                        // through the enclosing namespace.
                        case "SPITANHAEM":
                            WSProducaoNFSe.SP_P_ItanhaemCons.ConsultarNfsePorRps objWSSaida_SP_P_Itanhaem = new WSProducaoNFSe.SP_P_ItanhaemCons.ConsultarNfsePorRps();
                            servico = objWSSaida_SP_P_Itanhaem;
                            cabecMsg = null; break;
                        case "SPOLIMPIA":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;
                        case "SPMATAO":
                            APP.Framework.WSProducaoNFSe.SP_P_MataoSaida.WSSaidaService objWSSaidaMataoSPProducao = new APP.Framework.WSProducaoNFSe.SP_P_MataoSaida.WSSaidaService();
                            servico = objWSSaidaMataoSPProducao;
                            cabecMsg = null; break;
                        case "SPMIRASSOL":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_Mirassol.basic_INFSEConsultas();
                            cabecMsg = null; break;
                        // The address matches the Osasco test case exactly.
                        case "SPOSASCO":
                            APP.Framework.WSProducaoNFSe.SP_P_Osasco.NotaFiscalEletronicaServico objWSOsascoPodecao = new APP.Framework.WSProducaoNFSe.SP_P_Osasco.NotaFiscalEletronicaServico();
                            objWSOsascoPodecao.Url = "https://nfe.osasco.sp.gov.br/EISSNFEWebServices/NotaFiscalEletronica.svc?wsdl";
                            servico = objWSOsascoPodecao;
                            cabecMsg = null; break;
                        // Ourinhos in production sets an explicit Url, while the test case keeps
                        // its class's default endpoint.
                        case "SPOURINHOS":
                            APP.Framework.WSProducaoNFSe.SP_P_OurinhosSaida.WSSaidaService objWSSaida_SP_P_Ourinhos = new APP.Framework.WSProducaoNFSe.SP_P_OurinhosSaida.WSSaidaService();
                            objWSSaida_SP_P_Ourinhos.Url = "http://200.152.64.29:8080/tbw/services/WSSaida?wsdl";
                            servico = objWSSaida_SP_P_Ourinhos;
                            cabecMsg = null; break;
                        // Presidente Prudente uses this class's default endpoint in both
                        // environments.
                        case "SPPRESIDENTE PRUDENTE":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            cabecMsg = null; break;
                        case "SPRIBEIRAO PRETO":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;
                        case "SPRIO CLARO":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;
                        case "SPSAO BERNARDO DO CAMPO":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;
                        case "SPSAO CARLOS":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;
                        case "SPSAO JOSE DO RIO PRETO":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;
                        case "SPSAO JOSE DOS CAMPOS":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;
                        case "SPSAO PEDRO":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoPedroCons.webservice();
                            cabecMsg = null; break;
                        case "SPSAO SEBASTIAO":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;
                        // Taubaté reuses the Varginha production class, pointed at the Taubaté
                        // production address.
                        case "SPTAUBATE":
                            APP.Framework.WSProducaoNFSe.MG_P_Varginha.ws_nfe objWSTAUBATE = new APP.Framework.WSProducaoNFSe.MG_P_Varginha.ws_nfe();
                            objWSTAUBATE.Url = "https://nfe.etransparencia.com.br/sp.taubate/webservice/aws_nfe.aspx?wsdl";
                            servico = objWSTAUBATE;
                            cabecMsg = null; break;
                        // Valentim Gentil's name is partially qualified, resolving to the
                        // SP_P_ValentimGentil namespace under APP.Framework.
                        case "SPVALENTIM GENTIL":
                            servico = new WSProducaoNFSe.SP_P_ValentimGentil.WebservicePrefeitura();
                            cabecMsg = null; break;
                        case "SPVOTUPORANGA":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null; break;
                        // This is the production counterpart of the XXVARITUS test case, and it
                        // builds the same class the Varitus flag below forces.
                        case "XXVARITUS":
                            servico = new APP.Framework.WSProducaoNFSe.XX_P_VaritusCons.varitus();
                            cabecMsg = null; break;

                    }



                    // This has the same override effect as in test: with Varitus "SIM", the
                    // production varitus proxy replaces any city choice.
                    if (Varitus == "SIM")
                    {
                        servico = new APP.Framework.WSProducaoNFSe.XX_P_VaritusCons.varitus();
                        cabecMsg = null;
                    }

                    // This ends the production section. There is no default section, so any other
                    // Ambiente value skips both branches.
                    break;
            }


            // Only servico is checked, and cabecMsg may still hold the caller's value if nothing
            // matched. The check fires when the environment or the city matched no case, Varitus
            // was not "SIM", and the caller passed servico in as null. For example, environment
            // "Produção" with key "MGCONSELHEIRO LAFAIETE" throws. Because servico is passed by
            // ref, a non-null value passed in would pass this check even when nothing matched.
            if (servico == null)
                throw new Exception("Webservice não informado.");
        }
    }
}
