using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using NuxIOAPI;
using SmartTicketLibrary;
using TurnStileAPI;

namespace SmartValidatorServer
{
    public partial class frmMain : Form
    {
        public int _nPortaNuxIO = 5000;
        public int _nPortaT1000 = 5001;
        public int _nIntervaloEstado = 10;
        private System.Threading.Timer _temporizador;
        private readonly object _objEstado = new object();

        public frmMain()
        {
            InitializeComponent();
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            AValidatorObjects.lboxEventos = lboxEventos;
            LerDefinicoes();

            try
            {
                using (SqlConnection cnn = AValidatorObjects.SetConnection())
                {
                    if (cnn == null || cnn.State != System.Data.ConnectionState.Open)
                    {
                        AValidatorObjects.WriteErrorLog("Sem ligação à base de dados");
                        return;
                    }
                    AValidatorObjects.LoadTables();
                    ADataBaseTicket.LoadEstatistica(cnn);
                    foreach (ATerminal obATerminal in ADataBaseTicket.LoadTerminais(cnn))
                    {
                        uctrlTerminal terminal = new uctrlTerminal();
                        terminal._term = obATerminal;
                        pTerminais.Controls.Add(terminal);
                    }
                }
            }
            catch (Exception ex)
            {
                AValidatorObjects.WriteErrorLog("Arranque: " + ex.Message);
                return;
            }

            AValidatorObjects._NuxIO = new NuxIO();
            AValidatorObjects._NuxIO.PortNo = _nPortaNuxIO;
            AValidatorObjects._NuxIO.ValueEnteredEvent += (s, args) => Processar(TerminalPorEndereco(args.IPAddress, TiposTerminais.NuxIO, TiposTerminais.NuxVirtual), args.Value, args.Type);
            if (AValidatorObjects._NuxIO.Open() == 0)
                AValidatorObjects.WriteErrorLog("NuxIO: " + AValidatorObjects._NuxIO.LastError);

            AValidatorObjects._T1000 = new T1000();
            AValidatorObjects._T1000.PortNo = _nPortaT1000;
            AValidatorObjects._T1000.ValueEnteredEvent += T1000_ValueEnteredEvent;
            if (AValidatorObjects._T1000.Open() == 0)
                AValidatorObjects.WriteErrorLog("T1000: " + AValidatorObjects._T1000.LastError);

            List<ATermSIOII> lSIOII = new List<ATermSIOII>();
            foreach (uctrlTerminal terminal in pTerminais.Controls)
            {
                if (terminal._term._enModelo == TiposTerminais.T1000)
                    terminal._term._T1000Properties = AValidatorObjects._T1000.GetProperties(terminal._term._strEndereco);
                if (terminal._term._enModelo == TiposTerminais.SIOII)
                    lSIOII.Add(new ATermSIOII(terminal._term._strNome, terminal._term._strEndereco, "TCP60000", terminal._term._strNumeroSerie));
            }
            ATermSIOII.ReceivedValueEnteredEvent += SIOII_ReceivedValueEnteredEvent;
            ATermSIOII.OnStartListener(lSIOII);

            AtualizarEstatistica();
            _temporizador = new System.Threading.Timer(temporizador_Tick, _objEstado, 0, _nIntervaloEstado * 1000);
        }

        /// <summary>
        /// Lê as definições do validador de LocalMachine\SOFTWARE\SmartTicket\Validator (nome do campo sem o prefixo)
        /// </summary>
        private void LerDefinicoes()
        {
            using (RegistryKey localKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\SmartTicket\\Validator\\"))
            {
                if (localKey == null)
                    return;
                foreach (string strCampo in new string[] { "_nIgnorarCodigoRepetido", "_bEntradasIlimitadasAutorizados", "_bBilhetesBlueTicket", "_bDesligarAcessosLivres", "_bNaoRegistarPassagens", "_nBarcodeBilhetes", "_nBarcodeImportados", "_nBarcodeAcessos", "_strUtilizador", "_strPassword" })
                {
                    FieldInfo campo = typeof(AValidatorObjects).GetField(strCampo);
                    object obValor = localKey.GetValue(strCampo.Substring(strCampo.StartsWith("_str") ? 4 : 2), campo.GetValue(null));
                    campo.SetValue(null, Convert.ChangeType(obValor, campo.FieldType, CultureInfo.InvariantCulture));
                }
                _nPortaNuxIO = Convert.ToInt32(localKey.GetValue("PortaNuxIO", _nPortaNuxIO));
                _nPortaT1000 = Convert.ToInt32(localKey.GetValue("PortaT1000", _nPortaT1000));
                _nIntervaloEstado = Convert.ToInt32(localKey.GetValue("IntervaloEstado", _nIntervaloEstado));
            }
        }

        private uctrlTerminal TerminalPorEndereco(string strEndereco, params TiposTerminais[] modelos)
        {
            foreach (uctrlTerminal terminal in pTerminais.Controls)
                if (terminal._term._strEndereco == strEndereco && Array.IndexOf(modelos, terminal._term._enModelo) >= 0)
                    return terminal;
            return null;
        }

        /// <summary>
        /// Entrega o código ao painel do terminal; um código repetido dentro de IgnorarCodigoRepetido segundos é ignorado
        /// </summary>
        private void Processar(uctrlTerminal terminal, string strValor, int nTipo)
        {
            if (terminal == null)
                return;
            if (strValor != "")
            {
                lock (AValidatorObjects._arCodigosRepetidos)
                {
                    if (AValidatorObjects._arCodigosRepetidos.Contains(strValor))
                        return;
                    new ACodigoRepetido(strValor, AValidatorObjects._nIgnorarCodigoRepetido);
                }
            }
            Task.Run(() => terminal.DoTaskByTerminal(new ANuxEvent(strValor, terminal._term._strEndereco, nTipo, false)));
        }

        private void T1000_ValueEnteredEvent(object sender, NuxIO.ValueEnteredEventArgs e)
        {
            // 14 a 16 respondem às propriedades enviadas: só o frmProperties as mostra
            if (e.Type < 14)
                Processar(TerminalPorEndereco(e.IPAddress, TiposTerminais.T1000), e.Value.Trim(), e.Type);
            foreach (Form form in Application.OpenForms)
                if (form is IPChange.frmProperties)
                    form.BeginInvoke(new MethodInvoker(() => ((IPChange.frmProperties)form).ProcessEvent(e)));
        }

        private void SIOII_ReceivedValueEnteredEvent(object sender, ATermSIOII.ReceivedValueEventArgs e)
        {
            foreach (uctrlTerminal terminal in pTerminais.Controls)
                if (terminal._term._enModelo == TiposTerminais.SIOII && terminal._term._strNumeroSerie == e.obRecord.ControllerSN.ToString())
                    Processar(terminal, e.obRecord.CardID.ToString(), e.obRecord.DoorNo);
        }

        private void temporizador_Tick(object state)
        {
            if (!Monitor.TryEnter(state))
                return;
            try
            {
                AValidatorObjects.LoadTables();
                ArrayList arTerminais = new ArrayList();
                foreach (uctrlTerminal terminal in pTerminais.Controls)
                {
                    arTerminais.Add(terminal._term);
                    if (terminal._term._enModelo == TiposTerminais.NuxIO || terminal._term._enModelo == TiposTerminais.NuxVirtual)
                        AValidatorObjects._NuxIO.Activate(terminal._term._strEndereco);
                }
                ADataBaseTicket.ProcessarZonasAcessoHorarios(arTerminais);
                Thread.Sleep(500);
                foreach (uctrlTerminal terminal in pTerminais.Controls)
                {
                    switch (terminal._term._enModelo)
                    {
                        case TiposTerminais.NuxIO:
                        case TiposTerminais.NuxVirtual:
                            object obResposta = AValidatorObjects._NuxIO._hEstados[terminal._term._strEndereco];
                            terminal.SetEstado(obResposta != null && DateTime.Now.Subtract((DateTime)obResposta).TotalSeconds < _nIntervaloEstado, DateTime.Now);
                            break;
                        case TiposTerminais.T1000:
                            T1000Properties properties = AValidatorObjects._T1000.GetProperties(terminal._term._strEndereco);
                            if (properties != null)
                                terminal._term._T1000Properties = properties;
                            terminal.SetEstado(properties != null, DateTime.Now);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                AValidatorObjects.WriteErrorLog("Estado: " + ex.Message);
            }
            finally
            {
                Monitor.Exit(state);
            }
        }

        public void SetEvento(string strEvento)
        {
            lboxEventos.Items.Add(strEvento);
            lboxEventos.SelectedIndex = lboxEventos.Items.Count - 1;
        }

        public void AtualizarEstatistica()
        {
            lblEstatistica.Text = "Bilhetes emitidos: " + ADataBaseTicket._nBilhetesEmitidos
                + "   Bilhetes E/S: " + ADataBaseTicket._nBilhetesValidosEntrada + "/" + ADataBaseTicket._nBilhetesValidosSaida
                + "   Cartões E/S: " + ADataBaseTicket._nCartoesValidosEntrada + "/" + ADataBaseTicket._nCartoesValidosSaida
                + "   Livres E/S: " + ADataBaseTicket._nEntradasLivres + "/" + ADataBaseTicket._nSaidasLivres
                + "   Inválidos B/C: " + ADataBaseTicket._nBilhetesInvalidos + "/" + ADataBaseTicket._nCartoesInvalidos;
        }

        private void mnuTarifas_Click(object sender, EventArgs e)
        {
            fchSelecionarTarifas fchSelecionarTarifas = new fchSelecionarTarifas();
            if (fchSelecionarTarifas.ShowDialog(this) != DialogResult.OK)
                return;
            if (fchSelecionarTarifas._bTodasTarifas)
                ADataBaseTicket._arTarifas.Clear();
            try
            {
                using (SqlConnection cnn = new SqlConnection(AValidatorObjects.strConnectionString))
                {
                    cnn.Open();
                    ADataBaseTicket.LoadTitulos(cnn);
                    ADataBaseTicket.LoadEstatistica(cnn);
                }
            }
            catch (Exception ex)
            {
                AValidatorObjects.WriteErrorLog("Tarifas: " + ex.Message);
            }
            AtualizarEstatistica();
        }

        private void mnuMovimentos_Click(object sender, EventArgs e)
        {
            new frmConsultarMovimentosPontosVenda().ShowDialog(this);
        }

        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Um estado a meio ainda pode precisar desta janela: espera por ele e não deixa começar outro
            while (!Monitor.TryEnter(_objEstado, 10))
                Application.DoEvents();
            if (_temporizador != null)
                _temporizador.Dispose();
            ATermSIOII.ReceivedValueEnteredEvent -= SIOII_ReceivedValueEnteredEvent;
            ATermSIOII.OnStopListener();
            if (AValidatorObjects._NuxIO != null)
                AValidatorObjects._NuxIO.Close();
            if (AValidatorObjects._T1000 != null)
                AValidatorObjects._T1000.Close();
        }
    }
}
