using System;
using System.Windows.Forms;
using SmartTicketLibrary;

namespace SmartValidatorServer
{
    public partial class frmConsultarEventos : Form
    {
        private ATerminal _term;

        public frmConsultarEventos(ATerminal obATerminal)
        {
            InitializeComponent();
            _term = obATerminal;
        }

        private void frmConsultarEventos_Load(object sender, EventArgs e)
        {
            this.Text = "Eventos: " + _term._strNome;
            foreach (ATerminalEvent evento in _term._eventos.ToArray())
            {
                ListViewItem item = new ListViewItem(evento._dtDataHora.ToString("dd/MM/yyyy HH:mm:ss"));
                item.SubItems.Add(evento._strCodigo);
                item.SubItems.Add(evento._strMensagem);
                item.SubItems.Add(evento._bValido ? "Sim" : "Não");
                lvEventos.Items.Add(item);
            }
        }

        private void btnFechar_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
