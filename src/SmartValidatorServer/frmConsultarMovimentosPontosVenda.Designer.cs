using System.ComponentModel;
using System.Windows.Forms;

namespace SmartValidatorServer
{
	public partial class frmConsultarMovimentosPontosVenda : Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblFiltros;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.DataGridView gridPontosVendaMovimentos;
		private System.Windows.Forms.Button btnFechar;
		private System.Windows.Forms.TextBox lblValorTotalCaixa;
		private System.Windows.Forms.ComboBox cmbPontosVenda;
		private System.Windows.Forms.ComboBox cmbCaixasID;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnFiltrar;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.DataGridView gridQuantidades;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox cmbUtilizadores;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox lblTotalBilhetes;
	}
}
