using System.IO;
using System.Xml.Serialization;
using APP.Database.XMLDatabase;
using APP.Framework.ModeloSat;

namespace APP.Framework.XMLLibrary.Sat
{
    /// <summary>
    /// Controle da venda em andamento no SAT: a sessão, a série, o número e a chave do documento
    /// enviado ficam gravados (APPNF-e_SatControle{cod}.xml) até a venda ser concluída.
    /// </summary>
    public class ControleSAT
    {
        private string ArqControle
        {
            // There is one control file per company code in the application directory, so each
            // company keeps its own pending sale.
            get { return ConfiguracaoEmpresa.AppDir + string.Format("\\APPNF-e_SatControle{0}.xml", ConfiguracaoEmpresa.CodEmpresa); }
        }

        /// <summary>
        /// This returns null when no file exists. A file that cannot be deserialized into
        /// MSatControle throws InvalidOperationException.
        /// </summary>
        private MSatControle carregarControle()
        {
            if (!File.Exists(this.ArqControle))
                return null;
            using (FileStream arquivo = File.OpenRead(this.ArqControle))
                return (MSatControle)new XmlSerializer(typeof(MSatControle)).Deserialize(arquivo);
        }

        public int obterSessao()
        {
            MSatControle controle = this.carregarControle();
            // Zero means no sale is pending.
            return controle == null ? 0 : controle.Sessao;
        }

        public string obterChv()
        {
            MSatControle controle = this.carregarControle();
            return controle == null ? string.Empty : controle.ChvNFe;
        }

        /// <summary>A venda pendente é a deste documento (mesma série e número)?</summary>
        public bool validarSessao(string serie, int numeroDoc)
        {
            MSatControle controle = this.carregarControle();
            // Only the series and number are compared, and the series comparison is ordinal and
            // case-sensitive. Session and key are not checked.
            return controle != null && controle.Serie == serie && controle.NumeroDoc == numeroDoc;
        }

        public void armazenarSessao(int sessao, string serie, int numeroDoc, string chvNFe)
        {
            MSatControle controle = new MSatControle { Sessao = sessao, Serie = serie, NumeroDoc = numeroDoc, ChvNFe = chvNFe };
            // File.Create truncates the file, so only one pending sale is kept and any earlier one
            // is replaced.
            using (FileStream arquivo = File.Create(this.ArqControle))
                new XmlSerializer(typeof(MSatControle)).Serialize(arquivo, controle);
        }

        public void removerControle()
        {
            if (File.Exists(this.ArqControle))
                File.Delete(this.ArqControle);
        }
    }
}
