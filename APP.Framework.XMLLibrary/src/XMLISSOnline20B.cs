namespace APP.Framework.XMLLibrary
{
    using System.Text;
    using APP.Database.XMLDatabase;
    using APP.Framework.ModeloNFSe;

    /// <summary>
    /// ISS Online (ABRASF 2.02, envio síncrono) de Itanhaém e Andradina: o mesmo leiaute de XMLISSOnlineAeg, com o bloco
    /// MetodoInfo (chave de acesso, chave de autorização e método) em cada mensagem, sem assinatura, e os códigos de
    /// município tirados do documento.
    /// </summary>
    public class XMLISSOnline20B : MontaXMLAbrasf200
    {
        public XMLISSOnline20B(MDoctoNFSe docto, string tipos)
            : base(docto, tipos)
        {
        }

        protected override string Versao
        {
            get { return "2.02"; }
        }

        protected override string Xmlns
        {
            get { return " xmlns=\"http://www.abrasf.org.br/nfse.xsd\""; }
        }

        protected override string EnvioLote
        {
            get { return "EnviarLoteRpsSincronoEnvio"; }
        }

        protected override string ElementoTomador
        {
            get { return "TomadorServico"; }
        }

        protected override string CodigoCancelamento
        {
            get { return "0001"; }
        }

        protected override string FormatoData
        {
            // This format has no time zone offset, so the time is written as local time.
            get { return "yyyy-MM-ddTHH:mm:ss"; }
        }

        /// <summary>
        /// O envio é síncrono e o serviço que a cidade usa para a situação do lote é a consulta da NFS-e por RPS
        /// (OperacoesWSNFSeFact.SituacaoLote); por isso a situação é pedida pelo RPS do lote, e o protocolo não entra.
        /// </summary>
        public string ConsultarSituacaoLoteRpsEnvio(string protocolo)
        {
            return this.ConsultarNfseRpsEnvio();
        }

        /// <summary>
        /// Builds the MetodoInfo block added to each message. The company's CodChaveAcesso goes in
        /// as the access key and CodPrefeitura as the authorization key, followed by Versao and the
        /// method name.
        /// </summary>
        protected override string Complemento(string metodo)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<MetodoInfo>");
            sb.Append("<Seguranca>");
            sb.Append(this.Tag("ChaveAcesso", ConfiguracaoEmpresa.CodChaveAcesso));
            sb.Append(this.Tag("ChaveAutorizacao", ConfiguracaoEmpresa.CodPrefeitura));
            sb.Append("</Seguranca>");
            sb.Append("<Versao>");
            sb.AppendFormat("<VersaoNumero>{0}</VersaoNumero>", this.Versao);
            // Lot sending is synchronous, so RecepcionarLoteRps is sent as
            // RecepcionarLoteRpsSincrono to match EnviarLoteRpsSincronoEnvio. Every other method
            // name passes through unchanged.
            sb.AppendFormat("<VersaoMetodo>{0}</VersaoMetodo>", metodo == "RecepcionarLoteRps" ? "RecepcionarLoteRpsSincrono" : metodo);
            sb.Append("</Versao>");
            sb.Append("</MetodoInfo>");
            return sb.ToString();
        }
    }
}
