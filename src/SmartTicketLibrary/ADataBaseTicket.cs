/*
 * Validates codes read at turnstiles and doors against SQL Server data, opens or keeps closed the
 * passage, and records each outcome. DoProcessTicket is the entry point for terminal events: it
 * cleans the code, sets per-event flags and, by terminal model and event type, calls
 * ProcessarEvento, which opens a connection and routes the code by its length to Acessos for
 * cards, Ticket for tickets or BlueTicketValidator for imported codes. Those paths pick entry or
 * exit through DefinirTipoMarcacao, check the rules, drive relays through Open and Close, and
 * write to TerminaisEntradasTitulos, ZonasAcessoTempos, TerminaisMarcacoesAcesso and
 * TerminaisEventos. The static caches and counters are shared by every caller, and most Load
 * methods stop early while AValidatorObjects._bProcessarCodigo is set. On T1000 terminals the
 * insert or update built for a valid read is kept on the terminal and only executed when the
 * matching pass event arrives.
 */
using System;
using System.Data;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Windows.Forms;
using SmartTicketLibrary.pt.blueticket.www;
using System.Linq;
using TurnStileAPI;

namespace SmartTicketLibrary
{
    /// <summary>
    /// Holds only static members, so the caches, counters and terminal list below are one shared
    /// copy for the whole process, read and written by the load methods, the validators and the
    /// background tasks they start.
    /// </summary>
    public class ADataBaseTicket
    {
        /// <summary>
        /// Read as a list of DataRow items, each of which must carry an IDTarifa column;
        /// LoadEstatistica and LoadTitulos join those IDs into a SQL IN list, and when it is empty
        /// LoadTitulos loads nothing and LoadEstatistica falls back to its today-only query.
        /// </summary>
        public static ArrayList _arTarifas = new ArrayList();

        /// <summary>
        /// Count of ticket rows loaded by LoadTitulos whose Eliminado flag is false; LoadTitulos
        /// resets it to 0 before counting, but only when at least one tariff is listed.
        /// </summary>
        public static int _nBilhetesEmitidos = 0;
        /// <summary>
        /// Valid card entries: LoadEstatistica overwrites it with the TotalAcessosEntradas figure,
        /// and Acessos and the T1000 pass replay in DoProcessTicket add one per valid registered
        /// entry.
        /// </summary>
        public static int _nCartoesValidosEntrada = 0;
        /// <summary>
        /// Valid card exits, refreshed from TotalAcessosSaidas and incremented the same way as the
        /// entry counter when the ticket's bSentidoSaida is true.
        /// </summary>
        public static int _nCartoesValidosSaida = 0;
        /// <summary>
        /// Valid ticket entries: LoadEstatistica sets it from distinct titles with an entry, and
        /// Ticket or the T1000 pass replay add one per valid registered entry.
        /// </summary>
        public static int _nBilhetesValidosEntrada = 0;
        /// <summary>
        /// Valid ticket exits, taken from distinct titles with an exit date and incremented when a
        /// registered valid ticket read has bSentidoSaida set.
        /// </summary>
        public static int _nBilhetesValidosSaida = 0;
        /// <summary>
        /// Free-pass entries, counted in the database by the LPEN and RPEN marker codes in
        /// TerminaisEventos and incremented in memory when those markers are written.
        /// </summary>
        public static int _nEntradasLivres = 0;
        /// <summary>
        /// Free-pass exits, the counterpart counted by the LPSA and RPSA marker codes.
        /// </summary>
        public static int _nSaidasLivres = 0;
        /// <summary>
        /// Rejected card reads; only incremented when the terminal registers passages and the read
        /// is not a test, and never refreshed by LoadEstatistica.
        /// </summary>
        public static int _nCartoesInvalidos = 0;
        /// <summary>
        /// Rejected ticket reads, incremented by Ticket under the same registration conditions and
        /// likewise not reloaded from the database.
        /// </summary>
        public static int _nBilhetesInvalidos = 0;

        /// <summary>
        /// Ticket cache keyed by the Titulos.Code string with the whole DataRow as value;
        /// LoadTitulos adds or replaces entries and Ticket consults it before querying the
        /// database, and nothing in this class removes entries.
        /// </summary>
        public static Hashtable _hBilhetes = new Hashtable();
        /// <summary>
        /// Employee cache keyed both by the card number with spaces removed and by the alternative
        /// card number, both pointing at the same DataRow; Acessos checks it first, so a number
        /// also present among members or clients resolves to the employee.
        /// </summary>
        public static Hashtable _hFuncionarios = new Hashtable();
        /// <summary>
        /// Client cache keyed by the raw Cartao text, spaces kept, checked by Acessos after
        /// employees and members.
        /// </summary>
        public static Hashtable _hClientes = new Hashtable();
        /// <summary>
        /// Member cache built like the employee cache, with the main card stripped of spaces and
        /// the alternative card used as written.
        /// </summary>
        public static Hashtable _hSocios = new Hashtable();
        /// <summary>
        /// One row per access profile and zone pair, with the profile's SoPermitirEntradas and
        /// NaoAntipassback flags; Acessos filters it with DataTable.Select on IDZonaAcesso and
        /// IDPerfilAcesso.
        /// </summary>
        public static DataTable _dtPerfisZonasAcesso= new DataTable();
        /// <summary>
        /// Weekday time windows per tariff line; Ticket rejects a ticket whose tariff line has rows
        /// here unless one of them matches the current weekday and time.
        /// </summary>
        public static DataTable _dtTiposTituloDiasSemana = new DataTable();

        /// <summary>
        /// Carregar as tarifas válidas no sistema
        /// </summary>
        /// <param name="myConn"></param>
        /// <returns></returns>
        public static DataTable LoadTarifasValidas(SqlConnection myConn)
        {
            // Filled by one query and returned; the caller decides where the rows go, nothing here
            // stores them in the static fields.
            DataTable dt = new DataTable();


            // A tariff is returned when it is active, validates entries and the current moment
            // lies between its start date plus start time minus the opening lead
            // (HoraInicioAbertura) and its end date plus end time; with a 20:00 start and a 01:00
            // lead, the tariff is listed from 19:00.
            SqlDataAdapter adapter = new SqlDataAdapter("SELECT dbo.Tarifas.IDTarifa, dbo.Tarifas.Descricao, dbo.Tarifas.QuotaValida, dbo.Lotacoes.Lotacao,\r\n" +
                "dbo.Tarifas.ValidadeIni + dbo.Tarifas.HoraInicio AS ValidadeIni, dbo.Tarifas.ValidadeFim + dbo.Tarifas.HoraFim AS ValidadeFim FROM dbo.Tarifas \r\n" +
                "INNER JOIN dbo.Eventos ON dbo.Tarifas.IDEvento = dbo.Eventos.IDEvento LEFT JOIN dbo.Lotacoes ON dbo.Eventos.IDLotacao = dbo.Lotacoes.IDLotacao \r\n" +
                "WHERE ValidadeIni+HoraInicio-HoraInicioAbertura <=@DataHora AND ValidadeFim+HoraFim>=@DataHora AND Activa=1 AND ValidarEntradas=1 \r\n" +
                "ORDER BY  ValidadeIni, HoraInicio, dbo.Tarifas.Descricao", myConn);
            // DateTime.Now is taken once, when the command is built, so each call can return a
            // different set as tariffs open and close during the day.
            adapter.SelectCommand.Parameters.AddWithValue("@DataHora", DateTime.Now);
            adapter.Fill(dt);

            // An empty table is returned when no tariff is in its window; SQL errors propagate to
            // the caller because nothing here catches them.
            return dt;
        }

        /// <summary>
        /// Carregar os terminais
        /// </summary>
        /// <param name="myConn"></param>
        /// <returns></returns>
        public static List<ATerminal> LoadTerminais(SqlConnection myConn)
        {
            // Replaces the static arTerminais list with a new one, so terminals loaded earlier,
            // with their busy flags and stored last commands, are no longer in the shared list;
            // anyone still holding the old objects keeps them.
            arTerminais = new List<ATerminal>();

            DataTable dt = new DataTable();

            // Only active terminals of the listed models are loaded, ordered by name; the LEFT
            // OUTER JOIN keeps terminals without an access zone, whose zone description then comes
            // back as DBNull.
            SqlDataAdapter adapter = new SqlDataAdapter("SELECT dbo.ZonasAcesso.Descricao, dbo.Terminais.*\r\n" +
                "FROM            dbo.Terminais LEFT OUTER JOIN\r\n                         dbo.ZonasAcesso ON dbo.Terminais.IDZonaAcesso = dbo.ZonasAcesso.IDZonaAcesso WHERE Activo=1 AND Modelo IN ('NuxIO','NuxVirtual','PDA','T1000','COM','S-IO II') ORDER BY dbo.Terminais.Nome", myConn);
            adapter.Fill(dt);

            foreach (DataRow drTerminal in dt.Rows)
            {
                ATerminal obATerminal = new ATerminal();
                // The stored model text contains a space and a hyphen, which an enum member name
                // cannot, so it is mapped by hand; every other listed model is parsed by name and
                // must match a TiposTerminais member exactly.
                if (drTerminal["Modelo"].ToString() == "S-IO II")
                {
                    obATerminal._enModelo = TiposTerminais.SIOII;
                }
                else
                {
                    // Enum.Parse throws when the text has no matching member, which would end the
                    // whole load; the model filter in the query keeps the values to the handled
                    // names.
                    obATerminal._enModelo = (TiposTerminais)Enum.Parse(typeof(TiposTerminais), drTerminal["Modelo"].ToString());
                }
                obATerminal._nIDTerminal = Convert.ToInt32(drTerminal["IDTerminal"]);
                // Text columns that are NULL become empty strings, so later code can compare and
                // concatenate them without null checks.
                obATerminal._strZonaAcesso = drTerminal["Descricao"] == DBNull.Value ? "" : drTerminal["Descricao"].ToString();
                obATerminal._strEndereco = drTerminal["Endereco"] == DBNull.Value ? "" : drTerminal["Endereco"].ToString();
                obATerminal._strNome = drTerminal["Nome"] == DBNull.Value ? "" : drTerminal["Nome"].ToString();
                // Boolean columns treat NULL as false, so a terminal with no Entrada value is not
                // an entry terminal.
                obATerminal._bEntrada = drTerminal["Entrada"] != DBNull.Value && Convert.ToBoolean(drTerminal["Entrada"]);
                obATerminal._bSaida = drTerminal["Saida"] != DBNull.Value && Convert.ToBoolean(drTerminal["Saida"]);
                obATerminal._bBilhetica = drTerminal["Bilhetica"] != DBNull.Value && Convert.ToBoolean(drTerminal["Bilhetica"]);
                obATerminal._bAcessos = drTerminal["Acessos"] != DBNull.Value && Convert.ToBoolean(drTerminal["Acessos"]);
                obATerminal._bInverterSentidosAbertura = drTerminal["InverterSentidosAbertura"] != DBNull.Value && Convert.ToBoolean(drTerminal["InverterSentidosAbertura"]);
                // Opening time in seconds, default 1; Close and the cyclic modes multiply it by
                // 1000 for Task.Delay, so a value of 3 holds the relays for 3000 ms.
                obATerminal._nTempoAbertura = drTerminal["TempoAbertura"] == DBNull.Value ? 1 : Convert.ToInt32(drTerminal["TempoAbertura"]);
                obATerminal._bCancela = drTerminal["Cancela"] != DBNull.Value && Convert.ToBoolean(drTerminal["Cancela"]);
                obATerminal._bAtivarModoCiclico = drTerminal["AtivarModoCiclico"] != DBNull.Value && Convert.ToBoolean(drTerminal["AtivarModoCiclico"]);
                // Terminals without a zone get -1; Acessos only enforces the profile-zone check
                // when the zone is above 0, and ProcessarZonasAcessoHorarios never finds -1 among
                // the free zones.
                obATerminal._nIDZonaAcesso = drTerminal["IDZonaAcesso"] == DBNull.Value ? (-1) : Convert.ToInt32(drTerminal["IDZonaAcesso"]);
                // Reader direction codes, -1 when missing; DefinirTipoMarcacao reads 0 as entry
                // and 1 as exit, so -1 gives neither direction on a T1000 configured for both.
                obATerminal._nLeitor1 = drTerminal["Leitor1"] == DBNull.Value ? (-1) : Convert.ToInt32(drTerminal["Leitor1"]);
                obATerminal._nLeitor2 = drTerminal["Leitor2"] == DBNull.Value ? (-1) : Convert.ToInt32(drTerminal["Leitor2"]);
                // When set, ProcessarEventoConn converts an even-length code from that reader from
                // hexadecimal to decimal before routing it.
                obATerminal._bLeitor1Hexadecimal = drTerminal["Leitor1Hexadecimal"] != DBNull.Value && Convert.ToBoolean(drTerminal["Leitor1Hexadecimal"]);
                obATerminal._bLeitor2Hexadecimal = drTerminal["Leitor2Hexadecimal"] != DBNull.Value && Convert.ToBoolean(drTerminal["Leitor2Hexadecimal"]);
                // Compared with "LeftPassage" and "RightPassage" to decide which T1000 passage a
                // reader controls, both when checking the pass mode and when unlocking in Open.
                obATerminal._strLeitor1TipoPassagem = drTerminal["Leitor1TipoPassagem"] == DBNull.Value ? "" : drTerminal["Leitor1TipoPassagem"].ToString();
                obATerminal._strLeitor2TipoPassagem = drTerminal["Leitor2TipoPassagem"] == DBNull.Value ? "" : drTerminal["Leitor2TipoPassagem"].ToString();
                obATerminal._strNumeroSerie = drTerminal["NumeroSerie"] == DBNull.Value ? "" : drTerminal["NumeroSerie"].ToString();
                // Relay and reader numbers used by the S-IO II branches of Open and Close, each
                // defaulting to 1 when NULL.
                obATerminal._nReleAberturaPorta = drTerminal["ReleAberturaPorta"] == DBNull.Value ? 1 : Convert.ToInt32(drTerminal["ReleAberturaPorta"]);
                obATerminal._nLeitorAberturaPorta = drTerminal["LeitorAberturaPorta"] == DBNull.Value ? 1 : Convert.ToInt32(drTerminal["LeitorAberturaPorta"]);

                arTerminais.Add(obATerminal);
            }

            // The same list object is stored in the static field and returned, so changes made
            // through either reference are seen by both.
            return arTerminais;

        }

        /// <summary>
        /// Carregar as estatisticas do evento
        /// </summary>
        /// <param name="myconn"></param>
        public static void LoadEstatistica(SqlConnection myconn)
        {
            // Clears the shared list of repeated codes each time statistics are reloaded.
            AValidatorObjects._arCodigosRepetidos.Clear();


            string query = string.Empty;

            // Default counting window: from midnight today up to the moment of the call.
            DateTime datade = DateTime.Now.Date;
            DateTime dataate = DateTime.Now;

            // Default query, used when no tariffs are listed or their window cannot be computed:
            // ticket entries and exits counted by date equal to today, valid card marks by type EN
            // or SA inside the window, and free passes by marker code for today.
            query = @"SELECT     (SELECT     COUNT(DISTINCT dbo.TerminaisEntradasTitulos.IDTitulo) AS TotalTitulosEntradas
                    FROM          dbo.TerminaisEntradasTitulos WHERE DataEntrada=@Data
                    ) AS TotalTitulosEntradas,
                        (SELECT     COUNT(DISTINCT TerminaisEntradasTitulos_1.IDTitulo) AS TotalTitulosSaidas
                        FROM          dbo.TerminaisEntradasTitulos AS TerminaisEntradasTitulos_1 WHERE TerminaisEntradasTitulos_1.DataSaida=@Data) AS TotalTitulosSaidas,
                        (SELECT     COUNT(*) AS TotalAcessos
                        FROM          dbo.TerminaisMarcacoesAcesso
                        WHERE   MarcacaoValida=1 AND Tipo='EN' AND (Data+Hora >= @DataHoraInicio) AND (Data+Hora <= @DataHoraFim)) AS TotalAcessosEntradas,
                        (SELECT     COUNT(*) AS TotalAcessos
                        FROM          dbo.TerminaisMarcacoesAcesso
                        WHERE   MarcacaoValida=1 AND Tipo='SA' AND (Data+Hora >= @DataHoraInicio) AND (Data+Hora <= @DataHoraFim)) AS TotalAcessosSaidas,
                        (SELECT     COUNT(*) AS TotalEntradasLivres
                        FROM          dbo.TerminaisEventos
                        WHERE      (Cartao = 'LPEN' OR Cartao = 'RPEN') AND (Data = @Data)) AS TotalEntradasLivres,
                        (SELECT     COUNT(*) AS TotalSaidasLivres
                        FROM          dbo.TerminaisEventos
                        WHERE      (Cartao = 'LPSA' OR Cartao = 'RPSA') AND (Data = @Data)) AS TotalSaidasLivres";

            // With tariffs listed, the window is widened to the tariffs' whole validity and ticket
            // counts are tied to their tariff lines instead of to today's date.
            if (_arTarifas.Count > 0)
            {
                string strWhere = "";

                // Builds the IN list by putting a comma before every ID but the first: rows with
                // IDTarifa 3, 7 and 9 give "3,7,9".
                bool bPrimeiro = true;
                foreach (DataRow dr in _arTarifas)
                {
                    if (!bPrimeiro)
                    {
                        strWhere += ",";
                    }

                    bPrimeiro = false;
                    strWhere += dr["IDTarifa"].ToString();
                }

                // Earliest opening of the listed active tariffs: start date plus start time minus
                // the opening lead.
                SqlCommand command = new SqlCommand("SELECT  MIN(ValidadeIni + HoraInicio - HoraInicioAbertura) FROM dbo.Tarifas WHERE IDTarifa IN (" + strWhere + ") AND (Activa = 1)", myconn);
                object obValidadeIni = command.ExecuteScalar();

                // Latest close: end date plus end time, with the opening lead added on this side
                // as well, so the window ends later than the tariffs themselves.
                command = new SqlCommand("SELECT  MAX(ValidadeFim + HoraFim + HoraInicioAbertura) FROM dbo.Tarifas WHERE IDTarifa IN (" + strWhere + ") AND (Activa = 1)", myconn);
                object obValidadeFim = command.ExecuteScalar();

                // MIN and MAX return NULL when none of the listed tariffs is active, and then the
                // default window and query stay in place.
                if (obValidadeIni != DBNull.Value && obValidadeFim != DBNull.Value)
                {
                    datade = Convert.ToDateTime(obValidadeIni);
                    dataate = Convert.ToDateTime(obValidadeFim);

                    // Per-tariff query: distinct titles with any entry on the tariffs' lines,
                    // distinct titles with a non-null exit date, and card marks and free passes
                    // inside the computed window, with no restriction to today.
                    query = @"SELECT     (SELECT     COUNT(DISTINCT dbo.TerminaisEntradasTitulos.IDTitulo) AS TotalTitulosEntradas
                    FROM          dbo.TerminaisEntradasTitulos INNER JOIN
                                            dbo.TarifasLinhas ON dbo.TerminaisEntradasTitulos.IDTarifaLinha = dbo.TarifasLinhas.IDTarifaLinha
                    WHERE      dbo.TarifasLinhas.IDTarifa IN (" + strWhere + @") ) AS TotalTitulosEntradas,
                        (SELECT     COUNT(DISTINCT TerminaisEntradasTitulos_1.IDTitulo) AS TotalTitulosSaidas
                        FROM          dbo.TerminaisEntradasTitulos AS TerminaisEntradasTitulos_1 INNER JOIN
                                                dbo.TarifasLinhas AS TarifasLinhas_1 ON TerminaisEntradasTitulos_1.IDTarifaLinha = TarifasLinhas_1.IDTarifaLinha
                        WHERE      TarifasLinhas_1.IDTarifa IN (" + strWhere + @") AND (TerminaisEntradasTitulos_1.DataSaida IS NOT NULL)) AS TotalTitulosSaidas,
                        (SELECT     COUNT(*) AS TotalAcessos
                        FROM          dbo.TerminaisMarcacoesAcesso
                        WHERE   MarcacaoValida=1 AND Tipo='EN' AND (Data+Hora >= @DataHoraInicio) AND (Data+Hora <= @DataHoraFim) ) AS TotalAcessosEntradas,
                        (SELECT     COUNT(*) AS TotalAcessos
                        FROM          dbo.TerminaisMarcacoesAcesso
                        WHERE   MarcacaoValida=1 AND Tipo='SA' AND (Data+Hora >= @DataHoraInicio) AND (Data+Hora <= @DataHoraFim) ) AS TotalAcessosSaidas,
                        (SELECT     COUNT(*) AS TotalEntradasLivres
                        FROM          dbo.TerminaisEventos
                        WHERE      (Cartao = 'LPEN' OR Cartao = 'RPEN') AND (Data+Hora >= @DataHoraInicio) AND (Data+Hora <= @DataHoraFim)) AS TotalEntradasLivres,
                        (SELECT     COUNT(*) AS TotalSaidasLivres
                        FROM          dbo.TerminaisEventos
                        WHERE      (Cartao = 'LPSA' OR Cartao = 'RPSA') AND (Data+Hora >= @DataHoraInicio) AND (Data+Hora <= @DataHoraFim)) AS TotalSaidasLivres";
                }
            }

            DataTable dt = new DataTable();
            SqlDataAdapter adapter = new SqlDataAdapter(query, myconn);
            // @Data is read only by the default query; @DataHoraInicio and @DataHoraFim carry
            // either today's window or the tariff window.
            adapter.SelectCommand.Parameters.AddWithValue("@Data", DateTime.Now.Date);
            adapter.SelectCommand.Parameters.AddWithValue("@DataHoraInicio", datade);
            adapter.SelectCommand.Parameters.AddWithValue("@DataHoraFim", dataate);

            // Both queries are made only of scalar subqueries, so the result holds exactly one
            // row.
            adapter.Fill(dt);

            if (dt.Rows.Count > 0)
            {
                // Each total is copied into its static counter, with NULL read as 0, overwriting
                // whatever was counted in memory since the last load.
                _nCartoesValidosEntrada = dt.Rows[0]["TotalAcessosEntradas"] == DBNull.Value ? 0 : Convert.ToInt32(dt.Rows[0]["TotalAcessosEntradas"]);
                _nCartoesValidosSaida = dt.Rows[0]["TotalAcessosSaidas"] == DBNull.Value ? 0 : Convert.ToInt32(dt.Rows[0]["TotalAcessosSaidas"]);
                _nBilhetesValidosEntrada = dt.Rows[0]["TotalTitulosEntradas"] == DBNull.Value ? 0 : Convert.ToInt32(dt.Rows[0]["TotalTitulosEntradas"]);
                _nBilhetesValidosSaida = dt.Rows[0]["TotalTitulosSaidas"] == DBNull.Value ? 0 : Convert.ToInt32(dt.Rows[0]["TotalTitulosSaidas"]);
                _nEntradasLivres = dt.Rows[0]["TotalEntradasLivres"] == DBNull.Value ? 0 : Convert.ToInt32(dt.Rows[0]["TotalEntradasLivres"]);
                _nSaidasLivres = dt.Rows[0]["TotalSaidasLivres"] == DBNull.Value ? 0 : Convert.ToInt32(dt.Rows[0]["TotalSaidasLivres"]);
            }

        }

        /// <summary>
        /// Carregar os titulos a comparar pelo sistema
        /// </summary>
        /// <param name="myconn"></param>
        public static void LoadTitulos(SqlConnection myconn)
        {
            // Comma-separated list of the tariff IDs, built the same way as in LoadEstatistica.
            string strWhere = "";

            bool bPrimeiro = true;
            foreach (DataRow dr in _arTarifas)
            {
                if (!bPrimeiro)
                {
                    strWhere += ",";
                }

                bPrimeiro = false;
                strWhere += dr["IDTarifa"].ToString();
            }
          

            // Without tariffs nothing is queried: _hBilhetes keeps its previous entries and
            // _nBilhetesEmitidos keeps its previous value.
            if (_arTarifas.Count > 0)
            {
                DataTable dt = new DataTable();

                // Loads every title on an active tariff of type S among the listed tariffs, with
                // tariff and ticket-type settings joined in; HoraInicio is the tariff start time
                // minus the opening lead, or midnight on 1900-01-01 when either is NULL.
                SqlDataAdapter adapter = new SqlDataAdapter(@"SELECT     dbo.Titulos.IDTitulo, dbo.Titulos.Data, dbo.Titulos.Hora, dbo.Titulos.TipoTitulo, dbo.Titulos.IDTarifa, dbo.Titulos.Tarifa, dbo.Titulos.TipoTarifa, 
                    dbo.Titulos.TipoPagamento, dbo.Titulos.ValorIVA, dbo.Titulos.Valor, dbo.Titulos.Duracao, dbo.Titulos.IDCliente, dbo.Titulos.IDFactura, 
                    dbo.Titulos.IDVisitante, dbo.Titulos.Utilizador, dbo.Titulos.PontoVenda, dbo.Titulos.NumImpressoes, dbo.Titulos.TipoLotacao, dbo.Titulos.IDEntidade, 
                    dbo.Titulos.Saldo, dbo.Titulos.Eliminado, dbo.Titulos.IDTarifaLinha, dbo.Titulos.IDSocio, dbo.Titulos.IDLugar, dbo.Titulos.Porta, dbo.Titulos.Lotacao, 
                    dbo.Titulos.Sector, dbo.Titulos.Fila, dbo.Titulos.Lugar, dbo.TarifasLinhas.IDSector, ISNULL(dbo.Tarifas.HoraInicio - dbo.Tarifas.HoraInicioAbertura, 
                    '1900-1-1') AS HoraInicio, dbo.Tarifas.HoraFim, dbo.Tarifas.ValidadeIni, dbo.Tarifas.ValidadeFim, dbo.Tarifas.ValidarEntradas, 
                    dbo.Tarifas.ValidarSaidas, dbo.Tarifas.EntradasIlimitadas, dbo.TiposTitulo.NumeroEntradas, dbo.TiposTitulo.EntradaDia, dbo.TiposTitulo.Entrada1Dia, 
                    dbo.TiposTitulo.ExpirarEntradas, dbo.TiposTitulo.Ativar2Reles, dbo.Tarifas.IDPerfilAcesso, dbo.Titulos.Code, dbo.TiposTitulo.ValidadeDias 
                    , dbo.TiposTitulo.ValidarTerminaisCancela, dbo.TiposTitulo.ValidarDatas, dbo.TiposTitulo.ValidarHoras, dbo.TiposTitulo.ValidarDataInicio, dbo.TiposTitulo.ValidarDataFim, dbo.TiposTitulo.ValidarHoraInicio, dbo.TiposTitulo.ValidarHoraFim, dbo.TiposTitulo.ValidarEmissao
                    , dbo.Titulos.ValidadeDataInicio, dbo.Titulos.ValidadeDataFim, dbo.Titulos.ValidadeHoraInicio, dbo.Titulos.ValidadeHoraFim
FROM         dbo.TiposTitulo INNER JOIN
                    dbo.TarifasLinhas ON dbo.TiposTitulo.IDTipoTitulo = dbo.TarifasLinhas.IDTipoTitulo LEFT OUTER JOIN
                    dbo.Tarifas ON dbo.TarifasLinhas.IDTarifa = dbo.Tarifas.IDTarifa RIGHT OUTER JOIN
                    dbo.Titulos ON dbo.TarifasLinhas.IDTarifaLinha = dbo.Titulos.IDTarifaLinha WHERE (dbo.Tarifas.Activa = 1) AND Tarifas.Tipo='S' AND dbo.Tarifas.IDTarifa IN (" + strWhere + ")", myconn);

                // These rows become the values of _hBilhetes, and Ticket later reads their columns
                // by name, so a column added to the checks in Ticket or IN_Ticket also has to be
                // selected here.
                adapter.Fill(dt);
                
                // Reset before the loop; if the loop stops early because a code is being
                // processed, the count covers only the rows handled so far.
                _nBilhetesEmitidos = 0;

                foreach (DataRow dataRow in dt.Rows)
                {
                    // DoProcessTicket sets this flag while it handles a code; returning here
                    // leaves the cache partly refreshed, with rows not yet reached still holding
                    // their previous values.
                    if (AValidatorObjects._bProcessarCodigo)
                        return;
                    // Insert or replace keyed by Code, so a code returned twice keeps the last row
                    // read.
                    if (_hBilhetes.ContainsKey(dataRow["Code"].ToString()))
                    {
                        _hBilhetes[dataRow["Code"].ToString()] = dataRow;
                    }
                    else
                    {
                        _hBilhetes.Add(dataRow["Code"].ToString(), dataRow);
                    }


                    // Only titles not marked deleted are counted as issued; deleted ones are still
                    // cached so Ticket can reject them with a specific message.
                    if (!Convert.ToBoolean(dataRow["Eliminado"]))
                    {
                        _nBilhetesEmitidos++;
                    }
                }
            }
        }

        /// <summary>
        /// Carregar os funcionarios autorizados
        /// </summary>
        /// <param name="myConn"></param>
        public static void LoadAutorizados(SqlConnection myConn)
        {
            DataTable dt = new DataTable();

            // Only active employees, ordered by card number.
            SqlDataAdapter adapter = new SqlDataAdapter("SELECT IDFuncionario,Nome,IDEntidade,Cartao,IDPerfilAcesso,CartaoAlternativo FROM Funcionarios WHERE Activo=1 ORDER BY Cartao", myConn);
            adapter.Fill(dt);

            foreach (DataRow dataRow in dt.Rows)
            {
                // Stops the reload between rows while a code is being processed, leaving the cache
                // with a mix of old and new rows.
                if (AValidatorObjects._bProcessarCodigo)
                    return;
                string strCartao = dataRow["Cartao"].ToString();
                // Spaces are removed because DoProcessTicket keeps only letters and digits of a
                // scanned code, so a card stored as "12 34" is found when "1234" is read.
                strCartao = strCartao.Replace(" ", "");

                if (_hFuncionarios.ContainsKey(strCartao))
                {
                    _hFuncionarios[strCartao] = dataRow;
                }
                else
                {
                    _hFuncionarios.Add(strCartao, dataRow);
                }

                // The alternative card number is used as written, without removing spaces, and the
                // same row is stored under it so either card resolves to the employee.
                if (_hFuncionarios.ContainsKey(dataRow["CartaoAlternativo"].ToString()))
                {
                    _hFuncionarios[dataRow["CartaoAlternativo"].ToString()] = dataRow;
                }
                else
                {
                    _hFuncionarios.Add(dataRow["CartaoAlternativo"].ToString(), dataRow);
                }
            }
        }

        /// <summary>
        /// Carregar os socios emitidos no evento
        /// </summary>
        /// <param name="myConn"></param>
        public static void LoadSocios(SqlConnection myConn)
        {
            DataTable dt = new DataTable();

            // Active members, with their access profile; PermitirBilhetica is loaded with the rest
            // of the row.
            SqlDataAdapter adapter = new SqlDataAdapter("SELECT IDSocio,Nome,IDEntidade,Cartao,PermitirBilhetica,IDPerfilAcesso,CartaoAlternativo FROM Socios WHERE Activo=1 ORDER BY Cartao", myConn);
            adapter.Fill(dt);

            foreach (DataRow dataRow in dt.Rows)
            {
                // Same early stop as the employee load.
                if (AValidatorObjects._bProcessarCodigo)
                    return;

                string strCartao = dataRow["Cartao"].ToString();
                // Main card stripped of spaces to match the scanned form, as for employees.
                strCartao = strCartao.Replace(" ", "");

                if (_hSocios.ContainsKey(strCartao))
                {
                    _hSocios[strCartao] = dataRow;
                }
                else
                {
                    _hSocios.Add(strCartao, dataRow);
                }
                // The alternative card points to the same member row as the main card.
                if (_hSocios.ContainsKey(dataRow["CartaoAlternativo"].ToString()))
                {
                    _hSocios[dataRow["CartaoAlternativo"].ToString()] = dataRow;
                }
                else
                {
                    _hSocios.Add(dataRow["CartaoAlternativo"].ToString(), dataRow);
                }
            }
        }

        /// <summary>
        /// Carregar os clientes emitidos no evento
        /// </summary>
        /// <param name="myConn"></param>
        public static void LoadClientes(SqlConnection myConn)
        {
            DataTable dt = new DataTable();

            // Active clients; unlike employees and members only one card column is loaded.
            SqlDataAdapter adapter = new SqlDataAdapter("SELECT IDCliente,Nome,IDEntidade,Cartao,IDPerfilAcesso FROM Clientes WHERE Activo=1 ORDER BY Cartao", myConn);
            adapter.Fill(dt);

            foreach (DataRow dataRow in dt.Rows)
            {
                if (AValidatorObjects._bProcessarCodigo)
                    return;
                // Keyed by the raw Cartao text, so a client card stored with spaces does not match
                // a scanned code, from which spaces are always removed.
                if (_hClientes.ContainsKey(dataRow["Cartao"].ToString()))
                {
                    _hClientes[dataRow["Cartao"].ToString()] = dataRow;
                }
                else
                {
                    _hClientes.Add(dataRow["Cartao"].ToString(), dataRow);
                }
            }
        }

        public static void LoadPerfisAcesso(SqlConnection myConn)
        {
            // Skipped entirely while a code is being processed, keeping the previous table.
            if (AValidatorObjects._bProcessarCodigo)
                return;

            // A new table replaces the field, so a caller that already read the old reference
            // keeps using the old rows.
            _dtPerfisZonasAcesso = new DataTable();

            // INNER JOIN, so a profile with no zones has no rows; Acessos then rejects its
            // employees at any zoned terminal and shows the default "Zona de acesso" message.
            SqlDataAdapter adapter = new SqlDataAdapter(@"SELECT dbo.PerfisAcessoZonas.IDZonaAcesso, dbo.PerfisAcesso.IDPerfilAcesso,PerfisAcesso.SoPermitirEntradas,
PerfisAcesso.NaoAntipassback, dbo.PerfisAcesso.Nome, dbo.PerfisAcesso.Descricao FROM dbo.PerfisAcesso INNER JOIN dbo.PerfisAcessoZonas ON 
dbo.PerfisAcesso.IDPerfilAcesso = dbo.PerfisAcessoZonas.IDPerfilAcesso", myConn);
            adapter.Fill(_dtPerfisZonasAcesso);
        }

        public static void LoadTiposTituloDiasSemana(SqlConnection myConn)
        {
            if (AValidatorObjects._bProcessarCodigo)
                return;

            // Replaced as a whole, as with the profile table.
            _dtTiposTituloDiasSemana = new DataTable();

            // DiaSemana is compared in Ticket with the integer value of .NET DayOfWeek, so 0
            // stands for Sunday and 6 for Saturday; HoraInicio and HoraFim are compared against
            // the current time on the 1900-01-01 base.
            SqlDataAdapter adapter = new SqlDataAdapter(@"SELECT  dbo.TiposTituloDiasSemana.DiaSemana, dbo.TarifasLinhas.IDTarifaLinha, dbo.TiposTituloDiasSemana.HoraInicio, dbo.TiposTituloDiasSemana.HoraFim
FROM            dbo.TiposTituloDiasSemana INNER JOIN dbo.TiposTitulo ON dbo.TiposTituloDiasSemana.IDTipoTitulo = dbo.TiposTitulo.IDTipoTitulo INNER JOIN
                         dbo.TarifasLinhas ON dbo.TiposTitulo.IDTipoTitulo = dbo.TarifasLinhas.IDTipoTitulo", myConn);
            adapter.Fill(_dtTiposTituloDiasSemana);
        }

        /// <summary>
        /// Guarda os eventos nos NUXIO
        /// </summary>
        /// <param name="myConn"></param>
        /// <param name="obAProcessarTicket"></param>
        /// <param name="obATerminal"></param>
        private static void SetTerminalEvento(SqlConnection myConn, AProcessarTicket obAProcessarTicket, ATerminal obATerminal)
        {
            try
            {
                // On a virtual terminal output 1 is switched on when an event is written;
                // ProcessarEventoConn switches both outputs off at the start of the next code.
                if (obATerminal._enModelo == TiposTerminais.NuxVirtual)
                {
                    AValidatorObjects._NuxIO.SetOutput(1, true, obATerminal._strEndereco);
                }

                string query = @"INSERT INTO TerminaisEventos(Data,Hora,Cartao,Evento,IDTerminal) VALUES (@Data,@Hora,@Cartao,@Evento,@IDTerminal)";

                SqlCommand myCommand = new SqlCommand(query, myConn);

                // Date part only, at midnight, so statistics that filter on Data = today match it.
                myCommand.Parameters.AddWithValue("@Data", new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,0,0,0));
                // Time is written as ToLongTimeString text, so its format follows the process
                // culture and SQL Server has to convert it into the Hora column.
                myCommand.Parameters.AddWithValue("@Hora", DateTime.Now.ToLongTimeString());
                // Cartao holds the scanned code or one of the LPEN, LPSA, RPEN or RPSA markers,
                // which the statistics queries count as free passes.
                myCommand.Parameters.AddWithValue("@Cartao", obAProcessarTicket.strCodigo);
                myCommand.Parameters.AddWithValue("@Evento", obAProcessarTicket.strMensagem);
                myCommand.Parameters.AddWithValue("@IDTerminal", obATerminal._nIDTerminal);
                myCommand.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                // A failed insert is only logged; the caller carries on and the ticket's message
                // and validity are unchanged.
                AValidatorObjects.WriteErrorLog(ex.Message);
            }
        }

      

        /// <summary>
        /// Processa o evento recebido nos NUXIO
        /// </summary>
        /// <param name="obATerminal"></param>
        /// <param name="obAProcessarTicket"></param>
        public static void ProcessarEvento(ATerminal obATerminal, AProcessarTicket obAProcessarTicket)
        {
            try
            {
                // Each event gets its own connection, closed when the block ends even if
                // ProcessarEventoConn throws.
                using (SqlConnection myConn = new SqlConnection(AValidatorObjects.strConnectionString))
                {
                    myConn.Open();

                    ProcessarEventoConn(myConn, obATerminal, obAProcessarTicket);

                    myConn.Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including failing to open the connection, is logged and the ticket
                // keeps whatever message was set before the failure.
                AValidatorObjects.WriteErrorLog("ProcessarEvento:" + ex.Message);
            }
        }


        /// <summary>
        /// Processa o evento recebido nos NUXIO
        /// </summary>
        /// <param name="myConn"></param>
        /// <param name="obATerminal"></param>
        /// <param name="obAProcessarTicket"></param>
        public static void ProcessarEventoConn(SqlConnection myConn, ATerminal obATerminal, AProcessarTicket obAProcessarTicket)
        {

            // The ticket starts as an invalid entry with no photo, so every path that does not
            // explicitly validate it reports "Codigo Inválido" or its own rejection.
            obAProcessarTicket.bSentidoSaida = false;
            obAProcessarTicket.obFoto = null;
            obAProcessarTicket.bValido = false;
            obAProcessarTicket.strMensagem = "Codigo Inválido";


            try
            {
                #region Desligar output online

                // Clears relays and outputs left on from a previous event before this code is
                // handled; S-IO II and COM terminals are not touched here.
                switch (obATerminal._enModelo)
                {
                    case TiposTerminais.NuxVirtual:
                        AValidatorObjects._NuxIO.SetRelay(1, false, obATerminal._strEndereco);
                        AValidatorObjects._NuxIO.SetRelay(2, false, obATerminal._strEndereco);
                        AValidatorObjects._NuxIO.SetOutput(1, false, obATerminal._strEndereco);
                        AValidatorObjects._NuxIO.SetOutput(2, false, obATerminal._strEndereco);
                        break;
                    case TiposTerminais.NuxIO:
                        AValidatorObjects._NuxIO.SetRelay(1, false, obATerminal._strEndereco);
                        AValidatorObjects._NuxIO.SetRelay(2, false, obATerminal._strEndereco);
                        break;
                    // T1000 settings depend on which reader produced the code; DoProcessTicket
                    // sets _strLeitor to S1 for event 8 and S2 for event 9.
                    case TiposTerminais.T1000:

                        bool bHexa = false;
                        string strTipoPassagem = "";
                        switch (obATerminal._strLeitor)
                        {
                            case "S1":
                                strTipoPassagem = obATerminal._strLeitor1TipoPassagem;
                                bHexa = obATerminal._bLeitor1Hexadecimal;
                                break;
                            case "S2":
                                strTipoPassagem = obATerminal._strLeitor2TipoPassagem;
                                bHexa = obATerminal._bLeitor2Hexadecimal;
                                break;
                        }

                        // If that reader's passage is fixed open or closed, the code is not
                        // validated or logged at all; only the message is set.
                        switch (strTipoPassagem)
                        {
                            case "LeftPassage":
                                switch (obATerminal._T1000Properties.LeftPassMode)
                                {
                                    case PassMode.AlwaysOpen:
                                        obAProcessarTicket.strMensagem = "Passagem livre";
                                        return;

                                    case PassMode.AlwaysClosed:
                                        obAProcessarTicket.strMensagem = "Passagem fechada";
                                        return;
                                }
                                break;

                            case "RightPassage":
                                switch (obATerminal._T1000Properties.RightPassMode)
                                {
                                    case PassMode.AlwaysClosed:
                                        obAProcessarTicket.strMensagem = "Passagem fechada";
                                        return;

                                    case PassMode.AlwaysOpen:
                                        obAProcessarTicket.strMensagem = "Passagem livre";
                                        return;
                                }
                                break;
                        }


                        // Only even-length codes are converted: "1A2B" becomes "6699", while an
                        // odd-length code keeps its text; long.Parse throws on non-hex characters
                        // or more than 16 digits and the catch below logs it.
                        if (bHexa)
                        {
                            if (obAProcessarTicket.strCodigo.Length % 2 == 0)
                            {
                                obAProcessarTicket.strCodigo = long.Parse(obAProcessarTicket.strCodigo, System.Globalization.NumberStyles.HexNumber).ToString();
                            }
                        }

                        break;
                }
                #endregion

                // A terminal with neither direction enabled logs the read as an event and stops
                // before any validation.
                if (!obATerminal._bEntrada && !obATerminal._bSaida)
                {
                    obAProcessarTicket.strMensagem = "Terminal inactivo de Entrada e Saida";
                    SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);
                    return;
                }

                // Likewise for a terminal with both the ticket and access functions disabled.
                if (!obATerminal._bBilhetica && !obATerminal._bAcessos)
                {
                    obAProcessarTicket.strMensagem = "Terminal inactivo de Bilhético e Acessos";
                    SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);
                    return;
                }

                // Routing is by length only: a code as long as _nBarcodeAcessos is a card, one as
                // long as _nBarcodeImportados is an imported ticket when that feature is on, one a
                // character shorter gets a leading zero and goes the same way, and anything else
                // is a ticket.
                string strTipoCodigo = "Bilhetes";
                if (obAProcessarTicket.strCodigo.Length == AValidatorObjects._nBarcodeAcessos)
                {
                    strTipoCodigo = "Acessos";
                }
                else if (obAProcessarTicket.strCodigo.Length == AValidatorObjects._nBarcodeImportados)
                {
                    // With the imported-ticket feature off, a code of that length stays a ticket
                    // and is not padded, because the padding is in the last branch only.
                    if (AValidatorObjects._bBilhetesBlueTicket)
                    {
                        strTipoCodigo = "BlueTicket";
                    }
                }
                else if (obAProcessarTicket.strCodigo.Length == AValidatorObjects._nBarcodeImportados - 1)
                {
                    if (AValidatorObjects._bBilhetesBlueTicket)
                    {
                        obAProcessarTicket.strCodigo = "0" + obAProcessarTicket.strCodigo;
                        strTipoCodigo = "BlueTicket";
                    }
                }
                else
                {
                    // Ticket codes are left-padded with zeros to _nBarcodeBilhetes: with 10,
                    // "12345" becomes "0000012345"; Ticket later retries the lookup with one
                    // leading zero removed.
                    while (obAProcessarTicket.strCodigo.Length < AValidatorObjects._nBarcodeBilhetes)
                    {
                        obAProcessarTicket.strCodigo = "0" + obAProcessarTicket.strCodigo;
                    }
                }

                // Each handler receives the same connection, so all their queries and writes for
                // this code go through it.
                switch (strTipoCodigo)
                {
                    case "Acessos":
                        Acessos(myConn, obATerminal, obAProcessarTicket);
                        break;

                    case "Bilhetes":
                        Ticket(myConn, obATerminal, obAProcessarTicket);
                        break;
                    case "BlueTicket":
                        BlueTicketValidator(myConn, obAProcessarTicket, obATerminal);
                        break;
                    default:
                        SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);
                        break;
                }

               
      
            }
            catch (Exception ex)
            {
                AValidatorObjects.WriteErrorLog("ProcessarEvento:" + ex.Message);
            }

        }

        /// <summary>
        /// Detetar se o terminal é de Entrada ou Saida
        /// </summary>
        /// <param name="obATerminal"></param>
        /// <param name="bEntrada"></param>
        /// <param name="bSaida"></param>
        private static void DefinirTipoMarcacao(ATerminal obATerminal, out bool bEntrada, out bool bSaida)
        {
            // Starts from the terminal's configured directions; only a T1000 configured for both
            // is narrowed to one direction per reader.
            bEntrada = obATerminal._bEntrada;
            bSaida = obATerminal._bSaida;

            if (bEntrada && bSaida)
            {
                switch (obATerminal._enModelo)
                {
                    case TiposTerminais.T1000:

                        switch (obATerminal._strLeitor)
                        {
                            case "S1":
                                // Reader direction 0 means entry and 1 means exit; any other
                                // value, such as the -1 default, leaves both false and the callers
                                // then do nothing.
                                bEntrada = obATerminal._nLeitor1 == 0;
                                bSaida = obATerminal._nLeitor1 == 1;
                                break;
                            case "S2":
                                bEntrada = obATerminal._nLeitor2 == 0;
                                bSaida = obATerminal._nLeitor2 == 1;
                                break;
                        }


                        // Inversion swaps the two results; on a T1000 whose _strLeitor matched
                        // neither reader both values are still true at this point, so inverting
                        // turns both into false.
                        if (obATerminal._bInverterSentidosAbertura)
                        {
                            bEntrada = !bEntrada;
                            bSaida = !bSaida;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Abertura dos relés dos NUXIO
        /// </summary>
        /// <param name="obATerminal"></param>
        /// <param name="obAProcessarTicket"></param>
        /// <returns></returns>
        private static int Open(ATerminal obATerminal, AProcessarTicket obAProcessarTicket)
        {

            // Returns 1 when the passage was opened and anything else when it was not; every
            // caller compares the result with 1 and reports a relay message otherwise.
            int nRelayReturn = 0;


            if (nRelayReturn == 0)
            {
                // Relay 1 for entry and relay 2 for exit; with the terminal's inversion flag set,
                // entry uses relay 2 and exit relay 1.
                int nRele = obAProcessarTicket.bSentidoSaida ? 2 : 1;

                if (obATerminal._bInverterSentidosAbertura)
                {
                    nRele = obAProcessarTicket.bSentidoSaida ? 1 : 2;
                }

                switch (obATerminal._enModelo)
                {
                    case TiposTerminais.SIOII:

                        // A new S-IO II client is built for each opening from the terminal's name,
                        // address and serial number.
                        ATermSIOII obTermSIOII = new ATermSIOII(obATerminal._strNome, obATerminal._strEndereco, "TCP60000", obATerminal._strNumeroSerie);

                        // When CheckRelay on the configured reader returns true, the door is not
                        // driven and 0 is returned, so the caller reports the relay message.
                        if (obTermSIOII.CheckRelay(obATerminal._nLeitorAberturaPorta))
                        {
                            return 0;
                        }

                        // Puts the configured relay into Open mode; Close later returns it to
                        // Online mode after the opening time.
                        obTermSIOII.SetRelay(obATerminal._nReleAberturaPorta, ATermSIOII.ControlMode.Open);

                        return 1;


                    case TiposTerminais.NuxIO:
                    case TiposTerminais.NuxVirtual:
                        // Normally only the direction's relay is driven; ticket types with
                        // Ativar2Reles drive both, and the result of the second call is the one
                        // returned.
                        if (!obAProcessarTicket.bAtivar2Reles)
                        {
                            nRelayReturn = AValidatorObjects._NuxIO.SetRelay(nRele, true, obATerminal._strEndereco);
                        }
                        else
                        {
                            nRelayReturn = AValidatorObjects._NuxIO.SetRelay(1, true, obATerminal._strEndereco);
                            nRelayReturn = AValidatorObjects._NuxIO.SetRelay(2, true, obATerminal._strEndereco);
                        }
                        break;

                    case TiposTerminais.T1000:

                        // A T1000 always reports success, because the physical passage is
                        // confirmed later by a pass or timeout event.
                        nRelayReturn = 1;


                        // When the terminal is not registering passages directly, which is how
                        // DoProcessTicket sets up a reader event, the passage served by that
                        // reader is unlocked for one passage.
                        if (!obATerminal._bRegistarPassagem)
                        {
                            // The message is padded or cut to exactly 32 characters: "Bilhete
                            // Válido : Entrada" has 24, so 8 spaces are added.
                            string strLCD = obAProcessarTicket.strMensagem.PadRight(32, ' ').Substring(0, 32);
                            string strPassagem = string.Empty;
                            switch (obATerminal._strLeitor)
                            {
                                case "S1":
                                    strPassagem = obATerminal._strLeitor1TipoPassagem;
                                    break;
                                case "S2":
                                    strPassagem = obATerminal._strLeitor2TipoPassagem;
                                    break;
                            }

                            switch (strPassagem)
                            {
                                case "LeftPassage":
                                    AValidatorObjects._T1000.LeftPassage(obATerminal._strEndereco, 1, strLCD);
                                    break;
                                case "RightPassage":
                                    AValidatorObjects._T1000.RightPassage(obATerminal._strEndereco, 1, strLCD);
                                    break;
                            }
                        }



                        break;
                }
            }

            return nRelayReturn;
        }

        /// <summary>
        /// Fecho dos relés dos NUXIO
        /// </summary>
        /// <param name="obATerminal"></param>
        private static void Close(ATerminal obATerminal)
        {
            switch (obATerminal._enModelo)
            {
                case TiposTerminais.NuxVirtual:
                case TiposTerminais.NuxIO:

                    // Outputs go off at once, while the relays are released on the thread pool
                    // after the opening time, so this method returns before the door closes.
                    AValidatorObjects._NuxIO.SetOutput(1, false, obATerminal._strEndereco);
                    AValidatorObjects._NuxIO.SetOutput(2, false, obATerminal._strEndereco);
                    // With _nTempoAbertura 3 the relays drop after 3000 ms; the continuation is
                    // not awaited and runs independently of any later Open on the same terminal.
                    Task.Delay(1000 * obATerminal._nTempoAbertura).ContinueWith(_ =>
                    {
                        AValidatorObjects._NuxIO.SetRelay(1, false, obATerminal._strEndereco);
                        AValidatorObjects._NuxIO.SetRelay(2, false, obATerminal._strEndereco);
                    });
                    break;
                case TiposTerminais.SIOII:

                    // A manual activation time sent with the event takes precedence over the
                    // terminal's configured opening time.
                    Task.Delay(1000 * (obATerminal._nTempoAtivacaoManual ?? obATerminal._nTempoAbertura)).ContinueWith(_ =>
                       {
                           ATermSIOII obTermSIOII = new ATermSIOII(obATerminal._strNome, obATerminal._strEndereco, "TCP60000", obATerminal._strNumeroSerie);
                           
                           // Returns the relay to Online mode, undoing the Open mode set by Open;
                           // T1000 terminals have no case here and are left as they are.
                           obTermSIOII.SetRelay(obATerminal._nReleAberturaPorta, ATermSIOII.ControlMode.Online);


                       });

                    break;
            }
        }

        private static void SetMarcacaoAcesso(SqlConnection myconn, ATerminal obATerminal, AProcessarTicket obAProcessarTicket)
        {
            try
            {
                // One row per card attempt, valid or not; statistics count only MarcacaoValida
                // rows by Tipo.
                string str = @"INSERT INTO TerminaisMarcacoesAcesso(IDFuncionario,IDCliente,IDSocio,Data,Hora,Cartao,Tipo,MarcacaoValida,IDTerminal) VALUES (@IDFuncionario,@IDCliente,@IDSocio,@Data,@Hora,@Cartao,@Tipo,@MarcacaoValida,@IDTerminal)";

                SqlCommand sqlcom = new SqlCommand(str, myconn);

                // The ID fields hold boxed database values or null; null is sent as DBNull so the
                // column stays NULL for the other holder types.
                sqlcom.Parameters.AddWithValue("@IDFuncionario", obAProcessarTicket.nIDFuncionario == null ? DBNull.Value : obAProcessarTicket.nIDFuncionario);
                sqlcom.Parameters.AddWithValue("@IDCliente", obAProcessarTicket.nIDCliente == null ? DBNull.Value : obAProcessarTicket.nIDCliente);
                sqlcom.Parameters.AddWithValue("@IDSocio", obAProcessarTicket.nIDSocio == null ? DBNull.Value : obAProcessarTicket.nIDSocio);
                sqlcom.Parameters.AddWithValue("@Data", obAProcessarTicket.dtMarcacao.Date);
                // Time is stored on the 1900-01-01 base: a read at 14:05:09 is stored as
                // 1900-01-01 14:05:09, so Data + Hora rebuilds the full moment in SQL.
                sqlcom.Parameters.AddWithValue("@Hora", new DateTime(1900, 1, 1).Add(obAProcessarTicket.dtMarcacao.TimeOfDay));
                sqlcom.Parameters.AddWithValue("@Cartao", obAProcessarTicket.strCodigo);
                // The type comes from bSentidoSaida, which the exit paths set before calling here,
                // so a rejected exit attempt is still recorded as SA.
                sqlcom.Parameters.AddWithValue("@Tipo", obAProcessarTicket.bSentidoSaida ? "SA" : "EN");
                sqlcom.Parameters.AddWithValue("@MarcacaoValida", obAProcessarTicket.bValido);
                sqlcom.Parameters.AddWithValue("@IDTerminal", obATerminal._nIDTerminal);

                sqlcom.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                AValidatorObjects.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// Processar acesso livre manual
        /// </summary>
        /// <param name="obATerminal"></param>
        /// <param name="obAProcessarTicket"></param>
        public static void ProcessarManualmenteZonasAcessoHorarios(ATerminal obATerminal, AProcessarTicket obAProcessarTicket)
        {
            try
            {
                // A global switch disables every free-pass path, leaving the ticket as it was.
                if (AValidatorObjects._bDesligarAcessosLivres)
                    return;

                using (SqlConnection myconn = new SqlConnection(AValidatorObjects.strConnectionString))
                {
                    myconn.Open();

                    // The free pass needs a single direction to choose the marker code and the
                    // relay, so a two-way terminal is refused before any query.
                    if (obATerminal._bEntrada && obATerminal._bSaida)
                    {
                        obAProcessarTicket.strMensagem = "Alterar NuxIO para Entrada ou Saida";
                        return;
                    }

                    bool bPermitirPassagem = false;

                    if (!bPermitirPassagem)
                    {
                        DataTable dtZonasAcessoHorarios = new DataTable();

                        // A zone is free now when one of its schedule lines covers today's day of
                        // month, the current time compared as long-time-string text, and has 1 in
                        // the column named after the English weekday, for example
                        // HorariosLinhas.Monday.
                        string strQuery = @"SELECT DISTINCT 
                      dbo.ZonasAcesso.IDZonaAcesso FROM dbo.ZonasAcesso INNER JOIN
                      dbo.Horarios ON dbo.ZonasAcesso.IDHorario = dbo.Horarios.IDHorario INNER JOIN
                      dbo.HorariosLinhas ON dbo.Horarios.IDHorario = dbo.HorariosLinhas.IDHorario WHERE (dbo.HorariosLinhas.DiaFim >= " + obAProcessarTicket.dtMarcacao.Day + ") AND (dbo.HorariosLinhas.DiaInicio <= " + obAProcessarTicket.dtMarcacao.Day + ") AND " +
                        "(dbo.HorariosLinhas.HoraInicio <= '" + obAProcessarTicket.dtMarcacao.ToLongTimeString() + "') AND (dbo.HorariosLinhas.HoraFim >= '" + obAProcessarTicket.dtMarcacao.ToLongTimeString() + "') AND (dbo.HorariosLinhas." + obAProcessarTicket.dtMarcacao.DayOfWeek + "= 1)";

                        SqlDataAdapter adapter = new SqlDataAdapter(strQuery, myconn);
                        adapter.Fill(dtZonasAcessoHorarios);

                        if (dtZonasAcessoHorarios.Rows.Count > 0)
                        {
                            foreach (DataRow drZonaAcesso in dtZonasAcessoHorarios.Rows)
                            {
                                // Passage is allowed only when the terminal's own zone is among
                                // the free zones; a terminal without a zone has -1 and never
                                // matches.
                                if (obATerminal._nIDZonaAcesso == Convert.ToInt32(drZonaAcesso["IDZonaAcesso"]))
                                {
                                    bPermitirPassagem = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (bPermitirPassagem)
                    {

                        // The entry message is chosen for entry terminals, otherwise the exit one,
                        // since two-way terminals were refused above.
                        obAProcessarTicket.strMensagem = obATerminal._bEntrada ? "Passagem da Entrada Livre" : "Passagem da Saida Livre";
                        if (Open(obATerminal, obAProcessarTicket) == 1)
                        {
                            obAProcessarTicket.bValido = true;
                            if (obATerminal._bEntrada)
                            {
                                // The code is replaced by a marker before the event is written, so
                                // the free pass is counted by the statistics queries and the
                                // in-memory counter together.
                                obAProcessarTicket.strCodigo = "LPEN";
                                SetTerminalEvento(myconn, obAProcessarTicket, obATerminal);
                                _nEntradasLivres++;
                            }
                            else
                            {
                                obAProcessarTicket.strCodigo = "LPSA";
                                SetTerminalEvento(myconn, obAProcessarTicket, obATerminal);
                                _nSaidasLivres++;
                            }

                        }
                        else
                        {
                            // Relay failure leaves bValido false and writes no event, so the free
                            // pass is not counted.
                            obAProcessarTicket.strMensagem = "Relé";
                        }

                        // Close runs whether or not the relay opened, resetting outputs and
                        // releasing relays after the opening time.
                        Close(obATerminal);

                    }
                    else
                    {
                        // Outside the free window no event is written; only the message tells the
                        // caller.
                        obAProcessarTicket.strMensagem = "Acesso livre inativo";
                    }

                    myconn.Close();
                }

            }
            catch (System.Exception ex)
            {
                AValidatorObjects.WriteErrorLog("ProcessarManualmenteZonasAcessoHorarios:" + ex.Message);
            }
        }

        /// <summary>
        /// Processar a zona de acesso livre horário por IDTerminal
        /// </summary>
        /// <param name="arTerminais"></param>
        public static void ProcessarZonasAcessoHorarios(ArrayList arTerminais)
        {
            try
            {
                if (AValidatorObjects._bDesligarAcessosLivres)
                    return;

                using (SqlConnection myconn = new SqlConnection(AValidatorObjects.strConnectionString))
                {

                    myconn.Open();

                    DataTable dtZonasAcessoHorarios = new DataTable();

                    // Lists the zones in a free window now, with their own Entrada and Saida
                    // flags, using the same schedule matching as the manual check.
                    string strQuery = @"SELECT DISTINCT dbo.ZonasAcesso.IDZonaAcesso, dbo.ZonasAcesso.Entrada, dbo.ZonasAcesso.Saida
    FROM         dbo.ZonasAcesso INNER JOIN
                          dbo.Horarios ON dbo.ZonasAcesso.IDHorario = dbo.Horarios.IDHorario INNER JOIN
                          dbo.HorariosLinhas ON dbo.Horarios.IDHorario = dbo.HorariosLinhas.IDHorario 
WHERE (dbo.HorariosLinhas.DiaFim >= " + DateTime.Now.Day + ") AND (dbo.HorariosLinhas.DiaInicio <= " + DateTime.Now.Day + @") 
AND (dbo.HorariosLinhas.HoraInicio <= '" + DateTime.Now.ToLongTimeString() + "') AND (dbo.HorariosLinhas.HoraFim >= '" + DateTime.Now.ToLongTimeString() + "') AND (dbo.HorariosLinhas." + DateTime.Now.DayOfWeek + "= 1)";

                    SqlDataAdapter adapter = new SqlDataAdapter(strQuery, myconn);

                    adapter.Fill(dtZonasAcessoHorarios);

                    if (dtZonasAcessoHorarios.Rows.Count > 0)
                    {
                        foreach (DataRow drZonaAcesso in dtZonasAcessoHorarios.Rows)
                        {
                            // NULL zone flags read as false, which keeps that direction controlled
                            // rather than open.
                            bool bEntradas = drZonaAcesso["Entrada"] != DBNull.Value && Convert.ToBoolean(drZonaAcesso["Entrada"]);
                            bool bSaidas = drZonaAcesso["Saida"] != DBNull.Value && Convert.ToBoolean(drZonaAcesso["Saida"]);

                            for (int i = 0; i < arTerminais.Count; i++)
                            {
                                // Every element must be an ATerminal, or the cast throws and the
                                // catch below logs it.
                                ATerminal obATerminal = (ATerminal)arTerminais[i];

                                // Left passage follows entry and right passage follows exit: a
                                // disabled direction is always closed, an enabled one is always
                                // open when the zone allows it and controlled otherwise.
                                PassMode LeftPassMode = obATerminal._bEntrada ? (bEntradas ? PassMode.AlwaysOpen : PassMode.Controlled) : PassMode.AlwaysClosed;
                                PassMode RightPassMode = obATerminal._bSaida ? (bSaidas ? PassMode.AlwaysOpen : PassMode.Controlled) : PassMode.AlwaysClosed;

                                // Only terminals of this zone with T1000 properties are updated;
                                // other models have no properties and are skipped.
                                if (obATerminal._nIDZonaAcesso == Convert.ToInt32(drZonaAcesso["IDZonaAcesso"]) && obATerminal._T1000Properties != null)
                                {
                                    // Properties are sent to the device only when a mode changes,
                                    // so repeated calls within one free window send nothing new.
                                    if (obATerminal._T1000Properties.LeftPassMode != LeftPassMode || obATerminal._T1000Properties.RightPassMode != RightPassMode)
                                    {
                                        obATerminal._T1000Properties.LeftPassMode = LeftPassMode;
                                        obATerminal._T1000Properties.RightPassMode = RightPassMode;
                                        AValidatorObjects._T1000.SetProperties(obATerminal._strEndereco, obATerminal._T1000Properties);
                                    }
                                }
                            }
                        }
                    }
                    //Terminais fora das zonas com acesso livre
                    {
                        // Second pass: terminals whose zone is not free return to controlled or
                        // closed, which also ends a free window that has just expired.
                        for (int i = 0; i < arTerminais.Count; i++)
                        {
                            ATerminal obATerminal = (ATerminal)arTerminais[i];

                            PassMode LeftPassMode = obATerminal._bEntrada ? PassMode.Controlled : PassMode.AlwaysClosed;
                            PassMode RightPassMode = obATerminal._bSaida ? PassMode.Controlled : PassMode.AlwaysClosed;

                            // Select with the terminal's zone ID finds no row for zones outside
                            // the window, including the -1 of terminals without a zone.
                            if (obATerminal._T1000Properties != null && dtZonasAcessoHorarios.Select("IDZonaAcesso=" + obATerminal._nIDZonaAcesso).Length == 0)
                            {

                                if (obATerminal._T1000Properties.LeftPassMode != LeftPassMode || obATerminal._T1000Properties.RightPassMode != RightPassMode)
                                {
                                    obATerminal._T1000Properties.LeftPassMode = LeftPassMode;
                                    obATerminal._T1000Properties.RightPassMode = RightPassMode;
                                    AValidatorObjects._T1000.SetProperties(obATerminal._strEndereco, obATerminal._T1000Properties);
                                }
                            }
                        }
                    }

                    myconn.Close();
                }

            }
            catch (Exception ex)
            {
                AValidatorObjects.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// Registar a passagem das entradas e saidas livres
        /// </summary>
        /// <param name="obATerminal"></param>
        /// <param name="strTipoPassagem"></param>
        public static void RegistarPassagemLivre(ATerminal obATerminal, string strTipoPassagem)
        {
            try
            {
                using (SqlConnection myconn = new SqlConnection(AValidatorObjects.strConnectionString))
                {
                    myconn.Open();

                    bool bEntrada;
                    bool bSaida;
                    // Direction comes from the reader configuration, as for any other read on this
                    // terminal.
                    DefinirTipoMarcacao(obATerminal, out bEntrada, out bSaida);

                    AProcessarTicket obAProcessarTicket = new AProcessarTicket();

                    // RP and LP stand for the right and left pass events; the direction turns them
                    // into RPEN, RPSA, LPEN or LPSA, and anything not resolved as entry is counted
                    // as an exit.
                    switch (strTipoPassagem)
                    {
                        case "RP":
                            if (bEntrada)
                            {
                                obAProcessarTicket.strMensagem = "Passagem da direita entrada livre";
                                obAProcessarTicket.strCodigo = "RPEN";
                                _nEntradasLivres++;
                            }
                            else
                            {
                                obAProcessarTicket.strMensagem = "Passagem da direita saída livre";
                                obAProcessarTicket.strCodigo = "RPSA";
                                _nSaidasLivres++;
                            }
                            break;
                        case "LP":
                            if (bEntrada)
                            {
                                obAProcessarTicket.strMensagem = "Passagem da esquerda entrada livre";
                                obAProcessarTicket.strCodigo = "LPEN";
                                _nEntradasLivres++;
                            }
                            else
                            {
                                obAProcessarTicket.strMensagem = "Passagem da esquerda saída livre";
                                obAProcessarTicket.strCodigo = "LPSA";
                                _nSaidasLivres++;
                            }

                            break;
                    }

                    // Written for any strTipoPassagem, so an unknown value still produces an event
                    // row with the ticket's default code and message.
                    SetTerminalEvento(myconn, obAProcessarTicket, obATerminal);


                    myconn.Close();
                }
            }
            catch (System.Exception ex)
            {
                AValidatorObjects.WriteErrorLog("RegistarPassagemLivre: " + ex.Message);
            }
        }

        /// <summary>
        /// Processar o codigo como cartao de acesso
        /// </summary>
        /// <param name="myConn"></param>
        /// <param name="obATerminal"></param>
        /// <param name="obAProcessarTicket"></param>
        public static void Acessos(SqlConnection myConn, ATerminal obATerminal, AProcessarTicket obAProcessarTicket)
        {
            string strTipoAcesso = "";
            DataRow drAcesso = null;
            // Holder types are searched in a fixed order: employees, then members, then clients;
            // the code must match a key exactly.
            if (_hFuncionarios.ContainsKey(obAProcessarTicket.strCodigo))
            {
                strTipoAcesso = "F";
                drAcesso = (DataRow)_hFuncionarios[obAProcessarTicket.strCodigo];
            }
            else if (_hSocios.ContainsKey(obAProcessarTicket.strCodigo))
            {
                strTipoAcesso = "S";
                drAcesso = (DataRow)_hSocios[obAProcessarTicket.strCodigo];
            }
            else if (_hClientes.ContainsKey(obAProcessarTicket.strCodigo))
            {
                strTipoAcesso = "C";
                drAcesso = (DataRow)_hClientes[obAProcessarTicket.strCodigo];
            }
            else
            {
                // Unknown cards are logged as events but not as access marks.
                obAProcessarTicket.strMensagem = "Cartão Inválido : Não existe";
                SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);
                return;
            }

            // -1 stands for a holder without a profile, which skips the zone check below.
            int nIDPerfilAcesso = drAcesso["IDPerfilAcesso"] == DBNull.Value ? (-1) : Convert.ToInt32(drAcesso["IDPerfilAcesso"]);

            switch (strTipoAcesso)
            {
                case "F":
                    //Funcionario
                    {
                        // Finds whether this employee's profile grants the terminal's zone.
                        DataRow[] drsPAZ = _dtPerfisZonasAcesso.Select("IDZonaAcesso=" + obATerminal._nIDZonaAcesso + " AND IDPerfilAcesso=" + nIDPerfilAcesso);

                        // Rejected only when the employee has a profile, the terminal has a real
                        // zone and that pair is missing: profile 4 granted zones 2 and 5 is
                        // refused at zone 3, and the message uses the description of the first row
                        // of profile 4.
                        if (nIDPerfilAcesso != -1 && obATerminal._nIDZonaAcesso > 0 && drsPAZ.Length == 0)
                        {
                            DataRow[] drsPAZZ = _dtPerfisZonasAcesso.Select("IDPerfilAcesso=" + nIDPerfilAcesso);
                            obAProcessarTicket.strMensagem = "Cartão Inválido : " + (drsPAZZ.Length > 0 ? drsPAZZ[0]["Descricao"].ToString() : "Zona de acesso");
                            SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);
                            return;
                        }

                        // The ID is kept as the raw database value and later concatenated into SQL
                        // text or sent as a parameter.
                        obAProcessarTicket.nIDFuncionario = drAcesso["IDFuncionario"];
                        obAProcessarTicket.strNome = drAcesso["Nome"].ToString();
                        obAProcessarTicket.nIDEntidade = Convert.ToInt32(drAcesso["IDEntidade"]);

                        if (drsPAZ.Length > 0)
                        {
                            // Only-entries comes from the matched profile-zone row and makes
                            // IN_OUT_Funcionario treat a two-way terminal as entry even when an
                            // entry is open.
                            obAProcessarTicket.bSoPermitirEntradas = (drsPAZ[0]["SoPermitirEntradas"] != DBNull.Value && Convert.ToBoolean(drsPAZ[0]["SoPermitirEntradas"]));
                        }								

                        // Loads the photo separately, so the cached row stays small; a NULL photo
                        // leaves obFoto null.
                        SqlCommand myCommand2 = new SqlCommand("SELECT Fotografia FROM Funcionarios WHERE IDFuncionario=" + obAProcessarTicket.nIDFuncionario, myConn);
                        object obFotografia = myCommand2.ExecuteScalar();
                        if (!obFotografia.Equals(DBNull.Value))
                            obAProcessarTicket.obFoto = new MemoryStream((byte[])obFotografia);

                        IN_OUT_Funcionario(myConn, obATerminal, obAProcessarTicket);

                        // Counters move only when the read is registered here; T1000 reader events
                        // skip this and are counted when the pass event replays the stored
                        // command.
                        if (obATerminal._bRegistarPassagem && !obAProcessarTicket.bNaoRegistarPassagem)
                        {
                            if (obAProcessarTicket.bValido)
                            {
                                if (obAProcessarTicket.bSentidoSaida)
                                {
                                    _nCartoesValidosSaida++;
                                }
                                else
                                {
                                    _nCartoesValidosEntrada++;
                                }
                            }
                            else
                                _nCartoesInvalidos++;
                        }

                    }
                    break;
                case "S":
                    break;
                case "C":
                    {
                        // Clients never get the only-entries or anti-passback exemptions, so
                        // IN_Cliente always refuses a second open entry.
                        obAProcessarTicket.bSoPermitirEntradas = false;
                        obAProcessarTicket.bNaoAntipassback = false;
                        obAProcessarTicket.nIDCliente = drAcesso["IDCliente"];
                        obAProcessarTicket.strNome = drAcesso["Nome"].ToString();
                        obAProcessarTicket.nIDEntidade = Convert.ToInt32(drAcesso["IDEntidade"]);

                        // Photo lookup for the client, as for employees.
                        SqlCommand myCommand2 = new SqlCommand("SELECT Fotografia FROM Clientes WHERE IDCliente=" + obAProcessarTicket.nIDCliente, myConn);
                        object obFotografia = myCommand2.ExecuteScalar();
                        if (!obFotografia.Equals(DBNull.Value))
                            obAProcessarTicket.obFoto = new MemoryStream((byte[])obFotografia);

                        IN_OUT_Cliente(myConn, obATerminal, obAProcessarTicket);

                        // Same counting rule as for employees.
                        if (obATerminal._bRegistarPassagem && !obAProcessarTicket.bNaoRegistarPassagem)
                        {
                            if (obAProcessarTicket.bValido)
                            {
                                if (obAProcessarTicket.bSentidoSaida)
                                {
                                    _nCartoesValidosSaida++;
                                }
                                else
                                {
                                    _nCartoesValidosEntrada++;
                                }
                            }
                            else
                            {
                                _nCartoesInvalidos++;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Registar a entrada e saida dos funcionarios numa zona de acesso
        /// </summary>
        /// <param name="myConn"></param>
        /// <param name="obATerminal"></param>
        /// <param name="obAProcessarTicket"></param>
        private static void IN_OUT_Funcionario(SqlConnection myConn, ATerminal obATerminal, AProcessarTicket obAProcessarTicket)
        {
            try
            {
                bool bEntrada;
                bool bSaida;

                // Directions resolved per terminal and reader before choosing between entry and
                // exit.
                DefinirTipoMarcacao(obATerminal, out bEntrada, out bSaida);

                // Anti-passback applies unless the employee's NaoAntipassback flag is set, NULL
                // counting as not set.
                bool bAntipassback = !Convert.ToBoolean(new SqlCommand("SELECT ISNULL(NaoAntipassback,0) FROM Funcionarios WHERE IDFuncionario=" + obAProcessarTicket.nIDFuncionario, myConn).ExecuteScalar());

                // The global unlimited-entries setting for authorised holders switches
                // anti-passback off for every employee.
                if (AValidatorObjects._bEntradasIlimitadasAutorizados)
                    bAntipassback = false;

                if (bAntipassback)
                {
                    DataTable dtUltimaMarcacao = null;

                    // On a two-way terminal the last record for this employee and zone, of any
                    // date, decides: an entry without exit becomes an exit unless only entries are
                    // allowed, and any other state becomes an entry.
                    if (bEntrada && bSaida)
                    {
                        dtUltimaMarcacao = new DataTable();
                        SqlDataAdapter adapter = new SqlDataAdapter(@"SELECT TOP 1 IDZonaAcessoTempo, Entrada, Saida FROM dbo.ZonasAcessoTempos WHERE (IDFuncionario=@IDFuncionario) AND (IDZonaAcesso=@IDZonaAcesso) ORDER BY IDZonaAcessoTempo DESC", myConn);
                        adapter.SelectCommand.Parameters.AddWithValue("@IDFuncionario", obAProcessarTicket.nIDFuncionario);
                        adapter.SelectCommand.Parameters.AddWithValue("@IDZonaAcesso", obATerminal._nIDZonaAcesso);
                        adapter.Fill(dtUltimaMarcacao);

                        if (dtUltimaMarcacao.Rows.Count > 0)
                        {
                            object objEntrada = dtUltimaMarcacao.Rows[0]["Entrada"];
                            object objSaida = dtUltimaMarcacao.Rows[0]["Saida"];
                            if (objEntrada != DBNull.Value && objSaida == DBNull.Value && !obAProcessarTicket.bSoPermitirEntradas)//Registar saida
                            {
                                // The table already fetched is passed on, so OUT_Funcionario
                                // closes that exact record without querying again.
                                OUT_Funcionario(myConn, dtUltimaMarcacao, obATerminal, obAProcessarTicket);
                            }
                            else
                            {
                                // Passing the table means IN_Funcionario checks this last record
                                // of any date instead of fetching today's.
                                IN_Funcionario(myConn, dtUltimaMarcacao, obATerminal, obAProcessarTicket);
                            }
                        }
                        else
                        {
                            IN_Funcionario(myConn, dtUltimaMarcacao, obATerminal, obAProcessarTicket);
                        }
                    }
                    else if (bEntrada)
                    {
                        // Entry-only terminal: a null table makes IN_Funcionario fetch today's
                        // last record itself.
                        IN_Funcionario(myConn, dtUltimaMarcacao, obATerminal, obAProcessarTicket);
                    }
                    else if (bSaida)
                    {
                        // Exit-only terminal: OUT_Funcionario fetches the last record of any date.
                        OUT_Funcionario(myConn, dtUltimaMarcacao, obATerminal, obAProcessarTicket);
                    }
                }
                else      //Ignorar Antipassback
                {
                    //Entrada e saida em simultaneo
                    if (bEntrada && bSaida)
                    {
                        obAProcessarTicket.strMensagem = "Antipassback ativo - Alterar Terminal para Entrada ou Saida";
                        return;
                    }

                    // Opens in the resolved direction and records only the access mark, without
                    // touching ZonasAcessoTempos.
                    if (bEntrada)
                    {
                        obAProcessarTicket.strMensagem = "Cartão Válido   Entrada";
                        if (Open(obATerminal, obAProcessarTicket) == 1)
                        {
                            obAProcessarTicket.bValido = true;
                        }
                        else
                        {
                            obAProcessarTicket.strMensagem = "Cartão Válido   Relay";
                        }
                    }
                    else
                    {
                        obAProcessarTicket.strMensagem = "Cartão Válido   Saída";
                        // Set before Open so the exit relay is chosen and the mark is written as
                        // SA.
                        obAProcessarTicket.bSentidoSaida = true;
                        if (Open(obATerminal, obAProcessarTicket) == 1)
                        {
                            obAProcessarTicket.bValido = true;
                        }
                        else
                        {
                            obAProcessarTicket.strMensagem = "Cartão Válido   Relay";
                        }
                    }
                    Close(obATerminal);

                    // The mark is written whether or not the relay opened, with MarcacaoValida
                    // showing the outcome.
                    if (obATerminal._bRegistarPassagem && !obAProcessarTicket.bNaoRegistarPassagem)
                    {
                        SetMarcacaoAcesso(myConn, obATerminal, obAProcessarTicket);
                    }
                }

            }
            catch (Exception ex)
            {
                AValidatorObjects.WriteErrorLog("IN_OUT_Funcionario: " + ex.Message);
            }
        }

        private static void IN_Funcionario(SqlConnection myConn, DataTable dtUltimaMarcacao, ATerminal obATerminal, AProcessarTicket obAProcessarTicket)
        {
            DataTable dtHorario = new DataTable("Horario");

            // Schedule ID of the employee, 0 when none; no schedule means no time restriction.
            object obIDHorario = new SqlCommand("SELECT ISNULL(IDHorario,0) FROM Funcionarios WHERE IDFuncionario=" + obAProcessarTicket.nIDFuncionario, myConn).ExecuteScalar();

            if (Convert.ToInt32(obIDHorario) > 0)
            {
                // Matches a line of the employee's schedule covering the day of month, time and
                // weekday of the read, in the same way as the free-zone query.
                SqlDataAdapter adapterHorario = new SqlDataAdapter(@"SELECT dbo.HorariosLinhas.IDHorarioLinha FROM dbo.Horarios INNER JOIN dbo.HorariosLinhas ON dbo.Horarios.IDHorario = dbo.HorariosLinhas.IDHorario 
WHERE (dbo.Horarios.IDHorario = " + obIDHorario + ") AND (dbo.HorariosLinhas.DiaFim >= " + obAProcessarTicket.dtMarcacao.Date.Day + ") AND (dbo.HorariosLinhas.DiaInicio <= " + obAProcessarTicket.dtMarcacao.Date.Day + ") AND " +
                    "(dbo.HorariosLinhas.HoraInicio <= '" + obAProcessarTicket.dtMarcacao.ToLongTimeString() + "') AND (dbo.HorariosLinhas.HoraFim >= '" + obAProcessarTicket.dtMarcacao.ToLongTimeString() + "') AND (dbo.HorariosLinhas." + obAProcessarTicket.dtMarcacao.Date.DayOfWeek + "= 1)", myConn);
                adapterHorario.Fill(dtHorario);
            }

            // With a schedule and no line for this moment the entry is refused and logged as an
            // event.
            if (Convert.ToInt32(obIDHorario) > 0 && dtHorario.Rows.Count == 0)
            {
                obAProcessarTicket.strMensagem = "Cartão Inválido Horário";
                SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);
            }
            else
            {
                // A null table means no two-way lookup was done, so only today's last record in
                // this zone counts.
                if (dtUltimaMarcacao == null)
                {
                    dtUltimaMarcacao = new DataTable();
                    SqlDataAdapter adapter = new SqlDataAdapter(@"SELECT TOP 1 Entrada, Saida FROM dbo.ZonasAcessoTempos WHERE (IDFuncionario = @IDFuncionario) AND (IDZonaAcesso = @IDZonaAcesso) AND (Data = @Data) ORDER BY IDZonaAcessoTempo DESC", myConn);
                    adapter.SelectCommand.Parameters.AddWithValue("@IDFuncionario", obAProcessarTicket.nIDFuncionario);
                    adapter.SelectCommand.Parameters.AddWithValue("@IDZonaAcesso", obATerminal._nIDZonaAcesso);
                    adapter.SelectCommand.Parameters.AddWithValue("@Data", obAProcessarTicket.dtMarcacao.Date);
                    adapter.Fill(dtUltimaMarcacao);
                }

                // An entry without exit blocks a new entry: on a two-way terminal this is reached
                // when only entries are allowed and the last entry is still open.
                if (dtUltimaMarcacao.Rows.Count > 0 && dtUltimaMarcacao.Rows[0]["Saida"] == DBNull.Value)
                {
                    obAProcessarTicket.strMensagem = "Cartão Inválido   Ent. registada";
                    SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);
                }
                else
                {
                    obAProcessarTicket.strMensagem = "Cartão Válido   Entrada";
                    if (Open(obATerminal, obAProcessarTicket) == 1)
                    {

                        // The insert is built even when it will not run here, because it is kept
                        // on the terminal for T1000 replay.
                        SqlCommand myCommand = new SqlCommand("INSERT INTO ZonasAcessoTempos(IDZonaAcesso,IDFuncionario,Data,Entrada,IDEntidade) VALUES(@IDZonaAcesso,@IDFuncionario,@Data,@Entrada,@IDEntidade)", myConn);
                        myCommand.Parameters.AddWithValue("@IDZonaAcesso", obATerminal._nIDZonaAcesso);
                        myCommand.Parameters.AddWithValue("@IDFuncionario", obAProcessarTicket.nIDFuncionario);
                        myCommand.Parameters.AddWithValue("@Data", obAProcessarTicket.dtMarcacao.Date);
                        // Entry time is stored on the 1900-01-01 base, as in the access marks.
                        myCommand.Parameters.AddWithValue("@Entrada", new DateTime(1900, 1, 1).Add(obAProcessarTicket.dtMarcacao.TimeOfDay));
                        myCommand.Parameters.AddWithValue("@IDEntidade", obAProcessarTicket.nIDEntidade);
                        if (obATerminal._bRegistarPassagem && !obAProcessarTicket.bNaoRegistarPassagem)
                        {
                            myCommand.ExecuteNonQuery();
                        }
                        obAProcessarTicket.bValido = true;

                        // The stored command still refers to this method's connection, which is
                        // closed when the event ends; DoProcessTicket gives it a new connection
                        // before replaying it.
                        obATerminal._Lastcommand = myCommand;
                        obATerminal._LastTicket = obAProcessarTicket;
                        obATerminal._LastTipo = "Acessos";
                    }
                    else
                    {
                        obAProcessarTicket.strMensagem = "Cartão Válido   Relé";
                    }
                    Close(obATerminal);
                }
            }

            // The access mark is written for every outcome of this method, including schedule and
            // duplicate-entry refusals.
            if (obATerminal._bRegistarPassagem && !obAProcessarTicket.bNaoRegistarPassagem)
            {
                SetMarcacaoAcesso(myConn, obATerminal, obAProcessarTicket);
            }
        }

        private static void OUT_Funcionario(SqlConnection myConn, DataTable dtUltimaMarcacao, ATerminal obATerminal, AProcessarTicket obAProcessarTicket)
        {
            // Marking the direction first makes Open use the exit relay and makes the access mark
            // read SA on every path below.
            obAProcessarTicket.bSentidoSaida = true;

            if (dtUltimaMarcacao == null)
            {
                dtUltimaMarcacao = new DataTable();
                // Last record of any date for this employee and zone, used only when the caller
                // did not pass one.
                SqlDataAdapter adapter = new SqlDataAdapter(@"SELECT TOP 1 IDZonaAcessoTempo,Entrada, Saida FROM dbo.ZonasAcessoTempos WHERE (IDFuncionario = @IDFuncionario) AND (IDZonaAcesso = @IDZonaAcesso) ORDER BY IDZonaAcessoTempo DESC", myConn);
                adapter.SelectCommand.Parameters.AddWithValue("@IDFuncionario", obAProcessarTicket.nIDFuncionario);
                adapter.SelectCommand.Parameters.AddWithValue("@IDZonaAcesso", obATerminal._nIDZonaAcesso);
                adapter.Fill(dtUltimaMarcacao);
            }

            // Only an open entry can be closed; its ID is used for the update.
            if (dtUltimaMarcacao.Rows.Count > 0 && dtUltimaMarcacao.Rows[0]["Saida"] == DBNull.Value)
            {
                DateTime dtEntrada = Convert.ToDateTime(dtUltimaMarcacao.Rows[0]["Entrada"]);
                DateTime dtMarcacaoSaida = obAProcessarTicket.dtMarcacao;

                // Duration is the difference between times of day: entry 08:10 and exit 17:25 give
                // 09:15, stored as 1900-01-01 09:15.
                TimeSpan tsDuracao = dtMarcacaoSaida.TimeOfDay.Subtract(dtEntrada.TimeOfDay);

                obAProcessarTicket.strMensagem = "Cartão Válido   Saída";
                if (Open(obATerminal, obAProcessarTicket) == 1)
                {
                    SqlCommand myCommand = new SqlCommand("UPDATE ZonasAcessoTempos SET Saida=@Saida,Duracao=@Duracao WHERE IDZonaAcessoTempo=@IDZonaAcessoTempo", myConn);
                    myCommand.Parameters.AddWithValue("@IDZonaAcessoTempo", dtUltimaMarcacao.Rows[0]["IDZonaAcessoTempo"]);
                    // Saida receives the full date and time of the read, while entries store only
                    // the time on the 1900-01-01 base.
                    myCommand.Parameters.AddWithValue("@Saida", dtMarcacaoSaida);
                    myCommand.Parameters.AddWithValue("@Duracao", new DateTime(1900, 1, 1, 0, 0, 0).Add(tsDuracao));
                    if (obATerminal._bRegistarPassagem && !obAProcessarTicket.bNaoRegistarPassagem)
                    {
                        myCommand.ExecuteNonQuery();
                    }
                    obAProcessarTicket.bValido = true;

                    obATerminal._Lastcommand = myCommand;
                    obATerminal._LastTicket = obAProcessarTicket;
                    obATerminal._LastTipo = "Acessos";
                }
                else
                {
                    obAProcessarTicket.strMensagem = "Cartão Válido   Relé";
                }
                Close(obATerminal);
            }
            else
            {
                // Without an open entry, an exit is still allowed when the employee has no record
                // at all today in this zone; with any record today it is refused as already
                // exited.
                SqlCommand command = new SqlCommand("SELECT COUNT(*) FROM ZonasAcessoTempos WHERE (IDFuncionario = @IDFuncionario) AND (IDZonaAcesso = @IDZonaAcesso) AND Data=@Data", myConn);
                // This count uses today's date from the clock rather than the date of the read.
                command.Parameters.AddWithValue("@Data", DateTime.Today.Date);
                command.Parameters.AddWithValue("@IDFuncionario", obAProcessarTicket.nIDFuncionario);
                command.Parameters.AddWithValue("@IDZonaAcesso", obATerminal._nIDZonaAcesso);
                if (Convert.ToInt32(command.ExecuteScalar()) == 0)
                {
                    obAProcessarTicket.strMensagem = "Cartão Válido    Saída sem entrada ";
                    if (Open(obATerminal, obAProcessarTicket) == 1)
                    {
                        obAProcessarTicket.bValido = true;
                    }
                    else
                    {
                        obAProcessarTicket.strMensagem = "Cartão Válido   Relé";
                    }
                    Close(obATerminal);
                }
                else
                {
                    obAProcessarTicket.strMensagem = "Cartão Inválido   Saída registada";
                }
            }

            // Mark written for every exit outcome, with MarcacaoValida telling valid from refused.
            if (obATerminal._bRegistarPassagem && !obAProcessarTicket.bNaoRegistarPassagem)
            {
                SetMarcacaoAcesso(myConn, obATerminal, obAProcessarTicket);
            }
        }

        /// <summary>
        /// Registar a entrada e saida dos clientes numa zona de acesso
        /// </summary>
        /// <param name="myConn"></param>
        /// <param name="obATerminal"></param>
        /// <param name="obAProcessarTicket"></param>
        private static void IN_OUT_Cliente(SqlConnection myConn, ATerminal obATerminal, AProcessarTicket obAProcessarTicket)
        {
            try
            {
                bool bEntrada;
                bool bSaida;

                // Clients have no anti-passback switch: the last record in the zone always decides
                // on two-way terminals.
                DefinirTipoMarcacao(obATerminal, out bEntrada, out bSaida);

                DataTable dtUltimaMarcacao = null;

                if (bEntrada && bSaida)
                {
                    dtUltimaMarcacao = new DataTable();
                    // Also brings the client's Saldo and CarregamentosSaldo, which OUT_Cliente
                    // needs to charge time when this table is passed to it.
                    SqlDataAdapter adapter = new SqlDataAdapter(@"SELECT TOP 1 dbo.ZonasAcessoTempos.IDZonaAcessoTempo, dbo.ZonasAcessoTempos.Entrada, dbo.ZonasAcessoTempos.Saida, dbo.Clientes.Saldo, dbo.Clientes.CarregamentosSaldo FROM dbo.ZonasAcessoTempos INNER JOIN dbo.Clientes ON dbo.ZonasAcessoTempos.IDCliente = dbo.Clientes.IDCliente WHERE (dbo.ZonasAcessoTempos.IDCliente=@IDCliente) AND (dbo.ZonasAcessoTempos.IDZonaAcesso=@IDZonaAcesso) ORDER BY dbo.ZonasAcessoTempos.IDZonaAcessoTempo DESC", myConn);
                    adapter.SelectCommand.Parameters.AddWithValue("@IDCliente", obAProcessarTicket.nIDCliente);
                    adapter.SelectCommand.Parameters.AddWithValue("@IDZonaAcesso", obATerminal._nIDZonaAcesso);
                    adapter.Fill(dtUltimaMarcacao);

                    if (dtUltimaMarcacao.Rows.Count > 0)
                    {
                        object objEntrada = dtUltimaMarcacao.Rows[0]["Entrada"];
                        object objSaida = dtUltimaMarcacao.Rows[0]["Saida"];
                        // Open entry with only-entries not set means exit; Acessos always clears
                        // only-entries for clients, so an open entry always leads to the exit
                        // path.
                        if (objEntrada != DBNull.Value && objSaida == DBNull.Value && !obAProcessarTicket.bSoPermitirEntradas)//Registar saida
                        {
                            OUT_Cliente(myConn, dtUltimaMarcacao, obATerminal, obAProcessarTicket);
                        }
                        else
                        {
                            IN_Cliente(myConn, dtUltimaMarcacao, obATerminal, obAProcessarTicket);
                        }
                    }
                    else
                    {
                        IN_Cliente(myConn, dtUltimaMarcacao, obATerminal, obAProcessarTicket);
                    }
                }
                else if (bEntrada)
                {
                    IN_Cliente(myConn, dtUltimaMarcacao, obATerminal, obAProcessarTicket);
                }
                else if (bSaida)
                {
                    OUT_Cliente(myConn, dtUltimaMarcacao, obATerminal, obAProcessarTicket);
                }
            }
            catch (Exception ex)
            {
                AValidatorObjects.WriteErrorLog("IN_OUT_Cliente: " + ex.Message);
            }
        }

        private static void IN_Cliente(SqlConnection myConn, DataTable dtUltimaMarcacao, ATerminal obATerminal, AProcessarTicket obAProcessarTicket)
        {
            //Verificar entradas
            DataTable dtCliente = new DataTable();
            // Entry credits: a client with CarregamentoEntradas and 0 or fewer remaining entries
            // is refused before any other check.
            SqlDataAdapter adapterCliente = new SqlDataAdapter("SELECT ISNULL(CarregamentoEntradas,0) AS CarregamentoEntradas,ISNULL(NumeroEntradas,0) AS NumeroEntradas FROM Clientes WHERE IDCliente=" + obAProcessarTicket.nIDCliente, myConn);
            adapterCliente.Fill(dtCliente);
            if (dtCliente.Rows.Count > 0 && Convert.ToBoolean(dtCliente.Rows[0]["CarregamentoEntradas"]) && Convert.ToInt32(dtCliente.Rows[0]["NumeroEntradas"]) <= 0)
            {
                obAProcessarTicket.strMensagem = "Cartão Inválido : Sem saldo de entradas";
                // This refusal writes neither an event nor an access mark.
                return;
            }

            if (dtUltimaMarcacao == null)
            {
                dtUltimaMarcacao = new DataTable();
                // Today's last record for this client and zone, used when no table was passed in.
                SqlDataAdapter adapter = new SqlDataAdapter(@"SELECT TOP 1 Entrada, Saida FROM dbo.ZonasAcessoTempos WHERE (IDCliente = @IDCliente) AND (IDZonaAcesso = @IDZonaAcesso) AND (Data = @Data) ORDER BY IDZonaAcessoTempo DESC", myConn);
                adapter.SelectCommand.Parameters.AddWithValue("@IDCliente", obAProcessarTicket.nIDCliente);
                adapter.SelectCommand.Parameters.AddWithValue("@IDZonaAcesso", obATerminal._nIDZonaAcesso);
                adapter.SelectCommand.Parameters.AddWithValue("@Data", obAProcessarTicket.dtMarcacao.Date);
                adapter.Fill(dtUltimaMarcacao);
            }

            // An open entry refuses a new one unless bNaoAntipassback is set, which Acessos always
            // clears for clients.
            if (dtUltimaMarcacao.Rows.Count > 0 && dtUltimaMarcacao.Rows[0]["Saida"] == DBNull.Value && !obAProcessarTicket.bNaoAntipassback)
            {
                obAProcessarTicket.strMensagem = "Cartão Inválido : Entrada já registada";
            }
            else
            {
                obAProcessarTicket.strMensagem = "Cartão Válido : Entrada";
                if (Open(obATerminal, obAProcessarTicket) == 1)
                {
                    // Entry row and credit decrement only happen when the passage is registered;
                    // the T1000 replay does not cover clients, since no command is stored here.
                    if (obATerminal._bRegistarPassagem && !obAProcessarTicket.bNaoRegistarPassagem)
                    {
                        SqlCommand myCommand = new SqlCommand("INSERT INTO ZonasAcessoTempos(IDZonaAcesso,IDCliente,Data,Entrada,IDEntidade) VALUES(@IDZonaAcesso,@IDCliente,@Data,@Entrada,@IDEntidade)", myConn);
                        myCommand.Parameters.AddWithValue("@IDZonaAcesso", obATerminal._nIDZonaAcesso);
                        myCommand.Parameters.AddWithValue("@IDCliente", obAProcessarTicket.nIDCliente);
                        myCommand.Parameters.AddWithValue("@Data", obAProcessarTicket.dtMarcacao.Date);
                        myCommand.Parameters.AddWithValue("@Entrada", new DateTime(1900, 1, 1).Add(obAProcessarTicket.dtMarcacao.TimeOfDay));
                        myCommand.Parameters.AddWithValue("@IDEntidade", obAProcessarTicket.nIDEntidade);
                        myCommand.ExecuteNonQuery();

                        // Every registered entry takes one credit, including clients without
                        // CarregamentoEntradas: 3 becomes 2, and NULL becomes -1.
                        SqlCommand myCommandCliente = new SqlCommand("UPDATE Clientes SET NumeroEntradas=ISNULL(NumeroEntradas,0)-1 WHERE IDCliente=" + obAProcessarTicket.nIDCliente, myConn);
                        myCommandCliente.ExecuteNonQuery();
                    }
                    obAProcessarTicket.bValido = true;
                }
                else
                {
                    obAProcessarTicket.strMensagem = "Cartão Válido : Relé";
                }
                Close(obATerminal);
            }

            // Mark written for the duplicate-entry refusal as well as for openings.
            if (obATerminal._bRegistarPassagem && !obAProcessarTicket.bNaoRegistarPassagem)
            {
                SetMarcacaoAcesso(myConn, obATerminal, obAProcessarTicket);
            }
        }

        private static void OUT_Cliente(SqlConnection myConn, DataTable dtUltimaMarcacao, ATerminal obATerminal, AProcessarTicket obAProcessarTicket)
        {
            // Exit direction set before anything else, so relay and mark follow the exit.
            obAProcessarTicket.bSentidoSaida = true;
            if (dtUltimaMarcacao == null)
            {
                dtUltimaMarcacao = new DataTable();

                // Today's last record for this client and zone, joined with the client's time
                // balance.
                SqlDataAdapter adapter = new SqlDataAdapter(@"SELECT TOP 1 dbo.ZonasAcessoTempos.IDZonaAcessoTempo, dbo.ZonasAcessoTempos.Entrada, dbo.ZonasAcessoTempos.Saida, dbo.Clientes.Saldo, dbo.Clientes.CarregamentosSaldo FROM dbo.ZonasAcessoTempos INNER JOIN dbo.Clientes ON dbo.ZonasAcessoTempos.IDCliente = dbo.Clientes.IDCliente WHERE (dbo.ZonasAcessoTempos.IDCliente = @IDCliente) AND (dbo.ZonasAcessoTempos.IDZonaAcesso = @IDZonaAcesso) AND (dbo.ZonasAcessoTempos.Data = @Data) ORDER BY dbo.ZonasAcessoTempos.IDZonaAcessoTempo DESC", myConn);
                adapter.SelectCommand.Parameters.AddWithValue("@IDCliente", obAProcessarTicket.nIDCliente);
                adapter.SelectCommand.Parameters.AddWithValue("@IDZonaAcesso", obATerminal._nIDZonaAcesso);
                adapter.SelectCommand.Parameters.AddWithValue("@Data", obAProcessarTicket.dtMarcacao.Date);


                adapter.Fill(dtUltimaMarcacao);
            }

            if (dtUltimaMarcacao.Rows.Count > 0 && dtUltimaMarcacao.Rows[0]["Saida"] == DBNull.Value)
            {
                obAProcessarTicket.strMensagem = "Cartão Válido : Saida";

                // Duration of the stay as a difference of times of day, as for employees.
                DateTime dtEntrada = Convert.ToDateTime(dtUltimaMarcacao.Rows[0]["Entrada"]);
                DateTime dtMarcacaoSaida = obAProcessarTicket.dtMarcacao;

                TimeSpan tsDuracao = dtMarcacaoSaida.TimeOfDay.Subtract(dtEntrada.TimeOfDay);

                if (Open(obATerminal, obAProcessarTicket) == 1)
                {
                    if (obATerminal._bRegistarPassagem && !obAProcessarTicket.bNaoRegistarPassagem)
                    {
                        SqlCommand myCommand = new SqlCommand(@"UPDATE ZonasAcessoTempos SET Saida=@Saida,Duracao=@Duracao WHERE IDZonaAcessoTempo=@IDZonaAcessoTempo", myConn);
                        myCommand.Parameters.AddWithValue("@Saida", dtMarcacaoSaida);
                        myCommand.Parameters.AddWithValue("@Duracao", new DateTime(1900, 1, 1, 0, 0, 0).Add(tsDuracao));
                        myCommand.Parameters.AddWithValue("@IDZonaAcessoTempo", dtUltimaMarcacao.Rows[0]["IDZonaAcessoTempo"]);
                        myCommand.ExecuteNonQuery();

                        // Clients with CarregamentosSaldo pay the stay from a time balance stored
                        // as a datetime on the 1900-01-01 base.
                        if ((dtUltimaMarcacao.Rows[0]["CarregamentosSaldo"] != DBNull.Value ? Convert.ToBoolean(dtUltimaMarcacao.Rows[0]["CarregamentosSaldo"]) : false))
                        {
                            DateTime dtSaldo = Convert.ToDateTime(dtUltimaMarcacao.Rows[0]["Saldo"]);
                            dtSaldo = dtSaldo.Subtract(tsDuracao);
                            // The balance cannot go below zero: 02:00 minus 00:45 leaves 01:15,
                            // while 00:30 minus 00:45 is set to 1900-01-01 00:00.
                            if (new DateTime(1900, 1, 1, 0, 0, 0) > dtSaldo)
                            {
                                dtSaldo = new DateTime(1900, 1, 1, 0, 0, 0);
                            }

                            SqlCommand myCommandCliente = new SqlCommand("UPDATE Clientes SET Saldo=@Saldo WHERE IDCliente=@IDCliente", myConn);
                            myCommandCliente.Parameters.AddWithValue("@Saldo", dtSaldo);
                            myCommandCliente.Parameters.AddWithValue("@IDCliente", obAProcessarTicket.nIDCliente);
                            myCommandCliente.ExecuteNonQuery();
                        }

                    }
                    obAProcessarTicket.bValido = true;
                }
                else
                {
                    obAProcessarTicket.strMensagem = "Cartão Válido : Relé";
                }
                Close(obATerminal);
            }
            else
            {
                // Without an open entry today the exit is refused; no event is logged here, only
                // the access mark below.
                obAProcessarTicket.strMensagem = "Cartão Inválido : Saída já registada";
            }

            if (obATerminal._bRegistarPassagem && !obAProcessarTicket.bNaoRegistarPassagem)
            {
                SetMarcacaoAcesso(myConn, obATerminal, obAProcessarTicket);
            }
        }

        /// <summary>
        /// Registar a entrada e saido dos bilhetes na zona de acesso
        /// </summary>
        /// <param name="myConn"></param>
        /// <param name="obATerminal"></param>
        /// <param name="obAProcessarTicket"></param>
        private static void Ticket(SqlConnection myConn, ATerminal obATerminal, AProcessarTicket obAProcessarTicket)
        {
            // rowTicket is already set when BlueTicketValidator built a row from an imported
            // tariff, in which case no lookup happens.
            if (obAProcessarTicket.rowTicket == null)
            {
                // The cache from LoadTitulos answers first; a code not cached is looked up in the
                // database with the same columns.
                if (_hBilhetes.ContainsKey(obAProcessarTicket.strCodigo))
                {
                    obAProcessarTicket.rowTicket = (DataRow)_hBilhetes[obAProcessarTicket.strCodigo];
                }
                else
                {
                    DataTable dtTarifa = new DataTable();
                    // Titulos.Code is matched as the issue moment written as yyyyMMddHHmmss, built
                    // from style 120 with dashes, colons and spaces removed, followed by the
                    // scanned code.
                    SqlDataAdapter adapter = new SqlDataAdapter(@"SELECT dbo.Titulos.IDTitulo, dbo.Titulos.TipoTarifa, dbo.Titulos.Duracao, dbo.Titulos.IDEntidade, dbo.Titulos.Saldo, dbo.Titulos.Eliminado, 
dbo.Titulos.IDTarifaLinha, ISNULL(dbo.Tarifas.HoraInicio - dbo.Tarifas.HoraInicioAbertura, '1900-1-1') AS HoraInicio, dbo.Tarifas.HoraFim, dbo.Tarifas.ValidadeIni, dbo.Tarifas.ValidadeFim, 
dbo.Tarifas.ValidarEntradas, dbo.Tarifas.ValidarSaidas, dbo.Tarifas.EntradasIlimitadas, dbo.TiposTitulo.NumeroEntradas, 
dbo.TiposTitulo.EntradaDia,dbo.TiposTitulo.Entrada1Dia, dbo.TiposTitulo.ExpirarEntradas, dbo.TiposTitulo.Ativar2Reles, dbo.Tarifas.IDPerfilAcesso, dbo.TiposTitulo.ValidadeDias, dbo.TiposTitulo.ValidarTerminaisCancela,
dbo.TiposTitulo.ValidarDatas, dbo.TiposTitulo.ValidarHoras, dbo.TiposTitulo.ValidarDataInicio, dbo.TiposTitulo.ValidarDataFim, dbo.TiposTitulo.ValidarHoraInicio, dbo.TiposTitulo.ValidarHoraFim,
dbo.Titulos.ValidadeDataInicio, dbo.Titulos.ValidadeDataFim, dbo.Titulos.ValidadeHoraInicio, dbo.Titulos.ValidadeHoraFim, dbo.TiposTitulo.ValidarEmissao, dbo.Titulos.Data
FROM dbo.TiposTitulo INNER JOIN
                  dbo.TarifasLinhas ON dbo.TiposTitulo.IDTipoTitulo = dbo.TarifasLinhas.IDTipoTitulo LEFT OUTER JOIN
                  dbo.Tarifas ON dbo.TarifasLinhas.IDTarifa = dbo.Tarifas.IDTarifa RIGHT OUTER JOIN
                  dbo.Titulos ON dbo.TarifasLinhas.IDTarifaLinha = dbo.Titulos.IDTarifaLinha WHERE (dbo.Tarifas.Activa = 1) AND (dbo.Tarifas.Tipo = 'S') 
AND (dbo.Titulos.Code =  replace(replace(replace(convert(varchar, Data+Hora,120),'-',''),':',''),' ','') + @Code)", myConn);

                    adapter.SelectCommand.Parameters.AddWithValue("@Code", obAProcessarTicket.strCodigo);

                    adapter.Fill(dtTarifa);
                    // The first matching row is used if several titles match.
                    if (dtTarifa.Rows.Count > 0)
                    {
                        obAProcessarTicket.rowTicket = dtTarifa.Rows[0];
                    }
                    //Caso o codigo começe por 0 remover
                    else if (obAProcessarTicket.strCodigo.StartsWith("0"))
                    {
                        obAProcessarTicket.strCodigo = obAProcessarTicket.strCodigo.Substring(1);
                        adapter.SelectCommand.Parameters.Clear();
                        adapter.SelectCommand.Parameters.AddWithValue("@Code", obAProcessarTicket.strCodigo);
                        // The second Fill adds to the same table, which is still empty after the
                        // first attempt found nothing.
                        adapter.Fill(dtTarifa);

                        if (dtTarifa.Rows.Count > 0)
                        {
                            obAProcessarTicket.rowTicket = dtTarifa.Rows[0];
                        }
                    }
                }
            }

            if (obAProcessarTicket.rowTicket == null)
            {
                // Unknown tickets are logged as events; they are not counted, since the counters
                // are updated only after IN_OUT_Ticket.
                obAProcessarTicket.strMensagem = "Bilhete Inválido : Não existe";
                SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);
                return;
            }

            string strIDTitulo = obAProcessarTicket.rowTicket["IDTitulo"].ToString();

            // Deleted titles are refused; NULL is read as not deleted.
            if (obAProcessarTicket.rowTicket["Eliminado"] != DBNull.Value && Convert.ToBoolean(obAProcessarTicket.rowTicket["Eliminado"]))
            {
                obAProcessarTicket.strMensagem = "Bilhete Inválido : Eliminado";
                SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);
                return;
            }

            //Verifica se esta dentro das datas da tarifa
            if (Convert.ToDateTime(obAProcessarTicket.rowTicket["ValidadeIni"]) > obAProcessarTicket.dtMarcacao.Date || Convert.ToDateTime(obAProcessarTicket.rowTicket["ValidadeFim"]) < obAProcessarTicket.dtMarcacao.Date)
            {
                obAProcessarTicket.strMensagem = "Bilhete Inválido : Datas da tarifa";
                SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);
                return;
            }

            bool bDentroDaTarifa = false;
            //Verifica se esta dentro das horas da tarifa
            if (Convert.ToDateTime(obAProcessarTicket.rowTicket["HoraInicio"]) == new DateTime(1900, 1, 1, 0, 0, 0) && Convert.ToDateTime(obAProcessarTicket.rowTicket["HoraFim"]) == new DateTime(1900, 1, 1, 0, 0, 0))
            {
                bDentroDaTarifa = true;
            }
            // Start and end moments add the time-of-day offset from 1900-01-01 to the dates: a
            // start day with HoraInicio 19:00, already reduced by the opening lead, gives that day
            // at 19:00.
            DateTime dtHoraInicio = Convert.ToDateTime(obAProcessarTicket.rowTicket["ValidadeIni"]) + Convert.ToDateTime(obAProcessarTicket.rowTicket["HoraInicio"]).Subtract(new DateTime(1900, 1, 1));
            DateTime dtHoraFim = Convert.ToDateTime(obAProcessarTicket.rowTicket["ValidadeFim"]) + Convert.ToDateTime(obAProcessarTicket.rowTicket["HoraFim"]).Subtract(new DateTime(1900, 1, 1));
            // The window runs continuously from the first start to the last end; it is not checked
            // separately for each day.
            if (!bDentroDaTarifa && dtHoraInicio <= obAProcessarTicket.dtMarcacao && dtHoraFim >= obAProcessarTicket.dtMarcacao)
            {
                bDentroDaTarifa = true;
            }
            if (!bDentroDaTarifa)
            {
                obAProcessarTicket.strMensagem = "Bilhete Inválido : Horas da tarifa";
                SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);
                return;
            }

            //Verificar se o tipo de bilhete é valido
            if (_dtTiposTituloDiasSemana.Rows.Count > 0 && _dtTiposTituloDiasSemana.Select("IDTarifaLinha=" + obAProcessarTicket.rowTicket["IDTarifaLinha"]).Length > 0)
            {
                bool bValidacao = false;

                // Rows are taken for today's weekday as .NET numbers it, 0 for Sunday; a line with
                // rows only for other days is refused today.
                foreach (DataRow dr in _dtTiposTituloDiasSemana.Select("IDTarifaLinha=" + obAProcessarTicket.rowTicket["IDTarifaLinha"] + " AND DiaSemana=" + Convert.ToInt32(obAProcessarTicket.dtMarcacao.DayOfWeek)))
                {
                    // The comparison uses the current clock to the minute rather than the time of
                    // the read: a 09:00 to 18:00 row accepts 09:00 through 18:00.
                    if (Convert.ToDateTime(dr["HoraInicio"]) <= new DateTime(1900, 1, 1, DateTime.Now.Hour, DateTime.Now.Minute, 0))
                    {
                        if (Convert.ToDateTime(dr["HoraFim"]) >= new DateTime(1900, 1, 1, DateTime.Now.Hour, DateTime.Now.Minute, 0))
                        {
                            bValidacao = true;
                            break;
                        }
                    }
                }

                if (!bValidacao)
                {
                    obAProcessarTicket.strMensagem = "Bilhete Inválido : Horas do tipo de titulo";
                    SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);
                    return;
                }
            }


            //Verificar se a cancela esta ativa no tipo de titulo
            if (obAProcessarTicket.rowTicket["ValidarTerminaisCancela"] != DBNull.Value && Convert.ToBoolean(obAProcessarTicket.rowTicket["ValidarTerminaisCancela"]) && !obATerminal._nTempoAtivacaoManual.HasValue && !obATerminal._bCancela)
            {
                obAProcessarTicket.strMensagem = "Bilhete Inválido : Cancela";
                SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);
                return;
            }

			// Decides between entry and exit and does the opening and writing; this method only
			// counts the outcome afterwards.
			IN_OUT_Ticket(myConn, obATerminal, obAProcessarTicket);
			

            // Counters change only for registered reads; T1000 reader events are counted when
            // their pass event arrives.
            if (obATerminal._bRegistarPassagem && !obAProcessarTicket.bNaoRegistarPassagem)
            {
                if (obAProcessarTicket.bValido)
                {
                    if (obAProcessarTicket.bSentidoSaida)
                    {
                        _nBilhetesValidosSaida++;
                    }
                    else
                    {
                        _nBilhetesValidosEntrada++;
                    }
                }
                else
                    _nBilhetesInvalidos++;
            }
        }

        private static void IN_OUT_Ticket(SqlConnection myConn, ATerminal obATerminal, AProcessarTicket obAProcessarTicket)
        {
            try
            {
                bool bEntrada;
                bool bSaida;
                // Directions resolved per terminal and reader before choosing the path.
                DefinirTipoMarcacao(obATerminal, out bEntrada, out bSaida);

                DataTable dtUltimaMarcacao = null;
                if (bEntrada && bSaida)
                {
                    dtUltimaMarcacao = new DataTable();
                    // TOP 1 by IDEntrada: only the latest record is loaded, so a table passed from
                    // here to OUT_Ticket has at most one row.
                    SqlDataAdapter adapter = new SqlDataAdapter(@"SELECT TOP 1 IDEntrada, IDTitulo, DataEntrada, HoraEntrada, DataSaida, HoraSaida, Duracao, IDTarifaLinha FROM dbo.TerminaisEntradasTitulos WHERE (IDTitulo = @IDTitulo) AND (IDTarifaLinha = @IDTarifaLinha) ORDER BY IDEntrada DESC", myConn);
                    adapter.SelectCommand.Parameters.AddWithValue("@IDTitulo", obAProcessarTicket.rowTicket["IDTitulo"]);
                    adapter.SelectCommand.Parameters.AddWithValue("@IDTarifaLinha", obAProcessarTicket.rowTicket["IDTarifaLinha"]);
                    adapter.Fill(dtUltimaMarcacao);

                    if (dtUltimaMarcacao.Rows.Count > 0)
                    {
                        object objHoraEntrada = dtUltimaMarcacao.Rows[0]["HoraEntrada"];
                        object objHoraSaida = dtUltimaMarcacao.Rows[0]["HoraSaida"];
                        // An open latest entry becomes an exit only if the tariff validates exits;
                        // otherwise the read is treated as a new entry.
                        if (objHoraEntrada != DBNull.Value && objHoraSaida == DBNull.Value && Convert.ToBoolean(obAProcessarTicket.rowTicket["ValidarSaidas"]))//Registar saida
                        {
                            OUT_Ticket(myConn, dtUltimaMarcacao, obATerminal, obAProcessarTicket);
                        }
                        else
                        {
                            // With an earlier record present, this branch goes to IN_Ticket
                            // without checking ValidarEntradas.
                            IN_Ticket(myConn, dtUltimaMarcacao, obATerminal, obAProcessarTicket);
                        }
                    }
                    else if (Convert.ToBoolean(obAProcessarTicket.rowTicket["ValidarEntradas"]))
                    {
                        IN_Ticket(myConn, dtUltimaMarcacao, obATerminal, obAProcessarTicket);
                    }

                }
                else if (bEntrada && Convert.ToBoolean(obAProcessarTicket.rowTicket["ValidarEntradas"]))
                {
                    IN_Ticket(myConn, dtUltimaMarcacao, obATerminal, obAProcessarTicket);
                }
                else if (bSaida && Convert.ToBoolean(obAProcessarTicket.rowTicket["ValidarSaidas"]))
                {
                    OUT_Ticket(myConn, dtUltimaMarcacao, obATerminal, obAProcessarTicket);
                }
            }
            catch (Exception ex)
            {
                AValidatorObjects.WriteErrorLog("IN_OUT_Ticket: " + ex.Message);
            }
        }

        private static void IN_Ticket(SqlConnection myConn, DataTable dtUltimaMarcacao, ATerminal obATerminal, AProcessarTicket obAProcessarTicket)
        {
            try
            {
                // Entries per unit of balance, 1 when the ticket type leaves it NULL.
                int nNumeroEntradas = obAProcessarTicket.rowTicket["NumeroEntradas"] == DBNull.Value ? 1 : Convert.ToInt32(obAProcessarTicket.rowTicket["NumeroEntradas"]);

                bool bEntradasIlimitadas = obAProcessarTicket.rowTicket["EntradasIlimitadas"] != DBNull.Value && Convert.ToBoolean(obAProcessarTicket.rowTicket["EntradasIlimitadas"]);
                bool bExpirarEntradas = obAProcessarTicket.rowTicket["ExpirarEntradas"] != DBNull.Value && Convert.ToBoolean(obAProcessarTicket.rowTicket["ExpirarEntradas"]);
                DateTime dtValidadeIni = obAProcessarTicket.rowTicket["ValidadeIni"] == DBNull.Value ? new DateTime(1900, 1, 1) : Convert.ToDateTime(obAProcessarTicket.rowTicket["ValidadeIni"]);

                bool bEntradaDia = obAProcessarTicket.rowTicket["EntradaDia"] != DBNull.Value && Convert.ToBoolean(obAProcessarTicket.rowTicket["EntradaDia"]);

                //Verificar se ja expirou as entradas dos bilhetes
                if (!bEntradasIlimitadas && bExpirarEntradas && DateTime.Now > Convert.ToDateTime(dtValidadeIni.AddDays(nNumeroEntradas)))
                {
                    obAProcessarTicket.strMensagem = "Bilhete Inválido : Entrada expirada";
                    SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);
                    return;
                }

                bool bValidar = obAProcessarTicket.rowTicket["ValidarDatas"] != DBNull.Value && Convert.ToBoolean(obAProcessarTicket.rowTicket["ValidarDatas"]);
                DateTime dtInicio = obAProcessarTicket.rowTicket["ValidarDataInicio"] == DBNull.Value ? new DateTime(1900, 1, 1) : Convert.ToDateTime(obAProcessarTicket.rowTicket["ValidarDataInicio"]);
                DateTime dtFim = obAProcessarTicket.rowTicket["ValidarDataFim"] == DBNull.Value ? new DateTime(1900, 1, 1) : Convert.ToDateTime(obAProcessarTicket.rowTicket["ValidarDataFim"]);

                // Ticket-type date window; it applies only when the end is not before the start,
                // so an inverted range turns the check off.
                if (bValidar && dtFim >= dtInicio && !(dtInicio <= obAProcessarTicket.dtMarcacao.Date && dtFim >= obAProcessarTicket.dtMarcacao.Date))
                {
                    obAProcessarTicket.strMensagem = "Bilhete Inválido : Validação entre datas do tipo de titulo";
                    SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);
                    return;
                }

                bool bValidarHoras = obAProcessarTicket.rowTicket["ValidarHoras"] != DBNull.Value && Convert.ToBoolean(obAProcessarTicket.rowTicket["ValidarHoras"]);
                DateTime dtInicioHoras = obAProcessarTicket.rowTicket["ValidarHoraInicio"] == DBNull.Value ? new DateTime(1900, 1, 1) : Convert.ToDateTime(obAProcessarTicket.rowTicket["ValidarHoraInicio"]);
                DateTime dtFimHoras = obAProcessarTicket.rowTicket["ValidarHoraFim"] == DBNull.Value ? new DateTime(1900, 1, 1) : Convert.ToDateTime(obAProcessarTicket.rowTicket["ValidarHoraFim"]);

                // Ticket-type time window, with the read's time of day moved onto 1900-01-01 to
                // compare with the stored times.
                if (bValidarHoras && dtFimHoras >= dtInicioHoras && !(dtInicioHoras <= new DateTime(1900, 1, 1).Add(obAProcessarTicket.dtMarcacao.TimeOfDay) && dtFimHoras >= new DateTime(1900, 1, 1).Add(obAProcessarTicket.dtMarcacao.TimeOfDay)))
                {
                    obAProcessarTicket.strMensagem = "Bilhete Inválido : Validação entre horas do tipo de titulo";
                    SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);
                    return;
                }

                //Validar atraves do titulo
                bool bValidarEmissao = obAProcessarTicket.rowTicket["ValidarEmissao"] == DBNull.Value ? false : Convert.ToBoolean(obAProcessarTicket.rowTicket["ValidarEmissao"]);

                // ValidarEmissao switches to the validity dates and hours stored on the title
                // itself, both checked with the same inverted-range rule.
                if (bValidarEmissao)
                {
                    dtInicio = obAProcessarTicket.rowTicket["ValidadeDataInicio"] == DBNull.Value ? new DateTime(1900, 1, 1) : Convert.ToDateTime(obAProcessarTicket.rowTicket["ValidadeDataInicio"]);
                    dtFim = obAProcessarTicket.rowTicket["ValidadeDataFim"] == DBNull.Value ? new DateTime(1900, 1, 1) : Convert.ToDateTime(obAProcessarTicket.rowTicket["ValidadeDataFim"]);

                    if (dtFim >= dtInicio && !(dtInicio <= obAProcessarTicket.dtMarcacao.Date && dtFim >= obAProcessarTicket.dtMarcacao.Date))
                    {
                        obAProcessarTicket.strMensagem = "Bilhete Inválido : Validação expirada";
                        SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);
                        return;
                    }

                    dtInicioHoras = obAProcessarTicket.rowTicket["ValidadeHoraInicio"] == DBNull.Value ? new DateTime(1900, 1, 1) : Convert.ToDateTime(obAProcessarTicket.rowTicket["ValidadeHoraInicio"]);
                    dtFimHoras = obAProcessarTicket.rowTicket["ValidadeHoraFim"] == DBNull.Value ? new DateTime(1900, 1, 1) : Convert.ToDateTime(obAProcessarTicket.rowTicket["ValidadeHoraFim"]);


                    if (dtFimHoras >= dtInicioHoras && !(dtInicioHoras <= new DateTime(1900, 1, 1).Add(obAProcessarTicket.dtMarcacao.TimeOfDay) && dtFimHoras >= new DateTime(1900, 1, 1).Add(obAProcessarTicket.dtMarcacao.TimeOfDay)))
                    {
                        obAProcessarTicket.strMensagem = "Bilhete Inválido : Validação expirada";
                        SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);
                        return;
                    }
                }

                //Verificar se não está resgistado
                SqlCommand myCommand = new SqlCommand("SELECT COUNT(*) AS EntradasRegistadas FROM dbo.TerminaisEntradasTitulos WHERE (IDTitulo = @IDTitulo) AND (IDTarifaLinha = @IDTarifaLinha)", myConn);
                myCommand.Parameters.AddWithValue("@IDTitulo", obAProcessarTicket.rowTicket["IDTitulo"]);
                myCommand.Parameters.AddWithValue("@IDTarifaLinha", obAProcessarTicket.rowTicket["IDTarifaLinha"].ToString());
                myCommand.Parameters.AddWithValue("@IDTerminal", obATerminal._nIDTerminal);
                object obNEntradas = myCommand.ExecuteScalar();

                int nSaldo = obAProcessarTicket.rowTicket["Saldo"] == DBNull.Value ? 0 : Convert.ToInt32(obAProcessarTicket.rowTicket["Saldo"]);

                // Allowance is entries per unit times balance: 2 entries with Saldo 3 give 6;
                // after 4 registered entries 2 remain, and this remainder drives the manual and
                // cyclic batches below.
                int nEntradasDisponiveis = nNumeroEntradas * nSaldo;

                if (!bEntradasIlimitadas && obNEntradas != null)
                {
                    nEntradasDisponiveis = nEntradasDisponiveis - Convert.ToInt32(obNEntradas);
                }

                // Refused once the registered count reaches the allowance, with the count in the
                // message, for example "Bilhete Inválido : 6 Entradas"; a NULL Saldo gives an
                // allowance of 0, so only unlimited tickets pass.
                if (!bEntradasIlimitadas && obNEntradas != null && Convert.ToInt32(obNEntradas) >= nNumeroEntradas * nSaldo)
                {
                    obAProcessarTicket.strMensagem = "Bilhete Inválido : " + obNEntradas.ToString() + " Entradas";
                    SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);
                    return;
                }

                // Once-a-day tickets are refused when any entry is already registered for the date
                // of the read.
                if (!bEntradasIlimitadas && bEntradaDia)
                {
                    myCommand = new SqlCommand("SELECT COUNT(*) AS EntradasRegistadas FROM dbo.TerminaisEntradasTitulos WHERE (DataEntrada=@DataEntrada) AND (IDTitulo = @IDTitulo) AND (IDTarifaLinha = @IDTarifaLinha)", myConn);
                    myCommand.Parameters.AddWithValue("@IDTitulo", obAProcessarTicket.rowTicket["IDTitulo"]);
                    myCommand.Parameters.AddWithValue("@IDTarifaLinha", obAProcessarTicket.rowTicket["IDTarifaLinha"].ToString());
                    myCommand.Parameters.AddWithValue("@DataEntrada", obAProcessarTicket.dtMarcacao.Date);
                    obNEntradas = myCommand.ExecuteScalar();

                    if (!bEntradasIlimitadas && obNEntradas != null && Convert.ToInt32(obNEntradas) > 0)
                    {
                        obAProcessarTicket.strMensagem = "Bilhete Inválido : Entrada já registada";
                        SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);
                        return;
                    }
                }

                //Ver se o bilhete é valido para a data
                if (obAProcessarTicket.rowTicket["ValidadeDias"] != DBNull.Value)
                {
                    DateTime dtData = Convert.ToDateTime(obAProcessarTicket.rowTicket["Data"]);

                    DateTime dtValidade = dtData.AddDays(Convert.ToInt32(obAProcessarTicket.rowTicket["ValidadeDias"]));

                    if (dtValidade < DateTime.Today)
                    {
                        obAProcessarTicket.strMensagem = "Bilhete Inválido : Fora de validade";
                        SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);
                        return;
                    }
                }

                // Ticket types with Ativar2Reles make Open drive both relays.
                obAProcessarTicket.bAtivar2Reles = obAProcessarTicket.rowTicket["Ativar2Reles"] != DBNull.Value && Convert.ToBoolean(obAProcessarTicket.rowTicket["Ativar2Reles"]);


				obAProcessarTicket.strMensagem = "Bilhete Válido : Entrada";
				int nRetorno = Open(obATerminal, obAProcessarTicket);

				if (nRetorno == 1)
				{
					// The entry row stores the time to the minute only, on the 1900-01-01 base.
					myCommand = new SqlCommand("INSERT INTO TerminaisEntradasTitulos(IDTitulo,DataEntrada,HoraEntrada,IDTerminal,IDTarifaLinha,IDEntidade) VALUES(@IDTitulo,@Data,@HoraEntrada,@IDTerminal,@IDTarifaLinha,@IDEntidade)", myConn);
					myCommand.Parameters.AddWithValue("@IDTitulo", obAProcessarTicket.rowTicket["IDTitulo"]);
					myCommand.Parameters.AddWithValue("@Data", obAProcessarTicket.dtMarcacao.Date);
					myCommand.Parameters.AddWithValue("@HoraEntrada", new DateTime(1900, 1, 1, obAProcessarTicket.dtMarcacao.Hour, obAProcessarTicket.dtMarcacao.Minute, 0));
					myCommand.Parameters.AddWithValue("@IDTerminal", obATerminal._nIDTerminal);
					myCommand.Parameters.AddWithValue("@IDTarifaLinha", obAProcessarTicket.rowTicket["IDTarifaLinha"]);
					myCommand.Parameters.AddWithValue("@IDEntidade", obAProcessarTicket.rowTicket["IDEntidade"]);
					// Executed now only when the terminal registers directly; otherwise the T1000
					// pass event executes it from _Lastcommand.
					if (obATerminal._bRegistarPassagem && !obAProcessarTicket.bNaoRegistarPassagem)
					{
						AValidatorObjects.WriteErrorLog(obAProcessarTicket.rowTicket["IDTitulo"].ToString() + " : Registo imediato");
						myCommand.ExecuteNonQuery();
					}
					obAProcessarTicket.bValido = true;

					// Kept on the terminal for replay, overwriting any command from a previous
					// read that was never confirmed.
					obATerminal._Lastcommand = myCommand;
					obATerminal._LastTicket = obAProcessarTicket;
					obATerminal._LastTipo = "Bilhetes";

					AValidatorObjects.WriteErrorLog(obAProcessarTicket.rowTicket["IDTitulo"].ToString() + " : A Registar");

					// For a read made by a user, the remaining allowance is registered at once:
					// with 5 available, this entry plus up to 4 more rows.
					if (obAProcessarTicket.nIDUtilizador != null && nEntradasDisponiveis - 1 > 0 && obATerminal._bRegistarPassagem && !obAProcessarTicket.bNaoRegistarPassagem)
					{
						int nRegisto = nEntradasDisponiveis - 1;

						if (nRegisto > 0)
						{
							// The manual entry count caps the batch: with a value of 3 the extra
							// rows drop to 2, and with 1 to none.
							if (obATerminal._nNumeroEntradasManual.HasValue)
							{
								if (obATerminal._nNumeroEntradasManual.Value == 1)
								{
									nRegisto = 0;
								}
								else if (nRegisto > obATerminal._nNumeroEntradasManual.Value - 1)
								{
									nRegisto = obATerminal._nNumeroEntradasManual.Value - 1;
								}
							}


							if (nRegisto > 0)
							{
								// Each extra row repeats the same entry data as the row above.
								for (int i = 0; i < nRegisto; i++)
								{

									AValidatorObjects.WriteErrorLog(obAProcessarTicket.rowTicket["IDTitulo"].ToString() + " : Registo manual imediato");

									myCommand = new SqlCommand("INSERT INTO TerminaisEntradasTitulos(IDTitulo,DataEntrada,HoraEntrada,IDTerminal,IDTarifaLinha,IDEntidade) VALUES(@IDTitulo,@Data,@HoraEntrada,@IDTerminal,@IDTarifaLinha,@IDEntidade)", myConn);
									myCommand.Parameters.AddWithValue("@IDTitulo", obAProcessarTicket.rowTicket["IDTitulo"]);
									myCommand.Parameters.AddWithValue("@Data", obAProcessarTicket.dtMarcacao.Date);
									myCommand.Parameters.AddWithValue("@HoraEntrada", new DateTime(1900, 1, 1, obAProcessarTicket.dtMarcacao.Hour, obAProcessarTicket.dtMarcacao.Minute, 0));
									myCommand.Parameters.AddWithValue("@IDTerminal", obATerminal._nIDTerminal);
									myCommand.Parameters.AddWithValue("@IDTarifaLinha", obAProcessarTicket.rowTicket["IDTarifaLinha"]);
									myCommand.Parameters.AddWithValue("@IDEntidade", obAProcessarTicket.rowTicket["IDEntidade"]);
									myCommand.ExecuteNonQuery();
								}
							}


							// The user's action is logged whenever more than one entry was
							// available, even when the cap leaves no extra rows.
							SetUtilizadorMarcacao((int)obAProcessarTicket.nIDUtilizador, obAProcessarTicket.rowTicket["IDTitulo"].ToString(), 0);
						}
					}
				}
				else
				{
					obAProcessarTicket.strMensagem = "Bilhete Válido : Relé";
				}

                //Fechar o relé
                Close(obATerminal);

                // Cyclic mode applies only to automatic reads: with 6 allowed and none used, this
                // opening uses one and 5 more cycles follow in the background.
                if (nRetorno == 1 && obAProcessarTicket.nIDUtilizador == null && obATerminal._bRegistarPassagem && !obAProcessarTicket.bNaoRegistarPassagem && obATerminal._bAtivarModoCiclico && nEntradasDisponiveis - 1 > 0)
                {
                    int nEntradas = nEntradasDisponiveis - 1;

                    AtivarModoCiclico_IN(obATerminal, obAProcessarTicket, nEntradas);

                }
            }
            catch (Exception ex)
            {
                AValidatorObjects.WriteErrorLog("IN_Ticket: " + ex.Message);
            }
        }

        private static void AtivarModoCiclico_IN(ATerminal obATerminal, AProcessarTicket obAProcessarTicket, int nEntradasDisp)
        {
            // Runs in the background with its own connection, because the caller's connection is
            // closed once the event finishes.
            Task.Run(async () => {
                using SqlConnection myConnCiclo = new SqlConnection(AValidatorObjects.strConnectionString);
                myConnCiclo.Open();

                for (int i = 0; i < nEntradasDisp; i++)
                {
                    // Each cycle waits the opening time before opening again: 3 cycles of 2
                    // seconds open at about 2, 4 and 6 seconds.
                    await Task.Delay(1000 * obATerminal._nTempoAbertura);
                    Open(obATerminal, obAProcessarTicket);

                    // Each cycle registers one more entry with the time of the original read, not
                    // the time of the cycle.
                    SqlCommand myCommand = new SqlCommand("INSERT INTO TerminaisEntradasTitulos(IDTitulo,DataEntrada,HoraEntrada,IDTerminal,IDTarifaLinha,IDEntidade) VALUES(@IDTitulo,@Data,@HoraEntrada,@IDTerminal,@IDTarifaLinha,@IDEntidade)", myConnCiclo);
                    myCommand.Parameters.AddWithValue("@IDTitulo", obAProcessarTicket.rowTicket["IDTitulo"]);
                    myCommand.Parameters.AddWithValue("@Data", obAProcessarTicket.dtMarcacao.Date);
                    myCommand.Parameters.AddWithValue("@HoraEntrada", new DateTime(1900, 1, 1, obAProcessarTicket.dtMarcacao.Hour, obAProcessarTicket.dtMarcacao.Minute, 0));
                    myCommand.Parameters.AddWithValue("@IDTerminal", obATerminal._nIDTerminal);
                    myCommand.Parameters.AddWithValue("@IDTarifaLinha", obAProcessarTicket.rowTicket["IDTarifaLinha"]);
                    myCommand.Parameters.AddWithValue("@IDEntidade", obAProcessarTicket.rowTicket["IDEntidade"]);
                    myCommand.ExecuteNonQuery();

                    Close(obATerminal);
                }
            });

        }

        private static void AtivarModoCiclico_OUT(SqlConnection myConn, ATerminal obATerminal, AProcessarTicket obAProcessarTicket, int nSaidasDisp, DataTable dtUltimaMarcacao, int nIDEntrada, DateTime dtMarcacaoSaida, TimeSpan tsDuracao)
        {
            // First closes every other open entry of the title synchronously with the same exit
            // time and duration; the table needs IDEntrada and HoraSaida columns, as in
            // OUT_Ticket's query.
            foreach (DataRow dr in dtUltimaMarcacao.Select("IDEntrada<>"+nIDEntrada + " AND HoraSaida IS NULL"))
            {
                SqlCommand myCommand1 = new SqlCommand("UPDATE TerminaisEntradasTitulos SET DataSaida=@DataSaida,HoraSaida=@HoraSaida,Duracao=@Duracao WHERE IDEntrada=@IDEntrada", myConn);
                myCommand1.Parameters.AddWithValue("@DataSaida", new DateTime(dtMarcacaoSaida.Year, dtMarcacaoSaida.Month, dtMarcacaoSaida.Day, 0, 0, 0));
                myCommand1.Parameters.AddWithValue("@HoraSaida", new DateTime(1900, 1, 1, dtMarcacaoSaida.Hour, dtMarcacaoSaida.Minute, dtMarcacaoSaida.Second));
                myCommand1.Parameters.AddWithValue("@Duracao", new DateTime(1900, 1, 1, 0, 0, 0).Add(tsDuracao));
                myCommand1.Parameters.AddWithValue("@IDEntrada", dr["IDEntrada"]);
                myCommand1.ExecuteNonQuery();
            }
            
            // Then opens the passage once per remaining exit in the background, with no database
            // work in the loop.
            Task.Run(async () =>
            {
                for (int i = 0; i < nSaidasDisp; i++)
                {
                    await Task.Delay(1000 * obATerminal._nTempoAbertura);
                    Open(obATerminal, obAProcessarTicket);
                    Close(obATerminal);
                }
            });

        }

        private static void OUT_Ticket(SqlConnection myConn, DataTable dtUltimaMarcacao, ATerminal obATerminal, AProcessarTicket obAProcessarTicket)
        {
            // Exit direction set first so relays and counters follow the exit on every path.
            obAProcessarTicket.bSentidoSaida = true;

            bool bExistirEntrada = true;
            try
            {
                if (dtUltimaMarcacao == null)
                {
                    dtUltimaMarcacao = new DataTable();
                    // All records of the title on this tariff line, newest first by entry date and
                    // time, used when the caller did not pass the single-row table.
                    SqlDataAdapter adapter = new SqlDataAdapter(@"SELECT IDEntrada, IDTitulo, DataEntrada, HoraEntrada, DataSaida, HoraSaida, Duracao, IDTarifaLinha FROM dbo.TerminaisEntradasTitulos WHERE (IDTitulo = @IDTitulo) AND (IDTarifaLinha = @IDTarifaLinha) ORDER BY DataEntrada+HoraEntrada DESC", myConn);

                    adapter.SelectCommand.Parameters.AddWithValue("IDTitulo", obAProcessarTicket.rowTicket["IDTitulo"]);
                    adapter.SelectCommand.Parameters.AddWithValue("IDTarifaLinha", obAProcessarTicket.rowTicket["IDTarifaLinha"]);

                    adapter.Fill(dtUltimaMarcacao);
                }

                // A ticket with no entry at all cannot exit.
                if (dtUltimaMarcacao.Rows.Count == 0)
                {
                    obAProcessarTicket.strMensagem = "Bilhete Inválido : Entrada inexistente";
                    SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);
                    return;
                }

                // Only the first open record in the table's order is closed; rows already closed
                // are skipped.
                foreach (DataRow dataRow in dtUltimaMarcacao.Rows)
                {
                    if (dataRow["HoraSaida"] == DBNull.Value)
                    {
                        bExistirEntrada = false;

                        int nRetorno = 0;

                        DateTime dtAux_DataEntrada = Convert.ToDateTime(dataRow["DataEntrada"]);
                        DateTime dtAux_HoraEntrada = Convert.ToDateTime(dataRow["HoraEntrada"]);

                        // Entry moment rebuilt from the stored date and time to the minute; the
                        // exit keeps its seconds.
                        DateTime dtHoraMarcacaoEntrada = new DateTime(dtAux_DataEntrada.Year, dtAux_DataEntrada.Month, dtAux_DataEntrada.Day, dtAux_HoraEntrada.Hour, dtAux_HoraEntrada.Minute, 0);

                        DateTime dtMarcacaoSaida = obAProcessarTicket.dtMarcacao;

                        DateTime dtHoraMarcacaoSaida = new DateTime(dtMarcacaoSaida.Year, dtMarcacaoSaida.Month, dtMarcacaoSaida.Day, dtMarcacaoSaida.Hour, dtMarcacaoSaida.Minute, dtMarcacaoSaida.Second);

                        TimeSpan tsDuracao = dtHoraMarcacaoSaida.Subtract(dtHoraMarcacaoEntrada);

                        // Tariff types T8, T2 and T6 limit the stay: with Duracao 02:00, entry at
                        // 10:15 and exit at 12:10:30 give 01:55:30 and pass, while an exit at
                        // 12:20 is refused.
                        if (obAProcessarTicket.rowTicket["TipoTarifa"].ToString() == "T8" || 	//Dias Continuos
                            obAProcessarTicket.rowTicket["TipoTarifa"].ToString() == "T2" ||	//Tempo Limitado
                            obAProcessarTicket.rowTicket["TipoTarifa"].ToString() == "T6")	    //Consumo
                        {
                            if (Convert.ToDateTime(obAProcessarTicket.rowTicket["Duracao"]).Subtract(new DateTime(1900, 1, 1, 0, 0, 0)) >= tsDuracao)
                            {
                                obAProcessarTicket.strMensagem = "Titulo Válido : Saída";

                                // The two-relay setting is read here too, since IN_Ticket did not
                                // run for this read.
                                obAProcessarTicket.bAtivar2Reles = obAProcessarTicket.rowTicket["Ativar2Reles"] != DBNull.Value && Convert.ToBoolean(obAProcessarTicket.rowTicket["Ativar2Reles"]);

                                nRetorno = Open(obATerminal, obAProcessarTicket);
                                if (nRetorno == 1)
                                {
                                    SqlCommand myCommand = new SqlCommand("UPDATE TerminaisEntradasTitulos SET DataSaida=@DataSaida,HoraSaida=@HoraSaida,Duracao=@Duracao WHERE IDEntrada=@IDEntrada", myConn);
                                    myCommand.Parameters.AddWithValue("@DataSaida", new DateTime(dtMarcacaoSaida.Year, dtMarcacaoSaida.Month, dtMarcacaoSaida.Day, 0, 0, 0));
                                    myCommand.Parameters.AddWithValue("@HoraSaida", new DateTime(1900, 1, 1, dtMarcacaoSaida.Hour, dtMarcacaoSaida.Minute, dtMarcacaoSaida.Second));
                                    myCommand.Parameters.AddWithValue("@Duracao", new DateTime(1900, 1, 1, 0, 0, 0).Add(tsDuracao));
                                    myCommand.Parameters.AddWithValue("@IDEntrada", dataRow["IDEntrada"]);

                                    // Update executed now only when registering directly;
                                    // otherwise the T1000 pass event executes the stored command.
                                    if (obATerminal._bRegistarPassagem && !obAProcessarTicket.bNaoRegistarPassagem)
                                    {
                                        myCommand.ExecuteNonQuery();
                                    }

                                    obAProcessarTicket.bValido = true;

                                    obATerminal._Lastcommand = myCommand;
                                    obATerminal._LastTicket = obAProcessarTicket;

                                    obATerminal._LastTipo = "Bilhetes";

                                }
                                else
                                {
                                    obAProcessarTicket.strMensagem = "Bilhete Válido : Relé";
                                }
                            }
                            else
                            {
                                obAProcessarTicket.strMensagem = "Bilhete Inválido : Saída com duração superior";
                                SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);
                            }
                        }
                        else
                        {
                            // Other tariff types, including imported tickets whose TipoTarifa is
                            // NULL, exit without a duration limit.
                            obAProcessarTicket.strMensagem = "Bilhete Válido : Saída";

                            nRetorno = Open(obATerminal, obAProcessarTicket);
                            if (nRetorno == 1)
                            {

                                SqlCommand myCommand1 = new SqlCommand("UPDATE TerminaisEntradasTitulos SET DataSaida=@DataSaida,HoraSaida=@HoraSaida,Duracao=@Duracao WHERE IDEntrada=@IDEntrada", myConn);
                                myCommand1.Parameters.AddWithValue("@IDEntrada", dataRow["IDEntrada"]);
                                myCommand1.Parameters.AddWithValue("@DataSaida", new DateTime(dtMarcacaoSaida.Year, dtMarcacaoSaida.Month, dtMarcacaoSaida.Day, 0, 0, 0));
                                myCommand1.Parameters.AddWithValue("@HoraSaida", new DateTime(1900, 1, 1, dtMarcacaoSaida.Hour, dtMarcacaoSaida.Minute, dtMarcacaoSaida.Second));
                                myCommand1.Parameters.AddWithValue("@Duracao", new DateTime(1900, 1, 1, 0, 0, 0).Add(tsDuracao));


                                if (obATerminal._bRegistarPassagem && !obAProcessarTicket.bNaoRegistarPassagem)
                                {
                                    myCommand1.ExecuteNonQuery();
                                }

                                obAProcessarTicket.bValido = true;

                                obATerminal._LastTipo = "Bilhetes";
                                obATerminal._Lastcommand = myCommand1;
                                obATerminal._LastTicket = obAProcessarTicket;


                                // For a user read, other open entries are closed in the same step:
                                // rows beyond this one, capped by the manual count as in
                                // IN_Ticket.
                                if (obAProcessarTicket.nIDUtilizador != null && dtUltimaMarcacao.Rows.Count - 1 > 0 && obATerminal._bRegistarPassagem && !obAProcessarTicket.bNaoRegistarPassagem)
                                {

                                    int nRegisto = dtUltimaMarcacao.Rows.Count - 1;

                                    if (nRegisto > 0)
                                    {
                                        if (obATerminal._nNumeroEntradasManual.HasValue)
                                        {
                                            if (obATerminal._nNumeroEntradasManual.Value == 1)
                                            {
                                                nRegisto = 0;
                                            }
                                            else if (nRegisto > obATerminal._nNumeroEntradasManual.Value - 1)
                                            {
                                                nRegisto = obATerminal._nNumeroEntradasManual.Value - 1;
                                            }
                                        }

                                        if (nRegisto > 0)
                                        {
                                            // Only still-open rows other than the one just closed
                                            // are updated, and the loop stops once the capped
                                            // number is reached.
                                            foreach (DataRow dr in dtUltimaMarcacao.Select("IDEntrada<>" + dataRow["IDEntrada"] + " AND HoraSaida IS NULL"))
                                            {
                                                if (nRegisto <= 0)
                                                    break;

                                                myCommand1 = new SqlCommand("UPDATE TerminaisEntradasTitulos SET DataSaida=@DataSaida,HoraSaida=@HoraSaida,Duracao=@Duracao WHERE IDEntrada=@IDEntrada", myConn);
                                                myCommand1.Parameters.AddWithValue("@DataSaida", new DateTime(dtMarcacaoSaida.Year, dtMarcacaoSaida.Month, dtMarcacaoSaida.Day, 0, 0, 0));
                                                myCommand1.Parameters.AddWithValue("@HoraSaida", new DateTime(1900, 1, 1, dtMarcacaoSaida.Hour, dtMarcacaoSaida.Minute, dtMarcacaoSaida.Second));
                                                myCommand1.Parameters.AddWithValue("@Duracao", new DateTime(1900, 1, 1, 0, 0, 0).Add(tsDuracao));
                                                myCommand1.Parameters.AddWithValue("@IDEntrada", dr["IDEntrada"]);
                                                myCommand1.ExecuteNonQuery();

                                                nRegisto--;
                                            }
                                        }
                                    }

                                    

                                    // registo manual

                                    SetUtilizadorMarcacao((int)obAProcessarTicket.nIDUtilizador, obAProcessarTicket.rowTicket["IDTitulo"].ToString(), 0);
                                }

                            }
                            else
                            {
                                obAProcessarTicket.strMensagem = "Bilhete Válido : Relay";
                            }
                        }

                        // Close runs for every open record handled, whether the exit was accepted,
                        // refused for duration or failed at the relay.
                        Close(obATerminal);

                        // Cyclic exits need more than one row, which only the all-records query of
                        // the exit-only path can give.
                        if (nRetorno == 1 && obAProcessarTicket.nIDUtilizador == null && obATerminal._bRegistarPassagem && !obAProcessarTicket.bNaoRegistarPassagem && obATerminal._bAtivarModoCiclico && dtUltimaMarcacao.Rows.Count - 1 > 0)
                        {

                            int nSaidas = dtUltimaMarcacao.Rows.Count - 1;
                            int nIDEntrada =Convert.ToInt32(dataRow["IDEntrada"]);

                            AtivarModoCiclico_OUT(myConn,obATerminal, obAProcessarTicket, nSaidas, dtUltimaMarcacao,nIDEntrada, dtHoraMarcacaoSaida, tsDuracao);

                        }


                        // Only one open entry is handled per read.
                        break;
                    }
                }

                // Every record already had an exit, so the exit is refused and logged.
                if (bExistirEntrada)
                {
                    obAProcessarTicket.strMensagem = "Bilhete Inválido : Saída já registada";
                    SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);
                }
            }
            catch (Exception ex)
            {
                AValidatorObjects.WriteErrorLog("OUT_Ticket: " + ex.Message);
            }
        }

        /// <summary>
        /// Processa o evento recebido e devolve a mensagem do que aconteceu
        /// </summary>
        /// <param name="obATerminal"></param>
        /// <param name="evt"></param>
        /// <returns></returns>
        public static AProcessarTicket DoProcessTicket(ATerminal obATerminal, ANuxEvent evt)
        {
            string strCodigo;
            AProcessarTicket obTicket;
            try
            {
                strCodigo = "";

                // Only letters and digits are kept, so "12-34 5" becomes "12345"; an empty value
                // gives an empty code.
                if (evt._Value != "")
                {
                    foreach (char item in evt._Value.ToCharArray())
                    {
                        if (Char.IsLetterOrDigit(item))
                        {
                            strCodigo += item.ToString();
                        }
                    }
                }

                // Makes the Load methods that check this flag stop, so the caches stay stable
                // while this code is handled; the finally block clears it.
                AValidatorObjects._bProcessarCodigo = true;

                obTicket = new AProcessarTicket();
                obTicket.bValido = false;
                obTicket.strMensagem = "Código Inválido";
                obTicket.obFoto = null;
                obTicket.bSentidoSaida = false;
                obTicket.strCodigo = strCodigo;
                obTicket.dtMarcacao = DateTime.Now;
                obTicket.nIDUtilizador = evt._nIDUtilizador;
                // Manual activation time and entry count come from the event and stay on the
                // terminal until the next event overwrites them.
                obATerminal._nTempoAtivacaoManual = evt._nTempoAtivacao;
                obATerminal._nNumeroEntradasManual = evt._nNumeroEntradas;

                // Test events and the global no-registration setting validate and open without
                // writing entries, exits or marks.
                if (evt._Test || AValidatorObjects._bNaoRegistarPassagens)
                {
                    obTicket.bNaoRegistarPassagem = true;
                }



                switch (obATerminal._enModelo)
                {
                    case TiposTerminais.NuxVirtual:

                        switch (evt._Type)
                        {
                            // Manual search on a virtual terminal checks free zones; output 2
                            // signals a valid result and output 1 an invalid one for the opening
                            // time.
                            case 4: //Pesquisa Manual
                                ProcessarManualmenteZonasAcessoHorarios(obATerminal, obTicket);
                                AValidatorObjects._NuxIO.SetOutput(obTicket.bValido ? 2 : 1, true, obATerminal._strEndereco);

                                Task.Delay(1000 * obATerminal._nTempoAbertura).ContinueWith(_ =>
                                {
                                    AValidatorObjects._NuxIO.SetOutput(obTicket.bValido ? 2 : 1, false, obATerminal._strEndereco);
                                });
                                break;

                            // Virtual pass events only set a message.
                            case 5: //Direita -> Esquerda
                                obTicket.strMensagem = "Passagem Direita -> Esquerda";
                                break;

                            case 6: //Esquerda -> Direita
                                obTicket.strMensagem = "Passagem Esquerda -> Direita";
                                break;

                            // Card and ticket events on a virtual terminal are validated and
                            // registered directly, then signalled on the outputs like the manual
                            // search.
                            case 1: //Acesso
                            case 2: //Bilhete
                                obATerminal._bRegistarPassagem = true;
                                ProcessarEvento(obATerminal, obTicket);
                                AValidatorObjects._NuxIO.SetOutput(obTicket.bValido?2:1, true, obATerminal._strEndereco);

                                Task.Delay(1000 * obATerminal._nTempoAbertura).ContinueWith(_ =>
                                {
                                    AValidatorObjects._NuxIO.SetOutput(obTicket.bValido ? 2 : 1, false, obATerminal._strEndereco);
                                });
                                break;
                        }
                        break;
                    case TiposTerminais.NuxIO:
                    case TiposTerminais.COM:
                        // NuxIO and COM terminals only handle event type 2; other types return the
                        // ticket unchanged.
                        switch (evt._Type)
                        {
                            case 2: //Bilhete
                                obATerminal._bRegistarPassagem = true;
                                ProcessarEvento(obATerminal, obTicket);
                                break;
                        }
                        break;
                    // On an S-IO II every event is treated as a code to validate.
                    case TiposTerminais.SIOII:
                        obATerminal._bRegistarPassagem = true;
                        ProcessarEvento(obATerminal, obTicket);
                        break;
                    case TiposTerminais.T1000:

                        // A T1000 without loaded properties cannot be checked for pass modes, so
                        // the untouched ticket is returned.
                        if (obATerminal._T1000Properties== null)
                            return obTicket;

                        switch (evt._Type)
                        {
                            case 8:
                            case 9:
                                // After a valid read the terminal is busy until a pass or timeout
                                // event or for 10 seconds, and new reads in that time only get a
                                // waiting message.
                                if (obATerminal._bOcupado && DateTime.Now < obATerminal._dtUltimoEstadoOcupado.AddSeconds(10))
                                {
                                    obTicket.strMensagem = "Esperando".PadRight(16, ' ') + "Passagem".PadRight(16, ' ');

                                    break;
                                }

                                // Event 8 is reader S1 and event 9 reader S2.
                                obATerminal._strLeitor = evt._Type == 8 ? "S1" : "S2";
                                // Registration is turned off so the validators only build their
                                // insert or update, and Open unlocks the T1000 passage instead of
                                // registering.
                                obATerminal._bRegistarPassagem = false;
                                ProcessarEvento(obATerminal, obTicket);
                                // Only a valid read marks the terminal busy; a refused read leaves
                                // it free for the next code.
                                obATerminal._bOcupado = obTicket.bValido;
                                obATerminal._dtUltimoEstadoOcupado = DateTime.Now;
                                    break;
                            // A left pass in free mode is recorded as a free passage; in
                            // controlled mode the command stored by the last valid read is
                            // executed and counted.
                            case 12: //LeftPass
                                switch (obATerminal._T1000Properties.LeftPassMode)
                                {
                                    case PassMode.AlwaysOpen:

                                        obTicket.strMensagem = "Passagem".PadRight(16, ' ') + "Esquerda Livre".PadRight(16, ' ');
                                        RegistarPassagemLivre(obATerminal, "LP");

                                        break;

                                    case PassMode.Controlled:
                                        obTicket.strMensagem = "Passagem".PadRight(16, ' ') + "Esquerda".PadRight(16, ' ');
                                        switch (obATerminal._LastTipo)
                                        {
                                            case "Bilhetes":
                                                AValidatorObjects.WriteErrorLog(obATerminal._LastTicket.rowTicket["IDTitulo"].ToString() + " : Registado Left Passage");
                                                // A new connection is given to the stored command,
                                                // because the connection it was built with belonged
                                                // to the finished event.
                                                obATerminal._Lastcommand.Connection = new SqlConnection(AValidatorObjects.strConnectionString);
                                                obATerminal._Lastcommand.Connection.Open();
                                                obATerminal._Lastcommand.ExecuteNonQuery();
                                                obATerminal._Lastcommand.Connection.Close();

                                                if (obATerminal._LastTicket.bSentidoSaida)
                                                {
                                                    _nBilhetesValidosSaida++;
                                                }
                                                else
                                                {
                                                    _nBilhetesValidosEntrada++;
                                                }
                                                break;
                                            case "Acessos":
                                                obATerminal._Lastcommand.Connection = new SqlConnection(AValidatorObjects.strConnectionString);
                                                obATerminal._Lastcommand.Connection.Open();
                                                obATerminal._Lastcommand.ExecuteNonQuery();
                                                obATerminal._Lastcommand.Connection.Close();

                                                // For cards, the access mark is written from the
                                                // stored ticket so it carries the original time and
                                                // direction.
                                                using (SqlConnection myConn = new SqlConnection(AValidatorObjects.strConnectionString))
                                                {
                                                    myConn.Open();

                                                    SetMarcacaoAcesso(myConn, obATerminal, obATerminal._LastTicket);

                                                    myConn.Close();
                                                }


                                                if (obATerminal._LastTicket.bSentidoSaida)
                                                {
                                                    _nCartoesValidosSaida++;
                                                }
                                                else
                                                {
                                                    _nCartoesValidosEntrada++;
                                                }
                                                break;
                                        }
                                        break;
                                }
                                // After any left pass the terminal is free again and the stored
                                // command is marked as used.
                                obATerminal._bOcupado = false;
                                obATerminal._strLeitor = "";
                                obTicket.bValido = true;
                                obATerminal._LastTipo = "";
                                break;
                            // Right pass, handled exactly like the left pass with the right-side
                            // mode and markers.
                            case 13: //RightPass
                                switch (obATerminal._T1000Properties.RightPassMode)
                                {
                                    case PassMode.AlwaysOpen:

                                        obTicket.strMensagem = "Passagem".PadRight(16, ' ') + "Direita Livre".PadRight(16, ' ');
                                        RegistarPassagemLivre(obATerminal, "RP");

                                        break;

                                    case PassMode.Controlled:
                                        obTicket.strMensagem = "Passagem".PadRight(16, ' ') + "Direita".PadRight(16, ' ');
                                        switch (obATerminal._LastTipo)
                                        {
                                            case "Bilhetes":
                                                AValidatorObjects.WriteErrorLog(obATerminal._LastTicket.rowTicket["IDTitulo"].ToString() + " : Registado Right Passage");
                                                obATerminal._Lastcommand.Connection = new SqlConnection(AValidatorObjects.strConnectionString);
                                                obATerminal._Lastcommand.Connection.Open();
                                                obATerminal._Lastcommand.ExecuteNonQuery();
                                                obATerminal._Lastcommand.Connection.Close();

                                                if (obATerminal._LastTicket.bSentidoSaida)
                                                {
                                                    _nBilhetesValidosSaida++;
                                                }
                                                else
                                                {
                                                    _nBilhetesValidosEntrada++;
                                                }
                                                break;
                                            case "Acessos":
                                                obATerminal._Lastcommand.Connection = new SqlConnection(AValidatorObjects.strConnectionString);
                                                obATerminal._Lastcommand.Connection.Open();
                                                obATerminal._Lastcommand.ExecuteNonQuery();
                                                obATerminal._Lastcommand.Connection.Close();

                                                using (SqlConnection myConn = new SqlConnection(AValidatorObjects.strConnectionString))
                                                {
                                                    myConn.Open();

                                                    SetMarcacaoAcesso(myConn, obATerminal, obATerminal._LastTicket);

                                                    myConn.Close();
                                                }

                                                if (obATerminal._LastTicket.bSentidoSaida)
                                                {
                                                    _nCartoesValidosSaida++;
                                                }
                                                else
                                                {
                                                    _nCartoesValidosEntrada++;
                                                }
                                                break;
                                        }
                                        break;
                                }
                                obATerminal._bOcupado = false;
                                obATerminal._strLeitor = "";
                                obTicket.bValido = true;
                                obATerminal._LastTipo = "";
                                break;
                            // A timeout frees the terminal and discards the stored command without
                            // executing it.
                            case 10: //Timeout
                                obATerminal._bOcupado = false;
                                obATerminal._strLeitor = "";
                                obTicket.strMensagem = "Timout".PadRight(16, ' ') + "Passagem".PadRight(16, ' ');
                                obATerminal._LastTipo = "";
                                break;

                        }
                        break;
                }

                // Refused T1000 reads show their message as temporary text on the display, padded
                // or cut to 32 characters.
                if (!obTicket.bValido && obATerminal._enModelo== TiposTerminais.T1000)
                {
                    obTicket.strMensagem = obTicket.strMensagem.PadRight(32, ' ').Substring(0,32);
                    AValidatorObjects._T1000.SetTemporaryLCDText(obATerminal._strEndereco, 2, obTicket.strMensagem);
                }

                AValidatorObjects._bProcessarCodigo = false;
                return obTicket;

            }
            catch (Exception ex)
            {
                AValidatorObjects.WriteErrorLog("DoProcessTicket: " + ex.ToString());
            }
            finally
            {
                AValidatorObjects._bProcessarCodigo = false;
            }

            // Reached only after an exception, so callers receive null instead of a ticket.
            return null;

        }

        public static void BlueTicketValidator(SqlConnection myConn, AProcessarTicket obAProcessarTicket, ATerminal obATerminal)
        {
            // Local record of imported codes and the event each belongs to; a code found here is
            // not checked with the web service again.
            SqlCommand myCommand = new SqlCommand("SELECT IDEvento FROM TitulosImportados WHERE Code=@Code", myConn);
            myCommand.Parameters.AddWithValue("@Code", obAProcessarTicket.strCodigo);

            object obIDEvento = myCommand.ExecuteScalar();

            if (obIDEvento == null || obIDEvento == DBNull.Value)
            {
                // Without configured credentials the service cannot be asked, so the code is
                // refused.
                if (AValidatorObjects._strUtilizador == "" || AValidatorObjects._strPassword == "")
                {
                    obAProcessarTicket.strMensagem = "Bilhete Inválido : WS User/Pass";
                    SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);
                    return;
                }

                SmartTicketLibrary.pt.blueticket.www.ServiceCA obWSCA = new SmartTicketLibrary.pt.blueticket.www.ServiceCA();

                obWSCA.Credentials = new System.Net.NetworkCredential(AValidatorObjects._strUtilizador, AValidatorObjects._strPassword);

                // A service that does not answer its alive check makes the code invalid.
                if (!obWSCA.caAlive())
                {

                    obAProcessarTicket.strMensagem = "Bilhete Inválido : WS Offline";

                    SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);

                    return;
                }

                tTicketStatus obTicketStatus = obWSCA.caCheckTicket(obAProcessarTicket.strCodigo);

                // Only an OK-for-entry status is accepted; any other status is refused with the
                // service's own description.
                if (obTicketStatus.vStatusID == SmartTicketLibrary.pt.blueticket.www.StatusCA.Bilhete_OK_Entrada)
                {
                    // Delete then insert keeps a single row per code.
                    SqlCommand myCommand1 = new SqlCommand(@"DELETE FROM TitulosImportados WHERE Code=@Code;
                                                          INSERT INTO TitulosImportados(IDEvento,code) VALUES(@IDEvento,@Code)", myConn);
                    myCommand1.Parameters.AddWithValue("@IDEvento", obTicketStatus.IDEvento);
                    myCommand1.Parameters.AddWithValue("@Code", obAProcessarTicket.strCodigo);
                    myCommand1.ExecuteNonQuery();

                    DataTable dtTarifa = new DataTable();
                    // Finds the active tariff whose CodigoExportacao equals the service's event ID
                    // and whose ticket type is marked B, producing a row with the columns Ticket
                    // and IN_Ticket read.
                    SqlDataAdapter adapterTarifa = new SqlDataAdapter(@"SELECT  TOP (1) '' AS IDTitulo, NULL AS Eliminado, NULL AS Saldo,  dbo.TarifasLinhas.IDTarifaLinha, ISNULL(dbo.Tarifas.HoraInicio - dbo.Tarifas.HoraInicioAbertura, '1900-1-1') AS HoraInicio, dbo.Tarifas.HoraFim, dbo.Tarifas.ValidadeIni, dbo.Tarifas.ValidadeFim, 
                         dbo.Tarifas.ValidarEntradas, dbo.Tarifas.ValidarSaidas, dbo.Tarifas.EntradasIlimitadas, dbo.TiposTitulo.NumeroEntradas, dbo.TiposTitulo.EntradaDia, dbo.TiposTitulo.Entrada1Dia, 
                         dbo.TiposTitulo.ExpirarEntradas, dbo.TiposTitulo.Ativar2Reles, dbo.Tarifas.IDPerfilAcesso, dbo.TiposTitulo.ValidadeDias, dbo.Tarifas.IDEntidade
                         , dbo.TiposTitulo.ValidarTerminaisCancela, dbo.TiposTitulo.ValidarDatas, dbo.TiposTitulo.ValidarHoras, dbo.TiposTitulo.ValidarDataInicio, dbo.TiposTitulo.ValidarDataFim, dbo.TiposTitulo.ValidarHoraInicio, dbo.TiposTitulo.ValidarHoraFim, dbo.TiposTitulo.ValidarEmissao, NULL AS TipoTarifa, GETDATE() AS Data
FROM            dbo.TiposTitulo INNER JOIN
                         dbo.TarifasLinhas ON dbo.TiposTitulo.IDTipoTitulo = dbo.TarifasLinhas.IDTipoTitulo INNER JOIN
                         dbo.Tarifas ON dbo.TarifasLinhas.IDTarifa = dbo.Tarifas.IDTarifa WHERE (dbo.Tarifas.Activa = 1) AND (dbo.Tarifas.CodigoExportacao = @CodigoExportacao) AND dbo.TiposTitulo.CodigoExportacao='B'", myConn);
                    adapterTarifa.SelectCommand.Parameters.AddWithValue("@CodigoExportacao", obTicketStatus.IDEvento);
                    adapterTarifa.Fill(dtTarifa);
                    // When no tariff matches, nothing further happens and the default invalid
                    // message stays, with no event written.
                    if (dtTarifa.Rows.Count > 0)
                    {
                        // The synthetic row gets Saldo 1 and uses the code as IDTitulo, so entries
                        // are counted against the code itself; Data is the current time, so
                        // ValidadeDias counts from now.
                        dtTarifa.Rows[0]["Saldo"] = 1;
                        dtTarifa.Rows[0]["IDTitulo"] = obAProcessarTicket.strCodigo;
                        obAProcessarTicket.rowTicket = dtTarifa.Rows[0];
                        Ticket(myConn, obATerminal, obAProcessarTicket);
                    }
                }
                else
                {
                    obAProcessarTicket.strMensagem = "Bilhete Inválido : " + obTicketStatus.vStatusIDDescritivo;
                    SetTerminalEvento(myConn, obAProcessarTicket, obATerminal);
                }
            }
            else
            {

                // Already known code: the stored event ID selects the tariff without calling the
                // service; this query also requires tariff type S, which the first one does not.
                DataTable dtTarifa = new DataTable();
                SqlDataAdapter adapterTarifa = new SqlDataAdapter(@"SELECT  TOP (1) '' AS IDTitulo, NULL AS Eliminado,  NULL AS Saldo, dbo.TarifasLinhas.IDTarifaLinha, ISNULL(dbo.Tarifas.HoraInicio - dbo.Tarifas.HoraInicioAbertura, '1900-1-1') AS HoraInicio, dbo.Tarifas.HoraFim, dbo.Tarifas.ValidadeIni, dbo.Tarifas.ValidadeFim, 
                         dbo.Tarifas.ValidarEntradas, dbo.Tarifas.ValidarSaidas, dbo.Tarifas.EntradasIlimitadas, dbo.TiposTitulo.NumeroEntradas, dbo.TiposTitulo.EntradaDia, dbo.TiposTitulo.Entrada1Dia, 
                         dbo.TiposTitulo.ExpirarEntradas, dbo.TiposTitulo.Ativar2Reles, dbo.Tarifas.IDPerfilAcesso, dbo.TiposTitulo.ValidadeDias, dbo.Tarifas.IDEntidade
                         , dbo.TiposTitulo.ValidarTerminaisCancela, dbo.TiposTitulo.ValidarDatas, dbo.TiposTitulo.ValidarHoras, dbo.TiposTitulo.ValidarDataInicio, dbo.TiposTitulo.ValidarDataFim, dbo.TiposTitulo.ValidarHoraInicio, dbo.TiposTitulo.ValidarHoraFim, dbo.TiposTitulo.ValidarEmissao, NULL AS TipoTarifa, GETDATE() AS Data
FROM            dbo.TiposTitulo INNER JOIN
                         dbo.TarifasLinhas ON dbo.TiposTitulo.IDTipoTitulo = dbo.TarifasLinhas.IDTipoTitulo INNER JOIN
                         dbo.Tarifas ON dbo.TarifasLinhas.IDTarifa = dbo.Tarifas.IDTarifa WHERE (dbo.Tarifas.Activa = 1) AND (dbo.Tarifas.Tipo = 'S') AND (dbo.Tarifas.CodigoExportacao = @CodigoExportacao) AND dbo.TiposTitulo.CodigoExportacao='B'", myConn);
                adapterTarifa.SelectCommand.Parameters.AddWithValue("@CodigoExportacao", obIDEvento);
                adapterTarifa.Fill(dtTarifa);
                if (dtTarifa.Rows.Count > 0)
                {
                    dtTarifa.Rows[0]["Saldo"] = 1;
                    dtTarifa.Rows[0]["IDTitulo"] = obAProcessarTicket.strCodigo;
                    obAProcessarTicket.rowTicket = dtTarifa.Rows[0];
                    Ticket(myConn, obATerminal, obAProcessarTicket);
                }
            }
        }

        /// <summary>
        /// Geração de estatisticas para a proxima tela
        /// </summary>
        /// <param name="dtInicio"></param>
        /// <param name="dtFim"></param>
        /// <returns></returns>
        public static DataTable ObterTotais(DateTime dtInicio, DateTime dtFim)
        {
            DataTable dtEstatistica = new DataTable();

            try
            {

                using (SqlConnection myConn = new SqlConnection(AValidatorObjects.strConnectionString))
                {
                    myConn.Open();

                    // Counts every entry, exit, mark and free pass between the two moments,
                    // without DISTINCT, so repeated entries of one title each count.
                    SqlDataAdapter adapter = new SqlDataAdapter(@"SELECT     (SELECT     COUNT(dbo.TerminaisEntradasTitulos.IDTitulo) AS TotalTitulosEntradas
                       FROM          dbo.TerminaisEntradasTitulos WHERE DataEntrada+HoraEntrada >= @DataHoraInicio AND DataEntrada+HoraEntrada <= @DataHoraFim
                       ) AS TotalTitulosEntradas,
                          (SELECT     COUNT(TerminaisEntradasTitulos_1.IDTitulo) AS TotalTitulosSaidas
                            FROM          dbo.TerminaisEntradasTitulos AS TerminaisEntradasTitulos_1 WHERE TerminaisEntradasTitulos_1.DataSaida + TerminaisEntradasTitulos_1.HoraSaida >= @DataHoraInicio AND TerminaisEntradasTitulos_1.DataSaida + TerminaisEntradasTitulos_1.HoraSaida <= @DataHoraFim) AS TotalTitulosSaidas,
                          (SELECT     COUNT(*) AS TotalAcessos
                            FROM          dbo.TerminaisMarcacoesAcesso
                            WHERE  MarcacaoValida=1 AND Tipo='EN' AND (Data+Hora >= @DataHoraInicio) AND (Data+Hora <= @DataHoraFim)) AS TotalAcessosEntradas,
                          (SELECT     COUNT(*) AS TotalAcessos
                            FROM          dbo.TerminaisMarcacoesAcesso
                            WHERE  MarcacaoValida=1 AND Tipo='SA' AND (Data+Hora >= @DataHoraInicio) AND (Data+Hora <= @DataHoraFim)) AS TotalAcessosSaidas,
                          (SELECT     COUNT(*) AS TotalEntradasLivres
                            FROM          dbo.TerminaisEventos
                            WHERE      (Cartao = 'LPEN' OR Cartao = 'RPEN') AND (Data + Hora >= @DataHoraInicio) AND (Data + Hora <= @DataHoraFim)) AS TotalEntradasLivres
                             ,
                          (SELECT     COUNT(*) AS TotalSaidasLivres
                            FROM          dbo.TerminaisEventos
                            WHERE      (Cartao = 'LPSA' OR Cartao = 'RPSA') AND (Data + Hora >= @DataHoraInicio) AND (Data + Hora <= @DataHoraFim)) AS TotalSaidasLivres", myConn);
                    adapter.SelectCommand.Parameters.AddWithValue("@DataHoraInicio", dtInicio);
                    adapter.SelectCommand.Parameters.AddWithValue("@DataHoraFim", dtFim);

                    adapter.Fill(dtEstatistica);

                    myConn.Close();
                }


            }
            catch (Exception ex)
            {
                // On failure the error is logged and an empty table is returned.
                AValidatorObjects.WriteErrorLog("ObterTotais:" + ex.Message);
            }

            return dtEstatistica;
        }

        public static void Pesquisar(DataTable dtEntradasRegistadas, DataTable dtAcessos, DataTable dtTerminaisEventos, DataTable dtBilhete, string _strCodigo)
        {

            using (SqlConnection myConn = new SqlConnection(AValidatorObjects.strConnectionString))
            {
                myConn.Open();

                // Entries for a title given either by its IDTitulo or by its Code; INNER JOINs
                // drop entries at terminals without a zone.
                SqlDataAdapter adapter = new SqlDataAdapter(@"SELECT        dbo.TerminaisEntradasTitulos.DataEntrada + dbo.TerminaisEntradasTitulos.HoraEntrada AS Entrada, dbo.TerminaisEntradasTitulos.DataSaida + dbo.TerminaisEntradasTitulos.HoraSaida AS Saida, 
                         dbo.Terminais.Nome AS Terminal, dbo.ZonasAcesso.Descricao AS ZonaAcesso
FROM            dbo.TerminaisEntradasTitulos INNER JOIN
                         dbo.Terminais ON dbo.TerminaisEntradasTitulos.IDTerminal = dbo.Terminais.IDTerminal INNER JOIN
                         dbo.ZonasAcesso ON dbo.Terminais.IDZonaAcesso = dbo.ZonasAcesso.IDZonaAcesso LEFT OUTER JOIN
                         dbo.Titulos ON dbo.TerminaisEntradasTitulos.IDTitulo = dbo.Titulos.IDTitulo
WHERE     dbo.TerminaisEntradasTitulos.IDTitulo = @Code OR dbo.Titulos.Code = @Code
ORDER BY dbo.TerminaisEntradasTitulos.DataEntrada + dbo.TerminaisEntradasTitulos.HoraEntrada DESC", myConn);
                adapter.SelectCommand.Parameters.AddWithValue("@Code", _strCodigo);

                adapter.Fill(dtEntradasRegistadas);


                // Access marks for the card, newest first, again only for terminals with a zone.
                SqlDataAdapter adapter1 = new SqlDataAdapter(@"SELECT      dbo.TerminaisMarcacoesAcesso.Data + dbo.TerminaisMarcacoesAcesso.Hora AS DataHora, dbo.TerminaisMarcacoesAcesso.Tipo, 
                    dbo.TerminaisMarcacoesAcesso.MarcacaoValida, dbo.Terminais.Nome AS Terminal, dbo.ZonasAcesso.Descricao AS ZonaAcesso
FROM         dbo.Terminais INNER JOIN
                    dbo.ZonasAcesso ON dbo.Terminais.IDZonaAcesso = dbo.ZonasAcesso.IDZonaAcesso INNER JOIN
                    dbo.TerminaisMarcacoesAcesso ON dbo.Terminais.IDTerminal = dbo.TerminaisMarcacoesAcesso.IDTerminal
WHERE     (dbo.TerminaisMarcacoesAcesso.Cartao = @Code)
ORDER BY dbo.TerminaisMarcacoesAcesso.Data + dbo.TerminaisMarcacoesAcesso.Hora DESC", myConn);
                adapter1.SelectCommand.Parameters.AddWithValue("@Code", _strCodigo);

                adapter1.Fill(dtAcessos);

                // Event rows logged for the code, including refusals written by SetTerminalEvento.
                SqlDataAdapter adapter2 = new SqlDataAdapter(@"SELECT      dbo.TerminaisEventos.Data + dbo.TerminaisEventos.Hora AS DataHora, dbo.Terminais.Nome AS Terminal, 
                      dbo.ZonasAcesso.Descricao AS ZonaAcesso, dbo.TerminaisEventos.Evento
FROM         dbo.Terminais INNER JOIN
                      dbo.ZonasAcesso ON dbo.Terminais.IDZonaAcesso = dbo.ZonasAcesso.IDZonaAcesso INNER JOIN
                      dbo.TerminaisEventos ON dbo.Terminais.IDTerminal = dbo.TerminaisEventos.IDTerminal
WHERE     (dbo.TerminaisEventos.Cartao = @Code)
ORDER BY dbo.TerminaisEventos.Data + dbo.TerminaisEventos.Hora DESC", myConn);
                adapter2.SelectCommand.Parameters.AddWithValue("@Code", _strCodigo);

                adapter2.Fill(dtTerminaisEventos);

                // The title row itself, matched on Code or IDTitulo.
                SqlDataAdapter adapter3 = new SqlDataAdapter("SELECT IDTitulo,Code,Data,Hora,Tarifa,TipoTitulo FROM Titulos WHERE Code=@Code OR IDTitulo=@Code", myConn);
                adapter3.SelectCommand.Parameters.AddWithValue("@Code", _strCodigo);

                adapter3.Fill(dtBilhete);

                myConn.Close();
            }

        }

        /// <summary>
        /// Retorna dados para a consulta de movimentos de caixa
        /// </summary>
        /// <param name="dtPontosVenda"></param>
        /// <param name="dtCaixasIDS"></param>
        /// <param name="dtUtilizadores"></param>
        public static void LoadMovimentosFiltros(DataTable dtPontosVenda, DataTable dtCaixasIDS, DataTable dtUtilizadores)
        {
            using (SqlConnection myConn = new SqlConnection(AValidatorObjects.strConnectionString))
            {
                myConn.Open();

                // A blank row is added before filling, so the list starts with an empty choice; if
                // the table had no columns yet, Fill adds them and the blank row's values are
                // null.
                dtPontosVenda.Rows.Add(dtPontosVenda.NewRow());

                SqlDataAdapter adapter = new SqlDataAdapter("SELECT * FROM PontosVenda ORDER BY Descricao", myConn);
                adapter.Fill(dtPontosVenda);


                dtCaixasIDS.Rows.Add(dtCaixasIDS.NewRow());

                adapter = new SqlDataAdapter("SELECT DISTINCT IDCaixa FROM PontosVendaMovimentos ORDER BY IDCaixa DESC", myConn);
                adapter.Fill(dtCaixasIDS);

                dtUtilizadores.Rows.Add(dtUtilizadores.NewRow());

                adapter = new SqlDataAdapter("SELECT Nome FROM Utilizadores ORDER BY Nome", myConn);
                adapter.Fill(dtUtilizadores);

                myConn.Close();
            }
        }

        public static void LoadMovimentos(DataTable dtMovimentos, string strPontoVenda, int nCaixaID, string strUtilizador)
        {
            using (SqlConnection myConn = new SqlConnection(AValidatorObjects.strConnectionString))
            {
                myConn.Open();

                string strWhere = "";

                // An empty string turns the filter off; a null is not equal to "" and becomes a
                // filter on an empty point of sale through the ?? below.
                if (strPontoVenda != "")
                {
                    strWhere = "PontoVenda=@PontoVenda";
                }

                // A negative ID turns the till filter off; otherwise it is written into the SQL as
                // a number: a point of sale and till 5 give "WHERE PontoVenda=@PontoVenda AND
                // IDCaixa=5".
                if (nCaixaID >= 0)
                {
                    strWhere += strWhere != "" ? " AND IDCaixa=" + nCaixaID : "IDCaixa=" + nCaixaID;
                }
                if (strUtilizador != "")
                {
                    strWhere += strWhere != "" ? " AND Utilizador=@Utilizador" : "Utilizador=@Utilizador";
                }

                // Rows come ordered by Data and then Hora; without filters every movement is
                // returned.
                SqlDataAdapter adapter = new SqlDataAdapter("SELECT * FROM PontosVendaMovimentos " + (strWhere != "" ? " WHERE " + strWhere : "") + " ORDER BY Data,Hora", myConn);

                if (strPontoVenda != "")
                {
                    adapter.SelectCommand.Parameters.AddWithValue("@PontoVenda", strPontoVenda ?? "");
                }
                if (strUtilizador != "")
                {
                    adapter.SelectCommand.Parameters.AddWithValue("@Utilizador", strUtilizador ?? "");
                }

                adapter.Fill(dtMovimentos);

                myConn.Close();
            }
        }

        /// <summary>
        /// Logs a manual action by a user with its own connection, using the current date and the
        /// time on the 1900-01-01 base; IN_Ticket and OUT_Ticket pass type 0.
        /// </summary>
        public static void SetUtilizadorMarcacao(int nIDUtilizador, string strCodigo, int nTipo)
        {
            using (SqlConnection myConn = new SqlConnection(AValidatorObjects.strConnectionString))
            {
                myConn.Open();

                SqlCommand myCommand = new SqlCommand("INSERT INTO UtilizadoresMarcacoes(IDUtilizador,Data,Hora,Codigo,Tipo) VALUES(@IDUtilizador,@Data,@Hora,@Codigo,@Tipo)", myConn);
                myCommand.Parameters.AddWithValue("@IDUtilizador", nIDUtilizador);
                myCommand.Parameters.AddWithValue("@Data", DateTime.Today.Date);
                myCommand.Parameters.AddWithValue("@Hora", new DateTime(1900, 1, 1).Add(DateTime.Now.TimeOfDay));
                myCommand.Parameters.AddWithValue("@Codigo", strCodigo);
                myCommand.Parameters.AddWithValue("@Tipo", nTipo);
                myCommand.ExecuteNonQuery();

                myConn.Close();
            }
        }

        /// <summary>
        /// Shared list of loaded terminals, replaced on each LoadTerminais call and returned by it.
        /// </summary>
        public static List<ATerminal> arTerminais = new List<ATerminal>();

    }
}
