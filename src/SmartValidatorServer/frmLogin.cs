using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using SmartTicketLibrary;

namespace SmartValidatorServer
{
    public partial class frmLogin : Form
    {
        public int _nIDUtilizador = 0;

        public frmLogin()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            object obIDUtilizador;
            try
            {
                using (SqlConnection myConn = new SqlConnection(AValidatorObjects.strConnectionString))
                {
                    myConn.Open();
                    SqlCommand myCommand = new SqlCommand("SELECT IDUtilizador FROM Utilizadores WHERE Nome=@Nome AND Password=@Password", myConn);
                    myCommand.Parameters.AddWithValue("@Nome", txtNome.Text);
                    myCommand.Parameters.AddWithValue("@Password", txtPassword.Text);
                    obIDUtilizador = myCommand.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                AValidatorObjects.WriteErrorLog("Login: " + ex.Message);
                MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (obIDUtilizador == null || obIDUtilizador == DBNull.Value)
            {
                MessageBox.Show("Utilizador ou password inválidos", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            _nIDUtilizador = Convert.ToInt32(obIDUtilizador);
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
