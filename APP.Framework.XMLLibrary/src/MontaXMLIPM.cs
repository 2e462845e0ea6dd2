/*
 * Builds the XML text of a service invoice, and of its cancellation, from the one MDoctoNFSe
 * document held by the instance. nfse and nfseCan each write an XML declaration and an nfse root,
 * then append the fragments returned by the private builders in a fixed order: note amounts,
 * provider, taker, and one lista element per item. The builders read the shared docto and return
 * plain strings that are joined by concatenation, so element order is exactly the order of the
 * Append calls. Building the taker fragment writes a placeholder phone back into the document when
 * it has none, so either build can change the document it was given.
 */
using System;
using System.Linq;
using System.Security;
using System.Text;
using APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// MontaXML IPM
    /// </summary>
    public class MontaXMLIPM
    {
        /// <summary>
        /// The document every builder reads; the taker builders also write its Tomador.Fone, so the
        /// caller sees that change after a build.
        /// </summary>
        private MDoctoNFSe docto;

        public MontaXMLIPM(MDoctoNFSe docto)
        {
            // Stored as given with no check, so a null document, or a null Prestador, Tomador or
            // Item, only fails when a builder dereferences it.
            this.docto = docto;
        }

        /// <summary>
        /// Turns a value into element text. Null stays null, which AppendFormat writes as an empty
        /// element. Anything else has its ToString escaped so that &amp;, &lt;, &gt;, quotes and
        /// apostrophes become entities: "A &amp; B" becomes "A &amp;amp; B".
        /// </summary>
        private static string Texto(object valor)
        {
            return valor == null ? null : SecurityElement.Escape(valor.ToString());
        }

        /// <summary>
        /// MONTA NFS-E
        /// </summary>
        public string  nfse()
        {
            // Fragments are appended in this order, so the root holds nf, prestador, tomador and
            // itens in sequence, and each builder runs once per call.
            StringBuilder XmlConteudo = new StringBuilder();
            // The declaration names UTF-8, but a .NET string is returned; the bytes actually
            // produced depend on whoever writes this text out.
            XmlConteudo.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            XmlConteudo.AppendFormat("<nfse>");
            XmlConteudo.AppendFormat("<nf>{0}</nf>", nf());
            XmlConteudo.AppendFormat("<prestador>{0}</prestador>", prestador());
            XmlConteudo.AppendFormat("<tomador>{0}</tomador>", tomador());
            XmlConteudo.AppendFormat("<itens>{0}</itens>", itens());
            XmlConteudo.AppendFormat("</nfse>");  
            return XmlConteudo.ToString();
        }


        #region >>> DADOS DO NF <<<

        /// <summary>
        /// INFORMAÇÕES DO NF
        /// </summary>
        private string nf()
        {
            StringBuilder XmlConteudo = new StringBuilder();

            // Each amount is formatted with two decimals under the current culture, and any dot is
            // then turned into a comma, so 1234.5 gives "1234,50" whether the culture uses a dot
            // or a comma. The "0.00" pattern has no group separator, so no thousands mark can
            // become a stray comma.
            XmlConteudo.AppendFormat("<valor_total>{0}</valor_total>", string.Format("{0:0.00}", docto.ValorServicos).Replace(".", ","));
            XmlConteudo.AppendFormat("<valor_desconto>{0}</valor_desconto>", string.Format("{0:0.00}", docto.ValorDescontoDoc).Replace(".", ","));
            XmlConteudo.AppendFormat("<valor_ir>{0}</valor_ir>", string.Format("{0:0.00}", docto.ValorIRRetido).Replace(".", ","));
            XmlConteudo.AppendFormat("<valor_inss>{0}</valor_inss>", string.Format("{0:0.00}", docto.ValorInssRetido).Replace(".", ","));
            // Always written empty; no field of the document feeds it.
            XmlConteudo.AppendFormat("<valor_contribuicao_social>{0}</valor_contribuicao_social>", "");
            // Repeats ValorServicos, so valor_rps always equals valor_total.
            XmlConteudo.AppendFormat("<valor_rps>{0}</valor_rps>", string.Format("{0:0.00}", docto.ValorServicos).Replace(".", ","));
            XmlConteudo.AppendFormat("<valor_pis>{0}</valor_pis>", string.Format("{0:0.00}", docto.ValorPisRetido).Replace(".", ","));
            XmlConteudo.AppendFormat("<valor_cofins>{0}</valor_cofins>", string.Format("{0:0.00}", docto.ValorCofinsRetido).Replace(".", ","));
            // The only free text in this fragment, so it goes through Texto; a null
            // InfComplementar gives an empty element.
            XmlConteudo.AppendFormat("<observacao>{0}</observacao>", Texto(docto.InfComplementar));

            return XmlConteudo.ToString();

        }

        #endregion

        #region >>> PRESTADOR DOS SERVIÇOS <<<

        /// <summary>
        /// PRESTADOR DOS SERVIÇOS (EMPRESA)
        /// </summary>
        private string prestador()
        {
            StringBuilder XmlPrestador = new StringBuilder();
            // The provider's Cnpj is written as stored, without passing through Texto.
            XmlPrestador.AppendFormat("<cpfcnpj>{0}</cpfcnpj>", docto.Prestador.Cnpj);
            // The city code comes from the static company configuration rather than the document;
            // the same value fills the taker's cidade and each item's service place.
            XmlPrestador.AppendFormat("<cidade>{0}</cidade>", ConfiguracaoEmpresa.CodPrefeitura);
            return XmlPrestador.ToString();
        } 

        #endregion

        #region >>> DADOS DO TOMADOR <<<
        /// <summary>
        /// Builds the taker fragment. tomadorCan emits the same elements by the same rules, so a
        /// change here must be copied there to keep issue and cancellation output alike.
        /// </summary>
        private string tomador()
        {
            StringBuilder XMLTomador = new StringBuilder();
            // A Uf of "EX" marks a foreign taker: tipo E plus identificador, estado and pais, with
            // identificador reusing InscricaoEstadual.
            if (docto.Tomador.Uf == "EX")//se for exportação
            {
                XMLTomador.AppendFormat("<tipo>{0}</tipo>", "E");
                XMLTomador.AppendFormat("<identificador>{0}</identificador>", Texto(docto.Tomador.InscricaoEstadual));
                XMLTomador.AppendFormat("<estado>{0}</estado>", Texto(docto.Tomador.Uf));
                XMLTomador.AppendFormat("<pais>{0}</pais>", Texto(docto.Tomador.NomePais));
            }
            else//cnpj
            {
                // Otherwise a non-empty Cnpj makes the taker J and anything else F, so a taker
                // with neither Cnpj nor Cpf still gets F.
                if (!string.IsNullOrEmpty(docto.Tomador.Cnpj))
                {
                    XMLTomador.AppendFormat("<tipo>{0}</tipo>", "J");
                }
                else//cpf
                {
                    XMLTomador.AppendFormat("<tipo>{0}</tipo>", "F");
                }
            }


            // Chosen apart from the tipo test, so a foreign taker still gets cpfcnpj: from Cnpj
            // when it is non-empty, otherwise from Cpf, and empty if Cpf is null too.
            if (!string.IsNullOrEmpty(docto.Tomador.Cnpj))//cnpj
            {
                XMLTomador.AppendFormat("<cpfcnpj>{0}</cpfcnpj>", Texto(docto.Tomador.Cnpj));
            }
            else//cpf
            {
                XMLTomador.AppendFormat("<cpfcnpj>{0}</cpfcnpj>", Texto(docto.Tomador.Cpf));
            }

            //informação da ie
            if (!string.IsNullOrEmpty(docto.Tomador.InscricaoEstadual))
            {
                // ie is left out entirely when InscricaoEstadual is null or empty, rather than
                // written empty.
                XMLTomador.AppendFormat("<ie>{0}</ie>", Texto(docto.Tomador.InscricaoEstadual));
            }

            // Both name elements carry RazaoSocial; no separate trade name is read.
            XMLTomador.AppendFormat("<nome_razao_social>{0}</nome_razao_social>", Texto(docto.Tomador.RazaoSocial));
            XMLTomador.AppendFormat("<sobrenome_nome_fantasia>{0}</sobrenome_nome_fantasia>", Texto(docto.Tomador.RazaoSocial));
            XMLTomador.AppendFormat("<logradouro>{0}</logradouro>", Texto(docto.Tomador.Endereco));
            XMLTomador.AppendFormat("<email>{0}</email>", Texto(docto.Tomador.Email));
            XMLTomador.AppendFormat("<numero_residencia>{0}</numero_residencia>", Texto(docto.Tomador.Numero));
            XMLTomador.AppendFormat("<complemento>{0}</complemento>", Texto(docto.Tomador.Complemento));
            // Always empty.
            XMLTomador.AppendFormat("<ponto_referencia>{0}</ponto_referencia>", "");
            XMLTomador.AppendFormat("<bairro>{0}</bairro>", Texto(docto.Tomador.Bairro));
            XMLTomador.AppendFormat("<cidade>{0}</cidade>", ConfiguracaoEmpresa.CodPrefeitura);
            XMLTomador.AppendFormat("<cep>{0}</cep>", Texto(docto.Tomador.Cep));

            if (string.IsNullOrEmpty(docto.Tomador.Fone))//TELEFONE
            {
                // An empty phone is replaced in the document itself by eight nines. Every Length
                // read below depends on this, because a null Fone would throw there.
                docto.Tomador.Fone = "99999999";
            }
            // A phone longer than eight characters is split: the area code is "0" plus its first
            // two characters, and the number is its last eight. "4733221100" gives "047" and
            // "33221100", and "47991234567" gives "047" and "91234567". Eight or fewer characters
            // give an empty area code and the whole phone, so the placeholder gives "" and
            // "99999999".
            if (docto.Tomador.Fone.Length > 8 && !string.IsNullOrEmpty(docto.Tomador.Fone))
            {
                XMLTomador.AppendFormat("<ddd_fone_comercial>{0}</ddd_fone_comercial>", Texto("0" + docto.Tomador.Fone.Substring(0, 2)));
            }
            else
            {
                XMLTomador.AppendFormat("<ddd_fone_comercial>{0}</ddd_fone_comercial>", "");
            }

            if (docto.Tomador.Fone.Length > 8 && !string.IsNullOrEmpty(docto.Tomador.Fone))
            {
                XMLTomador.AppendFormat("<fone_comercial>{0}</fone_comercial>", Texto(docto.Tomador.Fone.Substring(docto.Tomador.Fone.Length - 8, 8)));
            }
            else
            {
                XMLTomador.AppendFormat("<fone_comercial>{0}</fone_comercial>", Texto(docto.Tomador.Fone));
            }


            // The residential and fax pairs repeat the same split on the same field, so all three
            // area-code and number pairs always hold identical values.
            XMLTomador.AppendFormat("<ddd_fone_residencial>{0}</ddd_fone_residencial>", docto.Tomador.Fone.Length > 8 ? Texto("0" + docto.Tomador.Fone.Substring(0, 2)) : "");

            if (docto.Tomador.Fone.Length > 8 && !string.IsNullOrEmpty(docto.Tomador.Fone))
            {
                XMLTomador.AppendFormat("<fone_residencial>{0}</fone_residencial>", Texto(docto.Tomador.Fone.Substring(docto.Tomador.Fone.Length - 8, 8)));
            }
            else
            {
                XMLTomador.AppendFormat("<fone_residencial>{0}</fone_residencial>", Texto(docto.Tomador.Fone));
            }


            XMLTomador.AppendFormat("<ddd_fax>{0}</ddd_fax>", docto.Tomador.Fone.Length > 8 ? Texto("0" + docto.Tomador.Fone.Substring(0, 2)) : "");
            if (docto.Tomador.Fone.Length > 8 && !string.IsNullOrEmpty(docto.Tomador.Fone))
            {
                XMLTomador.AppendFormat("<fone_fax>{0}</fone_fax>", Texto(docto.Tomador.Fone.Substring(docto.Tomador.Fone.Length - 8, 8)));
            }
            else
            {
                XMLTomador.AppendFormat("<fone_fax>{0}</fone_fax>", Texto(docto.Tomador.Fone));
            }


            return XMLTomador.ToString();
        } 
        #endregion


        #region >>> DADOS DOS ITENS <<<

        /// <summary>
        /// DADOS DOS ITENS
        /// </summary>
        private string itens()
        {
            StringBuilder XMLItens = new StringBuilder();
            // One lista element per item, in collection order; an empty Item collection gives an
            // empty itens element. Count() is evaluated again on every pass, and ElementAt walks
            // to position i.
            for (int i = 0; i < docto.Item.Count(); i++)//ENTRAR EM TODOS OS ITENS DA NOTA
            {
                XMLItens.AppendFormat("<lista>{0}</lista>", lista(docto.Item.ElementAt(i), i));
            }
            return XMLItens.ToString();
        }

        /// <summary>
        /// LISTA ENTIDADES ITENS
        /// </summary>
        private string lista(MDoctoNFSeItem item, int indice)
        {
            // Several values here come from the whole document rather than the item, so every item
            // of one note shares the same tributa_municipio_prestador, situacao_tributaria and ISS
            // choice.
            StringBuilder XMLItem = new StringBuilder();

            // Any positive retained ISS on the document makes tributa_municipio_prestador 0; zero
            // or less makes it 1.
            if (docto.ValorIssRetido > 0)//se retem ISS
            {
                XMLItem.AppendFormat("<tributa_municipio_prestador>{0}</tributa_municipio_prestador>", "0");
            }
            else
            {
                XMLItem.AppendFormat("<tributa_municipio_prestador>{0}</tributa_municipio_prestador>", "1");
            }

            XMLItem.AppendFormat("<codigo_local_prestacao_servico>{0}</codigo_local_prestacao_servico>", ConfiguracaoEmpresa.CodPrefeitura);
            // The unit code is fixed at 1 for every item.
            XMLItem.AppendFormat("<unidade_codigo>{0}</unidade_codigo>", "1");
            // Quantity, and Aliquota below, are written with their default ToString, with no fixed
            // decimals and no dot-to-comma step.
            XMLItem.AppendFormat("<unidade_quantidade>{0}</unidade_quantidade>", item.Quantidade);
            // The unit price gets five decimals and a comma separator: 12.5 gives "12,50000".
            XMLItem.AppendFormat("<unidade_valor_unitario>{0}</unidade_valor_unitario>", string.Format("{0:0.00000}", item.ValorUnit).Replace(".", ","));
            // The service code and description pass through Texto, so markup characters in them
            // are escaped.
            XMLItem.AppendFormat("<codigo_item_lista_servico>{0}</codigo_item_lista_servico>", Texto(item.ListServ));
            XMLItem.AppendFormat("<descritivo>{0}</descritivo>", Texto(item.Discriminacao));
            XMLItem.AppendFormat("<aliquota_item_lista_servico>{0}</aliquota_item_lista_servico>", item.Aliquota);

            // A positive document BaseCalculo gives situacao_tributaria 0; zero or less gives 3.
            if (docto.BaseCalculo > 0)
            {
                XMLItem.AppendFormat("<situacao_tributaria>{0}</situacao_tributaria>", "0");
            }
            else
            {
                XMLItem.AppendFormat("<situacao_tributaria>{0}</situacao_tributaria>", "3");
            }

            // Computed as ValorUnit times Quantidade and formatted with five decimals by
            // AppendFormat itself. The separator therefore follows the current culture and is not
            // replaced: 10.5 times 2 gives "21.00000" under a dot culture and "21,00000" under a
            // comma one.
            XMLItem.AppendFormat("<valor_tributavel>{0:0.00000}</valor_tributavel>", (item.ValorUnit * item.Quantidade));
            // Fixed text with a dot, unlike the comma-formatted amounts.
            XMLItem.AppendFormat("<valor_deducao>{0}</valor_deducao>", "0.00");


            // With ISS retained, the item's IssQnValor is written with its default ToString;
            // otherwise the fixed text "0.00" is written.
            if (docto.ValorIssRetido > 0)//se reter iss
            {
                XMLItem.AppendFormat("<valor_issrf>{0}</valor_issrf>", item.IssQnValor);
            }
            else
            {
                XMLItem.AppendFormat("<valor_issrf>{0}</valor_issrf>", "0.00");
            }



            return XMLItem.ToString();
        }


        #endregion


        /// <summary>
        /// MONTA NFS-E PARA CANCELAMENTO
        /// </summary>
        public string nfseCan()
        {
            // Same layout as nfse, but the note and taker fragments come from the cancellation
            // builders. prestador and itens are shared, so the provider and item lines are built
            // exactly as for issuing.
            StringBuilder XmlConteudo = new StringBuilder();
            XmlConteudo.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            XmlConteudo.AppendFormat("<nfse>");
            XmlConteudo.AppendFormat("<nf>{0}</nf>", nfCan());
            XmlConteudo.AppendFormat("<prestador>{0}</prestador>", prestador());
            XmlConteudo.AppendFormat("<tomador>{0}</tomador>", tomadorCan());
            XmlConteudo.AppendFormat("<itens>{0}</itens>", itens());
            XmlConteudo.AppendFormat("</nfse>");
            return XmlConteudo.ToString();
        }

        /// <summary>
        /// INFORMAÇÕES DO NF - CANCELAMENTO
        /// </summary>
        private string nfCan()
        {
            StringBuilder XmlConteudo = new StringBuilder();
            // Cancellation puts the note number, written as stored, and situacao C ahead of the
            // amounts.
            XmlConteudo.AppendFormat("<numero>{0}</numero>", docto.Numero);
            XmlConteudo.AppendFormat("<situacao>{0}</situacao>", "C");
            XmlConteudo.AppendFormat("<valor_total>{0}</valor_total>", string.Format("{0:0.00}", docto.ValorServicos).Replace(".", ","));
            // The discount is forced to zero and comes out as "0,00" instead of reading
            // ValorDescontoDoc.
            XmlConteudo.AppendFormat("<valor_desconto>{0}</valor_desconto>", string.Format("{0:0.00}", 0).Replace(".", ","));
            XmlConteudo.AppendFormat("<valor_ir>{0}</valor_ir>", string.Format("{0:0.00}", docto.ValorIRRetido).Replace(".", ","));
            XmlConteudo.AppendFormat("<valor_inss>{0}</valor_inss>", string.Format("{0:0.00}", docto.ValorInssRetido).Replace(".", ","));
            XmlConteudo.AppendFormat("<valor_contribuicao_social>{0}</valor_contribuicao_social>", "");
            XmlConteudo.AppendFormat("<valor_rps>{0}</valor_rps>", string.Format("{0:0.00}", docto.ValorServicos).Replace(".", ","));
            XmlConteudo.AppendFormat("<valor_pis>{0}</valor_pis>", string.Format("{0:0.00}", docto.ValorPisRetido).Replace(".", ","));
            XmlConteudo.AppendFormat("<valor_cofins>{0}</valor_cofins>", string.Format("{0:0.00}", docto.ValorCofinsRetido).Replace(".", ","));
            // A fixed observation text takes the place of InfComplementar.
            XmlConteudo.AppendFormat("<observacao>{0}</observacao>", "CANCELAMENTO DE NFE");

            return XmlConteudo.ToString();

        }

        /// <summary>
        /// DADOS DO TOMADOR - CANCELAMENTO
        /// </summary>
        private string tomadorCan()
        {
            // Builds the same elements in the same order as tomador, including writing the
            // placeholder phone back into the document.
            StringBuilder XMLTomador = new StringBuilder();
            if (docto.Tomador.Uf == "EX")//se for exportação
            {
                XMLTomador.AppendFormat("<tipo>{0}</tipo>", "E");
                XMLTomador.AppendFormat("<identificador>{0}</identificador>", Texto(docto.Tomador.InscricaoEstadual));
                XMLTomador.AppendFormat("<estado>{0}</estado>", Texto(docto.Tomador.Uf));
                XMLTomador.AppendFormat("<pais>{0}</pais>", Texto(docto.Tomador.NomePais));
            }
            else//cnpj
            {
                if (!string.IsNullOrEmpty(docto.Tomador.Cnpj))
                {
                    XMLTomador.AppendFormat("<tipo>{0}</tipo>", "J");
                }
                else//cpf
                {
                    XMLTomador.AppendFormat("<tipo>{0}</tipo>", "F");
                }
            }


            if (!string.IsNullOrEmpty(docto.Tomador.Cnpj))//cnpj
            {
                XMLTomador.AppendFormat("<cpfcnpj>{0}</cpfcnpj>", Texto(docto.Tomador.Cnpj));
            }
            else//cpf
            {
                XMLTomador.AppendFormat("<cpfcnpj>{0}</cpfcnpj>", Texto(docto.Tomador.Cpf));
            }

            //informação da ie
            if (!string.IsNullOrEmpty(docto.Tomador.InscricaoEstadual))
            {
                XMLTomador.AppendFormat("<ie>{0}</ie>", Texto(docto.Tomador.InscricaoEstadual));
            }

            XMLTomador.AppendFormat("<nome_razao_social>{0}</nome_razao_social>", Texto(docto.Tomador.RazaoSocial));
            XMLTomador.AppendFormat("<sobrenome_nome_fantasia>{0}</sobrenome_nome_fantasia>", Texto(docto.Tomador.RazaoSocial));
            XMLTomador.AppendFormat("<logradouro>{0}</logradouro>", Texto(docto.Tomador.Endereco));
            XMLTomador.AppendFormat("<email>{0}</email>", Texto(docto.Tomador.Email));
            XMLTomador.AppendFormat("<numero_residencia>{0}</numero_residencia>", Texto(docto.Tomador.Numero));
            XMLTomador.AppendFormat("<complemento>{0}</complemento>", Texto(docto.Tomador.Complemento));
            XMLTomador.AppendFormat("<ponto_referencia>{0}</ponto_referencia>", "");
            XMLTomador.AppendFormat("<bairro>{0}</bairro>", Texto(docto.Tomador.Bairro));
            XMLTomador.AppendFormat("<cidade>{0}</cidade>", ConfiguracaoEmpresa.CodPrefeitura);
            XMLTomador.AppendFormat("<cep>{0}</cep>", Texto(docto.Tomador.Cep));

            if (string.IsNullOrEmpty(docto.Tomador.Fone))//TELEFONE
            {
                // Once either build has run, the document already holds the placeholder, so a
                // later build skips this assignment and uses the eight-character branch.
                docto.Tomador.Fone = "99999999";
            }
            if (docto.Tomador.Fone.Length > 8 && !string.IsNullOrEmpty(docto.Tomador.Fone))
            {
                XMLTomador.AppendFormat("<ddd_fone_comercial>{0}</ddd_fone_comercial>", Texto("0" + docto.Tomador.Fone.Substring(0, 2)));
            }
            else
            {
                XMLTomador.AppendFormat("<ddd_fone_comercial>{0}</ddd_fone_comercial>", "");
            }

            if (docto.Tomador.Fone.Length > 8 && !string.IsNullOrEmpty(docto.Tomador.Fone))
            {
                XMLTomador.AppendFormat("<fone_comercial>{0}</fone_comercial>", Texto(docto.Tomador.Fone.Substring(docto.Tomador.Fone.Length - 8, 8)));
            }
            else
            {
                XMLTomador.AppendFormat("<fone_comercial>{0}</fone_comercial>", Texto(docto.Tomador.Fone));
            }


            XMLTomador.AppendFormat("<ddd_fone_residencial>{0}</ddd_fone_residencial>", docto.Tomador.Fone.Length > 8 ? Texto("0" + docto.Tomador.Fone.Substring(0, 2)) : "");

            if (docto.Tomador.Fone.Length > 8 && !string.IsNullOrEmpty(docto.Tomador.Fone))
            {
                XMLTomador.AppendFormat("<fone_residencial>{0}</fone_residencial>", Texto(docto.Tomador.Fone.Substring(docto.Tomador.Fone.Length - 8, 8)));
            }
            else
            {
                XMLTomador.AppendFormat("<fone_residencial>{0}</fone_residencial>", Texto(docto.Tomador.Fone));
            }


            XMLTomador.AppendFormat("<ddd_fax>{0}</ddd_fax>", docto.Tomador.Fone.Length > 8 ? Texto("0" + docto.Tomador.Fone.Substring(0, 2)) : "");
            if (docto.Tomador.Fone.Length > 8 && !string.IsNullOrEmpty(docto.Tomador.Fone))
            {
                XMLTomador.AppendFormat("<fone_fax>{0}</fone_fax>", Texto(docto.Tomador.Fone.Substring(docto.Tomador.Fone.Length - 8, 8)));
            }
            else
            {
                XMLTomador.AppendFormat("<fone_fax>{0}</fone_fax>", Texto(docto.Tomador.Fone));
            }


            return XMLTomador.ToString();
        }


    }
}
