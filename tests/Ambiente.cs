/*
 * Gives the tests one running copy of the program. The constructor seeds the database and starts
 * frmMain on a background STA thread. It then polls until the form has a handle and the T1000
 * panel has its properties loaded. Tests reach private fields and handlers by reflection through
 * Campo and Chamar, run SQL through Exec and Contar, and drive the device side over a line-based
 * TCP exchange through Dispositivos. NovoBilhete and NovoCartao build fresh rows whose codes come
 * from one shared counter, so each call gets a counter value no other call in the run has had.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SmartTicketLibrary;
using SmartValidatorServer;
using Xunit;

/// <summary>
/// The program as run.sh starts it: the SQL Server and devices stand-ins are up (devices control port 5099);
/// the terminals are put in the database, then frmMain starts on its own UI thread and loads them.
/// </summary>
public class Ambiente : IDisposable
{
    /// <summary>
    /// Assigned on the UI thread; other threads only use it after the constructor's wait has seen
    /// it non-null.
    /// </summary>
    public frmMain Main;
    /// <summary>
    /// Shared by every caller and raised with Interlocked.Increment, so the first code handed out
    /// is built from 101.
    /// </summary>
    static int _nCodigo = 100;

    public Ambiente()
    {
        // The connection from SetConnection is only held and disposed here; the seed batch below
        // runs over Exec's own connection.
        using (SqlConnection cnn = AValidatorObjects.SetConnection())
        {
            // Zone 1 gets schedule 1, which covers every day and hour; zone 2 gets no schedule. A
            // has Entrada and Saida set and B has only Entrada. The last terminal has Activo 0.
            // The test classes rely on these terminals getting IDs 1 to 6 in insert order, for
            // example IDTerminal = 3 for the T1000.
            Exec(@"INSERT INTO Lotacoes (Lotacao) VALUES (1000); INSERT INTO Eventos (IDLotacao) VALUES (1);
INSERT INTO Horarios DEFAULT VALUES;
INSERT INTO HorariosLinhas (IDHorario, DiaInicio, DiaFim, HoraInicio, HoraFim, Sunday, Monday, Tuesday, Wednesday, Thursday, Friday, Saturday) VALUES (1, 1, 31, '00:00:00', '23:59:59', 1, 1, 1, 1, 1, 1, 1);
INSERT INTO ZonasAcesso (Descricao, IDHorario, Entrada, Saida) VALUES ('Recinto', 1, 0, 0), ('Bastidores', NULL, 0, 0);
INSERT INTO Terminais (Nome, Endereco, Modelo, NumeroSerie, Activo, IDZonaAcesso, Entrada, Saida, Bilhetica, Acessos, TempoAbertura, Leitor1, Leitor2, Leitor1TipoPassagem, Leitor2TipoPassagem, ReleAberturaPorta, LeitorAberturaPorta) VALUES
('A NuxIO', '127.0.0.2', 'NuxIO', NULL, 1, 1, 1, 1, 1, 1, 1, 0, 1, '', '', 1, 1),
('B NuxVirtual', '127.0.0.3', 'NuxVirtual', NULL, 1, 1, 1, 0, 1, 1, 1, 0, 1, '', '', 1, 1),
('C T1000', '127.0.0.4', 'T1000', NULL, 1, 1, 1, 1, 1, 1, 1, 0, 1, 'LeftPassage', 'RightPassage', 1, 1),
('D S-IO II', '127.0.0.5', 'S-IO II', '223000001', 1, 1, 1, 0, 1, 1, 1, 0, 1, '', '', 1, 1),
('E Sem resposta', '127.0.0.9', 'NuxIO', NULL, 1, 1, 1, 0, 1, 1, 1, 0, 1, '', '', 1, 1),
('F Inativo', '127.0.0.10', 'COM', NULL, 0, 1, 1, 0, 1, 1, 1, 0, 1, '', '', 1, 1);
INSERT INTO Utilizadores (Nome, Password) VALUES ('admin', 'segredo');");
        }
        // The form must be created on the thread that runs its message loop; Application.Run
        // blocks this thread until the form closes.
        Thread ui = new Thread(() => { Main = new frmMain(); Application.Run(Main); });
        // WinForms controls need a single-threaded apartment.
        ui.SetApartmentState(ApartmentState.STA);
        // A background thread does not keep the test process alive if the form is never closed.
        ui.IsBackground = true;
        ui.Start();
        // Waiting only for the handle would be too early; the T1000 properties are set later in
        // loading. Terminais reads the panel's controls from this thread, and the wait fails after
        // 20 s.
        Esperar(() => Main != null && Main.IsHandleCreated && Terminais().Any(t => t._term._strNome == "C T1000" && t._term._T1000Properties != null), 20);
    }

    public void Dispose()
    {
        // Close must run on the UI thread, so it is marshalled with Invoke; closing the main form
        // ends Application.Run on that thread.
        Main.Invoke(new MethodInvoker(Main.Close));
    }

    public List<uctrlTerminal> Terminais()
    {
        // pTerminais is read by reflection, and every child is cast to uctrlTerminal, so any other
        // kind of control in that panel would make Cast throw.
        return Campo<FlowLayoutPanel>(Main, "pTerminais").Controls.Cast<uctrlTerminal>().ToList();
    }

    public uctrlTerminal Terminal(string strNome)
    {
        // First throws InvalidOperationException when no panel has the name, as for the inactive
        // terminal, which gets no panel.
        return Terminais().First(t => t._term._strNome == strNome);
    }

    public static T Campo<T>(object ob, string strNome)
    {
        // Looks only at instance fields of the object's runtime type; a wrong name makes GetField
        // return null and the call throw NullReferenceException.
        return (T)ob.GetType().GetField(strNome, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(ob);
    }

    public static void Chamar(object ob, string strMetodo)
    {
        // Calls a non-public instance handler with the object itself as sender and
        // EventArgs.Empty, matching the (object, EventArgs) signature; public methods are not
        // found with these flags.
        ob.GetType().GetMethod(strMetodo, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ob, new object[] { ob, EventArgs.Empty });
    }

    /// <summary>Runs a dialog's code on a thread of its own, so that a message box it shows fails the test instead of holding the program.</summary>
    public static void Dialogo(Action acao)
    {
        Thread thread = new Thread(() => acao());
        thread.SetApartmentState(ApartmentState.STA);
        thread.IsBackground = true;
        thread.Start();
        // Join waits up to 20000 ms; if the thread is still alive the assertion fails, and the
        // background flag lets the process end anyway.
        Assert.True(thread.Join(20000), "the dialog is waiting");
    }

    public static object Exec(string sql)
    {
        using (SqlConnection cnn = new SqlConnection(AValidatorObjects.strConnectionString))
        {
            cnn.Open();
            // The whole string runs as one batch; ExecuteScalar returns the first column of the
            // first row of the first result set, so for "INSERT …; SELECT SCOPE_IDENTITY()" that
            // is the new identity, and null when no result set is returned.
            return new SqlCommand(sql, cnn).ExecuteScalar();
        }
    }

    public static int Contar(string sql)
    {
        // Convert.ToInt32 turns a null result into 0 but throws on DBNull.
        return Convert.ToInt32(Exec(sql));
    }

    public static void Esperar(Func<bool> condicao, int nSegundos = 10)
    {
        DateTime dtLimite = DateTime.Now.AddSeconds(nSegundos);
        // The condition is checked before any sleep, so an already true condition returns at once;
        // otherwise it is polled every 100 ms.
        while (!condicao())
        {
            // Fails only on a check made after the deadline; with the default 10 s that is about
            // 100 polls.
            Assert.True(DateTime.Now < dtLimite, "timed out");
            Thread.Sleep(100);
        }
    }

    /// <summary>A command to the devices stand-in; its answer.</summary>
    public static string Dispositivos(string strComando)
    {
        using (TcpClient client = new TcpClient("127.0.0.1", 5099))
        {
            StreamWriter writer = new StreamWriter(client.GetStream());
            StreamReader reader = new StreamReader(client.GetStream());
            writer.WriteLine(strComando);
            // StreamWriter buffers, so without Flush the command would not be sent and ReadLine
            // would wait forever.
            writer.Flush();
            string strResposta = "", strLinha;
            // The reply ends at a line holding only "." or at end of stream; that line is left out
            // and every kept line gets "\n" appended.
            while ((strLinha = reader.ReadLine()) != null && strLinha != ".")
                strResposta += strLinha + "\n";
            return strResposta;
        }
    }

    /// <summary>A ticket of a new tariff valid now; returns the code read at the doors.</summary>
    public static string NovoBilhete(int nEntradas = 1, string strTarifa = "ValidadeIni, ValidadeFim", string strValoresTarifa = "'2020-01-01', '2099-12-31'", int nEliminado = 0)
    {
        int nIDTipo = Convert.ToInt32(Exec("INSERT INTO TiposTitulo (NumeroEntradas) VALUES (" + nEntradas + "); SELECT SCOPE_IDENTITY()"));
        // strTarifa names the validity columns and strValoresTarifa supplies their SQL values,
        // both spliced in as written; the default range encloses the current date.
        int nIDTarifa = Convert.ToInt32(Exec("INSERT INTO Tarifas (IDEvento, Descricao, " + strTarifa + ", HoraInicio, HoraFim, HoraInicioAbertura, Activa, ValidarEntradas, ValidarSaidas, Tipo, IDEntidade) VALUES (1, 'Tarifa " + nIDTipo + "', " + strValoresTarifa + ", '00:00:00', '23:59:59', '00:00:00', 1, 1, 1, 'S', 1); SELECT SCOPE_IDENTITY()"));
        int nIDLinha = Convert.ToInt32(Exec("INSERT INTO TarifasLinhas (IDTarifa, IDTipoTitulo) VALUES (" + nIDTarifa + ", " + nIDTipo + "); SELECT SCOPE_IDENTITY()"));
        // The counter is zero-padded to 24 digits, e.g. 101 becomes 21 zeros followed by "101".
        string strCodigo = Interlocked.Increment(ref _nCodigo).ToString("D24");
        // The stored Code is a fixed 14-character prefix plus the 24-digit suffix; only the suffix
        // is returned, which is why callers match with LIKE '%' + code or prepend that prefix.
        Exec("INSERT INTO Titulos (Code, Data, Hora, IDTarifa, TipoTarifa, IDEntidade, Saldo, Eliminado, IDTarifaLinha) VALUES ('20260115100000" + strCodigo + "', '2026-01-15', '10:00:00', " + nIDTarifa + ", 'T1', 1, 1, " + nEliminado + ", " + nIDLinha + ")");
        return strCodigo;
    }

    /// <summary>The tariff of the BlueTicket event 900 (stubs/BlueTicket/bilhetes.txt).</summary>
    public static void NovaTarifaBlueTicket()
    {
        // The cross join with MAX picks the type and tariff inserted just before, as they hold the
        // highest IDs; the tariff's CodigoExportacao '900' is the event number imported tickets
        // get.
        Exec("INSERT INTO TiposTitulo (NumeroEntradas, CodigoExportacao) VALUES (1, 'B'); INSERT INTO Tarifas (Descricao, ValidadeIni, ValidadeFim, HoraInicio, HoraFim, HoraInicioAbertura, Activa, ValidarEntradas, ValidarSaidas, Tipo, CodigoExportacao, IDEntidade) VALUES ('BlueTicket', '2020-01-01', '2099-12-31', '00:00:00', '23:59:59', '00:00:00', 1, 1, 1, 'S', '900', 1); INSERT INTO TarifasLinhas (IDTarifa, IDTipoTitulo) SELECT MAX(IDTarifa), MAX(IDTipoTitulo) FROM Tarifas, TiposTitulo");
    }

    /// <summary>An employee card (or a client card) with a profile for the zone given; returns the card.</summary>
    public static string NovoCartao(string strTabela = "Funcionarios", int nIDZona = 1)
    {
        // A new profile per card; SoPermitirEntradas and NaoAntipassback are 0. The profile's
        // Descricao is the text "Zona n" that the zone test later finds in the refusal.
        int nIDPerfil = Convert.ToInt32(Exec("INSERT INTO PerfisAcesso (Nome, Descricao, SoPermitirEntradas, NaoAntipassback) VALUES ('Perfil', 'Zona " + nIDZona + "', 0, 0); SELECT SCOPE_IDENTITY()"));
        Exec("INSERT INTO PerfisAcessoZonas (IDPerfilAcesso, IDZonaAcesso) VALUES (" + nIDPerfil + ", " + nIDZona + ")");
        // Counter plus 300000, e.g. 102 gives "300102", a six-digit code unlike the 24-digit
        // ticket suffixes.
        string strCartao = (Interlocked.Increment(ref _nCodigo) + 300000).ToString();
        Exec("INSERT INTO " + strTabela + " (Nome, IDEntidade, Cartao, IDPerfilAcesso, Activo) VALUES ('Pessoa " + strCartao + "', 1, '" + strCartao + "', " + nIDPerfil + ", 1)");
        // Reloads the program's in-memory tables so the validation below can see the card just
        // inserted.
        AValidatorObjects.LoadTables();
        return strCartao;
    }

    /// <summary>The code validated at the terminal as a NuxIO board or the panel hands it over.</summary>
    public static AProcessarTicket Validar(uctrlTerminal terminal, string strCodigo, int nTipo = 2, bool bTeste = false, int? nIDUtilizador = null, int? nTempo = null, int? nEntradas = null)
    {
        // Goes straight to the program's ticket processing with a synthetic event. nTipo is passed
        // through unchanged: the tests use 2 for ordinary reads and other values for the T1000
        // readers and passages. bTeste true makes a trial validation that registers nothing.
        return ADataBaseTicket.DoProcessTicket(terminal._term, new ANuxEvent(strCodigo, terminal._term._strEndereco, nTipo, bTeste, nIDUtilizador, nTempo, nEntradas));
    }
}

/// <summary>
/// xUnit builds one Ambiente for every class in the "Programa" collection, runs those classes one
/// after another rather than in parallel, and disposes it after the last one.
/// </summary>
[CollectionDefinition("Programa")]
public class Programa : ICollectionFixture<Ambiente> { }
