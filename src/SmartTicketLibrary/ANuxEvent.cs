/*
 * Carries one reading in public fields that only the constructor fills: a value, an address, an
 * integer type and a test flag, plus three nullable integers that stay null unless the caller
 * passes them.
 */
namespace SmartTicketLibrary
{
    public class ANuxEvent
    {
        public string _Value;
        public string _Endereco;
        public int _Type;
        public bool _Test;
        public int? _nIDUtilizador;
        public int? _nTempoAtivacao;
        public int? _nNumeroEntradas;
        public ANuxEvent(string strValue, string strEndereco, int nType, bool bTest, int? nIDUtilizador=null, int? nTempoAtivacao=null, int? nNumeroEntradas=null)
        {
            _Value = strValue;
            _Endereco = strEndereco;
            _Type = nType;
            _Test = bTest;
            _nIDUtilizador = nIDUtilizador;
            _nTempoAtivacao = nTempoAtivacao;
            _nNumeroEntradas = nNumeroEntradas;
        }
    }
}
