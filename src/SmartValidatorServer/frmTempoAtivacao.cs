/*
 * Modal dialog for an opening time in seconds and a number of entries. Only OK copies the two
 * spin-box values, each at least 1, into the public fields; otherwise the fields keep their
 * earlier values, 5 and 1 by default.
 */
using System;
using System.Windows.Forms;

namespace SmartValidatorServer
{
    public partial class frmTempoAtivacao : Form
    {
        public int _nTempoAtivacao = 5;
        public int _nNumeroEntradas = 1;

        public frmTempoAtivacao()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            _nTempoAtivacao = Convert.ToInt32(nudTempoAtivacao.Value);
            _nNumeroEntradas = Convert.ToInt32(nudNumeroEntradas.Value);
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancelar_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
