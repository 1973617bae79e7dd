/*
 * Lets the user pick one or more valid tariffs from a checkbox tree that is filled from the
 * database when the form loads. OK stores the picked rows in arTarifas and shares that same list
 * with ADataBaseTicket._arTarifas. Cancel clears the shared list. The "Sem tarifa" button only
 * sets _bTodasTarifas and closes with OK.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;

namespace SmartTicketLibrary
{
    public partial class fchSelecionarTarifas : Form
    {
        public ArrayList arTarifas = new ArrayList();
        public bool _bTodasTarifas = false;

        public fchSelecionarTarifas()
        {
            InitializeComponent();
        }

        private void fchSelecionarTarifas_Load(object sender, EventArgs e)
        {
            using (SqlConnection cnn = new SqlConnection(AValidatorObjects.strConnectionString))
            {
                cnn.Open();
                //Tarifas
                DataTable dtTarifas = ADataBaseTicket.LoadTarifasValidas(cnn);

                foreach (DataRow dr in dtTarifas.Rows)
                {
                    // The node text shows start and end validity as day/month/year hour:minute,
                    // followed by the description.
                    TreeNode treeNode = new TreeNode(Convert.ToDateTime(dr["ValidadeIni"]).ToString("dd/MM/yyyy HH:mm") + " / " + Convert.ToDateTime(dr["ValidadeFim"]).ToString("dd/MM/yyyy HH:mm") + " - " + dr["Descricao"].ToString());
                    // The Tag keeps the whole DataRow, which OK hands on unchanged.
                    treeNode.Tag = dr;
                    treeTarifas.Nodes.Add(treeNode);
                }
                cnn.Close();
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // With nothing checked, the message is shown and the dialog stays open.
            if (!treeTarifas.Nodes.Cast<TreeNode>().Any(n => n.Checked))
            {
                MessageBox.Show("Tem de seleccionar pelo menos uma tarifa");
                return;
            }
            foreach (TreeNode n in treeTarifas.Nodes)
                if (n.Checked)
                    arTarifas.Add(n.Tag);
            // The shared field now refers to this form's list rather than a copy, so later changes
            // to either one are seen by both.
            ADataBaseTicket._arTarifas = arTarifas;


            Close();
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        private void btnCancelar_Click(object sender, EventArgs e)
        {
            // This clears whatever list ADataBaseTicket holds at the time, which may be one stored
            // by an earlier OK.
            ADataBaseTicket._arTarifas.Clear();
            Close();
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        private void btnTodasTarifas_Click(object sender, EventArgs e)
        {
            // arTarifas is left as it was, so callers must check _bTodasTarifas when the result is
            // OK.
            this._bTodasTarifas = true;
            Close();
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }
    }
}
