/*
 * Shows one access-control terminal as a panel: connection colour in the top strip, the last
 * validation result (code, message and image), and entry and exit counters. SetEstado and
 * SetEvento may be called from other threads, so they move their UI changes onto the UI thread
 * with Invoke. SetEvento also records the event on the terminal and restarts a 3-second timer
 * whose tick clears the result. The menu handlers run simulated or real validations on a
 * background task through DoTaskByTerminal, which then updates this panel and the parent frmMain.
 * _term must be assigned before the control loads, because every handler reads it.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using TurnStileAPI;
using SmartTicketLibrary;
using System.Threading;

namespace SmartValidatorServer {
    public partial class uctrlTerminal : UserControl {
        public uctrlTerminal() {
            InitializeComponent();
        }

        /// <summary>
        /// Copies the terminal's address, model name, name and access zone into the strips. Runs on
        /// Load, so _term has to be set by then.
        /// </summary>
        private void uctrlTerminal_Load(object sender, EventArgs e) {
            tsIP.Text = _term._strEndereco;
            tsModelo.Text = Enum.GetName(typeof(TiposTerminais), _term._enModelo);
            tsDescricao.Text = _term._strNome;
            tsIP.ToolTipText = _term._strZonaAcesso;
        }

        /// <summary>
        /// The state and its time are stored on the terminal before the Invoke, so the fields
        /// change even when this is called from a worker thread. The colour change waits on the UI
        /// thread through toolStrip1.Invoke.
        /// </summary>
        public void SetEstado(bool bResult, DateTime dtDataEstado) {
            _term._bEstado = bResult;
            _term._dtDataEstado = dtDataEstado;
            toolStrip1.Invoke(new MethodInvoker(delegate {
                // Estado do terminal
                if (bResult) {
                    // Online starts as green. For a T1000 whose properties are loaded, the left
                    // pass mode overrides it: AlwaysClosed gives red, AlwaysOpen gives light blue,
                    // and any other mode stays green.
                    toolStrip1.BackColor = Color.Green;
                    switch (_term._enModelo) {
                        case TiposTerminais.T1000:
                            if (_term._T1000Properties != null) {
                                switch(_term._T1000Properties.LeftPassMode){
                                    case PassMode.AlwaysClosed:
                                       toolStrip1.BackColor = Color.Red;
                                       break;
                                    case PassMode.AlwaysOpen:
                                       toolStrip1.BackColor = Color.LightBlue;
                                       break;
                                  }
                            }
                            break;
                    }
                }
                else {
                    // Offline turns orange, and each offline report writes an error log line with
                    // the terminal name.
                    toolStrip1.BackColor = Color.Orange;
                    AValidatorObjects.WriteErrorLog(_term._strNome + " : OFF");
                }
            }));
        }

        /// <summary>
        /// Text is the code, a blank line, then the message. A valid result is green and adds one
        /// to the terminal's entry counter, or to its exit counter when bSentidoSaida is true. The
        /// counters are incremented inside the Invoke delegates, so they change on the UI thread.
        /// </summary>
        public void SetEvento(AProcessarTicket obResultado) {
            lblMensagem.Invoke(new MethodInvoker(delegate {
                lblMensagem.Text = obResultado.strCodigo + Environment.NewLine + Environment.NewLine + obResultado.strMensagem;
            }));

            if (obResultado.bValido) {
                lblMensagem.Invoke(new MethodInvoker(delegate {
                    lblMensagem.ForeColor = Color.Green;
                }));

                if (!obResultado.bSentidoSaida) {
                    statusStrip1.Invoke(new MethodInvoker(delegate {
                        tsEntradas.Text = "E:" + (++_term._nEntradas).ToString();
                    }));
                }
                else {
                    statusStrip1.Invoke(new MethodInvoker(delegate {
                        tsSaidas.Text = "S:" + (++_term._nSaidas).ToString();
                    }));
                }
            }
            else {
                lblMensagem.Invoke(new MethodInvoker(delegate {
                    lblMensagem.ForeColor = Color.Red;
                }));
            }

            // A photo stream is decoded when one is present. Otherwise a stock success or failure
            // image is chosen by validity.
            if (obResultado.obFoto != null) {
                picImagem.Invoke(new MethodInvoker(delegate {
                    picImagem.Image = Image.FromStream(obResultado.obFoto);
                }));
            }
            else {
                picImagem.Invoke(new MethodInvoker(delegate {
                    picImagem.Image = (obResultado.bValido ? SmartValidatorServer.Properties.Resources.success : SmartValidatorServer.Properties.Resources.failure);
                }));
            }

            // Every displayed result is appended to the terminal's event list, which the events
            // dialog reads through _term.
            _term._eventos.Add(new ATerminalEvent(obResultado));

            // timer, expirado põe o lblMensagem vazio e remove o picImagem
            if (_temporizador != null) {
                _temporizador.Dispose();
            }
            // Disposing any pending timer first restarts the countdown, so the display clears 3000
            // ms after the latest result, not the first one.
            _temporizador = new System.Threading.Timer(new TimerCallback(temporizador_Tick), null, 3000, 3000);
        }

        /// <summary>
        /// Runs on a thread-pool thread. It disposes and clears the timer so the clear happens
        /// once, then posts SetClear to the UI thread with BeginInvoke without waiting for it.
        /// </summary>
        private void temporizador_Tick(object state) {
            if (_temporizador != null) {
                _temporizador.Dispose();
            }
            _temporizador = null;
            BeginInvoke(new EventHandler(this.SetClear));
        }


        /// <summary>
        /// Resets the panel. The white text colour matches the white background until the next
        /// result sets green or red.
        /// </summary>
        private void SetClear(object s, EventArgs e) {
            lblMensagem.ForeColor = Color.White;
            lblMensagem.Text = "";
            picImagem.Image = null;
        }

        /// <summary>
        /// Simulated reading. It is refused while the terminal is offline, except for SIOII, which
        /// is allowed in any state. An empty code from the dialog means nothing is processed.
        /// </summary>
        private void tsPrevista_Click(object sender, EventArgs e) {
            if (!_term._bEstado && _term._enModelo != TiposTerminais.SIOII) {
                MessageBox.Show("Terminal Offline");
                return;
            }

            // Obter o código
            frmProcessarCodigo frmProcessarCodigo = new frmProcessarCodigo();
            frmProcessarCodigo.ShowDialog(this);

            // Se o código for válido executa a validação
            if (frmProcessarCodigo._strCodigo != "") {

                string strData = frmProcessarCodigo._strCodigo;

                //Define o tipo de leitura pelo terminal
                int nType = 0;
                // Reader type: NuxIO and NuxVirtual use 2, T1000 uses 8, and any other model keeps
                // 0. SIOII builds its event from the serial number and door reader instead of the
                // address, and returns early. The true argument marks a test event, which is
                // logged as "Prevista".
                switch (_term._enModelo) {
                    case TiposTerminais.NuxIO:
                    case TiposTerminais.NuxVirtual: nType = 2; break; //Screen ou porta
                    case TiposTerminais.T1000: nType = 8; //T1000
                        break;
                    case TiposTerminais.SIOII:
                        Task.Run(() => DoTaskByTerminal(new ANuxEvent(strData, _term._strNumeroSerie, _term._nLeitorAberturaPorta, true)));
                        return;
                }

                //Não lança a marcação em modo test, usa o mesmo objeto devolvido pelo DoProcessTicket, e no evento valida e informa o operador com o resultado.
                Task.Run(() => DoTaskByTerminal(new ANuxEvent(strData, _term._strEndereco, nType, true)));
            }
        }

        /// <summary>
        /// Runs off the UI thread. It processes the ticket, then updates this panel and the main
        /// form's event list and statistics through Invoke. Any exception, including a parent form
        /// that is not frmMain, is logged and swallowed, which leaves the panel unchanged.
        /// </summary>
        public void DoTaskByTerminal(ANuxEvent evt) {
            try {
                AProcessarTicket obResultado = ADataBaseTicket.DoProcessTicket(_term, evt);

                
                this.Invoke(new MethodInvoker(delegate {
                    //Actualiza o painel
                    SetEvento(obResultado);
                }));

                // Log line: marking time, terminal address, "Prevista" for test events or "Real"
                // otherwise, and the code.
                this.ParentForm.Invoke(new MethodInvoker(() => {
                    //Adiciona ao painel de eventos
                    ((frmMain)this.ParentForm).SetEvento(obResultado.dtMarcacao + "   IP:" + _term._strEndereco + "   Tipo:" + (evt._Test ? "Prevista" : "Real")+ "   Data:" + obResultado.strCodigo);
                    ((frmMain)this.ParentForm).AtualizarEstatistica();
                }));
            }
            catch (Exception ex) {
                AValidatorObjects.WriteErrorLog("DoTaskByTerminal: " +ex.ToString());
            }
        }

        /// <summary>
        /// Opens a modal list of the events held by this terminal.
        /// </summary>
        private void tsEventos_Click(object sender, EventArgs e) {
            frmConsultarEventos frmConsultarEventos = new frmConsultarEventos(_term);
            frmConsultarEventos.ShowDialog();
        }

        /// <summary>
        /// Only NuxIO and NuxVirtual, which need to be online with the shared NuxIO instance
        /// present, and T1000, which needs loaded properties, open a dialog; other models do
        /// nothing. After the T1000 dialog closes, its properties are requested again from the same
        /// address.
        /// </summary>
        private void tsConfiguracao_Click(object sender, EventArgs e) {

            switch (_term._enModelo) {
                case TiposTerminais.NuxVirtual:
                case TiposTerminais.NuxIO:
                    if (_term._bEstado && AValidatorObjects._NuxIO != null) {
                        SmartTicketLibrary.frmSmartIO frmSmartIO = new frmSmartIO();
                        frmSmartIO._strEndereco = _term._strEndereco;
                        frmSmartIO.ShowDialog();
                    }
                    else {
                        MessageBox.Show("NuxIO Offline!",
                            Application.ProductName,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    }
                    break;
                case TiposTerminais.T1000:
                    if (_term._T1000Properties != null) {
                        IPChange.frmProperties frmProperties = new IPChange.frmProperties();
                        frmProperties.TurnstileController = AValidatorObjects._T1000;
                        frmProperties.T1000Properties = _term._T1000Properties;
                        frmProperties.strDestinationAddress = _term._strEndereco;
                        frmProperties.ShowDialog();
                        AValidatorObjects._T1000.GetProperties(_term._strEndereco);
                    }
                    else {
                        MessageBox.Show("T1000 Offline!",
                            Application.ProductName,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    }
                    break;
            }
        }

        /// <summary>
        /// Real opening goes through login, then the code, then activation time and number of
        /// entries, and the same offline rule as simulation applies. Only SIOII receives the time
        /// and entries; the other models get just the user ID.
        /// </summary>
        private void tsReal_Click(object sender, EventArgs e) {
            if (!_term._bEstado && _term._enModelo != TiposTerminais.SIOII) {
                MessageBox.Show("Terminal Offline");
                return;
            }

            // form de login
            frmLogin frmLogin = new frmLogin();
            if (frmLogin.ShowDialog() == DialogResult.OK) {

                // Se o utilizador for válido
                int nIDUtilizador = frmLogin._nIDUtilizador;

                // Obter o código
                frmProcessarCodigo frmProcessarCodigo = new frmProcessarCodigo();
                frmProcessarCodigo._bReal = true;
                frmProcessarCodigo.ShowDialog(this);

                // Se o código for válido executa a validação
                if (frmProcessarCodigo._strCodigo != "") {

                    // Buscar os parametros para o tempo de abertura (screen e door)
                    frmTempoAtivacao frmTempoAtivacao = new frmTempoAtivacao();

                    if (frmTempoAtivacao.ShowDialog() == DialogResult.OK) {

                        int nTempoAtivacao = frmTempoAtivacao._nTempoAtivacao;
                        int nNumeroEntradas = frmTempoAtivacao._nNumeroEntradas;

                        string strData = frmProcessarCodigo._strCodigo;

                        //Define o tipo de leitura na base de dados
                        int nType = 0;
                        switch (_term._enModelo) {
                            case TiposTerminais.NuxIO:
                            case TiposTerminais.NuxVirtual: nType = 2; break;
                            case TiposTerminais.T1000: nType = 8;  //validação por T1000
                                break;
                            case TiposTerminais.SIOII:
                                Task.Run(() =>
                                    DoTaskByTerminal(new ANuxEvent(
                                        strData, _term._strNumeroSerie, _term._nLeitorAberturaPorta, false, nIDUtilizador, nTempoAtivacao, nNumeroEntradas)));
                                return;
                        }

                        Task.Run(() =>
                            DoTaskByTerminal(new ANuxEvent(
                                strData, _term._strEndereco, nType, false, nIDUtilizador)
                            ));
                    }
                }
            }
        }

        /// <summary>
        /// Forced opening after login: builds an SIOII connection from the terminal's name,
        /// address, "TCP60000" and serial, opens the door reader's relay, and then records the
        /// user's marking with an empty code and 1. This runs on the UI thread for every model.
        /// </summary>
        private void tsAbrir_Click(object sender, EventArgs e) {
            if (!_term._bEstado && _term._enModelo != TiposTerminais.SIOII) {
                MessageBox.Show("Terminal Offline");
                return;
            }

            // form de login
            frmLogin frmLogin = new frmLogin();
            if (frmLogin.ShowDialog() == DialogResult.OK) {
                // Se o utilizador for válido
                int nIDUtilizador = frmLogin._nIDUtilizador;

                // sem parametros de abertura
                ATermSIOII obTermSIOII = new ATermSIOII(_term._strNome, _term._strEndereco, "TCP60000", _term._strNumeroSerie);
                obTermSIOII.SetRelay(_term._nLeitorAberturaPorta,ATermSIOII.ControlMode.Open);
                ADataBaseTicket.SetUtilizadorMarcacao(nIDUtilizador, "", 1);
            }
        }

        /// <summary>
        /// Closes the same relay directly, with no login and no marking recorded.
        /// </summary>
        private void tsFechar_Click(object sender, EventArgs e) {
            if (!_term._bEstado && _term._enModelo != TiposTerminais.SIOII) {
                MessageBox.Show("Terminal Offline");
                return;
            }
            ATermSIOII obTermSIOII = new ATermSIOII(_term._strNome, _term._strEndereco, "TCP60000", _term._strNumeroSerie);
            obTermSIOII.SetRelay(_term._nLeitorAberturaPorta,ATermSIOII.ControlMode.Closed);
        }
    }
}
