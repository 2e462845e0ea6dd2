/*
 * Builds invoice models from XML files on disk. One method reads an NF-e layout (ide, emit, dest,
 * det, total, cobr, infAdic) into an MDoctoNFSe with its items. A second reads a cancellation
 * request from cancNFe/infCanc, and a third reads the key and protocol from a protocol query. Each
 * method loads the whole file into an XmlDocument and walks it with GetElementsByTagName, which
 * searches all descendants, so with repeated blocks the scalar fields end up holding the last
 * block's values. The invoice method also stamps a batch number from ConfiguracaoEmpresa.IdLote
 * and then calls IncIdLote, so every call touches shared configuration state.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;

using APP.Database;
using APP.Database.XMLDatabase;
using APP.Framework.ModeloDistribuicao;
using APP.Framework.ModeloNFSe;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Holds no fields, so one instance can serve any number of calls, and each method returns a
    /// fresh model built only from the file it is given.
    /// </summary>
    public class TrataXMLNFSe
    {
        /// <summary>
        /// Maps an invoice XML at the given path into a new MDoctoNFSe: Prestador comes from emit,
        /// Tomador from dest, one MDoctoNFSeItem from each det, and the document totals from total,
        /// cobr and infAdic. Required tags are read as [0].InnerText with no check, and the
        /// XmlNodeList indexer returns null for an empty list, so a missing required tag throws
        /// NullReferenceException. Optional tags are guarded with != null. Decimal amounts are
        /// parsed with the invariant culture, so they must use a decimal point, as in 1500.75.
        /// </summary>
        public MDoctoNFSe CriaModeloNFSe(string arquivoXML)
        {
            MDoctoNFSe Modelo = new MDoctoNFSe();

            XmlDocument doc = new XmlDocument();

            // Load parses the whole file, so a missing file or malformed XML throws before any
            // model field is set.
            doc.Load(arquivoXML);

            // Tags are matched by qualified name at any depth, so unprefixed elements in a default
            // namespace still match.
            foreach (XmlElement nfe in doc.GetElementsByTagName("NFe"))
            {
                foreach (XmlElement nfeinf in nfe.GetElementsByTagName("infNFe"))
                {
                    foreach (System.Xml.XmlElement iDe in nfeinf.GetElementsByTagName("ide"))
                    {
                        // The natOp, mod, serie and nNF header tags are required, and nNF must
                        // also parse as Int64 or FormatException is thrown.
                        Modelo.NaturezaOperacao = iDe.GetElementsByTagName("natOp")[0].InnerText;
                        Modelo.Tipo = iDe.GetElementsByTagName("mod")[0].InnerText;
                        Modelo.Serie = iDe.GetElementsByTagName("serie")[0].InnerText;
                        Modelo.Numero = Convert.ToInt64(iDe.GetElementsByTagName("nNF")[0].InnerText);

                        // Chooses the source of the issue timestamp. When there is no separate
                        // hSaiEnt tag, the combined dhSaiEnt is preferred and dhEmi is the
                        // fallback. When hSaiEnt exists, date and time come from dSaiEnt and
                        // hSaiEnt instead.
                        if (iDe.GetElementsByTagName("hSaiEnt")[0] == null) 
                        {
                            string tagData = iDe.GetElementsByTagName("dhSaiEnt")[0] != null ? "dhSaiEnt" : "dhEmi";
                            // Neither combined tag is present, so the method stops with a plain
                            // Exception instead of guessing a date.
                            if (iDe.GetElementsByTagName(tagData)[0] == null)
                            {
                                throw new Exception("Versão incorreta do XML de serviço que se encontra na pasta de 'Envio'.");
                            }

                            // Inserts a space before the last six characters, which are taken to
                            // be the offset. A 25-character value shaped yyyy-MM-ddTHH:mm:ss-03:00
                            // becomes yyyy-MM-ddTHH:mm:ss -03:00.
                            string dt = iDe.GetElementsByTagName(tagData)[0].InnerText.Substring(0, iDe.GetElementsByTagName(tagData)[0].InnerText.Length - 6) + " " +
                                iDe.GetElementsByTagName(tagData)[0].InnerText.Substring(iDe.GetElementsByTagName(tagData)[0].InnerText.Length - 6);

                            // Keeping the first 19 characters cuts the text back to
                            // yyyy-MM-ddTHH:mm:ss, so the offset is dropped and the clock time is
                            // kept as written. Text that ends up shorter than 19 characters throws
                            // ArgumentOutOfRangeException.
                            dt = dt.Substring(0, 19);

                            // Parsed with the current culture's rules; with no offset left, the
                            // resulting DateTime has Kind Unspecified.
                            Modelo.DataEmissao = Convert.ToDateTime(dt);
                        }
                        else
                        {
                            // dSaiEnt and hSaiEnt are joined with a space and parsed as one value;
                            // dSaiEnt must exist here or the lookup throws.
                            Modelo.DataEmissao = Convert.ToDateTime(iDe.GetElementsByTagName("dSaiEnt")[0].InnerText + " " + iDe.GetElementsByTagName("hSaiEnt")[0].InnerText);
                        }

                        // This CodMun is provisional. The emit loop runs later and overwrites it
                        // from enderEmit/cMun when that tag exists, so this value survives only
                        // when the address lacks cMun.
                        Modelo.Prestador.CodMun = Convert.ToInt32(iDe.GetElementsByTagName("cMunFG")[0].InnerText);
                    }

                    foreach (System.Xml.XmlElement emitente in nfeinf.GetElementsByTagName("emit"))
                    {
                        // xNome is required; xFant, CNAE and IM are optional and leave their
                        // properties as they were when absent.
                        Modelo.Prestador.RazaoSocial = emitente.GetElementsByTagName("xNome")[0].InnerText;
                        if (emitente.GetElementsByTagName("xFant")[0] != null)
                        {
                            Modelo.Prestador.NomeFantasia = emitente.GetElementsByTagName("xFant")[0].InnerText;
                        }
                        // CNPJ is required for the emitter: unlike the recipient block there is no
                        // CPF alternative, so an emitter without a CNPJ tag throws here.
                        Modelo.Prestador.Cnpj = emitente.GetElementsByTagName("CNPJ")[0].InnerText;

                        if (emitente.GetElementsByTagName("CNAE")[0] != null) 
                        {
                            Modelo.Prestador.Cnae = emitente.GetElementsByTagName("CNAE")[0].InnerText;
                        }
                        if (emitente.GetElementsByTagName("IM")[0] != null)
                        {
                            Modelo.Prestador.InscricaoMunicipal = emitente.GetElementsByTagName("IM")[0].InnerText;
                        }

                        // Each address field is copied only when its tag exists, so a partial
                        // enderEmit fills what it can and leaves the rest untouched.
                        foreach (System.Xml.XmlElement enderecoEmitente in emitente.GetElementsByTagName("enderEmit"))
                        {                         
                            if (enderecoEmitente.GetElementsByTagName("xLgr")[0] != null) 
                            {
                                Modelo.Prestador.Logradouro = enderecoEmitente.GetElementsByTagName("xLgr")[0].InnerText;
                            }
                            if (enderecoEmitente.GetElementsByTagName("nro")[0] != null)
                            {
                                Modelo.Prestador.Numero = enderecoEmitente.GetElementsByTagName("nro")[0].InnerText;
                            }
                            if (enderecoEmitente.GetElementsByTagName("xBairro")[0] != null)
                            {
                                Modelo.Prestador.Bairro = enderecoEmitente.GetElementsByTagName("xBairro")[0].InnerText;
                            }
                            if (enderecoEmitente.GetElementsByTagName("cMun")[0] != null)
                            {
                                // Overrides the CodMun taken from ide/cMunFG; a non-numeric value
                                // throws FormatException.
                                Modelo.Prestador.CodMun = Convert.ToInt32(enderecoEmitente.GetElementsByTagName("cMun")[0].InnerText);
                            }
                            if (enderecoEmitente.GetElementsByTagName("cMunSIAFI")[0] != null)
                            {
                                Modelo.Prestador.CodMunSIAFI = enderecoEmitente.GetElementsByTagName("cMunSIAFI")[0].InnerText;
                            }
                            if (enderecoEmitente.GetElementsByTagName("xMun")[0] != null)
                            {
                                Modelo.Prestador.NomeMunicipio = enderecoEmitente.GetElementsByTagName("xMun")[0].InnerText;
                            }
                            if (enderecoEmitente.GetElementsByTagName("UF")[0] != null)
                            {
                                Modelo.Prestador.UF = enderecoEmitente.GetElementsByTagName("UF")[0].InnerText;
                            }
                            if (enderecoEmitente.GetElementsByTagName("CEP")[0] != null)
                            {
                                Modelo.Prestador.CEP = enderecoEmitente.GetElementsByTagName("CEP")[0].InnerText;
                            }
                            if (enderecoEmitente.GetElementsByTagName("cPais")[0] != null)
                            {
                                Modelo.Prestador.CodPais = enderecoEmitente.GetElementsByTagName("cPais")[0].InnerText;
                            }
                            if (enderecoEmitente.GetElementsByTagName("xPais")[0] != null)
                            {
                                Modelo.Prestador.NomePais = enderecoEmitente.GetElementsByTagName("xPais")[0].InnerText;
                            }
                            if (enderecoEmitente.GetElementsByTagName("fone")[0] != null)
                            {
                                Modelo.Prestador.Fone = enderecoEmitente.GetElementsByTagName("fone")[0].InnerText;
                            }
                        }
                        // Read after the address loop. Because it is optional, an emitter without
                        // IE keeps InscricaoEstadual as it was.
                        if (emitente.GetElementsByTagName("IE")[0] != null) 
                        {
                            Modelo.Prestador.InscricaoEstadual = emitente.GetElementsByTagName("IE")[0].InnerText;
                        }
                    }

                    foreach (System.Xml.XmlElement destinatario in nfeinf.GetElementsByTagName("dest"))
                    {
                        // CNPJ wins over CPF, so when both exist only Cnpj is set. When neither
                        // exists, both stay as they were, and only the idEstrangeiro or Passaporte
                        // checks below identify the recipient.
                        if (destinatario.GetElementsByTagName("CNPJ")[0] != null)
                        {
                            Modelo.Tomador.Cnpj = destinatario.GetElementsByTagName("CNPJ")[0].InnerText;
                        }
                        else if (destinatario.GetElementsByTagName("CPF")[0] != null)
                        {
                            Modelo.Tomador.Cpf = destinatario.GetElementsByTagName("CPF")[0].InnerText;
                        }
                        if (destinatario.GetElementsByTagName("IM")[0] != null)
                        {
                            Modelo.Tomador.InscricaoMunicipal = destinatario.GetElementsByTagName("IM")[0].InnerText;
                        }

                        // xNome is required for the recipient. So are xLgr, nro, xBairro, cMun,
                        // xMun and UF inside enderDest, and cMun must parse as Int32.
                        Modelo.Tomador.RazaoSocial = destinatario.GetElementsByTagName("xNome")[0].InnerText;
                        // A dest without enderDest skips this loop, so the address stays unset
                        // instead of failing on the required tags.
                        foreach (System.Xml.XmlElement enderecoDestinatario in destinatario.GetElementsByTagName("enderDest"))
                        {
                            Modelo.Tomador.Endereco = enderecoDestinatario.GetElementsByTagName("xLgr")[0].InnerText;
                            Modelo.Tomador.Numero = enderecoDestinatario.GetElementsByTagName("nro")[0].InnerText;
                            if (enderecoDestinatario.GetElementsByTagName("xCpl")[0] != null)
                            {
                                Modelo.Tomador.Complemento = enderecoDestinatario.GetElementsByTagName("xCpl")[0].InnerText;
                            }
                            Modelo.Tomador.Bairro = enderecoDestinatario.GetElementsByTagName("xBairro")[0].InnerText;

                            if (enderecoDestinatario.GetElementsByTagName("CEP")[0] != null)
                            {
                                Modelo.Tomador.Cep = enderecoDestinatario.GetElementsByTagName("CEP")[0].InnerText;
                            }
                            Modelo.Tomador.CodMunicipio = Convert.ToInt32(enderecoDestinatario.GetElementsByTagName("cMun")[0].InnerText);
                            Modelo.Tomador.NomeMunicipio = enderecoDestinatario.GetElementsByTagName("xMun")[0].InnerText;
                            Modelo.Tomador.Uf = enderecoDestinatario.GetElementsByTagName("UF")[0].InnerText;
                            if (enderecoDestinatario.GetElementsByTagName("cMunSIAFI")[0] != null)
                            {
                                Modelo.Tomador.CodMunSIAFI = enderecoDestinatario.GetElementsByTagName("cMunSIAFI")[0].InnerText;
                            }
                            if (enderecoDestinatario.GetElementsByTagName("cPais")[0] != null)
                            {
                                Modelo.Tomador.CodPais = enderecoDestinatario.GetElementsByTagName("cPais")[0].InnerText;
                            }
                            if (enderecoDestinatario.GetElementsByTagName("xPais")[0] != null)
                            {
                                Modelo.Tomador.NomePais = enderecoDestinatario.GetElementsByTagName("xPais")[0].InnerText;
                            }
                            if (enderecoDestinatario.GetElementsByTagName("fone")[0] != null)
                            {
                                Modelo.Tomador.Fone = enderecoDestinatario.GetElementsByTagName("fone")[0].InnerText;
                            }
                        }

                        if (destinatario.GetElementsByTagName("IE")[0] != null)
                        {
                            Modelo.Tomador.InscricaoEstadual = destinatario.GetElementsByTagName("IE")[0].InnerText;
                        }
                        // idEstrangeiro and Passaporte both feed the same Passaporte property, and
                        // idEstrangeiro takes precedence when both are present.
                        if (destinatario.GetElementsByTagName("idEstrangeiro")[0] != null)
                        {
                            Modelo.Tomador.Passaporte = destinatario.GetElementsByTagName("idEstrangeiro")[0].InnerText;
                        }
                        else if (destinatario.GetElementsByTagName("Passaporte")[0] != null)
                        {
                            Modelo.Tomador.Passaporte = destinatario.GetElementsByTagName("Passaporte")[0].InnerText;
                        }
                        if (destinatario.GetElementsByTagName("email")[0] != null)
                        {
                            Modelo.Tomador.Email = destinatario.GetElementsByTagName("email")[0].InnerText;
                        }
                    }

                    // Each det gets a new item, which is added to Modelo.Item even without a prod
                    // or imposto child. In that case its fields keep whatever the new item starts
                    // with.
                    foreach (XmlNode det in nfeinf.GetElementsByTagName("det"))
                    {
                        MDoctoNFSeItem Item = new MDoctoNFSeItem();
                        // The cast holds because GetElementsByTagName returns only element nodes.
                        XmlElement atr = (XmlElement)det;

                        foreach (System.Xml.XmlElement prod in atr.GetElementsByTagName("prod"))
                        {
                            // cProd, xProd, uTrib, qTrib, vUnTrib and vProd are required per item,
                            // and vDesc is optional. Unit, quantity and unit price come from the
                            // uTrib, qTrib and vUnTrib tags.
                            Item.CodigoItem = prod.GetElementsByTagName("cProd")[0].InnerText;
                            Item.Discriminacao = (prod.GetElementsByTagName("xProd")[0].InnerText);
                            Item.Unidade = prod.GetElementsByTagName("uTrib")[0].InnerText;
                            // InvariantCulture fixes the decimal point: "2.5000" parses as 2.5 on
                            // any machine. Under a culture that uses the dot as a group separator,
                            // the same text would become 25000.
                            Item.Quantidade = Convert.ToDecimal(prod.GetElementsByTagName("qTrib")[0].InnerText, CultureInfo.InvariantCulture);
                            Item.ValorUnit = Convert.ToDecimal(prod.GetElementsByTagName("vUnTrib")[0].InnerText, CultureInfo.InvariantCulture);
                            if (prod.GetElementsByTagName("vDesc")[0] != null) 
                            {
                                Item.Desconto = Convert.ToDecimal(prod.GetElementsByTagName("vDesc")[0].InnerText, CultureInfo.InvariantCulture);
                            }
                            Item.ValorTotal = Convert.ToDecimal(prod.GetElementsByTagName("vProd")[0].InnerText, CultureInfo.InvariantCulture);
                        }

                        // Only ISSQN, PIS/PISAliq and COFINS/COFINSAliq are read. A PIS or COFINS
                        // group without its Aliq child leaves the item's PIS or COFINS fields
                        // unset.
                        foreach (System.Xml.XmlElement imposto in atr.GetElementsByTagName("imposto"))
                        {
                            foreach (System.Xml.XmlElement iss in imposto.GetElementsByTagName("ISSQN"))
                            {
                                // Once an ISSQN group exists, all five of its tags are required.
                                // vBC, vAliq and vISSQN go through invariant decimal parsing,
                                // while cMunFG and cListServ stay text.
                                Item.BaseCalculo = Convert.ToDecimal(iss.GetElementsByTagName("vBC")[0].InnerText, CultureInfo.InvariantCulture);
                                Item.Aliquota = Convert.ToDecimal(iss.GetElementsByTagName("vAliq")[0].InnerText, CultureInfo.InvariantCulture);
                                Item.IssQnValor = Convert.ToDecimal(iss.GetElementsByTagName("vISSQN")[0].InnerText, CultureInfo.InvariantCulture);
                                Item.CodigoMunicipio = iss.GetElementsByTagName("cMunFG")[0].InnerText;
                                Item.ListServ = iss.GetElementsByTagName("cListServ")[0].InnerText;

                                // Keeps the highest item rate on the document. If Modelo.Aliquota
                                // starts at 0, items at 2.00 and 5.00 raise it to 2.00 and then
                                // 5.00, and a later 3.00 leaves it at 5.00.
                                if (Item.Aliquota >= Modelo.Aliquota) 
                                {
                                    Modelo.Aliquota = Item.Aliquota;
                                }
                            }

                            foreach (System.Xml.XmlElement pis in imposto.GetElementsByTagName("PIS"))
                            {
                                foreach (System.Xml.XmlElement pisAliq in pis.GetElementsByTagName("PISAliq"))
                                {
                                    // CST is kept as text, so a leading zero such as in 01
                                    // survives.
                                    Item.PisCST = pisAliq.GetElementsByTagName("CST")[0].InnerText;
                                    Item.PisBaseCalculo = Convert.ToDecimal(pisAliq.GetElementsByTagName("vBC")[0].InnerText, CultureInfo.InvariantCulture);
                                    Item.PisAliquota = Convert.ToDecimal(pisAliq.GetElementsByTagName("pPIS")[0].InnerText, CultureInfo.InvariantCulture);
                                    Item.PisValor = Convert.ToDecimal(pisAliq.GetElementsByTagName("vPIS")[0].InnerText, CultureInfo.InvariantCulture);
                                }
                            }

                            foreach (System.Xml.XmlElement cofins in imposto.GetElementsByTagName("COFINS"))
                            {
                                foreach (System.Xml.XmlElement cofinsAliq in cofins.GetElementsByTagName("COFINSAliq"))
                                {
                                    Item.CofinsCST = cofinsAliq.GetElementsByTagName("CST")[0].InnerText;
                                    Item.CofinsBaseCalculo = Convert.ToDecimal(cofinsAliq.GetElementsByTagName("vBC")[0].InnerText, CultureInfo.InvariantCulture);
                                    Item.CofinsAliquota = Convert.ToDecimal(cofinsAliq.GetElementsByTagName("pCOFINS")[0].InnerText, CultureInfo.InvariantCulture);
                                    Item.CofinsValor = Convert.ToDecimal(cofinsAliq.GetElementsByTagName("vCOFINS")[0].InnerText, CultureInfo.InvariantCulture);
                                }
                            }
                        }

                        Modelo.Item.Add(Item);
                    }

                    // Inside each total block, ICMSTot is processed before ISSQNtot. This order
                    // matters because the deductions figure below subtracts the ValorDescontoDoc
                    // read from ICMSTot.
                    foreach (System.Xml.XmlElement total in nfeinf.GetElementsByTagName("total"))
                    {
                        foreach (System.Xml.XmlElement icmsTot in total.GetElementsByTagName("ICMSTot"))
                        {
                            if (icmsTot.GetElementsByTagName("vDesc")[0] != null)
                            {
                                Modelo.ValorDescontoDoc = Convert.ToDecimal(icmsTot.GetElementsByTagName("vDesc")[0].InnerText, CultureInfo.InvariantCulture);
                            }

                            // vNF is required whenever ICMSTot exists; vDesc is optional.
                            Modelo.ValorDocumento = Convert.ToDecimal(icmsTot.GetElementsByTagName("vNF")[0].InnerText, CultureInfo.InvariantCulture);
                        }

                        foreach (System.Xml.XmlElement issqnTot in total.GetElementsByTagName("ISSQNtot"))
                        {
                            // vServ is required in ISSQNtot. vBC is optional, and when it is
                            // absent BaseCalculo keeps its earlier value, which then feeds the
                            // deductions figure below.
                            Modelo.ValorServicos = Convert.ToDecimal(issqnTot.GetElementsByTagName("vServ")[0].InnerText, CultureInfo.InvariantCulture);

                            if (issqnTot.GetElementsByTagName("vBC")[0] != null)
                            {
                                Modelo.BaseCalculo = Convert.ToDecimal(issqnTot.GetElementsByTagName("vBC")[0].InnerText, CultureInfo.InvariantCulture);
                            }

                            // Reset first so that a missing vISS yields zero instead of a value
                            // left from construction or from an earlier total block.
                            Modelo.ValorIss = 0;
                            if (issqnTot.GetElementsByTagName("vISS")[0] != null)
                            {
                                Modelo.ValorIss = Convert.ToDecimal(issqnTot.GetElementsByTagName("vISS")[0].InnerText, CultureInfo.InvariantCulture);
                            }

                            // vPIS and vCOFINS are optional document totals, kept apart from the
                            // per-item PIS and COFINS figures.
                            if (issqnTot.GetElementsByTagName("vPIS")[0] != null) 
                            {
                                Modelo.ValorPis = Convert.ToDecimal(issqnTot.GetElementsByTagName("vPIS")[0].InnerText, CultureInfo.InvariantCulture);
                            }
                            if (issqnTot.GetElementsByTagName("vCOFINS")[0] != null)
                            {
                                Modelo.ValorCofins = Convert.ToDecimal(issqnTot.GetElementsByTagName("vCOFINS")[0].InnerText, CultureInfo.InvariantCulture);
                            }

                            // Deductions are the service value minus the discount minus the ISS
                            // base. With vServ 1000.00, vDesc 50.00 and vBC 900.00, this gives
                            // 1000 - 50 - 900 = 50.00. If vDesc or vBC was not read, the value it
                            // already held is used.
                            Modelo.ValorDeducoes = Modelo.ValorServicos - Modelo.ValorDescontoDoc - Modelo.BaseCalculo;
                        }

                        // Every withheld amount is optional, so a missing tag leaves its property
                        // as the model was built or as an earlier retTrib set it.
                        foreach (System.Xml.XmlElement retTrib in total.GetElementsByTagName("retTrib"))
                        {
                            if (retTrib.GetElementsByTagName("vRetPIS")[0] != null)
                            {
                                Modelo.ValorPisRetido = Convert.ToDecimal(retTrib.GetElementsByTagName("vRetPIS")[0].InnerText, CultureInfo.InvariantCulture);
                            }
                            if (retTrib.GetElementsByTagName("vRetCOFINS")[0] != null)
                            {
                                Modelo.ValorCofinsRetido = Convert.ToDecimal(retTrib.GetElementsByTagName("vRetCOFINS")[0].InnerText, CultureInfo.InvariantCulture);
                            }
                            if (retTrib.GetElementsByTagName("vRetCSLL")[0] != null)
                            {
                                Modelo.ValorCsllRetido = Convert.ToDecimal(retTrib.GetElementsByTagName("vRetCSLL")[0].InnerText, CultureInfo.InvariantCulture);
                            }
                            if (retTrib.GetElementsByTagName("vIRRF")[0] != null)
                            {
                                Modelo.ValorIRRetido = Convert.ToDecimal(retTrib.GetElementsByTagName("vIRRF")[0].InnerText, CultureInfo.InvariantCulture);
                            }
                            if (retTrib.GetElementsByTagName("vRetPrev")[0] != null)
                            {
                                Modelo.ValorInssRetido = Convert.ToDecimal(retTrib.GetElementsByTagName("vRetPrev")[0].InnerText, CultureInfo.InvariantCulture);
                            }
                            if (retTrib.GetElementsByTagName("vRetISSQN")[0] != null)
                            {
                                Modelo.ValorIssRetido = Convert.ToDecimal(retTrib.GetElementsByTagName("vRetISSQN")[0].InnerText, CultureInfo.InvariantCulture);
                            }
                        }
                    }

                    foreach (System.Xml.XmlElement cobr in nfeinf.GetElementsByTagName("cobr"))
                    {
                        // With several dup entries the scalar fields are overwritten in turn, so
                        // the number, due date and value each come from the last duplicate that
                        // carries that tag. They can therefore come from different entries when
                        // some tags are missing.
                        foreach (System.Xml.XmlElement dup in cobr.GetElementsByTagName("dup"))
                        {
                            if (dup.GetElementsByTagName("nDup")[0] != null)
                            {
                                Modelo.NumeroDuplicata = dup.GetElementsByTagName("nDup")[0].InnerText;
                            }
                            if (dup.GetElementsByTagName("dVenc")[0] != null)
                            {
                                // dVenc is parsed with the current culture's date rules, not the
                                // invariant culture used for amounts.
                                Modelo.VencimentoDuplicata = Convert.ToDateTime(dup.GetElementsByTagName("dVenc")[0].InnerText);
                            }
                            if (dup.GetElementsByTagName("vDup")[0] != null)
                            {
                                Modelo.ValorDuplicata = Convert.ToDecimal(dup.GetElementsByTagName("vDup")[0].InnerText, CultureInfo.InvariantCulture);
                            }
                        }
                    }

                    // Only infCpl is taken from infAdic; with several blocks, the last one that
                    // has it wins.
                    foreach (System.Xml.XmlElement infAdic in nfeinf.GetElementsByTagName("infAdic"))
                    {
                        if (infAdic.GetElementsByTagName("infCpl")[0] != null)
                        {
                            Modelo.InfComplementar = infAdic.GetElementsByTagName("infCpl")[0].InnerText;
                        }
                    }
                }
            }

            // The batch number is read from shared configuration before IncIdLote is called, so
            // the value stored is the one from before that call. If IdLote cannot convert to
            // Int32, the method throws after the whole file has been parsed, and IncIdLote is not
            // reached.
            Modelo.NumeroLote = Convert.ToInt32(ConfiguracaoEmpresa.IdLote);
            ConfiguracaoEmpresa.IncIdLote();

            return Modelo;
        }

        /// <summary>
        /// Maps a cancellation request file into a new MDoctoNFSe. Each cancNFe/infCanc block
        /// supplies the justification, NFS-e number, RPS number and series, note value, protocol,
        /// and the provider's Cnpj, municipality and municipal registration, plus an optional send
        /// date. xJust, xNfseProtoc, Cnpj, cMun and xIM are required; the rest are optional. A file
        /// with no such block returns the model as constructed.
        /// </summary>
        public MDoctoNFSe CriaModeloCancNFSe(string arquivoXML)
        {
            ModeloNFSe.MDoctoNFSe Modelo = new ModeloNFSe.MDoctoNFSe();

            XmlDocument doc = new XmlDocument();
            
            doc.Load(arquivoXML);

            foreach (System.Xml.XmlElement cnf in doc.GetElementsByTagName("cancNFe"))
            {
                foreach (System.Xml.XmlElement infCan in cnf.GetElementsByTagName("infCanc"))
                {
                    Modelo.MotivoCancelamento = infCan.GetElementsByTagName("xJust")[0].InnerText;
                    // The number is converted only when the tag exists and is non-empty, so an
                    // empty xNfseNumero leaves Numero untouched. xNfseRps has only the null check,
                    // so an empty value there throws FormatException.
                    if (infCan.GetElementsByTagName("xNfseNumero")[0] != null && infCan.GetElementsByTagName("xNfseNumero")[0].InnerText != "") 
                    { 
                        Modelo.Numero = Convert.ToInt64(infCan.GetElementsByTagName("xNfseNumero")[0].InnerText);
                    }
                    if (infCan.GetElementsByTagName("xNfseRps")[0] != null)
                    {
                        Modelo.Rps = Convert.ToInt32(infCan.GetElementsByTagName("xNfseRps")[0].InnerText);
                    }
                    if (infCan.GetElementsByTagName("xNfseRpsSerie")[0] != null)
                    {
                        Modelo.Serie = infCan.GetElementsByTagName("xNfseRpsSerie")[0].InnerText;
                    }
                    if (infCan.GetElementsByTagName("xNfseValorNota")[0] != null)
                    {
                        // Convert.ToDecimal without a culture follows the current culture.
                        // "150.00" reads as 150 where the dot is the decimal separator, but as
                        // 15000 where the dot groups thousands.
                        Modelo.ValorDocumento = Convert.ToDecimal(infCan.GetElementsByTagName("xNfseValorNota")[0].InnerText);
                    }
                    Modelo.Protocolo = infCan.GetElementsByTagName("xNfseProtoc")[0].InnerText;
                    Modelo.Prestador.Cnpj = infCan.GetElementsByTagName("Cnpj")[0].InnerText;
                    // cMun must parse as Int32; Cnpj and xIM are kept as text.
                    Modelo.Prestador.CodMun = Convert.ToInt32(infCan.GetElementsByTagName("cMun")[0].InnerText);
                    Modelo.Prestador.InscricaoMunicipal = infCan.GetElementsByTagName("xIM")[0].InnerText;
                    if (infCan.GetElementsByTagName("DataEnvioEmissao")[0] != null)
                    {
                        // DataEnvioEmissao, when present, is parsed with the current culture's
                        // date rules.
                        Modelo.DataEmissao = Convert.ToDateTime(infCan.GetElementsByTagName("DataEnvioEmissao")[0].InnerText);
                    }
                }
            }

            return Modelo;
        }

        /// <summary>
        /// Maps a protocol query file into a new MProtocoloNFSe, copying chNFe and Protocolo from
        /// each ConsultaProtocolo/LoteRPS block into Modelo.LoteRPS. Both tags are required inside
        /// a block. With several blocks the last one's values remain, and a file without them
        /// returns the model as constructed.
        /// </summary>
        public MProtocoloNFSe CriarModeloProtocolo(string arquivoXML)
        {
            ModeloNFSe.MProtocoloNFSe Modelo = new ModeloNFSe.MProtocoloNFSe();

            XmlDocument doc = new XmlDocument();

            doc.Load(arquivoXML);

            foreach (System.Xml.XmlElement cns in doc.GetElementsByTagName("ConsultaProtocolo"))
            {
                foreach (System.Xml.XmlElement lRps in cns.GetElementsByTagName("LoteRPS"))
                {
                    if (lRps != null) 
                    {
                        Modelo.LoteRPS.chNFe = lRps.GetElementsByTagName("chNFe")[0].InnerText;
                        Modelo.LoteRPS.Protocolo = lRps.GetElementsByTagName("Protocolo")[0].InnerText;
                    }
                }
            }

            return Modelo;
        }
    }
}
