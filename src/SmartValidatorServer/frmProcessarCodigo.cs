/*
 * Modal dialog that reads a code: the caller sets _bReal before showing it, which picks the title
 * on load, then reads _strCodigo, the trimmed text after OK and empty after Cancel.
 */
using System;
using System.Windows.Forms;

namespace SmartValidatorServer
{
    public partial class frmProcessarCodigo : Form
    {
        public string _strCodigo = "";
        public bool _bReal = false;

        public frmProcessarCodigo()
        {
            InitializeComponent();
        }

        private void frmProcessarCodigo_Load(object sender, EventArgs e)
        {
            this.Text = _bReal ? "Abertura com código" : "Simular uma marcação";
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Trimmed so that spaces typed or pasted around the code are not kept as part of it.
            _strCodigo = txtCodigo.Text.Trim();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancelar_Click(object sender, EventArgs e)
        {
            _strCodigo = "";
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
