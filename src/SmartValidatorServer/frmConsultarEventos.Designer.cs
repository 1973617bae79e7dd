namespace SmartValidatorServer
{
    partial class frmConsultarEventos
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lvEventos = new System.Windows.Forms.ListView();
            this.colData = new System.Windows.Forms.ColumnHeader();
            this.colCodigo = new System.Windows.Forms.ColumnHeader();
            this.colMensagem = new System.Windows.Forms.ColumnHeader();
            this.colValido = new System.Windows.Forms.ColumnHeader();
            this.btnFechar = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lvEventos
            // 
            this.lvEventos.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colData,
            this.colCodigo,
            this.colMensagem,
            this.colValido});
            this.lvEventos.FullRowSelect = true;
            this.lvEventos.Location = new System.Drawing.Point(9, 9);
            this.lvEventos.Name = "lvEventos";
            this.lvEventos.Size = new System.Drawing.Size(600, 300);
            this.lvEventos.TabIndex = 0;
            this.lvEventos.View = System.Windows.Forms.View.Details;
            // 
            // colData
            // 
            this.colData.Text = "Data";
            this.colData.Width = 130;
            // 
            // colCodigo
            // 
            this.colCodigo.Text = "Código";
            this.colCodigo.Width = 170;
            // 
            // colMensagem
            // 
            this.colMensagem.Text = "Mensagem";
            this.colMensagem.Width = 230;
            // 
            // colValido
            // 
            this.colValido.Text = "Válido";
            this.colValido.Width = 50;
            // 
            // btnFechar
            // 
            this.btnFechar.Location = new System.Drawing.Point(534, 315);
            this.btnFechar.Name = "btnFechar";
            this.btnFechar.Size = new System.Drawing.Size(75, 23);
            this.btnFechar.TabIndex = 1;
            this.btnFechar.Text = "Fechar";
            this.btnFechar.UseVisualStyleBackColor = true;
            this.btnFechar.Click += new System.EventHandler(this.btnFechar_Click);
            // 
            // frmConsultarEventos
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnFechar;
            this.ClientSize = new System.Drawing.Size(618, 346);
            this.Controls.Add(this.lvEventos);
            this.Controls.Add(this.btnFechar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmConsultarEventos";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.frmConsultarEventos_Load);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ListView lvEventos;
        private System.Windows.Forms.ColumnHeader colData;
        private System.Windows.Forms.ColumnHeader colCodigo;
        private System.Windows.Forms.ColumnHeader colMensagem;
        private System.Windows.Forms.ColumnHeader colValido;
        private System.Windows.Forms.Button btnFechar;
    }
}
