/*
 * Builds the request objects for the Osasco NFS-e web service from the MDoctoNFSe document that
 * the constructor stores. EmissaoNotaFiscalRequest wraps a NotaFiscalDTO. MontaNotaFiscal fills
 * that DTO from the document, the company settings and the taker built by Tomador and Endereco.
 * CancelamentoNotaFiscalRequest carries the access key, the document number and the environment
 * flag.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Linq;
using APP.Framework.ModeloNFSe;
using APP.Framework.WSProducaoNFSe.SP_P_Osasco;
using APP.Database.XMLDatabase;
namespace APP.Framework.XMLLibrary
{
    public class MontaXMLEissnfe
    {
        private MDoctoNFSe doctoNFe;
        public MontaXMLEissnfe(MDoctoNFSe doctoNFe)
        {
            this.doctoNFe = doctoNFe;
        }
        public EmissaoNotaFiscalRequest EmissaoNotaFiscalRequest()
        {
            return new EmissaoNotaFiscalRequest()
            {
                NotaFiscal = MontaNotaFiscal()
            };
        }

        private NotaFiscalDTO MontaNotaFiscal()
        {
            NotaFiscalDTO notaFiscal = new NotaFiscalDTO();
            notaFiscal.ChaveAutenticacao = ConfiguracaoEmpresa.CodChaveAcesso;
            notaFiscal.Tomador = Tomador();
            // UF "EX" marks a foreign taker. The Specified flag follows the value, so
            // XmlSerializer writes TomadorEstrangeiro only for foreign takers and leaves it out
            // otherwise.
            if (doctoNFe.Tomador.Uf == "EX")
            {
                notaFiscal.TomadorEstrangeiro = true;
                notaFiscal.TomadorEstrangeiroSpecified = true;
            }
            else
            {
                notaFiscal.TomadorEstrangeiro = false;
                notaFiscal.TomadorEstrangeiroSpecified = false;
            }
            
            // Each item adds one segment to InformacoesAdicionais, and InfComplementar goes after
            // all items. For example, quantity 2, unit price 50 and total 100 give " QTD. 2.0 -
            // <description> -  V. UNIT. R$ 50.00 V. TOTAL. R$ 100.00 - ", with separators taken
            // from the current culture.
            foreach (MDoctoNFSeItem item in doctoNFe.Item)
            {
                notaFiscal.InformacoesAdicionais += " QTD. " + string.Format("{0:0.0}", 
                    (item.Quantidade)) + " - " + item.Discriminacao + " -  V. UNIT. " +
                    string.Format("R$ {0:N2}", (item.ValorUnit)) + " V. TOTAL. " + 
                    string.Format("R$ {0:N2}", (item.ValorTotal)) + " - ";
            }
            notaFiscal.InformacoesAdicionais += doctoNFe.InfComplementar;

            //nota sem itens não temos como passar a atividade
            notaFiscal.Atividade = doctoNFe.Item.ElementAt(0).ListServ;
            notaFiscal.Valor = doctoNFe.ValorServicos;
            notaFiscal.ValorDeducao = doctoNFe.ValorDeducoes;
            notaFiscal.SubstituicaoTributaria = false;
            // Homologation is chosen only when Ambiente, upper-cased, equals "HOMOLOGAÇÃO". Any
            // other value targets production.
            notaFiscal.Homologacao = (ConfiguracaoEmpresa.Ambiente.ToUpper() == "HOMOLOGAÇÃO" ? true : false);
            notaFiscal.NotificarTomadorPorEmail = true;

            // The service-location fields come from the provider's address, not the taker's.
            notaFiscal.EnderecoPrestacaoServico = doctoNFe.Prestador.Logradouro;
            notaFiscal.CidadePrestacaoServico = doctoNFe.Prestador.NomeMunicipio;
            notaFiscal.CEPPrestacaoServico = doctoNFe.Prestador.CEP;           
            notaFiscal.EstadoPrestacaoServico = doctoNFe.Prestador.UF;

            return notaFiscal;
        }
        /// <summary>
        /// DDD is always "11" and Telefone is always empty, whatever the document holds.
        /// </summary>
        private PessoaDTO Tomador()
        {
            return new PessoaDTO()
            {
                CNPJ = doctoNFe.Tomador.Cnpj,
                CPF = doctoNFe.Tomador.Cpf,
                InscricaoMunicipal = doctoNFe.Tomador.InscricaoMunicipal,
                Nome = doctoNFe.Tomador.RazaoSocial,
                Email = doctoNFe.Tomador.Email,
                Endereco = Endereco(),
                DDD = "11",
                Telefone = ""
            };
        }
        private EnderecoDTO Endereco()
        {
            return new EnderecoDTO()
            {
                TipoLogradouro = "Rua",
                Logradouro = doctoNFe.Tomador.Endereco,
                Numero = doctoNFe.Tomador.Numero,
                Complemento = doctoNFe.Tomador.Complemento,
                Bairro = doctoNFe.Tomador.Bairro,
                Cidade = doctoNFe.Tomador.NomeMunicipio,
                CEP = doctoNFe.Tomador.Cep,
                Estado = doctoNFe.Tomador.Uf,
                Pais = doctoNFe.Tomador.NomePais
            };
        }

        /// <summary>
        /// Uses the same access key and environment test as the issue request, with Numero sent as
        /// text.
        /// </summary>
        public CancelamentoNotaFiscalRequest CancelamentoNotaFiscalRequest()
        {
            return new CancelamentoNotaFiscalRequest()
            {
                ChaveAutenticacao = ConfiguracaoEmpresa.CodChaveAcesso,
                NumeroNota = doctoNFe.Numero.ToString(),                
                Homologacao = (ConfiguracaoEmpresa.Ambiente.ToUpper() == "HOMOLOGAÇÃO" ? true : false)
            };
        }
    }
}
