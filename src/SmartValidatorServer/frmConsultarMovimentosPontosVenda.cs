/*
 * A WinForms dialog for browsing point-of-sale movements. On Load it fills three drop-down filters
 * from ADataBaseTicket.LoadMovimentosFiltros. Pressing Filtrar passes the current selections to
 * ADataBaseTicket.LoadMovimentos and shows the rows read-only. In the same pass it derives a
 * per-value quantity table, a net cash total and a ticket count.
 */
using System;
using System.IO.Ports;
using System.Net.Sockets;


using System.Data;
using System.Reflection.Emit;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing.Printing;
using Microsoft.Win32;
using System.Security.Cryptography;

using SmartTicketLibrary;

namespace SmartValidatorServer
{
	public partial class frmConsultarMovimentosPontosVenda : Form
	{
		public frmConsultarMovimentosPontosVenda()
		{
			InitializeComponent();
		}
		void frmConsultarMovimentosPontosVenda_Load(object sender, EventArgs e)
		{
			DataTable dtPVs = new DataTable();
			DataTable dtCaixas = new DataTable();
			DataTable dtUtilizadores = new DataTable();

			// The combos below bind by column name, so these tables must come back with Descricao,
			// IDCaixa and Nome columns.
			ADataBaseTicket.LoadMovimentosFiltros(dtPVs, dtCaixas, dtUtilizadores);

			cmbPontosVenda.DataSource = dtPVs;
			cmbPontosVenda.DisplayMember = "Descricao";
			cmbPontosVenda.ValueMember = "Descricao";

			cmbCaixasID.DataSource = dtCaixas;							  
			cmbCaixasID.DisplayMember = "IDCaixa";
			cmbCaixasID.ValueMember = "IDCaixa";

			cmbUtilizadores.DataSource = dtUtilizadores;
			cmbUtilizadores.DisplayMember = "Nome";
			cmbUtilizadores.ValueMember = "Nome";
		}
		void btnFiltrar_Click(object sender, EventArgs e)
		{
			DataTable data = new DataTable();
			// An empty or DBNull cash-box selection is sent as -1 instead of a number.
			ADataBaseTicket.LoadMovimentos(data, cmbPontosVenda.Text, (cmbCaixasID.SelectedValue == null || cmbCaixasID.SelectedValue == DBNull.Value) ? -1 : Convert.ToInt32(cmbCaixasID.SelectedValue), cmbUtilizadores.Text);

			DataView view = new DataView(data);
			view.AllowEdit = false;
			view.AllowDelete = false;
			view.AllowNew = false;

			gridPontosVendaMovimentos.DataSource = view;

			// These layout lines index grid columns by name, so they rely on the query result
			// containing each of these columns.
			gridPontosVendaMovimentos.Columns["Data"].DefaultCellStyle.Format = "d";
			gridPontosVendaMovimentos.Columns["Hora"].DefaultCellStyle.Format = "HH:mm";
			gridPontosVendaMovimentos.Columns["Hora"].Width = 40;
			gridPontosVendaMovimentos.Columns["Sinal"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
			gridPontosVendaMovimentos.Columns["Sinal"].Width = 40;
			gridPontosVendaMovimentos.Columns["IDCaixa"].Width = 60;
			gridPontosVendaMovimentos.Columns["Moeda"].Width = 60;
			gridPontosVendaMovimentos.Columns["Quantidade"].Width = 70;
			gridPontosVendaMovimentos.Columns["Quantidade"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
			gridPontosVendaMovimentos.Columns["Valor"].Width = 60;

			gridPontosVendaMovimentos.Columns["Sangria"].Visible = false;
			gridPontosVendaMovimentos.Columns["IDPontoVendaMovimento"].Visible = false;

			DataTable quantidades = new DataTable();
			quantidades.Columns.Add("Valor", typeof(decimal));
			quantidades.Columns.Add("Qtd", typeof(int));
			DataColumn total = new DataColumn("Total", typeof(decimal));
			// Total is computed by the DataTable itself, e.g. Valor 2.50 and Qtd 4 give 10.00.
			total.Expression = "Valor*Qtd";
			quantidades.Columns.Add(total);

			Int32 totalBilhetes = 0;
			Dictionary<decimal, int> totais = new Dictionary<decimal, int>();
			decimal valorTotalCaixa = 0;
			foreach (DataRow row in data.Rows)
			{
				int qtd			 = (row["Quantidade"] == DBNull.Value) ? 0 : Convert.ToInt32(row["Quantidade"]);
				decimal valor	 = (row["Valor"] == DBNull.Value) ? 0 : Convert.ToDecimal(row["Valor"]);
				string sinal	 = (row["Sinal"] == DBNull.Value) ? "" : row["Sinal"].ToString();
				bool bMoeda		 = (row["Moeda"] == DBNull.Value) ? false : Convert.ToBoolean(row["Moeda"]);

				// Only "C" and "D" rows with a positive value count toward the totals. For
				// example, C 3×5.00 followed by D 1×5.00 gives totais[5.00] = 2 and a cash total
				// of 10.00. Rows with any other sign, or a value of zero or less, leave both
				// totals unchanged.
				if (sinal == "C" && valor>0)
				{
					valorTotalCaixa += qtd * valor;

					if (totais.ContainsKey(valor))
					{
						totais[valor] += qtd;
					}
					else
					{
						totais.Add(valor, qtd);
					}
				}
				if (sinal == "D" && valor > 0)
				{
					valorTotalCaixa -= qtd * valor;

					if (totais.ContainsKey(valor))
					{
						totais[valor] -= qtd;
					}
					else
					{
						// A value first seen on a debit starts at a negative count.
						totais.Add(valor, -qtd);
					}
				}

				// Tickets are counted from the Movimento text whatever the sign, so a row can add
				// tickets without touching the cash total.
				if (row["Movimento"].ToString().Contains("Bilhetes a emitir"))
				{
					totalBilhetes += qtd;
				}
			}
			foreach (decimal key in totais.Keys)
			{
				DataRow row = quantidades.NewRow();
				row["Valor"] = key;
				row["Qtd"] = totais[key];
				quantidades.Rows.Add(row);
			}

			// Sorting by Valor lists denominations in ascending order, whatever order the
			// dictionary returned them in.
			DataView viewQtds = new DataView(quantidades, "", "Valor", DataViewRowState.CurrentRows);
			viewQtds.AllowEdit = false;
			viewQtds.AllowDelete = false;
			viewQtds.AllowNew = false;
			gridQuantidades.DataSource = viewQtds;

			gridQuantidades.Columns["Qtd"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
			gridQuantidades.Columns["Total"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
				
			// Always shown with two decimals, e.g. 10 becomes "10.00".
			lblValorTotalCaixa.Text = valorTotalCaixa.ToString("0.00");
			lblTotalBilhetes.Text = totalBilhetes.ToString();
		}
		void btnFechar_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Disposes the designer's component container, when one exists, before the base form
		/// cleans up.
		/// </summary>
		protected override void Dispose(bool disposing)
			{
				if (disposing && (components != null))
					{
						components.Dispose();
					}
				base.Dispose(disposing);
			}

		/// <summary>
		/// Creates and positions every control and hooks up the Load and button Click handlers that
		/// drive the form.
		/// </summary>
		private void InitializeComponent()
			{
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			this.lblFiltros = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.gridPontosVendaMovimentos = new System.Windows.Forms.DataGridView();
			this.btnFechar = new System.Windows.Forms.Button();
			this.lblValorTotalCaixa = new System.Windows.Forms.TextBox();
			this.cmbPontosVenda = new System.Windows.Forms.ComboBox();
			this.cmbCaixasID = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.btnFiltrar = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.gridQuantidades = new System.Windows.Forms.DataGridView();
			this.label4 = new System.Windows.Forms.Label();
			this.cmbUtilizadores = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.lblTotalBilhetes = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.gridPontosVendaMovimentos)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridQuantidades)).BeginInit();
			this.SuspendLayout();
			// 
			// lblFiltros
			// 
			this.lblFiltros.BackColor = System.Drawing.Color.Lavender;
			this.lblFiltros.Location = new System.Drawing.Point(9, 9);
			this.lblFiltros.Margin = new System.Windows.Forms.Padding(0);
			this.lblFiltros.Name = "lblFiltros";
			this.lblFiltros.Size = new System.Drawing.Size(144, 21);
			this.lblFiltros.TabIndex = 1;
			this.lblFiltros.Text = "Ponto de Venda";
			this.lblFiltros.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Lavender;
			this.label1.Location = new System.Drawing.Point(162, 9);
			this.label1.Margin = new System.Windows.Forms.Padding(0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(837, 21);
			this.label1.TabIndex = 3;
			this.label1.Text = "Movimentos";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// gridPontosVendaMovimentos
			// 
			this.gridPontosVendaMovimentos.AllowUserToAddRows = false;
			this.gridPontosVendaMovimentos.AllowUserToDeleteRows = false;
			this.gridPontosVendaMovimentos.AllowUserToResizeRows = false;
			this.gridPontosVendaMovimentos.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.gridPontosVendaMovimentos.BackgroundColor = System.Drawing.Color.White;
			this.gridPontosVendaMovimentos.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.gridPontosVendaMovimentos.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.gridPontosVendaMovimentos.Location = new System.Drawing.Point(162, 35);
			this.gridPontosVendaMovimentos.MultiSelect = false;
			this.gridPontosVendaMovimentos.Name = "gridPontosVendaMovimentos";
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.Color.Lavender;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.LightBlue;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.gridPontosVendaMovimentos.RowHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.gridPontosVendaMovimentos.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.gridPontosVendaMovimentos.ShowEditingIcon = false;
			this.gridPontosVendaMovimentos.Size = new System.Drawing.Size(837, 585);
			this.gridPontosVendaMovimentos.TabIndex = 4;
			// 
			// btnFechar
			// 
			this.btnFechar.Location = new System.Drawing.Point(924, 626);
			this.btnFechar.Name = "btnFechar";
			this.btnFechar.Size = new System.Drawing.Size(75, 23);
			this.btnFechar.TabIndex = 6;
			this.btnFechar.Text = "Fechar";
			this.btnFechar.UseVisualStyleBackColor = true;
			this.btnFechar.Click += new System.EventHandler(this.btnFechar_Click);
			// 
			// lblValorTotalCaixa
			// 
			this.lblValorTotalCaixa.BackColor = System.Drawing.Color.Black;
			this.lblValorTotalCaixa.Font = new System.Drawing.Font("Microsoft Sans Serif", 21.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblValorTotalCaixa.ForeColor = System.Drawing.Color.Lime;
			this.lblValorTotalCaixa.Location = new System.Drawing.Point(9, 507);
			this.lblValorTotalCaixa.Multiline = true;
			this.lblValorTotalCaixa.Name = "lblValorTotalCaixa";
			this.lblValorTotalCaixa.ReadOnly = true;
			this.lblValorTotalCaixa.Size = new System.Drawing.Size(144, 43);
			this.lblValorTotalCaixa.TabIndex = 32;
			this.lblValorTotalCaixa.Text = "0";
			this.lblValorTotalCaixa.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// cmbPontosVenda
			// 
			this.cmbPontosVenda.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbPontosVenda.FormattingEnabled = true;
			this.cmbPontosVenda.Location = new System.Drawing.Point(9, 35);
			this.cmbPontosVenda.Name = "cmbPontosVenda";
			this.cmbPontosVenda.Size = new System.Drawing.Size(144, 21);
			this.cmbPontosVenda.TabIndex = 34;
			// 
			// cmbCaixasID
			// 
			this.cmbCaixasID.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbCaixasID.FormattingEnabled = true;
			this.cmbCaixasID.Location = new System.Drawing.Point(9, 85);
			this.cmbCaixasID.Name = "cmbCaixasID";
			this.cmbCaixasID.Size = new System.Drawing.Size(144, 21);
			this.cmbCaixasID.TabIndex = 36;
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.Lavender;
			this.label2.Location = new System.Drawing.Point(9, 59);
			this.label2.Margin = new System.Windows.Forms.Padding(0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(144, 21);
			this.label2.TabIndex = 35;
			this.label2.Text = "Caixa ID";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btnFiltrar
			// 
			this.btnFiltrar.Location = new System.Drawing.Point(9, 160);
			this.btnFiltrar.Name = "btnFiltrar";
			this.btnFiltrar.Size = new System.Drawing.Size(144, 23);
			this.btnFiltrar.TabIndex = 37;
			this.btnFiltrar.Text = "Filtrar";
			this.btnFiltrar.UseVisualStyleBackColor = true;
			this.btnFiltrar.Click += new System.EventHandler(this.btnFiltrar_Click);
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.Color.Lavender;
			this.label3.Location = new System.Drawing.Point(9, 483);
			this.label3.Margin = new System.Windows.Forms.Padding(0);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(144, 21);
			this.label3.TabIndex = 38;
			this.label3.Text = "Valor Total";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label5
			// 
			this.label5.BackColor = System.Drawing.Color.Lavender;
			this.label5.Location = new System.Drawing.Point(9, 186);
			this.label5.Margin = new System.Windows.Forms.Padding(0);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(144, 21);
			this.label5.TabIndex = 42;
			this.label5.Text = "Quantidades";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// gridQuantidades
			// 
			this.gridQuantidades.AllowUserToAddRows = false;
			this.gridQuantidades.AllowUserToDeleteRows = false;
			this.gridQuantidades.AllowUserToResizeRows = false;
			this.gridQuantidades.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.gridQuantidades.BackgroundColor = System.Drawing.Color.White;
			this.gridQuantidades.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.gridQuantidades.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.gridQuantidades.Location = new System.Drawing.Point(9, 210);
			this.gridQuantidades.MultiSelect = false;
			this.gridQuantidades.Name = "gridQuantidades";
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = System.Drawing.Color.Lavender;
			dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.LightBlue;
			dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.gridQuantidades.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
			this.gridQuantidades.RowHeadersVisible = false;
			this.gridQuantidades.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.gridQuantidades.ShowEditingIcon = false;
			this.gridQuantidades.Size = new System.Drawing.Size(144, 270);
			this.gridQuantidades.TabIndex = 43;
			// 
			// label4
			// 
			this.label4.BackColor = System.Drawing.Color.Lavender;
			this.label4.Location = new System.Drawing.Point(9, 109);
			this.label4.Margin = new System.Windows.Forms.Padding(0);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(144, 21);
			this.label4.TabIndex = 44;
			this.label4.Text = "Utilizador";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// cmbUtilizadores
			// 
			this.cmbUtilizadores.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbUtilizadores.FormattingEnabled = true;
			this.cmbUtilizadores.Location = new System.Drawing.Point(9, 133);
			this.cmbUtilizadores.Name = "cmbUtilizadores";
			this.cmbUtilizadores.Size = new System.Drawing.Size(144, 21);
			this.cmbUtilizadores.TabIndex = 45;
			// 
			// label6
			// 
			this.label6.BackColor = System.Drawing.Color.Lavender;
			this.label6.Location = new System.Drawing.Point(9, 553);
			this.label6.Margin = new System.Windows.Forms.Padding(0);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(144, 21);
			this.label6.TabIndex = 47;
			this.label6.Text = "Nº Bilhetes";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblTotalBilhetes
			// 
			this.lblTotalBilhetes.BackColor = System.Drawing.Color.Black;
			this.lblTotalBilhetes.Font = new System.Drawing.Font("Microsoft Sans Serif", 21.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblTotalBilhetes.ForeColor = System.Drawing.Color.Lime;
			this.lblTotalBilhetes.Location = new System.Drawing.Point(9, 577);
			this.lblTotalBilhetes.Multiline = true;
			this.lblTotalBilhetes.Name = "lblTotalBilhetes";
			this.lblTotalBilhetes.ReadOnly = true;
			this.lblTotalBilhetes.Size = new System.Drawing.Size(144, 43);
			this.lblTotalBilhetes.TabIndex = 46;
			this.lblTotalBilhetes.Text = "0";
			this.lblTotalBilhetes.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// frmConsultarMovimentosPontosVenda
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1008, 654);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.lblTotalBilhetes);
			this.Controls.Add(this.cmbUtilizadores);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.gridQuantidades);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.btnFiltrar);
			this.Controls.Add(this.cmbCaixasID);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cmbPontosVenda);
			this.Controls.Add(this.lblValorTotalCaixa);
			this.Controls.Add(this.btnFechar);
			this.Controls.Add(this.gridPontosVendaMovimentos);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lblFiltros);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmConsultarMovimentosPontosVenda";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Movimentos de pontos de venda";
			this.Load += new System.EventHandler(this.frmConsultarMovimentosPontosVenda_Load);
			((System.ComponentModel.ISupportInitialize)(this.gridPontosVendaMovimentos)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridQuantidades)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

			}
	}
}
