/*
 * Holds the state of one terminal as public fields that this file declares but never reads or
 * changes beyond their starting values. It also declares a snapshot type for processed tickets.
 * ATerminalEvent copies time, code, message and validity out of an AProcessarTicket into its own
 * fields, and each terminal keeps a list of these snapshots in _eventos.
 */
using System;
using System.Collections.Generic;
using TurnStileAPI;
using System.Data.SqlClient;

namespace SmartTicketLibrary
{
    public class ATerminalEvent
    {
        public DateTime _dtDataHora;
        public string _strCodigo;
        public string _strMensagem;
        public bool _bValido;

        /// <summary>
        /// obResultado must not be null; its four values are copied once, here, so later
        /// reassignments on that object do not reach this event.
        /// </summary>
        public ATerminalEvent(AProcessarTicket obResultado)
        {
            _dtDataHora = obResultado.dtMarcacao;
            _strCodigo = obResultado.strCodigo;
            _strMensagem = obResultado.strMensagem;
            _bValido = obResultado.bValido;
        }
    }

    public class ATerminal
    {
        public string _strEndereco = "";
        public string _strNome = "";
        public TiposTerminais _enModelo;
        public int _nIDTerminal;
        public bool _bEntrada;
        public bool _bSaida;
        public bool _bBilhetica;
        public bool _bAcessos;
        public bool _bInverterSentidosAbertura;
        public int _nIDZonaAcesso;
        public string _strZonaAcesso = "";
        public bool _bCancela;
        public bool _bAtivarModoCiclico;
        public int _nEntradas;
        public int _nSaidas;
        public bool _bEstado;
        public bool _bOcupado;
        /// <summary>
        /// Starting values used until a caller sets them: opening time 1, manual activation time 5,
        /// manual entries 1, and relay and reader 1.
        /// </summary>
        public int _nTempoAbertura = 1;
        public int? _nTempoAtivacaoManual = 5;
        public int? _nNumeroEntradasManual = 1;
        public string _strNumeroSerie = "";
        public int _nReleAberturaPorta = 1;
        public int _nLeitorAberturaPorta = 1;
        public DateTime _dtUltimoEstadoOcupado;
        /// <summary>
        /// Starts at 1 January 1900, while _dtUltimoEstadoOcupado starts at DateTime's default
        /// value.
        /// </summary>
        public DateTime _dtDataEstado = new DateTime(1900, 1, 1, 0, 0, 0);
        public List<ATerminalEvent> _eventos = new List<ATerminalEvent>();

        public SqlCommand _Lastcommand;
        public string _LastTipo;
        public AProcessarTicket _LastTicket;

        public string _strLeitor; //Para saber se é de acesso livre
        public bool _bRegistarPassagem;

        //Para T1000
        public T1000Properties _T1000Properties;

        //Para NUXIO
        public int _nLeitor1;
        /// <summary>
        /// The second reader has its own number, hexadecimal flag and passage-type text, matching
        /// the first reader's fields.
        /// </summary>
        public int _nLeitor2;
        public bool _bLeitor1Hexadecimal;
        public bool _bLeitor2Hexadecimal;
        public string _strLeitor1TipoPassagem;
        public string _strLeitor2TipoPassagem;
    }
}
