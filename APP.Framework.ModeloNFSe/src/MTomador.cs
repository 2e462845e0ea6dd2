/*
 * Holds a party's name, CNPJ, CPF or passport, registrations, address, phone and e-mail as
 * settable properties with no checks, so nothing stops several identity fields from being filled
 * at once.
 */
namespace APP.Framework.ModeloNFSe
{
    public class MTomador
    {
        public string RazaoSocial { get; set; }
        public string Cnpj { get; set; }
        public string Cpf { get; set; }
        public string Passaporte { get; set; }
        public string InscricaoMunicipal { get; set; }
        public string InscricaoEstadual { get; set; }
        public string Endereco { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        /// <summary>
        /// The only non-string property; it reads 0 until assigned.
        /// </summary>
        public int CodMunicipio { get; set; }
        public string CodMunSIAFI { get; set; }
        public string NomeMunicipio { get; set; }
        public string Uf { get; set; }
        public string Cep { get; set; }
        public string CodPais { get; set; }
        public string NomePais { get; set; }
        public string Fone { get; set; }
        public string Email { get; set; }
    }
}
