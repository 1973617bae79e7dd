/*
 * Checks the validation rules through Validar and the program's static helpers on the shared
 * Ambiente. It covers why a ticket or card is refused, entry then exit, antipassback, client
 * balance, cyclic mode, BlueTicket import, T1000 free passage and schedule-driven pass modes,
 * unconfirmed relays, database errors, and suppression of repeated codes. Each test makes its own
 * ticket or card, so rows left by other tests don't match its queries. Tests that change a shared
 * terminal flag or static setting put it back in a finally block.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading;
using SmartTicketLibrary;
using SmartValidatorServer;
using TurnStileAPI;
using Xunit;
using static Ambiente;

/// <summary>The rules, branches and error paths that the program's tasks rest on.</summary>
[Collection("Programa")]
public class RegrasTests
{
    readonly Ambiente _ambiente;

    public RegrasTests(Ambiente ambiente)
    {
        // The one Ambiente of the collection, injected by xUnit.
        _ambiente = ambiente;
    }

    [Fact]
    public void Bilhete_recusado_quando_nao_existe_eliminado_fora_das_datas_ou_sem_entradas()
    {
        uctrlTerminal ecra = _ambiente.Terminal("B NuxVirtual");
        // No Titulos row has this code.
        Assert.Equal("Bilhete Inválido : Não existe", Validar(ecra, "999999999999999999999999").strMensagem);
        Assert.Equal("Bilhete Inválido : Eliminado", Validar(ecra, NovoBilhete(nEliminado: 1)).strMensagem);
        // The tariff's validity range has already ended.
        Assert.Equal("Bilhete Inválido : Datas da tarifa", Validar(ecra, NovoBilhete(1, "ValidadeIni, ValidadeFim", "'2020-01-01', '2021-12-31'")).strMensagem);
        string strExpirado = NovoBilhete(), strDentroDaValidade = NovoBilhete();
        // The two tickets just made own the two highest type IDs, so MAX - 1 is the first and MAX
        // the second. The first gets a one-day validity and is refused below; the second gets
        // 36500 days and passes.
        Exec("UPDATE TiposTitulo SET ValidadeDias = 1 WHERE IDTipoTitulo = (SELECT MAX(IDTipoTitulo) - 1 FROM TiposTitulo); UPDATE TiposTitulo SET ValidadeDias = 36500 WHERE IDTipoTitulo = (SELECT MAX(IDTipoTitulo) FROM TiposTitulo)");
        Assert.Equal("Bilhete Inválido : Fora de validade", Validar(ecra, strExpirado).strMensagem);
        Assert.True(Validar(ecra, strDentroDaValidade).bValido);
        string strCodigo = NovoBilhete();
        Assert.True(Validar(ecra, strCodigo).bValido);
        // The type allows one entry, so the second read of the same code is refused.
        AProcessarTicket segunda = Validar(ecra, strCodigo);
        Assert.False(segunda.bValido);
        Assert.Equal("Bilhete Inválido : 1 Entradas", segunda.strMensagem);
        // The refusal is written to TerminaisEventos exactly once.
        Assert.Equal(1, Contar("SELECT COUNT(*) FROM TerminaisEventos WHERE Evento = 'Bilhete Inválido : 1 Entradas' AND Cartao = '" + strCodigo + "'"));
    }

    [Fact]
    public void Bilhete_sai_depois_de_entrar_no_terminal_de_entrada_e_saida()
    {
        // A has both Entrada and Saida set, so a ticket already inside is read as leaving.
        uctrlTerminal porta = _ambiente.Terminal("A NuxIO");
        string strCodigo = NovoBilhete();
        Assert.Equal("Bilhete Válido : Entrada", Validar(porta, strCodigo).strMensagem);
        AProcessarTicket saida = Validar(porta, strCodigo);
        Assert.Equal("Bilhete Válido : Saída", saida.strMensagem);
        Assert.True(saida.bSentidoSaida && saida.bValido);
        // The exit is stored on the entry row, so exactly one of the ticket's rows gets an exit
        // time.
        Assert.Equal(1, Contar("SELECT COUNT(*) FROM TerminaisEntradasTitulos WHERE HoraSaida IS NOT NULL AND IDTitulo = " + saida.rowTicket["IDTitulo"]));
    }

    [Fact]
    public void Antipassback_recusa_segunda_entrada_e_deixa_sair()
    {
        string strCartao = NovoCartao();
        // Employee cards get messages with spaces before the direction; client cards use " : ".
        Assert.Equal("Cartão Válido   Entrada", Validar(_ambiente.Terminal("B NuxVirtual"), strCartao).strMensagem);
        // B accepts entries only, and antipassback refuses a second entry while the card is
        // inside.
        AProcessarTicket segunda = Validar(_ambiente.Terminal("B NuxVirtual"), strCartao);
        Assert.Equal("Cartão Inválido   Ent. registada", segunda.strMensagem);
        Assert.False(segunda.bValido);
        AProcessarTicket saida = Validar(_ambiente.Terminal("A NuxIO"), strCartao);
        Assert.Equal("Cartão Válido   Saída", saida.strMensagem);
        // The exit through A is recorded as a 'SA' marking.
        Assert.Equal(1, Contar("SELECT COUNT(*) FROM TerminaisMarcacoesAcesso WHERE Tipo = 'SA' AND Cartao = '" + strCartao + "'"));

        string strCliente = NovoCartao("Clientes");
        Assert.Equal("Cartão Válido : Entrada", Validar(_ambiente.Terminal("B NuxVirtual"), strCliente).strMensagem);
        Assert.Equal("Cartão Inválido : Entrada já registada", Validar(_ambiente.Terminal("B NuxVirtual"), strCliente).strMensagem);
    }

    [Fact]
    public void Cartao_de_cliente_sai_no_terminal_de_entrada_e_saida_e_desconta_o_saldo()
    {
        uctrlTerminal porta = _ambiente.Terminal("A NuxIO");
        string strCliente = NovoCartao("Clientes");
        string strTempos = " FROM ZonasAcessoTempos z JOIN Clientes c ON c.IDCliente = z.IDCliente WHERE Cartao = '" + strCliente + "'";
        // The balance is stored as a time on the first day of 1900: here one hour.
        Exec("UPDATE Clientes SET CarregamentosSaldo = 1, Saldo = '1900-01-01 01:00:00' WHERE Cartao = '" + strCliente + "'");
        Assert.Equal("Cartão Válido : Entrada", Validar(porta, strCliente).strMensagem);
        AProcessarTicket saida = Validar(porta, strCliente);
        Assert.Equal("Cartão Válido : Saida", saida.strMensagem);
        Assert.True(saida.bSentidoSaida && saida.bValido);
        Assert.Equal(1, Contar("SELECT COUNT(*)" + strTempos + " AND Saida IS NOT NULL"));
        DateTime dtSaldo = Convert.ToDateTime(Exec("SELECT Saldo FROM Clientes WHERE Cartao = '" + strCliente + "'"));
        // The seconds between entry and exit are taken off the hour, so the balance ends below
        // 01:00 but above 00:59.
        Assert.True(dtSaldo < new DateTime(1900, 1, 1, 1, 0, 0) && dtSaldo > new DateTime(1900, 1, 1, 0, 59, 0), "Saldo " + dtSaldo);
        DateTime dtDuracao = Convert.ToDateTime(Exec("SELECT Duracao" + strTempos));
        // Duracao holds the stay as a time, under one minute in this test.
        Assert.True(dtDuracao >= new DateTime(1900, 1, 1) && dtDuracao < new DateTime(1900, 1, 1, 0, 1, 0), "Duracao " + dtDuracao);
    }

    [Fact]
    public void Modo_ciclico_regista_as_entradas_restantes_e_sai_pelas_que_estao_abertas()
    {
        uctrlTerminal ecra = _ambiente.Terminal("B NuxVirtual");
        string strCodigo = NovoBilhete(3);
        string strEntradas = "SELECT COUNT(*) FROM TerminaisEntradasTitulos t JOIN Titulos ON Titulos.IDTitulo = t.IDTitulo WHERE Code LIKE '%" + strCodigo + "'";
        // Shared terminal flags are changed here and restored in finally, so other tests still see
        // B as an entry-only terminal.
        ecra._term._bAtivarModoCiclico = true;
        try
        {
            Assert.True(Validar(ecra, strCodigo).bValido);
            // One cyclic validation writes all three entries of the ticket; the count is polled
            // since the rows may appear after Validar returns.
            Esperar(() => Contar(strEntradas) == 3);
            // Closes the oldest entry with a distinctive exit time so the last assertion can tell
            // it apart from exits the program writes.
            Exec("UPDATE TerminaisEntradasTitulos SET DataSaida = '2026-01-15', HoraSaida = '1900-01-01 08:00:00' WHERE IDEntrada = (SELECT MIN(IDEntrada) FROM TerminaisEntradasTitulos t JOIN Titulos ON Titulos.IDTitulo = t.IDTitulo WHERE Code LIKE '%" + strCodigo + "')");
            ecra._term._bEntrada = false;
            ecra._term._bSaida = true;
            Assert.Equal("Bilhete Válido : Saída", Validar(ecra, strCodigo).strMensagem);
        }
        finally
        {
            ecra._term._bAtivarModoCiclico = false;
            ecra._term._bEntrada = true;
            ecra._term._bSaida = false;
        }
        // The exit closed both entries left open, giving three closed rows.
        Assert.Equal(3, Contar(strEntradas + " AND HoraSaida IS NOT NULL"));
        // The row closed by hand keeps its exit time, so the program did not overwrite it.
        Assert.Equal(1, Contar(strEntradas + " AND HoraSaida = '1900-01-01 08:00:00'"));
    }

    [Fact]
    public void Cartao_recusado_quando_nao_existe_ou_o_perfil_e_de_outra_zona()
    {
        uctrlTerminal ecra = _ambiente.Terminal("B NuxVirtual");
        // A six-digit code that matches no card row.
        Assert.Equal("Cartão Inválido : Não existe", Validar(ecra, "555555").strMensagem);
        // The card's profile covers zone 2 while B is in zone 1; "Zona 2" is the text NovoCartao
        // put in the profile's description.
        Assert.Equal("Cartão Inválido : Zona 2", Validar(ecra, NovoCartao("Funcionarios", 2)).strMensagem);
    }

    [Fact]
    public void BlueTicket_desconhecido_e_recusado_e_importado_nao_entra_duas_vezes()
    {
        uctrlTerminal ecra = _ambiente.Terminal("B NuxVirtual");
        // A 13-digit code starting with 4 that the BlueTicket service does not know.
        Assert.Equal("Bilhete Inválido : Bilhete não encontrado", Validar(ecra, "4999999999999").strMensagem);
        // The tariff must exist before a BlueTicket code can be imported and validated.
        NovaTarifaBlueTicket();
        Exec("UPDATE TiposTitulo SET ValidadeDias = 1 WHERE CodigoExportacao = 'B'");
        Assert.True(Validar(ecra, "4000000000024").bValido);
        // After the import the type's single entry applies as for any ticket.
        Assert.Equal("Bilhete Inválido : 1 Entradas", Validar(ecra, "4000000000024").strMensagem);
    }

    [Fact]
    public void Passagem_livre_no_torniquete_aberto_e_contada()
    {
        uctrlTerminal torniquete = _ambiente.Terminal("C T1000");
        // Static counter shared by all tests, so only its change is checked.
        int nLivres = ADataBaseTicket._nEntradasLivres;
        // The left passage is set always open for this one call and set back to Controlled right
        // after it.
        torniquete._term._T1000Properties.LeftPassMode = PassMode.AlwaysOpen;
        // An empty code with type 12 is a passage event with no code.
        AProcessarTicket resultado = Validar(torniquete, "", 12);
        torniquete._term._T1000Properties.LeftPassMode = PassMode.Controlled;
        Assert.StartsWith("Passagem        Esquerda Livre", resultado.strMensagem);
        Assert.Equal(nLivres + 1, ADataBaseTicket._nEntradasLivres);
        // Free passages are logged as events with the card text 'LPEN' on terminal 3, the T1000.
        Assert.True(Contar("SELECT COUNT(*) FROM TerminaisEventos WHERE Cartao = 'LPEN' AND IDTerminal = 3") > 0);
    }

    [Fact]
    public void Bilhete_sai_pelo_torniquete_T1000_e_regista_na_passagem_direita()
    {
        uctrlTerminal torniquete = _ambiente.Terminal("C T1000");
        string strCodigo = NovoBilhete();
        // The ticket enters with type 8 and passes the left passage with type 12; type 9 is then
        // read as its exit.
        Assert.True(Validar(torniquete, strCodigo, 8).bValido);
        Validar(torniquete, "", 12);
        AProcessarTicket saida = Validar(torniquete, strCodigo, 9);
        Assert.True(saida.bSentidoSaida && saida.bValido);
        int nSaidas = ADataBaseTicket._nBilhetesValidosSaida;
        // Type 13 is the right passage: it counts a valid exit and closes the ticket's entry row.
        Assert.StartsWith("Passagem        Direita", Validar(torniquete, "", 13).strMensagem);
        Assert.Equal(nSaidas + 1, ADataBaseTicket._nBilhetesValidosSaida);
        Assert.Equal(1, Contar("SELECT COUNT(*) FROM TerminaisEntradasTitulos WHERE HoraSaida IS NOT NULL AND IDTitulo = " + saida.rowTicket["IDTitulo"]));
    }

    [Fact]
    public void Horario_da_zona_define_o_modo_de_passagem_do_torniquete()
    {
        uctrlTerminal torniquete = _ambiente.Terminal("C T1000");
        // Every zone gets Entrada 1 and schedule 1, which is open all day every day.
        Exec("UPDATE ZonasAcesso SET Entrada = 1, IDHorario = 1");
        try
        {
            // Recomputes the pass modes of the terminals in the list from their zone's schedule.
            ADataBaseTicket.ProcessarZonasAcessoHorarios(new System.Collections.ArrayList { torniquete._term });
            Assert.Equal(PassMode.AlwaysOpen, torniquete._term._T1000Properties.LeftPassMode);
            // The device's own state line must show the new left mode, with the right mode
            // unchanged.
            Esperar(() => Dispositivos("state 127.0.0.4").Contains("left mode 2 right mode 3"));
            // With no zone the mode falls back to Controlled.
            torniquete._term._nIDZonaAcesso = -1;
            ADataBaseTicket.ProcessarZonasAcessoHorarios(new System.Collections.ArrayList { torniquete._term });
            Assert.Equal(PassMode.Controlled, torniquete._term._T1000Properties.LeftPassMode);
            // Zone 2 now has schedule 1 from the update above, so the passage opens again.
            torniquete._term._nIDZonaAcesso = 2;
            ADataBaseTicket.ProcessarZonasAcessoHorarios(new System.Collections.ArrayList { torniquete._term });
            Assert.Equal(PassMode.AlwaysOpen, torniquete._term._T1000Properties.LeftPassMode);
        }
        finally
        {
            torniquete._term._nIDZonaAcesso = 1;
            // Restores the seed: Entrada 0 everywhere and no schedule for zone 2; zone 1 keeps
            // schedule 1.
            Exec("UPDATE ZonasAcesso SET Entrada = 0; UPDATE ZonasAcesso SET IDHorario = NULL WHERE IDZonaAcesso = 2");
            ADataBaseTicket.ProcessarZonasAcessoHorarios(new System.Collections.ArrayList { torniquete._term });
        }
        // The device must be back in the mode the seed data gives.
        Esperar(() => Dispositivos("state 127.0.0.4").Contains("left mode 3 right mode 3"));
    }

    [Fact]
    public void Rele_nao_confirmado_nao_regista()
    {
        string strCodigo = NovoBilhete();
        // No device answers at E's address, so the relay opening is never confirmed.
        AProcessarTicket resultado = Validar(_ambiente.Terminal("E Sem resposta"), strCodigo);
        Assert.Equal("Bilhete Válido : Relé", resultado.strMensagem);
        // The ticket itself is valid, but the result is not valid and no entry row is written.
        Assert.False(resultado.bValido);
        Assert.Equal(0, Contar("SELECT COUNT(*) FROM TerminaisEntradasTitulos WHERE IDTitulo = " + resultado.rowTicket["IDTitulo"]));
    }

    [Fact]
    public void Erro_da_base_de_dados_vai_para_o_log()
    {
        string strLigacao = AValidatorObjects.strConnectionString;
        // Points the static connection string at an unreachable port for every code in the
        // process, and puts it back in finally.
        AValidatorObjects.strConnectionString = strLigacao.Replace(",14330", ",1");
        try
        {
            // ObterTotais does not throw on the failure; it returns an empty table.
            Assert.Equal(0, ADataBaseTicket.ObterTotais(DateTime.Today, DateTime.Now).Rows.Count);
        }
        finally
        {
            AValidatorObjects.strConnectionString = strLigacao;
        }
        // The log list box belongs to the UI thread, so it is read through Invoke; the entry is
        // written with the method name as prefix.
        Esperar(() => (bool)_ambiente.Main.Invoke(new Func<bool>(() => AValidatorObjects.lboxEventos.Items.Cast<object>().Any(i => i.ToString().StartsWith("ObterTotais:")))));
    }

    [Fact]
    public void Codigo_repetido_e_ignorado_durante_IgnorarCodigoRepetido()
    {
        uctrlTerminal porta = _ambiente.Terminal("A NuxIO");
        string strCodigo = NovoBilhete();
        int nEventos = porta._term._eventos.Count;
        Dispositivos("code 127.0.0.2 " + strCodigo);
        // The second send follows at once and falls within the suppression time.
        Dispositivos("code 127.0.0.2 " + strCodigo);
        Esperar(() => porta._term._eventos.Count > nEventos);
        // Waits a further second so a late second event would show up before counting.
        Thread.Sleep(1000);
        Assert.Equal(nEventos + 1, porta._term._eventos.Count);
        // After this pause the same code is taken again, and A reads it as an exit.
        Thread.Sleep(1500);
        Dispositivos("code 127.0.0.2 " + strCodigo);
        Esperar(() => porta._term._eventos.Count > nEventos + 1);
        Assert.Equal("Bilhete Válido : Saída", porta._term._eventos.Last()._strMensagem);

        // The list held by another thread: a new code gives up after 1 s, a code's timer tries again until it has the list
        new ACodigoRepetido("repetido " + strCodigo, 0.5m);
        // Signals that the other thread holds the list's lock.
        ManualResetEvent ocupada = new ManualResetEvent(false);
        // Holds the lock for 2.5 s, longer than a new code waits.
        Thread outra = new Thread(() => { lock (AValidatorObjects._arCodigosRepetidos) { ocupada.Set(); Thread.Sleep(2500); } });
        outra.Start();
        ocupada.WaitOne();
        // Created while the lock is held, so it gives up and never enters the list.
        new ACodigoRepetido("novo " + strCodigo, 1);
        outra.Join();
        Assert.DoesNotContain("novo " + strCodigo, AValidatorObjects._arCodigosRepetidos.Cast<string>());
        // The 0.5 s entry is removed once its timer gets the lock after the other thread lets go.
        Esperar(() => !AValidatorObjects._arCodigosRepetidos.Contains("repetido " + strCodigo));
    }
}
