namespace SmartValidatorServer
{
    partial class frmMain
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.mnuTarifas = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuMovimentos = new System.Windows.Forms.ToolStripMenuItem();
            this.pTerminais = new System.Windows.Forms.FlowLayoutPanel();
            this.lboxEventos = new System.Windows.Forms.ListBox();
            this.lblEstatistica = new System.Windows.Forms.Label();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuTarifas,
            this.mnuMovimentos});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(820, 24);
            this.menuStrip1.TabIndex = 0;
            // 
            // mnuTarifas
            // 
            this.mnuTarifas.Name = "mnuTarifas";
            this.mnuTarifas.Size = new System.Drawing.Size(55, 20);
            this.mnuTarifas.Text = "Tarifas";
            this.mnuTarifas.Click += new System.EventHandler(this.mnuTarifas_Click);
            // 
            // mnuMovimentos
            // 
            this.mnuMovimentos.Name = "mnuMovimentos";
            this.mnuMovimentos.Size = new System.Drawing.Size(85, 20);
            this.mnuMovimentos.Text = "Movimentos";
            this.mnuMovimentos.Click += new System.EventHandler(this.mnuMovimentos_Click);
            // 
            // pTerminais
            // 
            this.pTerminais.AutoScroll = true;
            this.pTerminais.BackColor = System.Drawing.Color.Lavender;
            this.pTerminais.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pTerminais.Location = new System.Drawing.Point(0, 24);
            this.pTerminais.Name = "pTerminais";
            this.pTerminais.Size = new System.Drawing.Size(820, 313);
            this.pTerminais.TabIndex = 1;
            // 
            // lboxEventos
            // 
            this.lboxEventos.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lboxEventos.Location = new System.Drawing.Point(0, 337);
            this.lboxEventos.Name = "lboxEventos";
            this.lboxEventos.Size = new System.Drawing.Size(820, 160);
            this.lboxEventos.TabIndex = 2;
            // 
            // lblEstatistica
            // 
            this.lblEstatistica.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblEstatistica.Location = new System.Drawing.Point(0, 497);
            this.lblEstatistica.Name = "lblEstatistica";
            this.lblEstatistica.Size = new System.Drawing.Size(820, 23);
            this.lblEstatistica.TabIndex = 3;
            this.lblEstatistica.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(820, 520);
            this.Controls.Add(this.pTerminais);
            this.Controls.Add(this.lboxEventos);
            this.Controls.Add(this.lblEstatistica);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SmartValidatorServer";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem mnuTarifas;
        private System.Windows.Forms.ToolStripMenuItem mnuMovimentos;
        private System.Windows.Forms.FlowLayoutPanel pTerminais;
        private System.Windows.Forms.ListBox lboxEventos;
        private System.Windows.Forms.Label lblEstatistica;
    }
}
