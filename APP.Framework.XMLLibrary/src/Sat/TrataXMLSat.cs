/*
 * Converts an NF-e style XmlDocument into an MSat sale model, and an event XmlDocument into an
 * MSatCanc cancellation model. CriaModeloNFSat walks each NFe and infNFe element and fills the
 * header, emitter, recipient, one item per det with its tax groups, totals, payments and
 * additional information. The company configuration's test-environment flag decides, field group
 * by field group, whether fixed values or values read from the XML are used. Numeric text is
 * normalised by Formata2CasasDecimais and Formata4CasasDecimais. Card-company codes come from
 * RetornaCodigoEmpresaCartao, which reloads a local XML table on every call.
 */
using APP.Framework.ModeloSat;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace APP.Framework.XMLLibrary.Sat
{
    /// <summary>
    /// Stateless set of static helpers: each public method builds a fresh model from the document
    /// it is given and reads only the shared company configuration and a local card-company XML
    /// file.
    /// </summary>
    public class TrataXMLSat
    {
        /// <summary>
        /// Returns one MSat built from every NFe/infNFe pair in the document; if there are several,
        /// scalar fields are overwritten by the last one while items and payments accumulate. A
        /// document with no NFe element yields an empty, default-constructed model. Missing
        /// optional tags are skipped, but a tag holding non-numeric text where a number is parsed
        /// throws FormatException out of this method.
        /// </summary>
        public static MSat CriaModeloNFSat(XmlDocument _docXML)
        {
            // Created once before the loops, so every infNFe writes into this same object rather
            // than producing separate models.
            MSat modeloSat = new MSat();

            // GetElementsByTagName searches all descendants, so NFe elements nested at any depth
            // are found, not just direct children of the root.
            foreach (XmlElement no in _docXML.GetElementsByTagName("NFe"))
            {
                // Each infNFe runs the full fill sequence below; the order of sections does not
                // matter for correctness because each writes to separate parts of the model.
                foreach (XmlElement infNFe in no.GetElementsByTagName("infNFe"))
                {
                    //Homologacao
                    if (Database.XMLDatabase.ConfiguracaoEmpresa.AmbienteDeTestesSAT == "SIM")
                    {
                        // In the test environment the identification block ignores the XML
                        // entirely and uses fixed CNPJ, signature and register values.
                        modeloSat.Inf.Ide.CNPJ = "16716114000172";
                        modeloSat.Inf.Ide.signAC = "SGR-SAT SISTEMA DE GESTAO E RETAGUARDA DO SAT";
                        // Register number as a string; the production branch uses a different
                        // fixed value, so both paths always set it.
                        modeloSat.Inf.Ide.numeroCaixa = "123";
                    }
                    else // Produção
                    {
                        modeloSat.Inf.Ide.CNPJ = "53216453000116"; // Desenvolvimento Coperativa

                        // Production takes the signature from the company configuration instead of
                        // a fixed text, so an empty configuration value flows straight into the
                        // model.
                        modeloSat.Inf.Ide.signAC = Database.XMLDatabase.ConfiguracaoEmpresa.AssinaturaDoAplicadoComercialSat;
                        // Production always uses this fixed register number regardless of the XML
                        // content.
                        modeloSat.Inf.Ide.numeroCaixa = "000";
                    }

                    //Tabela ide
                    foreach (XmlElement ide in infNFe.GetElementsByTagName("ide"))
                    {
                        // Indexing an empty XmlNodeList returns null rather than throwing, which
                        // is what makes this null test work as an existence check; the same
                        // pattern guards every optional tag below.
                        if (ide.GetElementsByTagName("dhEmi")[0] != null)
                        {
                            // Takes only the first ten characters, the yyyy-MM-dd part of a value
                            // such as 2016-05-10T14:30:00-03:00, so time and offset are dropped;
                            // text shorter than ten characters makes Substring throw.
                            DateTime dataEmissao = Convert.ToDateTime(ide.GetElementsByTagName("dhEmi")[0].InnerText.Substring(0, 10));
                            // Fixed cutoff parsed from an ISO-style literal; Convert.ToDateTime
                            // uses the current culture, which accepts this pattern.
                            DateTime data = Convert.ToDateTime("2017-02-01");

                            // Emissions on or after the cutoff day get layout version 0.07,
                            // earlier ones 0.06; comparing dates without time means the cutoff day
                            // itself counts as the newer version.
                            if (DateTime.Compare(dataEmissao, data) >= 0)
                            {
                                 modeloSat.Inf.VersaoDadosEnt = "0.07";
                            }
                            else
                            {
                                // If no ide or dhEmi is present, VersaoDadosEnt keeps whatever
                                // default MSat gives it.
                                modeloSat.Inf.VersaoDadosEnt = "0.06";
                            }                            
                        }
                    }

                    //Tabela emit
                    XmlNodeList listaEmit = infNFe.GetElementsByTagName("emit");
                    // In the test environment the emitter CNPJ depends on the configured SAT
                    // manufacturer; the XML emit block is not read at all.
                    if (Database.XMLDatabase.ConfiguracaoEmpresa.AmbienteDeTestesSAT == "SIM")
                    {

                        // The two manufacturer checks are independent ifs; a manufacturer matching
                        // neither leaves Emit.CNPJ at its model default.
                        if (Database.XMLDatabase.ConfiguracaoEmpresa.FabricanteSat == "DIMEP")
                        {
                            modeloSat.Inf.Emit.CNPJ = "61099008000141";                        
                        }

                        if (Database.XMLDatabase.ConfiguracaoEmpresa.FabricanteSat == "BEMATECH")
                        {
                            modeloSat.Inf.Emit.CNPJ = "82373077000171"; 
                        
                        }

                        // Fixed state and municipal registrations used for every test emission,
                        // along with the ISSQN apportionment flag.
                        modeloSat.Inf.Emit.IE = "111111111111";
                        modeloSat.Inf.Emit.IM = "123123";
                        modeloSat.Inf.Emit.IndRatISSQN = "N";
                    }
                    else
                    {
                        // Production copies emitter data from every emit element; with several,
                        // the last one's values win.
                        foreach (XmlElement emit in listaEmit)
                        {

                            XmlNodeList enderEmit = emit.GetElementsByTagName("enderEmit");

                            // CNPJ is left-padded with zeros to 14 digits, so a value such as
                            // 1234567000189 becomes 01234567000189.
                            if (emit.GetElementsByTagName("CNPJ")[0] != null)
                            {
                                modeloSat.Inf.Emit.CNPJ = emit.GetElementsByTagName("CNPJ")[0].InnerText.PadLeft(14, '0');
                            }

                            if (emit.GetElementsByTagName("IE")[0] != null)
                            {
                                modeloSat.Inf.Emit.IE = emit.GetElementsByTagName("IE")[0].InnerText;
                            }

                            // IM and cRegTribISSQN are copied as raw text with no padding or
                            // validation.
                            if (emit.GetElementsByTagName("IM")[0] != null)
                            {
                                modeloSat.Inf.Emit.IM = emit.GetElementsByTagName("IM")[0].InnerText;
                            }

                            if (emit.GetElementsByTagName("cRegTribISSQN")[0] != null)
                            {
                                modeloSat.Inf.Emit.CRegTribISSQN = emit.GetElementsByTagName("cRegTribISSQN")[0].InnerText;
                            }

                            // The apportionment flag is always "N" in production too, regardless
                            // of the XML.
                            modeloSat.Inf.Emit.IndRatISSQN = "N";

                        }
                    }

                    // Collected before the branch but only iterated in production; the test branch
                    // ignores the dest block.
                    XmlNodeList listaDest = infNFe.GetElementsByTagName("dest");
                    #region DEST
                    //Tabela Dest
                    if (Database.XMLDatabase.ConfiguracaoEmpresa.AmbienteDeTestesSAT == "SIM")
                    {
                        //Preenche com valores
                        modeloSat.Inf.Dest.CNPJ = "54782337000127";
                        // Test recipient name is a fixed placeholder, and no CPF is ever set in
                        // this branch.
                        modeloSat.Inf.Dest.Nome = "Nome fantasia";
                    }
                    else
                    {
                        // Each dest element overwrites the recipient fields, so only the last
                        // dest's values remain.
                        foreach (XmlElement destinatario in listaDest)
                        {
                            // CNPJ takes priority: the CPF branch runs only when no CNPJ element
                            // exists at all, so an empty CNPJ element blocks the CPF from being
                            // read.
                            if (destinatario.GetElementsByTagName("CNPJ")[0] != null)
                            {
                                // Empty CNPJ text is skipped so a padded string of 14 zeros is
                                // never produced.
                                if (!String.IsNullOrEmpty(destinatario.GetElementsByTagName("CNPJ")[0].InnerText))
                                {
                                    modeloSat.Inf.Dest.CNPJ = destinatario.GetElementsByTagName("CNPJ")[0].InnerText.PadLeft(14, '0');
                                }
                            }
                            else if (destinatario.GetElementsByTagName("CPF")[0] != null)
                            {
                                if (!String.IsNullOrEmpty(destinatario.GetElementsByTagName("CPF")[0].InnerText))
                                {
                                       // CPF is zero-padded to 11 digits, so a 10-digit value
                                       // gains one leading zero.
                                       modeloSat.Inf.Dest.CPF = destinatario.GetElementsByTagName("CPF")[0].InnerText.PadLeft(11, '0');
                                }
                            }

                            // The name is copied independently of which document type was found.
                            if (destinatario.GetElementsByTagName("xNome")[0] != null)
                            {
                                modeloSat.Inf.Dest.Nome = destinatario.GetElementsByTagName("xNome")[0].InnerText;
                            }
                        }
                    }
                    #endregion
                    //Tabela det
                    XmlNodeList listInfDet = infNFe.GetElementsByTagName("det");
                    // Item numbers start at 1 and restart for each infNFe, because the counter is
                    // declared inside that loop.
                    int i = 1;
                    // One MSatDetalhamentoDeProdutosEServicos is created and appended per det
                    // element, in document order.
                    foreach (XmlNode infDet in listInfDet)
                    {
                        MSatDetalhamentoDeProdutosEServicos item = new MSatDetalhamentoDeProdutosEServicos();

                        // Assigned before the counter is incremented at the end of the loop body,
                        // so the first det gets "1", the second "2" and so on.
                        item.nItem = i.ToString();



                        // The cast is needed because GetElementsByTagName is defined on
                        // XmlElement, not XmlNode; det nodes returned by GetElementsByTagName are
                        // elements.
                        XmlElement det = (XmlElement)infDet;

                        //prod
                        foreach (XmlElement prod in det.GetElementsByTagName("prod"))
                        {
                            if (prod.GetElementsByTagName("cProd")[0] != null)
                            {
                                item.ProdutoServico.cProd = prod.GetElementsByTagName("cProd")[0].InnerText;
                            }

                            if (prod.GetElementsByTagName("xProd")[0] != null)
                            {
                                item.ProdutoServico.xProd = prod.GetElementsByTagName("xProd")[0].InnerText;
                            }

                            if (prod.GetElementsByTagName("NCM")[0] != null)
                            {
                                item.ProdutoServico.NCM = prod.GetElementsByTagName("NCM")[0].InnerText;
                            }

                            if (prod.GetElementsByTagName("CEST")[0] != null)
                            {
                                // CEST is carried as a labelled observation field on the item
                                // rather than as a field of its own.
                                item.ProdutoServico.ObsProdServSat.xCampoDet = "Cod. CEST";
                                item.ProdutoServico.ObsProdServSat.xTextoDet = prod.GetElementsByTagName("CEST")[0].InnerText;
                            }

                            if (prod.GetElementsByTagName("CFOP")[0] != null)
                            {
                                item.ProdutoServico.CFOP = prod.GetElementsByTagName("CFOP")[0].InnerText;
                            }

                            if (prod.GetElementsByTagName("uCom")[0] != null)
                            {
                                item.ProdutoServico.uCom = prod.GetElementsByTagName("uCom")[0].InnerText;
                            }

                            if (prod.GetElementsByTagName("qCom")[0] != null)
                            {
                                // Quantity is rewritten to four decimals, so "2" becomes "2.0000"
                                // and "1.23456" becomes "1.2346".
                                item.ProdutoServico.qCom = Formata4CasasDecimais(prod.GetElementsByTagName("qCom")[0].InnerText);
                            }

                            if (prod.GetElementsByTagName("vUnCom")[0] != null)
                            {
                                // Unit price is rewritten to two decimals, so "1.006" becomes
                                // "1.01"; this rounding is what the discount adjustment below
                                // compensates for.
                                item.ProdutoServico.vUnCom = Formata2CasasDecimais(prod.GetElementsByTagName("vUnCom")[0].InnerText);
                            }

                            // The rounding rule indicator is always "A" for every item.
                            item.ProdutoServico.indRegra = "A";

                            //Calcula e preenche o campo vDesc caso o mesmo nao contenha no xml.
                            decimal qCom = Convert.ToDecimal(prod.GetElementsByTagName("qCom")[0].InnerText, new CultureInfo("en-US"));
                            // Both values are parsed with en-US so the XML's dot decimal separator
                            // is read correctly whatever the machine culture is.
                            decimal vUnCom = Convert.ToDecimal(prod.GetElementsByTagName("vUnCom")[0].InnerText, new CultureInfo("en-US"));
                            // Reproduces the four-decimal quantity that was written to qCom;
                            // formatting uses the current culture, so any comma separator is
                            // turned back into a dot before parsing again with en-US.
                            decimal qCom4casasdecimais = Convert.ToDecimal(String.Format("{0:0.0000}", qCom).Replace(",", "."), new CultureInfo("en-US"));
                            // Reproduces the two-decimal unit price written to vUnCom, using the
                            // same format-and-reparse round trip.
                            decimal vUnCom2casasdecimais = Convert.ToDecimal(String.Format("{0:0.00}", vUnCom).Replace(",", "."), new CultureInfo("en-US"));

                            // Stays zero unless rounding made the item total larger than the exact
                            // total; it is never negative.
                            decimal vDescArredondamento = 0;

                            // Example: vUnCom 1.006 and qCom 3 give 1.01 × 3.0000 = 3.03 against
                            // an exact 3.018, so the adjustment is 0.012; with 1.004 × 3 the
                            // rounded total 3.00 is below 3.012 and no adjustment is made.
                            if ((vUnCom2casasdecimais * qCom4casasdecimais) > (vUnCom * qCom))
                            {
                                vDescArredondamento = (vUnCom2casasdecimais * qCom4casasdecimais) - (vUnCom * qCom);
                            }

                            // No rounding excess and an XML discount present: the XML discount is
                            // used as is, formatted to two decimals.
                            if (prod.GetElementsByTagName("vDesc")[0] != null && vDescArredondamento == 0)
                            {
                                item.ProdutoServico.vDesc = Formata2CasasDecimais(prod.GetElementsByTagName("vDesc")[0].InnerText);
                            }
                            else if (prod.GetElementsByTagName("vDesc")[0] != null || vDescArredondamento > 0)
                            {
                                // Reached when there is a rounding excess, with or without an XML
                                // discount; if neither exists vDesc is never assigned.
                                decimal vDesc = 0;

                                if (prod.GetElementsByTagName("vDesc")[0] != null)
                                {
                                    // Missing vDesc means the discount starts at zero and consists
                                    // only of the rounding excess.
                                    vDesc = Convert.ToDecimal(prod.GetElementsByTagName("vDesc")[0].InnerText, new CultureInfo("en-US"));

                                }

                                // Continuing the example, an XML discount of 0.50 plus the 0.012
                                // excess gives 0.512.
                                vDesc = vDesc + vDescArredondamento;

                                // Formatted to two decimals with a dot, so 0.512 becomes "0.51"
                                // and an excess-only 0.012 becomes "0.01".
                                item.ProdutoServico.vDesc = String.Format("{0:0.00}", vDesc).Replace(",", ".");

                            }

                            if (prod.GetElementsByTagName("vOutro")[0] != null)
                            {
                                // Other charges are copied only when present, normalised to two
                                // decimals.
                                item.ProdutoServico.vOutro = Formata2CasasDecimais(prod.GetElementsByTagName("vOutro")[0].InnerText);
                            }
                        }

                        //imposto
                        MDoctoSatPrItemImposto impostosSat = new MDoctoSatPrItemImposto();

                        // One tax object per item collects ICMS, PIS, COFINS and ISSQN; each group
                        // found replaces the previous value of that property, so with several
                        // matching groups the last one processed wins.
                        foreach (XmlElement xImposto in det.GetElementsByTagName("imposto"))
                        {
                            // The ICMS variants are tested in a fixed order (00, 20, 90, 40, 41,
                            // 50, 60, then the SN ones); only the last variant present with its
                            // required children ends up in the model.
                            foreach (XmlElement icms in xImposto.GetElementsByTagName("ICMS"))
                            {
                                // Imposto 00
                                foreach (XmlElement n in icms.GetElementsByTagName("ICMS00"))
                                {
                                    // ICMS00 needs orig, CST and pICMS; if any is missing the
                                    // group is silently skipped and ICMS stays as it was.
                                    if (n.GetElementsByTagName("orig")[0] != null && n.GetElementsByTagName("CST")[0] != null && n.GetElementsByTagName("pICMS")[0] != null)
                                    {
                                        // The percentage is copied as raw text, unlike PIS and
                                        // COFINS rates, which are converted below.
                                        impostosSat.ICMS = new MDoctoSatPrItemImpostoICMS()
                                        {
                                            ICMS00 = new MDoctoSatPrItemImpostoICMS00()
                                            {
                                                Orig = n.GetElementsByTagName("orig")[0].InnerText,
                                                CST = n.GetElementsByTagName("CST")[0].InnerText,
                                                pICMS = n.GetElementsByTagName("pICMS")[0].InnerText
                                            }
                                        };
                                    }

                                }

                                // Imposto 20
                                foreach (XmlElement n in icms.GetElementsByTagName("ICMS20"))
                                {
                                    // ICMS20 requires the same three children and its data is
                                    // placed in the ICMS00 shape of the model.
                                    if (n.GetElementsByTagName("orig")[0] != null && n.GetElementsByTagName("CST")[0] != null && n.GetElementsByTagName("pICMS")[0] != null)
                                    {
                                        impostosSat.ICMS = new MDoctoSatPrItemImpostoICMS()
                                        {
                                            ICMS00 = new MDoctoSatPrItemImpostoICMS00()
                                            {
                                                Orig = n.GetElementsByTagName("orig")[0].InnerText,
                                                CST = n.GetElementsByTagName("CST")[0].InnerText,
                                                pICMS = n.GetElementsByTagName("pICMS")[0].InnerText
                                            }
                                        };
                                    }
                                }

                                // Imposto 90
                                foreach (XmlElement n in icms.GetElementsByTagName("ICMS90"))
                                {
                                    // ICMS90 likewise requires orig, CST and pICMS and fills the
                                    // ICMS00 shape.
                                    if (n.GetElementsByTagName("orig")[0] != null && n.GetElementsByTagName("CST")[0] != null && n.GetElementsByTagName("pICMS")[0] != null)
                                    {
                                        impostosSat.ICMS = new MDoctoSatPrItemImpostoICMS()
                                        {
                                            ICMS00 = new MDoctoSatPrItemImpostoICMS00()
                                            {
                                                Orig = n.GetElementsByTagName("orig")[0].InnerText,
                                                CST = n.GetElementsByTagName("CST")[0].InnerText,
                                                pICMS = n.GetElementsByTagName("pICMS")[0].InnerText
                                            }
                                        };
                                    }
                                }

                                // Imposto 40
                                foreach (XmlElement n in icms.GetElementsByTagName("ICMS40"))
                                {
                                    // ICMS40 needs only orig and CST; no rate is carried for this
                                    // group.
                                    if (n.GetElementsByTagName("orig")[0] != null && n.GetElementsByTagName("CST")[0] != null)
                                    {
                                        impostosSat.ICMS = new MDoctoSatPrItemImpostoICMS()
                                        {
                                            ICMS40 = new MDoctoSatPrItemImpostoICMS40()
                                            {
                                                Orig = n.GetElementsByTagName("orig")[0].InnerText,
                                                CST = n.GetElementsByTagName("CST")[0].InnerText
                                            }
                                        };
                                    }

                                }

                                // Imposto 41
                                foreach (XmlElement n in icms.GetElementsByTagName("ICMS41"))
                                {
                                    // ICMS41 reuses the ICMS40 shape, so only origin and CST reach
                                    // the model.
                                    if (n.GetElementsByTagName("orig")[0] != null && n.GetElementsByTagName("CST")[0] != null)
                                    {
                                        impostosSat.ICMS = new MDoctoSatPrItemImpostoICMS()
                                        {
                                            ICMS40 = new MDoctoSatPrItemImpostoICMS40()
                                            {
                                                Orig = n.GetElementsByTagName("orig")[0].InnerText,
                                                CST = n.GetElementsByTagName("CST")[0].InnerText
                                            }
                                        };
                                    }

                                }

                                // Imposto 50
                                foreach (XmlElement n in icms.GetElementsByTagName("ICMS50"))
                                {
                                    // ICMS50 also maps onto the ICMS40 shape with origin and CST
                                    // only.
                                    if (n.GetElementsByTagName("orig")[0] != null && n.GetElementsByTagName("CST")[0] != null)
                                    {
                                        impostosSat.ICMS = new MDoctoSatPrItemImpostoICMS()
                                        {
                                            ICMS40 = new MDoctoSatPrItemImpostoICMS40()
                                            {
                                                Orig = n.GetElementsByTagName("orig")[0].InnerText,
                                                CST = n.GetElementsByTagName("CST")[0].InnerText
                                            }
                                        };
                                    }

                                }

                                // Imposto 60
                                foreach (XmlElement n in icms.GetElementsByTagName("ICMS60"))
                                {
                                    // ICMS60 also maps onto the ICMS40 shape with origin and CST
                                    // only.
                                    if (n.GetElementsByTagName("orig")[0] != null && n.GetElementsByTagName("CST")[0] != null)
                                    {
                                        impostosSat.ICMS = new MDoctoSatPrItemImpostoICMS()
                                        {
                                            ICMS40 = new MDoctoSatPrItemImpostoICMS40()
                                            {
                                                Orig = n.GetElementsByTagName("orig")[0].InnerText,
                                                CST = n.GetElementsByTagName("CST")[0].InnerText
                                            }
                                        };
                                    }

                                }

                                // Imposto ICMSSN102
                                foreach (XmlElement n in icms.GetElementsByTagName("ICMSSN102"))
                                {
                                    // Simples Nacional groups use CSOSN instead of CST; ICMSSN102
                                    // needs orig and CSOSN.
                                    if (n.GetElementsByTagName("orig")[0] != null && n.GetElementsByTagName("CSOSN")[0] != null)
                                    {
                                        impostosSat.ICMS = new MDoctoSatPrItemImpostoICMS()
                                        {
                                            ICMSSN102 = new MDoctoSatPrItemImpostoICMSSN102()
                                            {
                                                Orig = n.GetElementsByTagName("orig")[0].InnerText,
                                                CSOSN = n.GetElementsByTagName("CSOSN")[0].InnerText
                                            }
                                        };
                                    }
                                }

                                //Imposto ICMSSN300
                                foreach (XmlElement n in icms.GetElementsByTagName("ICMSSN300"))
                                {
                                    // ICMSSN300 is placed in the ICMSSN102 shape with origin and
                                    // CSOSN.
                                    if (n.GetElementsByTagName("orig")[0] != null && n.GetElementsByTagName("CSOSN")[0] != null)
                                    {
                                        impostosSat.ICMS = new MDoctoSatPrItemImpostoICMS()
                                        {
                                            ICMSSN102 = new MDoctoSatPrItemImpostoICMSSN102()
                                            {
                                                Orig = n.GetElementsByTagName("orig")[0].InnerText,
                                                CSOSN = n.GetElementsByTagName("CSOSN")[0].InnerText
                                            }
                                        };
                                    }
                                }

                                //Imposto ICMSSN500
                                foreach (XmlElement n in icms.GetElementsByTagName("ICMSSN500"))
                                {
                                    // ICMSSN500 is placed in the ICMSSN102 shape with origin and
                                    // CSOSN.
                                    if (n.GetElementsByTagName("orig")[0] != null && n.GetElementsByTagName("CSOSN")[0] != null)
                                    {
                                        impostosSat.ICMS = new MDoctoSatPrItemImpostoICMS()
                                        {
                                            ICMSSN102 = new MDoctoSatPrItemImpostoICMSSN102()
                                            {
                                                Orig = n.GetElementsByTagName("orig")[0].InnerText,
                                                CSOSN = n.GetElementsByTagName("CSOSN")[0].InnerText
                                            }
                                        };
                                    }
                                }

                                //Imposto ICMSSN900
                                foreach (XmlElement n in icms.GetElementsByTagName("ICMSSN900"))
                                {
                                    // ICMSSN900 is the only Simples Nacional group that also
                                    // requires and carries pICMS, copied as raw text.
                                    if (n.GetElementsByTagName("orig")[0] != null && n.GetElementsByTagName("CSOSN")[0] != null && n.GetElementsByTagName("pICMS")[0] != null)
                                    {
                                        impostosSat.ICMS = new MDoctoSatPrItemImpostoICMS()
                                        {
                                            ICMSSN900 = new MDoctoSatPrItemImpostoICMSSN900()
                                            {
                                                Orig = n.GetElementsByTagName("orig")[0].InnerText,
                                                CSOSN = n.GetElementsByTagName("CSOSN")[0].InnerText,
                                                pICMS = n.GetElementsByTagName("pICMS")[0].InnerText
                                            }
                                        };
                                    }
                                }

                            }


                            // PIS variants are tested in the order Aliq, Qtde, NT, SN, Outr; the
                            // last one present with its required children is kept.
                            foreach (XmlElement pis in xImposto.GetElementsByTagName("PIS"))
                            {
                                foreach (XmlElement n in pis.GetElementsByTagName("PISAliq"))
                                {
                                    // The percentage rate is required here because it is converted
                                    // to a fraction below.
                                    if (n.GetElementsByTagName("CST")[0] != null && n.GetElementsByTagName("vBC")[0] != null && n.GetElementsByTagName("pPIS")[0] != null)
                                    {
                                        // The XML rate is a percentage; dividing by 100 turns 1.65
                                        // into 0.0165, which is then written with four decimals as
                                        // "0.0165".
                                        decimal cPIS = Convert.ToDecimal(n.GetElementsByTagName("pPIS")[0].InnerText, new CultureInfo("en-US"));

                                        // vBC is copied as raw text while pPIS is reformatted, so
                                        // the two may differ in decimal places.
                                        impostosSat.Pis = new MDoctoSatPrItemImpostoPIS()
                                        {
                                            PISAliq = new MDoctoSatPrItemImpostoPISAliq()
                                            {
                                                CST = n.GetElementsByTagName("CST")[0].InnerText,
                                                vBC = n.GetElementsByTagName("vBC")[0].InnerText,
                                                pPIS = String.Format("{0:0.0000}", (cPIS / 100)).Replace(",", ".")
                                            }
                                        };
                                    }

                                }

                                foreach (XmlElement n in pis.GetElementsByTagName("PISQtde"))
                                {
                                    // Quantity-based PIS copies the base quantity and per-unit
                                    // rate as raw text with no conversion.
                                    if (n.GetElementsByTagName("CST")[0] != null && n.GetElementsByTagName("qBCProd")[0] != null && n.GetElementsByTagName("vAliqProd")[0] != null)
                                    {
                                        impostosSat.Pis = new MDoctoSatPrItemImpostoPIS()
                                        {
                                            PISQtde = new MDoctoSatPrItemImpostoPISQtde()
                                            {
                                                CST = n.GetElementsByTagName("CST")[0].InnerText,
                                                qBCProd = n.GetElementsByTagName("qBCProd")[0].InnerText,
                                                vAliqProd = n.GetElementsByTagName("vAliqProd")[0].InnerText
                                            }
                                        };
                                    }

                                }

                                foreach (XmlElement n in pis.GetElementsByTagName("PISNT"))
                                {
                                    // PISNT and PISSN carry only the CST.
                                    if (n.GetElementsByTagName("CST")[0] != null)
                                    {
                                        impostosSat.Pis = new MDoctoSatPrItemImpostoPIS()
                                        {
                                            PISNT = new MDoctoSatPrItemImpostoPISNT()
                                            {
                                                CST = n.GetElementsByTagName("CST")[0].InnerText,
                                            }
                                        };
                                    }

                                }

                                foreach (XmlElement n in pis.GetElementsByTagName("PISSN"))
                                {
                                    if (n.GetElementsByTagName("CST")[0] != null)
                                    {
                                        impostosSat.Pis = new MDoctoSatPrItemImpostoPIS()
                                        {
                                            PISSN = new MDoctoSatPrItemImpostoPISSN()
                                            {
                                                CST = n.GetElementsByTagName("CST")[0].InnerText,
                                            }
                                        };
                                    }

                                }

                                foreach (XmlElement n in pis.GetElementsByTagName("PISOutr"))
                                {
                                    // PISOutr applies the same percentage-to-fraction conversion
                                    // as PISAliq.
                                    if (n.GetElementsByTagName("CST")[0] != null && n.GetElementsByTagName("vBC")[0] != null && n.GetElementsByTagName("pPIS")[0] != null)
                                    {
                                        // Parsed with en-US so the dot separator is read
                                        // regardless of machine culture; non-numeric text throws
                                        // here.
                                        decimal cPIS = Convert.ToDecimal(n.GetElementsByTagName("pPIS")[0].InnerText, new CultureInfo("en-US"));

                                        impostosSat.Pis = new MDoctoSatPrItemImpostoPIS()
                                        {
                                            PISOutr = new MDoctoSatPrItemImpostoPISOutr()
                                            {
                                                CST = n.GetElementsByTagName("CST")[0].InnerText,
                                                vBC = n.GetElementsByTagName("vBC")[0].InnerText,
                                                pPIS = String.Format("{0:0.0000}", (cPIS / 100)).Replace(",", ".")
                                            }
                                        };
                                    }

                                }
                            }

                            // COFINS mirrors the PIS handling: Aliq, Qtde, NT and Outr, with the
                            // last valid group present kept.
                            foreach (XmlElement cofins in xImposto.GetElementsByTagName("COFINS"))
                            {
                                foreach (XmlElement n in cofins.GetElementsByTagName("COFINSAliq"))
                                {

                                    if (n.GetElementsByTagName("CST")[0] != null && n.GetElementsByTagName("vBC")[0] != null && n.GetElementsByTagName("pCOFINS")[0] != null)
                                    {
                                        // As with PIS, 7.60 becomes 0.076 and is written as
                                        // "0.0760".
                                        decimal cCOFINS = Convert.ToDecimal(n.GetElementsByTagName("pCOFINS")[0].InnerText, new CultureInfo("en-US"));

                                        impostosSat.Cofins = new MDoctoSatPrItemImpostoCOFINS()
                                        {
                                            COFINSAliq = new MDoctoSatPrItemImpostoCOFINAliq()
                                            {
                                                CST = n.GetElementsByTagName("CST")[0].InnerText,
                                                vBC = n.GetElementsByTagName("vBC")[0].InnerText,
                                                pCOFINS = String.Format("{0:0.0000}", (cCOFINS / 100)).Replace(",", ".")
                                            }
                                        };
                                    }
                                }

                                foreach (XmlElement n in cofins.GetElementsByTagName("COFINSQtde"))
                                {
                                    // Quantity-based COFINS values are copied as raw text.
                                    if (n.GetElementsByTagName("CST")[0] != null && n.GetElementsByTagName("qBCProd")[0] != null && n.GetElementsByTagName("vAliqProd")[0] != null)
                                    {
                                        impostosSat.Cofins = new MDoctoSatPrItemImpostoCOFINS()
                                        {
                                            COFINSQtde = new MDoctoSatPrItemImpostoCOFINSQtde()
                                            {
                                                CST = n.GetElementsByTagName("CST")[0].InnerText,
                                                qBCProd = n.GetElementsByTagName("qBCProd")[0].InnerText,
                                                vAliqProd = n.GetElementsByTagName("vAliqProd")[0].InnerText
                                            }
                                        };
                                    }

                                }

                                foreach (XmlElement n in cofins.GetElementsByTagName("COFINSNT"))
                                {
                                    // COFINSNT carries only the CST.
                                    if (n.GetElementsByTagName("CST")[0] != null)
                                    {
                                        impostosSat.Cofins = new MDoctoSatPrItemImpostoCOFINS()
                                        {
                                            COFINSNT = new MDoctoSatPrItemImpostoCOFINSNT()
                                            {
                                                CST = n.GetElementsByTagName("CST")[0].InnerText,
                                            }
                                        };
                                    }

                                }

                                foreach (XmlElement n in cofins.GetElementsByTagName("COFINSOutr"))
                                {
                                    if (n.GetElementsByTagName("CST")[0] != null && n.GetElementsByTagName("vBC")[0] != null && n.GetElementsByTagName("pCOFINS")[0] != null)
                                    {
                                        // COFINSOutr converts the percentage to a four-decimal
                                        // fraction like COFINSAliq.
                                        decimal cCOFINS = Convert.ToDecimal(n.GetElementsByTagName("pCOFINS")[0].InnerText, new CultureInfo("en-US"));

                                        impostosSat.Cofins = new MDoctoSatPrItemImpostoCOFINS()
                                        {
                                            COFINSOutr = new MDoctoSatPrItemImpostoCOFINSOutr()
                                            {
                                                CST = n.GetElementsByTagName("CST")[0].InnerText,
                                                vBC = n.GetElementsByTagName("vBC")[0].InnerText,
                                                pCOFINS = String.Format("{0:0.0000}", (cCOFINS / 100)).Replace(",", ".")
                                            }
                                        };
                                    }
                                }
                            }

                            // ISSQN is filled only when all six source children exist; a single
                            // missing one leaves ISSQN unset for the item.
                            foreach (XmlElement ISSQN in xImposto.GetElementsByTagName("ISSQN"))
                            {
                                if (ISSQN.GetElementsByTagName("vDeducao")[0] != null && ISSQN.GetElementsByTagName("vAliq")[0] != null && ISSQN.GetElementsByTagName("cMunFG")[0] != null
                                && ISSQN.GetElementsByTagName("cListServ")[0] != null && ISSQN.GetElementsByTagName("indISS")[0] != null && ISSQN.GetElementsByTagName("indIncentivo")[0] != null)
                                {
                                    // Source names differ from model names: vDeducao goes to
                                    // vDeduISSQN, indISS to cNatOp and indIncentivo to indIncFisc;
                                    // all values are raw text.
                                    impostosSat.ISSQN = new MDoctoSatPrItemImpostoISSQN()
                                    {
                                        vDeduISSQN = ISSQN.GetElementsByTagName("vDeducao")[0].InnerText,
                                        vAliq = ISSQN.GetElementsByTagName("vAliq")[0].InnerText,
                                        cMunFG = ISSQN.GetElementsByTagName("cMunFG")[0].InnerText,
                                        cListServ = ISSQN.GetElementsByTagName("cListServ")[0].InnerText,
                                        cNatOp = ISSQN.GetElementsByTagName("indISS")[0].InnerText,
                                        indIncFisc = ISSQN.GetElementsByTagName("indIncentivo")[0].InnerText

                                    };
                                }


                            }

                        }
                        // Incremented after numbering so the next det receives the following
                        // number.
                        i++;
                        // The tax object is added even when no tax group matched, so every item
                        // has exactly one Impostos entry.
                        item.Impostos.Add(impostosSat);
                        modeloSat.Inf.DetalhamentoDeProdutosEServicos.Add(item);
                    }
                    //Tabela Total
                    foreach (XmlElement total in infNFe.GetElementsByTagName("total"))
                    {
                        // Only DescAcrEntr inside total is read; other total fields are not copied
                        // into the model.
                        foreach (XmlElement xDescAcresEntr in total.GetElementsByTagName("DescAcrEntr"))
                        {
                            // An object is created only when at least one of the three values
                            // exists, so an empty DescAcrEntr leaves the model's total untouched.
                            if (xDescAcresEntr.GetElementsByTagName("vDescSubtot")[0] != null || xDescAcresEntr.GetElementsByTagName("vAcresSubtot")[0] != null || xDescAcresEntr.GetElementsByTagName("vCFeLei12747")[0] != null)
                            {
                                MDoctoSATTotalDescontoAcrescimoEntr objDescAcrescEntr = new MDoctoSATTotalDescontoAcrescimoEntr();

                                if (xDescAcresEntr.GetElementsByTagName("vDescSubtot")[0] != null)
                                {
                                    objDescAcrescEntr.vDescSubtot = xDescAcresEntr.GetElementsByTagName("vDescSubtot")[0].InnerText;
                                }
                                if (xDescAcresEntr.GetElementsByTagName("vAcresSubtot")[0] != null)
                                {
                                    objDescAcrescEntr.vAcresSubtot = xDescAcresEntr.GetElementsByTagName("vAcresSubtot")[0].InnerText;
                                }
                                if (xDescAcresEntr.GetElementsByTagName("vCFeLei12747")[0] != null)
                                {
                                    objDescAcrescEntr.vCFeLei12747 = xDescAcresEntr.GetElementsByTagName("vCFeLei12747")[0].InnerText;
                                }
                                // With several DescAcrEntr elements, the last qualifying one
                                // replaces earlier ones.
                                modeloSat.Inf.Total.DescontoAcrescimoEntr = objDescAcrescEntr;
                            }
                        }
                    }

                    //Preenche meios de pagamento
                    foreach (XmlElement pag in infNFe.GetElementsByTagName("pag"))
                    {

                        // One payment entry is added for every pag element, even if neither tpag
                        // nor vpag is present.
                        MP objModeloPagamento = new MP();
                        // Tag names are matched exactly, so only lowercase tpag and vpag elements
                        // are read here.
                        if (pag.GetElementsByTagName("tpag")[0] != null)
                        {
                            //Converte o valor conforme modelo de NF
                            string tpag = pag.GetElementsByTagName("tpag")[0].InnerText;
                            // Single-digit codes are zero-padded to two digits, so "3" becomes
                            // "03"; longer codes are kept as they are.
                            if (tpag.Length == 1)
                            {
                                tpag = String.Format("{0:00}", Convert.ToInt32(tpag));
                            }

                            // Codes of two or more characters are passed through without
                            // validation.
                            objModeloPagamento.cMP = tpag;
                        }
                        if (pag.GetElementsByTagName("vpag")[0] != null)
                        {
                            // The payment amount is copied as raw text, not normalised to two
                            // decimals.
                            objModeloPagamento.vMP = pag.GetElementsByTagName("vpag")[0].InnerText;
                        }
                        //Tratamento para preenchimento do cAdmC
                        if (pag.GetElementsByTagName("CNPJ")[0] != null)
                        {
                            // Looks up the card company by the pag CNPJ; when the table has no
                            // matching entry the null result falls through to the fallback code
                            // "001". cAdmC is left unset when pag has no CNPJ.
                            objModeloPagamento.cAdmC = RetornaCodigoEmpresaCartao(pag.GetElementsByTagName("CNPJ")[0].InnerText)?.Codigo ?? "001";
                        }

                        // Payments accumulate across all infNFe elements into the same list.
                        modeloSat.Inf.Pagamento.ListaMp.Add(objModeloPagamento);
                    }

                    //Preenche tag InforAdicionais
                    foreach (XmlElement xInfAdic in infNFe.GetElementsByTagName("infAdic"))
                    {
                        // Each infAdic with infCpl replaces InformacoesAdicionais, so the last one
                        // wins.
                        if (xInfAdic.GetElementsByTagName("infCpl")[0] != null)
                        {
                            modeloSat.Inf.InformacoesAdicionais = new MInformacoesAdicionais()
                            {
                                infCpl = xInfAdic.GetElementsByTagName("infCpl")[0].InnerText
                            };

                        }
                    }


                }
            }

            // The model is returned fully populated or, if no NFe was found, with its constructor
            // defaults.
            return modeloSat;
        }

        /// <summary>
        /// Builds a cancellation model from envEvento/evento elements: the access key of the sale
        /// to cancel comes from chCFe, identification follows the same test/production split as the
        /// sale, and the recipient comes from CNPJDEST or CPFDEST in production only.
        /// </summary>
        public static MSatCanc CriaModeloCancSat(XmlDocument _docXML)
        {
            // A single model receives every evento, so with several events the last one's values
            // remain.
            MSatCanc modeloCancSat = new MSatCanc();

            foreach (XmlElement no in _docXML.GetElementsByTagName("envEvento"))
            {
                foreach (XmlElement evento in no.GetElementsByTagName("evento"))
                {
                    if (evento.GetElementsByTagName("chCFe")[0] != null)
                    {
                        // The key is copied whether in test or production, and without padding.
                        modeloCancSat.Inf.chCanc = evento.GetElementsByTagName("chCFe")[0].InnerText;
                    }
                    //Homologacao
                    if (Database.XMLDatabase.ConfiguracaoEmpresa.AmbienteDeTestesSAT == "SIM")
                    {
                        // Test identification uses the same fixed values as the sale path, plus a
                        // fixed recipient CNPJ.
                        modeloCancSat.Inf.Ide.CNPJ = "16716114000172";
                        modeloCancSat.Inf.Ide.signAC = "SGR-SAT SISTEMA DE GESTAO E RETAGUARDA DO SAT";
                        modeloCancSat.Inf.Ide.numeroCaixa = "123";
                        modeloCancSat.Inf.Dest.CNPJ = "54782337000127";


                    }
                    else // Produção
                    {
                        modeloCancSat.Inf.Ide.CNPJ = "53216453000116";
                        // Production signature comes from configuration, as in the sale path.
                        modeloCancSat.Inf.Ide.signAC = Database.XMLDatabase.ConfiguracaoEmpresa.AssinaturaDoAplicadoComercialSat;
                        modeloCancSat.Inf.Ide.numeroCaixa = "000";

                        // CNPJDEST takes priority; CPFDEST is read only when no CNPJDEST element
                        // exists.
                        if (evento.GetElementsByTagName("CNPJDEST")[0] != null)
                        {
                            // Zero-padded to 14 digits like the sale recipient CNPJ.
                            modeloCancSat.Inf.Dest.CNPJ = evento.GetElementsByTagName("CNPJDEST")[0].InnerText.PadLeft(14, '0');
                        }
                        else if (evento.GetElementsByTagName("CPFDEST")[0] != null)
                        {
                            // Zero-padded to 11 digits like the sale recipient CPF.
                            modeloCancSat.Inf.Dest.CPF = evento.GetElementsByTagName("CPFDEST")[0].InnerText.PadLeft(11, '0');
                        }




                    }

                }
            }

            // Returns the populated model, or default values if no envEvento was found.
            return modeloCancSat;
        }

        #region Funcoes

        /// <summary>
        /// Parses dot-decimal text with en-US and rewrites it with exactly two decimals and a dot,
        /// so "10.5" becomes "10.50" and "1.236" becomes "1.24"; non-numeric text throws
        /// FormatException.
        /// </summary>
        public static string Formata2CasasDecimais(string coluna)
        {
            decimal cValor = Convert.ToDecimal(coluna, new CultureInfo("en-US"));

            // The format uses the current culture, so a comma separator is replaced by a dot to
            // keep output independent of the machine's locale.
            return String.Format("{0:0.00}", cValor).Replace(",", ".");
        }

        /// <summary>
        /// Same as Formata2CasasDecimais but with four decimals, so "2" becomes "2.0000".
        /// </summary>
        public static string Formata4CasasDecimais(string coluna)
        {
            decimal cValor = Convert.ToDecimal(coluna, new CultureInfo("en-US"));

            return String.Format("{0:0.0000}", cValor).Replace(",", ".");
        }

        /// <summary>
        /// Returns the first card-company entry whose CNPJ text equals the argument exactly, or
        /// null when none matches; the file is read from disk on every call.
        /// </summary>
        public static OperadoraCartao RetornaCodigoEmpresaCartao(string CNPJ)
        {
            //Carrega o xml das operadoras de cartao
            XDocument arquivoxml = XDocument.Load("Sat//OperadorasCartoes.xml");

            // Each OperadorasCartoes element is treated as one entry with CNPJ, Empresa and Codigo
            // children; the query is lazy and runs only when FirstOrDefault enumerates it.
            IEnumerable<XElement> nodes =
                from x in arquivoxml.Descendants("OperadorasCartoes")
                where x.Element("CNPJ").Value == CNPJ
                select x;
            // Projects matches into OperadoraCartao objects; with deferred execution only the
            // first match is actually built.
            IEnumerable<OperadoraCartao> colecao = nodes.Select(x => new OperadoraCartao
            {
                CNPJ = x.Element("CNPJ").Value,
                NomeEmpresa = x.Element("Empresa").Value,
                Codigo = x.Element("Codigo").Value
            });

            // Null signals no match, which the caller turns into its fallback code.
            return colecao.FirstOrDefault();

        }

        #endregion
    }
}
