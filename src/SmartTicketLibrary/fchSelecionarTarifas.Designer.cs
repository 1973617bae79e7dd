namespace SmartTicketLibrary
{
    partial class fchSelecionarTarifas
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
            this.btnTodasTarifas = new System.Windows.Forms.Button();
            this.btnCancelar = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.treeTarifas = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // btnTodasTarifas
            // 
            this.btnTodasTarifas.Location = new System.Drawing.Point(85, 247);
            this.btnTodasTarifas.Name = "btnTodasTarifas";
            this.btnTodasTarifas.Size = new System.Drawing.Size(134, 23);
            this.btnTodasTarifas.TabIndex = 34;
            this.btnTodasTarifas.Text = "&Sem tarifa";
            this.btnTodasTarifas.UseVisualStyleBackColor = true;
            this.btnTodasTarifas.Click += new System.EventHandler(this.btnTodasTarifas_Click);
            // 
            // btnCancelar
            // 
            this.btnCancelar.Location = new System.Drawing.Point(306, 247);
            this.btnCancelar.Name = "btnCancelar";
            this.btnCancelar.Size = new System.Drawing.Size(75, 23);
            this.btnCancelar.TabIndex = 33;
            this.btnCancelar.Text = "&Cancelar";
            this.btnCancelar.UseVisualStyleBackColor = true;
            this.btnCancelar.Click += new System.EventHandler(this.btnCancelar_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(225, 247);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 32;
            this.btnOK.Text = "&Ok";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // treeTarifas
            // 
            this.treeTarifas.CheckBoxes = true;
            this.treeTarifas.FullRowSelect = true;
            this.treeTarifas.HideSelection = false;
            this.treeTarifas.Location = new System.Drawing.Point(6, 5);
            this.treeTarifas.Name = "treeTarifas";
            this.treeTarifas.ShowLines = false;
            this.treeTarifas.ShowPlusMinus = false;
            this.treeTarifas.ShowRootLines = false;
            this.treeTarifas.Size = new System.Drawing.Size(375, 236);
            this.treeTarifas.TabIndex = 31;
            // 
            // fchSelecionarTarifas
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(387, 275);
            this.Controls.Add(this.btnTodasTarifas);
            this.Controls.Add(this.btnCancelar);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.treeTarifas);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "fchSelecionarTarifas";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Selecione a(s) tarifa(s)";
            this.Load += new System.EventHandler(this.fchSelecionarTarifas_Load);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Button btnTodasTarifas;
        private System.Windows.Forms.Button btnCancelar;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.TreeView treeTarifas;
    }
}
