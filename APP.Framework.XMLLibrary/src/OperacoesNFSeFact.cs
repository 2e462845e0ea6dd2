/*
 * Picks the NFS-e operations implementation for the company configured in
 * Database.XMLDatabase.ConfiguracaoEmpresa. Both factory methods build a key from the configured
 * state and city, switch on it to create a new implementation object, and throw when nothing
 * matched. Many keys share one implementation class, so the switch maps many cities onto each
 * class. The first method also lets the Varitus setting replace the city-based choice. The second
 * covers only the additional-operations type and knows a single city.
 */
using System;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Has no fields, and all input is read from the static configuration, so each call reflects
    /// the configuration as it is at that moment.
    /// </summary>
    public class OperacoesNFSeFact
    {
        /// <summary>
        /// A new instance is created on every call, and nothing is cached between callers.
        /// </summary>
        public OperacoesNFSe NFSeOperacaoes()
        {
            OperacoesNFSe ops = null;

            // The key is the state followed by the city, with no separator, upper-cased with the
            // current culture: Estado "mg" and Cidade "Belo Horizonte" give "MGBELO HORIZONTE". A
            // null part adds nothing. Spaces and accents are kept, so "SÃO MATEUS" or a trailing
            // space would not match the unaccented labels below.
            string Cidade = (Database.XMLDatabase.ConfiguracaoEmpresa.Estado + Database.XMLDatabase.ConfiguracaoEmpresa.Cidade).ToUpper();
            // This is read now but applied only after the switch, so it can override the city
            // match.
            string _varitus = Database.XMLDatabase.ConfiguracaoEmpresa.Varitus;

            // Matching is exact and ordinal, and an unlisted key leaves ops null. Many labels
            // reuse another city's class. For example, SPGUARULHOS, SPRIBEIRAO PRETO and
            // CEFORTALEZA all get OperacoesNFSeSaoJosedoRioPreto, so a change to that class
            // affects every one of them.
            switch (Cidade)
            {
                case "CEFORTALEZA":
                    ops = new OperacoesNFSeSaoJosedoRioPreto();
                    break;
                case "ESARACRUZ":
                    ops = new OperacoesNFSeAracruz();
                    break;
                case "ESDOMINGOS MARTINS":
                    ops = new OperacoesNFSeDomingosMartins();
                    break;
                case "ESSAO MATEUS":
                    ops = new OperacoesNFSeDomingosMartins();
                    break;
                case "ESVENDA NOVA IMIGRANTE":
                    ops = new OperacoesNFSeDomingosMartins();
                    break;
                case "ESVITORIA":
                    ops = new OperacoesNFSeVitoria();
                    break;
                case "GOJATAI":
                    ops = new OperacoesNFSeJatai();
                    break;
                case "GOSAO SIMAO":
                    ops = new OperacoesNFSeItuiutaba();
                    break;
                case "GOMINEIROS":
                    ops = new OperacoesNFSeSaoJosedoRioPreto();
                    break;
                case "MASAO LUIS":
                    ops = new OperacoesNFSeSaoLuis();
                    break;
                case "MSAQUIDAUANA":
                    ops = new OperacoesNFSeAquidauana();
                    break;
                case "MSTRES LAGOAS":
                    ops = new OperacoesNFSeTresLagoas();
                    break;
                case "MTCUIABA":
                    ops = new OperacoesNFSeCascavel();
                    break;
                case "MTPRIMAVERA DO LESTE":
                    ops = new OperacoesNFSePrimaveiraDoLeste();
                    break;
                case "MGALFENAS":
                    ops = new OperacoesNFSeAlfenas();
                    break;
                case "MGARAXA":
                    ops = new OperacoesNFSeSaoJosedoRioPreto();
                    break;
                case "MGARAGUARI":
                    ops = new OperacoesNFSePresidentePrudente();
                    break;
                case "MGBELO HORIZONTE":
                    ops = new OperacoesNFSeBeloHorizonte();
                    break;
                case "MGCONTAGEM":
                    ops = new OperacoesNFSeContagem();
                    break;
                case "MGCONSELHEIRO LAFAIETE":
                    ops = new OperacoesNFSeConselheiroLafaiete();
                    break;
                case "MGEXTREMA":
                    ops = new OperacoesNFSeUberaba();
                    break;
                case "MGGUANHAES":
                    ops = new OperacoesNFSeGuanhaes();
                    break;
                case "MGITUIUTABA":
                    ops = new OperacoesNFSeItuiutaba();
                    break;
                case "MGMONTES CLAROS":
                    ops = new OperacoesNFSeMontesClaros();
                    break;
                case "MGPARACATU":
                    ops = new OperacoesNFSeParacatu();
                    break;
                case "MGPASSOS":
                    ops = new OperacoesNFSePassos();
                    break;
                case "MGPATOS DE MINAS":
                    ops = new OperacoesNFSeItuiutaba();
                    break;
                case "MGPATROCINIO":
                    ops = new OperacoesNFSePresidentePrudente();
                    break;
                case "MGPOUSO ALEGRE":
                    ops = new OperacoesNFSeSaoJosedoRioPreto();
                    break;
                case "MGUBERABA":
                    ops = new OperacoesNFSeUberaba();
                    break;
                case "MGUBERLANDIA":
                    ops = new OperacoesNFSeCampinas();
                    break;
                // OperacoesNFSeVarginha is also what NFSeOperacaoesAdicionais returns, so it must
                // be an OperacoesNFSeAdicionais too. SPTAUBATE shares the class here but is not
                // accepted by that second method.
                case "MGVARGINHA":
                    ops = new OperacoesNFSeVarginha();
                    break;
                case "PRCASCAVEL":
                    ops = new OperacoesNFSeCascavel();
                    break;
                // Apucarana in PR gets OperacoesNFSeApucarana01, while SPARACATUBA below gets the
                // separate OperacoesNFSeApucarana class.
                case "PRAPUCARANA":
                    ops = new OperacoesNFSeApucarana01();
                    break;
                case "PRFOZ DO IGUACU":
                    ops = new OperacoesNFSeFozIguacu();
                    break;
                case "PRLONDRINA":
                    ops = new OperacoesNFSeLondrina();
                    break;
                case "PRPARANAGUA":
                    ops = new OperacoesNFSeAracruz();
                    break;
                case "PRSAO JOSE DOS PINHAIS":
                    ops = new OperacoesNFSeSaoJoseDosPinhais();
                    break;
                case "PERECIFE":
                    ops = new OperacoesNFSeRecife();
                    break;
                case "RJANGRA DOS REIS":
                    ops = new OperacoesNFSeAngradosReis();
                    break;
                case "RJNITEROI":
                    ops = new OperacoesNFSePassos();
                    break;
                case "SPAGUAS DE SAO PEDRO":
                    ops = new OperacoesNFSeAguasSaoPedro();
                    break;
                case "SPANDRADINA":
                    ops = new OperacoesNFSeItanhaem();
                    break;
                case "SPARACATUBA":
                    ops = new OperacoesNFSeApucarana();
                    break;
                case "SPARARAS":
                    ops = new OperacoesNFSePresidentePrudente();
                    break;
                case "SPARARAQUARA":
                    ops = new OperacoesNFSeSaoJosedoRioPreto();
                    break;
                case "SPASSIS":
                    ops = new OperacoesNFSeAssis();
                    break;
                case "SPBARRETOS":
                    ops = new OperacoesNFSeBarretos();
                    break;
                case "SPBAURU":
                    ops = new OperacoesNFSeBauru();
                    break;
                case "SPBIRIGUI":
                    ops = new OperacoesNFSeBirigui();
                    break;
                case "SPCAMPINAS":
                    ops = new OperacoesNFSeCampinas();
                    break;
                case "SPGUARARAPES":
                    ops = new OperacoesNFSeGuararapes();
                    break;
                case "SPGUARULHOS":
                    ops = new OperacoesNFSeSaoJosedoRioPreto();
                    break;
                case "SPHORTOLANDIA":
                    ops = new OperacoesNFSeSaoJosedoRioPreto();
                    break;
                case "SPITANHAEM":
                    ops = new OperacoesNFSeItanhaem();
                    break;
                case "SPMATAO":
                    ops = new OperacoesNFSeMatao();
                    break;
                case "SPMIRASSOL":
                    ops = new OperacoesNFSeContagem();
                    break;
                case "SPOLIMPIA":
                    ops = new OperacoesNFSeSaoJosedoRioPreto();
                    break;
                case "SPOSASCO":
                    ops = new OperacoesNFSeOsasco();
                    break;
                case "SPOURINHOS":
                    ops = new OperacoesNFSeOurinhos();
                    break;
                case "SPPRESIDENTE PRUDENTE":
                    ops = new OperacoesNFSePresidentePrudente();
                    break;
                case "SPRIBEIRAO PRETO":
                    ops = new OperacoesNFSeSaoJosedoRioPreto();
                    break;
                case "SPRIO CLARO":
                    ops = new OperacoesNFSeSaoJosedoRioPreto();
                    break;
                case "SPSAO BERNARDO DO CAMPO":
                    ops = new OperacoesNFSeSaoJosedoRioPreto();
                    break;
                case "SPSAO CARLOS":
                    ops = new OperacoesNFSeSaoJosedoRioPreto();
                    break;
                case "SPSAO JOSE DO RIO PRETO":
                    ops = new OperacoesNFSeSaoJosedoRioPreto();
                    break;
                case "SPSAO JOSE DOS CAMPOS":
                    ops = new OperacoesNFSeSaoJosedoRioPreto();
                    break;
                case "SPSAO PEDRO":
                    ops = new OperacoesNFSeSaoPedro();
                    break;
                case "SPSAO SEBASTIAO":
                    ops = new OperacoesNFSeSaoJosedoRioPreto();
                    break;
                case "SPTAUBATE":
                    ops = new OperacoesNFSeVarginha();
                    break;
                case "SPVALENTIM GENTIL":
                    ops = new OperacoesNFseValentimGentil();
                    break;
                case "SPVOTUPORANGA":
                    ops = new OperacoesNFSeSaoJosedoRioPreto();
                    break;
                // This key matches only when state and city together spell it, e.g. Estado "xx"
                // and Cidade "varitus".
                case "XXVARITUS":
                    ops = new OperacoesNFSeVaritus();
                    break;
            }
            ////Operação Varitus
            if (_varitus == "SIM")
            {
                // The check is case-sensitive and not trimmed, so only the exact text "SIM"
                // applies it. When it does, it discards the switch result and also covers a city
                // that matched nothing.
                ops = new OperacoesNFSeVaritus();
            }

            // Reached only when neither the switch nor the Varitus setting produced an object.
            if (ops == null)
            {
                // This is a plain Exception, so callers can tell this case apart only by its
                // message.
                throw new Exception("Cidade não configurada");
            }

            return ops;
        }
        

        /// <summary>
        /// A separate factory for the additional-operations type. It ignores the Varitus setting,
        /// so a Varitus company in any other city still throws here.
        /// </summary>
        public OperacoesNFSeAdicionais NFSeOperacaoesAdicionais()
        {
            OperacoesNFSeAdicionais ops = null;

            string Cidade = (Database.XMLDatabase.ConfiguracaoEmpresa.Estado + Database.XMLDatabase.ConfiguracaoEmpresa.Cidade).ToUpper();

            // Only one key is known here. Every other city leads to the exception below, including
            // the cities NFSeOperacaoes accepts.
            switch (Cidade)
            {
                case "MGVARGINHA":
                    ops = new OperacoesNFSeVarginha();
                    break;
            }

            if (ops == null)
            {
                // The message is the same as in NFSeOperacaoes, so the text alone does not say
                // which factory failed.
                throw new Exception("Cidade não configurada");
            }

            return ops;
        }
    }
}
