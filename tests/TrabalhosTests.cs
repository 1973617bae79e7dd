/*
 * Runs each task of the program end to end. The device side sends codes and button presses through
 * Dispositivos, the program's own handlers react, and each test waits for the terminal's event
 * list to grow. It then checks the message, the database rows, the static counters and the
 * device's state. Form handlers are called by reflection on the UI thread through Main.Invoke, or
 * on a thread of their own through Dialogo when they may show a message box. The S-IO II, NuxIO
 * and helper library calls are also exercised directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using NuxIOAPI;
using SmartTicketLibrary;
using SmartValidatorServer;
using TurnStileAPI;
using Xunit;
using static Ambiente;

/// <summary>One test for each task of the program, through the program's own code as it joins it.</summary>
[Collection("Programa")]
public class TrabalhosTests
{
    readonly Ambiente _ambiente;

    public TrabalhosTests(Ambiente ambiente)
    {
        _ambiente = ambiente;
    }

    /// <summary>
    /// nAntes is the count taken before the action; when several events arrive at once only the
    /// newest is returned.
    /// </summary>
    static ATerminalEvent UltimoEvento(uctrlTerminal terminal, int nAntes)
    {
        Esperar(() => terminal._term._eventos.Count > nAntes);
        return terminal._term._eventos.Last();
    }

    [Fact]
    public void Arranque_mostra_um_painel_por_terminal_ativo_e_regista_no_log()
    {
        // Only active terminals get a panel, in insert order; the inactive one is absent.
        Assert.Equal(new[] { "A NuxIO", "B NuxVirtual", "C T1000", "D S-IO II", "E Sem resposta" }, _ambiente.Terminais().Select(t => t._term._strNome));
        // The main form's list box is the same object the library writes its log to.
        Assert.Same(Campo<ListBox>(_ambiente.Main, "lboxEventos"), AValidatorObjects.lboxEventos);
        Assert.StartsWith("Bilhetes emitidos:", Campo<Label>(_ambiente.Main, "lblEstatistica").Text);
        // A answers its device and E does not; both states must settle within 15 s.
        Esperar(() => _ambiente.Terminal("A NuxIO")._term._bEstado && !_ambiente.Terminal("E Sem resposta")._term._bEstado, 15);
    }

    [Fact]
    public void Bilhete_na_porta_NuxIO_regista_a_entrada()
    {
        uctrlTerminal porta = _ambiente.Terminal("A NuxIO");
        string strCodigo = NovoBilhete();
        // Snapshots of the three counters before the code is sent.
        int nEventos = porta._term._eventos.Count, nEntradas = ADataBaseTicket._nBilhetesValidosEntrada, nPainel = porta._term._nEntradas;
        string strValor = null;
        // Records the value the program's NuxIO object raised; the handler is removed once the
        // event has arrived.
        NuxIO.ValueEnteredEventHandler guardar = (s, e) => strValor = e.Value;
        AValidatorObjects._NuxIO.ValueEnteredEvent += guardar;
        Dispositivos("code 127.0.0.2 " + strCodigo);
        ATerminalEvent evento = UltimoEvento(porta, nEventos);
        AValidatorObjects._NuxIO.ValueEnteredEvent -= guardar;
        Assert.Equal(strCodigo, strValor);
        Assert.Equal("Bilhete Válido : Entrada", evento._strMensagem);
        Assert.True(evento._bValido);
        // The panel's status label shows "E:" followed by the panel's entry count.
        Assert.Equal("E:" + (nPainel + 1), Campo<ToolStripStatusLabel>(porta, "tsEntradas").Text);
        // IDTerminal 1 is A.
        Assert.Equal(1, Contar("SELECT COUNT(*) FROM TerminaisEntradasTitulos t JOIN Titulos ON Titulos.IDTitulo = t.IDTitulo WHERE IDTerminal = 1 AND Code LIKE '%" + strCodigo + "'"));
        Assert.Equal(nEntradas + 1, ADataBaseTicket._nBilhetesValidosEntrada);

        // A panel closed within the 3 s of its message
        _ambiente.Main.Invoke(new MethodInvoker(() =>
        {
            Form janela = new Form();
            uctrlTerminal painel = new uctrlTerminal { _term = new ATerminal() };
            janela.Controls.Add(painel);
            janela.Show();
            // Starts the panel's message display; the form is closed straight after.
            painel.SetEvento(new AProcessarTicket { strCodigo = strCodigo, strMensagem = "Teste", dtMarcacao = DateTime.Now });
            janela.Close();
        }));
        // Lets the 3 s of the message run out after the panel is gone.
        System.Threading.Thread.Sleep(3500);
    }

    [Fact]
    public void Cartao_de_funcionario_na_porta_NuxIO_regista_a_marcacao()
    {
        uctrlTerminal porta = _ambiente.Terminal("A NuxIO");
        string strCartao = NovoCartao();
        int nEventos = porta._term._eventos.Count;
        Dispositivos("code 127.0.0.2 " + strCartao);
        Assert.Equal("Cartão Válido   Entrada", UltimoEvento(porta, nEventos)._strMensagem);
        // The entry is stored as an 'EN' marking flagged valid.
        Assert.Equal(1, Contar("SELECT COUNT(*) FROM TerminaisMarcacoesAcesso WHERE Cartao = '" + strCartao + "' AND Tipo = 'EN' AND MarcacaoValida = 1"));
    }

    [Fact]
    public void Bilhete_BlueTicket_e_validado_no_servico_e_importado()
    {
        uctrlTerminal porta = _ambiente.Terminal("A NuxIO");
        NovaTarifaBlueTicket();
        int nEventos = porta._term._eventos.Count;
        Dispositivos("code 127.0.0.2 4000000000017");
        Assert.Equal("Bilhete Válido : Entrada", UltimoEvento(porta, nEventos)._strMensagem);
        // The imported ticket gets event 900 from the tariff's export code.
        Assert.Equal(900, Convert.ToInt32(Exec("SELECT IDEvento FROM TitulosImportados WHERE Code = '4000000000017'")));
        // An imported ticket's IDTitulo is its 13-digit code.
        Assert.Equal(1, Contar("SELECT COUNT(*) FROM TerminaisEntradasTitulos WHERE IDTitulo = 4000000000017"));
    }

    [Fact]
    public void Torniquete_T1000_abre_com_o_leitor_e_regista_na_passagem()
    {
        uctrlTerminal torniquete = _ambiente.Terminal("C T1000");
        string strCodigo = NovoBilhete();
        string strPassagens = "SELECT COUNT(*) FROM TerminaisEntradasTitulos t JOIN Titulos ON Titulos.IDTitulo = t.IDTitulo WHERE IDTerminal = 3 AND Code LIKE '%" + strCodigo + "'";
        int nEventos = torniquete._term._eventos.Count;
        // The trailing number is the read type passed to the program.
        Dispositivos("code 127.0.0.4 " + strCodigo + " 8");
        Assert.True(UltimoEvento(torniquete, nEventos)._bValido);
        // Waits until the device shows the left passage opened once.
        Esperar(() => Dispositivos("state 127.0.0.4").Contains("open \"left x1\""));
        // No row is written until someone actually goes through.
        Assert.Equal(0, Contar(strPassagens));
        Dispositivos("left 127.0.0.4");
        // The passage event comes after the read event, hence nEventos + 1.
        Assert.StartsWith("Passagem        Esquerda", UltimoEvento(torniquete, nEventos + 1)._strMensagem);
        Assert.Equal(1, Contar(strPassagens));
    }

    [Fact]
    public void Controlador_SIOII_abre_a_porta_e_volta_a_online()
    {
        uctrlTerminal porta = _ambiente.Terminal("D S-IO II");
        string strCartao = NovoCartao();
        int nEventos = porta._term._eventos.Count;
        Dispositivos("code 127.0.0.5 " + strCartao);
        Assert.True(UltimoEvento(porta, nEventos)._bValido);
        // The door opens at once and returns to online later.
        Assert.Contains("door 1 open", Dispositivos("state 127.0.0.5"));
        Esperar(() => Dispositivos("state 127.0.0.5").Contains("door 1 online"));
    }

    [Fact]
    public void Prevista_valida_sem_registar()
    {
        uctrlTerminal porta = _ambiente.Terminal("A NuxIO");
        string strCodigo = NovoBilhete();
        int nEventos = porta._term._eventos.Count;
        // The last argument true makes a trial validation: it answers as usual but registers
        // nothing.
        porta.DoTaskByTerminal(new ANuxEvent(strCodigo, porta._term._strEndereco, 2, true));
        Assert.Equal("Bilhete Válido : Entrada", UltimoEvento(porta, nEventos)._strMensagem);
        Assert.Equal(0, Contar("SELECT COUNT(*) FROM TerminaisEntradasTitulos t JOIN Titulos ON Titulos.IDTitulo = t.IDTitulo WHERE Code LIKE '%" + strCodigo + "'"));
    }

    [Fact]
    public void Real_com_login_regista_as_entradas_do_utilizador()
    {
        frmLogin login = new frmLogin();
        // Runs the login on its own thread so a message box fails the test instead of blocking it.
        Dialogo(() =>
        {
            Campo<TextBox>(login, "txtNome").Text = "admin";
            Campo<TextBox>(login, "txtPassword").Text = "segredo";
            Chamar(login, "btnOK_Click");
        });
        Assert.Equal(DialogResult.OK, login.DialogResult);
        string strCodigo = NovoBilhete(3);
        // The user ID from the login, then 5 and 2 passed through; of the three entries the ticket
        // allows, two get registered.
        AProcessarTicket resultado = Validar(_ambiente.Terminal("A NuxIO"), strCodigo, 2, false, login._nIDUtilizador, 5, 2);
        Assert.True(resultado.bValido);
        Assert.Equal(2, Contar("SELECT COUNT(*) FROM TerminaisEntradasTitulos t JOIN Titulos ON Titulos.IDTitulo = t.IDTitulo WHERE Code LIKE '%" + strCodigo + "'"));
        // One marking of type 0 is stored for the user.
        Assert.Equal(1, Contar("SELECT COUNT(*) FROM UtilizadoresMarcacoes WHERE IDUtilizador = " + login._nIDUtilizador + " AND Tipo = 0"));
    }

    [Fact]
    public void Eventos_lista_os_eventos_do_terminal()
    {
        uctrlTerminal porta = _ambiente.Terminal("E Sem resposta");
        // Adds an event by hand so the list is not empty.
        porta._term._eventos.Add(new ATerminalEvent(new AProcessarTicket { strCodigo = "123", strMensagem = "Teste", dtMarcacao = DateTime.Now }));
        int nItens = (int)_ambiente.Main.Invoke(new Func<int>(() =>
        {
            // The form is built and its Load handler called on the UI thread without being shown.
            frmConsultarEventos f = new frmConsultarEventos(porta._term);
            Chamar(f, "frmConsultarEventos_Load");
            return Campo<ListView>(f, "lvEventos").Items.Count;
        }));
        Assert.Equal(porta._term._eventos.Count, nItens);
    }

    [Fact]
    public void Configurar_NuxIO_liga_os_reles_e_T1000_envia_as_propriedades()
    {
        _ambiente.Main.Invoke(new MethodInvoker(() =>
        {
            frmSmartIO f = new frmSmartIO();
            // Commands go to B's address.
            f._strEndereco = "127.0.0.3";
            Chamar(f, "btnR2ON_Click");
            Chamar(f, "btnIO6ON_Click");
        }));
        // Only relay 2 and output 2 must be on.
        Assert.Contains("relays 1=off 2=on outputs 1=off 2=on", Dispositivos("state 127.0.0.3"));

        uctrlTerminal torniquete = _ambiente.Terminal("C T1000");
        IPChange.frmProperties propriedades = (IPChange.frmProperties)_ambiente.Main.Invoke(new Func<IPChange.frmProperties>(() =>
        {
            IPChange.frmProperties f = new IPChange.frmProperties();
            // The dialog gets the program's T1000 controller and the terminal's own properties
            // object, so what it sets lands on that object.
            f.TurnstileController = AValidatorObjects._T1000;
            f.T1000Properties = torniquete._term._T1000Properties;
            f.strDestinationAddress = "127.0.0.4";
            f.Show();
            // Index 0 maps to AlwaysClosed, as the assertion below shows.
            Campo<ComboBox>(f, "cmbRightPassMode").SelectedIndex = 0;
            Chamar(f, "btnSetProperties_Click");
            return f;
        }));
        Assert.Contains("right mode 1", Dispositivos("state 127.0.0.4"));
        Assert.Equal(PassMode.AlwaysClosed, torniquete._term._T1000Properties.RightPassMode);
        Assert.Equal("Bem-vindo", torniquete._term._T1000Properties.LCDLine1);
        // The dialog lists "OK" once the device has answered.
        Esperar(() => (bool)_ambiente.Main.Invoke(new Func<bool>(() => Campo<ListBox>(propriedades, "listBox").Items.Contains("OK"))));
        _ambiente.Main.Invoke(new MethodInvoker(() =>
        {
            // Index 2 puts the right passage back so later state checks find the mode they expect.
            Campo<ComboBox>(propriedades, "cmbRightPassMode").SelectedIndex = 2;
            Chamar(propriedades, "btnSetProperties_Click");
            propriedades.Close();
        }));
    }

    [Fact]
    public void Abrir_e_fechar_a_porta_SIOII()
    {
        uctrlTerminal porta = _ambiente.Terminal("D S-IO II");
        // A new controller object for the same device; the door is held open.
        new ATermSIOII("D", "127.0.0.5", "TCP60000", "223000001").SetRelay(1, ATermSIOII.ControlMode.Open);
        Assert.Contains("door 1 open", Dispositivos("state 127.0.0.5"));
        // The panel's menu item must be clicked on the UI thread.
        _ambiente.Main.Invoke(new MethodInvoker(() => Campo<ToolStripMenuItem>(porta, "tsFechar").PerformClick()));
        Assert.Contains("door 1 closed", Dispositivos("state 127.0.0.5"));
        // Returns the door to online for the other tests.
        new ATermSIOII("D", "127.0.0.5", "TCP60000", "223000001").SetRelay(1, ATermSIOII.ControlMode.Online);
    }

    [Fact]
    public void Tarifas_escolhidas_carregam_os_bilhetes_e_contadores()
    {
        string strCodigo = NovoBilhete();
        Dialogo(() =>
        {
            fchSelecionarTarifas f = new fchSelecionarTarifas();
            f.Show();
            TreeView arvore = Campo<TreeView>(f, "treeTarifas");
            // Picks the tree node whose DataRow tag has the ticket's tariff; Single throws if
            // there is none or more than one.
            TreeNode no = arvore.Nodes.Cast<TreeNode>().Single(n => ((DataRow)n.Tag)["IDTarifa"].Equals(Exec("SELECT IDTarifa FROM Titulos WHERE Code LIKE '%" + strCodigo + "'")));
            no.Checked = true;
            arvore.SelectedNode = no;
            Chamar(f, "btnOK_Click");
        });
        // Only the checked tariff is kept.
        Assert.Single(ADataBaseTicket._arTarifas);
        using (var cnn = new System.Data.SqlClient.SqlConnection(AValidatorObjects.strConnectionString))
        {
            cnn.Open();
            // Loads the tickets of the chosen tariffs into _hBilhetes, keyed by full code.
            ADataBaseTicket.LoadTitulos(cnn);
        }
        Assert.True(ADataBaseTicket._hBilhetes.ContainsKey("20260115100000" + strCodigo));
        // Only this ticket belongs to the chosen tariff.
        Assert.Equal(1, ADataBaseTicket._nBilhetesEmitidos);
        Assert.True(Validar(_ambiente.Terminal("B NuxVirtual"), "20260115100000" + strCodigo).bValido);
        // Cleared so later tests run without a tariff filter.
        ADataBaseTicket._arTarifas.Clear();
    }

    [Fact]
    public void Movimentos_de_caixa_mostram_totais()
    {
        Exec(@"INSERT INTO PontosVenda (Descricao) VALUES ('Caixa T');
INSERT INTO PontosVendaMovimentos (PontoVenda, IDCaixa, Utilizador, Data, Hora, Movimento, Sinal, Moeda, Quantidade, Valor, Sangria) VALUES
('Caixa T', 7, 'admin', '2026-01-15', '09:00:00', 'Abertura', 'C', 1, 10, 5.00, 0),
('Caixa T', 7, 'admin', '2026-01-15', '10:00:00', 'Bilhetes a emitir', 'C', 0, 3, 10.00, 0),
('Caixa T', 7, 'admin', '2026-01-15', '18:00:00', 'Sangria', 'D', 1, 4, 5.00, 1)");
        // The form is shown, filtered and read on the UI thread, and its values are returned as
        // strings.
        string[] totais = (string[])_ambiente.Main.Invoke(new Func<string[]>(() =>
        {
            frmConsultarMovimentosPontosVenda f = new frmConsultarMovimentosPontosVenda();
            f.Show();
            Campo<ComboBox>(f, "cmbPontosVenda").SelectedValue = "Caixa T";
            Chamar(f, "btnFiltrar_Click");
            DataGridView grid = Campo<DataGridView>(f, "gridQuantidades");
            string[] r = { Campo<TextBox>(f, "lblValorTotalCaixa").Text, Campo<TextBox>(f, "lblTotalBilhetes").Text, grid.Rows.Count.ToString(), Campo<DataGridView>(f, "gridPontosVendaMovimentos").Rows.Count.ToString() };
            f.Close();
            return r;
        }));
        // Total: Abertura 10 × 5.00 = 50.00 and tickets 3 × 10.00 = 30.00 are credits, Sangria 4 ×
        // 5.00 = 20.00 is a debit, so 50 + 30 − 20 = 60.00, formatted in the current culture.
        Assert.Equal(new[] { (60m).ToString("0.00"), "3", "2", "3" }, totais);
    }

    [Fact]
    public void Contadores_somam_as_entradas_do_dia()
    {
        string strCodigo = NovoBilhete();
        Validar(_ambiente.Terminal("A NuxIO"), strCodigo);
        // The end is a minute ahead so the entry just written falls in the range.
        DataTable totais = ADataBaseTicket.ObterTotais(DateTime.Today, DateTime.Now.AddMinutes(1));
        int nEntradas = Contar("SELECT COUNT(*) FROM TerminaisEntradasTitulos WHERE DataEntrada = '" + DateTime.Today.ToString("yyyy-MM-dd") + "'");
        Assert.Equal(nEntradas, Convert.ToInt32(totais.Rows[0]["TotalTitulosEntradas"]));
        using (var cnn = new System.Data.SqlClient.SqlConnection(AValidatorObjects.strConnectionString))
        {
            cnn.Open();
            ADataBaseTicket.LoadEstatistica(cnn);
        }
        // LoadEstatistica counts each ticket that entered today once, however many entries it has.
        Assert.Equal(Contar("SELECT COUNT(DISTINCT IDTitulo) FROM TerminaisEntradasTitulos WHERE DataEntrada = '" + DateTime.Today.ToString("yyyy-MM-dd") + "'"), ADataBaseTicket._nBilhetesValidosEntrada);
        // Refreshes the statistics label on the UI thread.
        _ambiente.Main.Invoke(new MethodInvoker(_ambiente.Main.AtualizarEstatistica));
        Assert.Contains("Bilhetes E/S: " + ADataBaseTicket._nBilhetesValidosEntrada + "/", Campo<Label>(_ambiente.Main, "lblEstatistica").Text);

        // A card entry so the card counter has something to count.
        Validar(_ambiente.Terminal("A NuxIO"), NovoCartao());
        DataTable tarifas = new DataTable();
        tarifas.Columns.Add("IDTarifa");
        // One tariff whose validity has ended and one that has not yet begun.
        foreach (string strTarifa in new[] { NovoBilhete(1, "ValidadeIni, ValidadeFim", "'2020-01-01', '2021-12-31'"), NovoBilhete(1, "ValidadeIni, ValidadeFim", "'2099-01-01', '2099-12-31'") })
            tarifas.Rows.Add(Exec("SELECT IDTarifa FROM Titulos WHERE Code LIKE '%" + strTarifa + "'"));
        // _arTarifas takes rows whose first column is the tariff ID.
        ADataBaseTicket._arTarifas = new ArrayList(tarifas.Rows);
        try
        {
            using (var cnn = new System.Data.SqlClient.SqlConnection(AValidatorObjects.strConnectionString))
            {
                cnn.Open();
                ADataBaseTicket.LoadEstatistica(cnn);
                Assert.Equal(Contar("SELECT COUNT(*) FROM TerminaisMarcacoesAcesso WHERE MarcacaoValida = 1 AND Tipo = 'EN'"), ADataBaseTicket._nCartoesValidosEntrada);
                // Deactivates both tariffs and reloads; the second load only has to finish without
                // throwing.
                Exec("UPDATE Tarifas SET Activa = 0 WHERE IDTarifa IN (" + tarifas.Rows[0][0] + ", " + tarifas.Rows[1][0] + ")");
                ADataBaseTicket.LoadEstatistica(cnn);
            }
        }
        finally
        {
            ADataBaseTicket._arTarifas.Clear();
        }
    }

    [Fact]
    public void Passagem_livre_manual_no_NuxVirtual_conta_entrada_livre()
    {
        uctrlTerminal ecra = _ambiente.Terminal("B NuxVirtual");
        int nLivres = ADataBaseTicket._nEntradasLivres, nEventos = ecra._term._eventos.Count;
        Dispositivos("button 127.0.0.3 4");
        Assert.Equal("Passagem da Entrada Livre", UltimoEvento(ecra, nEventos)._strMensagem);
        Assert.Equal(nLivres + 1, ADataBaseTicket._nEntradasLivres);
        // Free passages on B are logged with 'LPEN' on terminal 2.
        Assert.True(Contar("SELECT COUNT(*) FROM TerminaisEventos WHERE Cartao = 'LPEN' AND IDTerminal = 2") > 0);
    }

    [Fact]
    public void Chamadas_da_biblioteca_sem_ecra()
    {
        string strCodigo = NovoBilhete();
        AProcessarTicket resultado = Validar(_ambiente.Terminal("A NuxIO"), strCodigo);
        DataTable entradas = new DataTable(), acessos = new DataTable(), eventos = new DataTable(), bilhete = new DataTable();
        // Fills the four tables for one IDTitulo.
        ADataBaseTicket.Pesquisar(entradas, acessos, eventos, bilhete, resultado.rowTicket["IDTitulo"].ToString());
        Assert.Single(entradas.Rows);
        Assert.Equal("A NuxIO", entradas.Rows[0]["Terminal"]);
        // The ticket's table holds the full code with its prefix.
        Assert.Equal("20260115100000" + strCodigo, bilhete.Rows[0]["Code"]);

        Exec("INSERT INTO Socios (Nome, IDEntidade, Cartao, CartaoAlternativo, Activo) VALUES ('Socio', 1, '777 001', '777002', 1)");
        using (var cnn = new System.Data.SqlClient.SqlConnection(AValidatorObjects.strConnectionString))
        {
            cnn.Open();
            ADataBaseTicket.LoadSocios(cnn);
        }
        // The card is stored without its space and the alternative card is a second key for the
        // same member.
        Assert.Same(ADataBaseTicket._hSocios["777001"], ADataBaseTicket._hSocios["777002"]);

        ADataBaseTicket.SetUtilizadorMarcacao(1, "abc", 1);
        Assert.Equal(1, Contar("SELECT COUNT(*) FROM UtilizadoresMarcacoes WHERE Codigo = 'abc' AND Tipo = 1"));

        string strCifrado = AEncript.Encrypt("palavra", "<passphrase>", "<salt-value>", "SHA1", 2, "<init-vector-16>", 256);
        Assert.NotEqual("palavra", strCifrado);
        // Encrypt and Decrypt with the same parameters must give back the original text.
        Assert.Equal("palavra", AEncript.Decrypt(strCifrado, "<passphrase>", "<salt-value>", "SHA1", 2, "<init-vector-16>", 256));
    }

    [Fact]
    public void Chamadas_ao_controlador_SIOII()
    {
        ATermSIOII sio = new ATermSIOII("D", "127.0.0.5", "TCP60000", "223000001");
        sio.SetTime(DateTime.Now);
        // Relay 2 is configured online; 7 is passed through as given.
        sio.SendConfiguration(2, ATermSIOII.ControlMode.Online, 7);
        // An online relay is off; OpenRelay reports success, yet the door contact still reads
        // closed afterwards.
        Assert.False(sio.CheckRelay(2));
        Assert.True(sio.OpenRelay(2));
        Assert.False(sio.CheckDoorContactState(2));
        // Open holds the relay on, and the door contact then reads open too.
        sio.SetRelay(2, ATermSIOII.ControlMode.Open);
        Assert.True(sio.CheckRelay(2));
        Assert.True(sio.CheckDoorContactState(2));
        sio.SetRelay(2, ATermSIOII.ControlMode.Online);

        // The search must find exactly one device.
        ATermSIOII.NetworkConfiguration rede = ATermSIOII.SearchDevices().Single();
        Assert.Equal("223000001", rede.strSerialNumber);
        Assert.Equal("127.0.0.5", rede.strIPAddress);
        rede.strGateway = "127.0.0.1";
        // Writes the changed gateway back, and the next search reads it.
        ATermSIOII.SetConfiguration(rede);
        Assert.Equal("127.0.0.1", ATermSIOII.SearchDevices().Single().strGateway);
    }

    [Fact]
    public void Chamadas_a_placa_NuxIO()
    {
        // The program's own NuxIO object; its calls return 1 on success and 0 on failure.
        NuxIO nux = AValidatorObjects._NuxIO;
        bool bEstado = true;
        Assert.Equal(1, nux.SetRelay(1, true, "127.0.0.3"));
        Assert.Equal(1, nux.CheckRelay(1, ref bEstado, "127.0.0.3"));
        Assert.True(bEstado);
        Assert.Equal(1, nux.SetRelay(1, false, "127.0.0.3"));
        Assert.Equal(1, nux.CheckOutput(1, ref bEstado, "127.0.0.3"));
        Assert.False(bEstado);
        Assert.Equal(1, nux.CheckInput(1, ref bEstado, "127.0.0.3"));
        // No board answers at this address, so the call returns 0.
        Assert.Equal(0, nux.CheckRelay(1, ref bEstado, "127.0.0.9"));
        // A fresh NuxIO instance, not the one the program set up, gets 0.
        Assert.Equal(0, new NuxIO().SetRelay(1, true, "127.0.0.3"));
        Assert.Equal(0, new NuxIO().SetOutput(1, true, "127.0.0.3"));
        DateTime dtAntes = DateTime.Now;
        // A datagram of one status letter from the board is kept; the next commands still go through
        using (UdpClient placa = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.3"), 0)))
            placa.Send(new[] { (byte)'A' }, 1, new IPEndPoint(IPAddress.Loopback, nux.PortNo));
        // _hEstados is keyed by the sender's address and holds the time of its last status.
        Esperar(() => (DateTime)nux._hEstados["127.0.0.3"] >= dtAntes);
        Assert.Equal(1, nux.SetRelay(1, false, "127.0.0.3"));
        Assert.Equal(1, nux.SetOutput(1, false, "127.0.0.3"));
        dtAntes = DateTime.Now;
        // Activate makes the board answer, and the answer updates _hEstados again.
        nux.Activate("127.0.0.3");
        Esperar(() => (DateTime)nux._hEstados["127.0.0.3"] >= dtAntes);
    }
}
