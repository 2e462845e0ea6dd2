/*
 * Record of a card operator: its CNPJ, company name and code.
 */
namespace APP.Framework.XMLLibrary.Sat
{
    public class OperadoraCartao
    {
        public string CNPJ { get; set; }
        public string NomeEmpresa { get; set; }
        public string Codigo { get; set; }
    }
}
