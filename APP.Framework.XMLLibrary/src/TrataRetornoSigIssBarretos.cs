namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Leitura dos retornos do SigISS de Barretos. O web service é o mesmo sigiss_ws do SigISS de
    /// Londrina e devolve o mesmo texto ("nota|autenticidade|" ou "|erro|^"), por isso a leitura é a
    /// de <see cref="TrataRetornoSigIss"/>.
    /// </summary>
    public class TrataRetornoSigIssBarretos : TrataRetornoSigIss
    {
    }
}
