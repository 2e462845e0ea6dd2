/*
 * Carries a company's names, CNPJ, municipal and state registrations, CNAE, address and phone as
 * plain settable properties with no checks. Any string may be null, and CodMun, the only int,
 * reads 0 until set.
 */
namespace APP.Framework.ModeloNFSe
{
    public class MPrestador
    {
        public string RazaoSocial { get; set; }
        public string NomeFantasia { get; set; }
        public string Cnpj { get; set; }
        public string InscricaoMunicipal { get; set; }
        public string InscricaoEstadual { get; set; }
        public string Cnae { get; set; }
        public string Logradouro { get; set; }
        public string Numero { get; set; }
        public string Bairro { get; set; }
        public int CodMun { get; set; }
        public string CodMunSIAFI { get; set; }
        public string NomeMunicipio { get; set; }
        public string UF { get; set; }
        public string CEP { get; set; }
        public string CodPais { get; set; }
        public string NomePais { get; set; }
        public string Fone { get; set; }
    }
}
