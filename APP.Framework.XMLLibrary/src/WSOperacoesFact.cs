/*
 * Picks implementations by ConfiguracaoEmpresa.Versao, which is read on each call. NFC-e always
 * gets the 3.10 operations.
 */
using APP.Database.XMLDatabase;

namespace APP.Framework.XMLLibrary
{
    /// <summary>Cria as operações e o invocador de web services da versão do leiaute configurada.</summary>
    public class WSOperacoesFact
    {
        public static WSOperacoes CriaWsOperacoes()
        {
            // Only "3.10" selects the 3.10 operations. Here "1.10" and every other value fall to
            // 2.00, even though the invoker has its own 1.10 case.
            if (ConfiguracaoEmpresa.Versao == "3.10")
                return new WSOperacoes_v310();
            return new WSOperacoes_v200();
        }

        public static WSOperacoesNfce CriaWsOperacoesNfce()
        {
            return new WSOperacoesNfce_v310();
        }

        public static InvocaWebMetodo CriaInvocaWebMetodo()
        {
            switch (ConfiguracaoEmpresa.Versao)
            {
                case "1.10":
                    return new InvocaWebMetodo_v110();
                case "3.10":
                    return new InvocaWebMetodo_v310();
                // Any other version, including an unset one, gets the 2.00 invoker.
                default:
                    return new InvocaWebMetodo_v200();
            }
        }
    }
}
