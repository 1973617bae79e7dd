namespace SmartValidatorServer
{
    partial class frmTempoAtivacao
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
            this.lblTempoAtivacao = new System.Windows.Forms.Label();
            this.nudTempoAtivacao = new System.Windows.Forms.NumericUpDown();
            this.lblNumeroEntradas = new System.Windows.Forms.Label();
            this.nudNumeroEntradas = new System.Windows.Forms.NumericUpDown();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancelar = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nudTempoAtivacao)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudNumeroEntradas)).BeginInit();
            this.SuspendLayout();
            // 
            // lblTempoAtivacao
            // 
            this.lblTempoAtivacao.AutoSize = true;
            this.lblTempoAtivacao.Location = new System.Drawing.Point(9, 12);
            this.lblTempoAtivacao.Name = "lblTempoAtivacao";
            this.lblTempoAtivacao.Size = new System.Drawing.Size(120, 13);
            this.lblTempoAtivacao.Text = "Tempo de abertura (s) :";
            // 
            // nudTempoAtivacao
            // 
            this.nudTempoAtivacao.Location = new System.Drawing.Point(140, 9);
            this.nudTempoAtivacao.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudTempoAtivacao.Name = "nudTempoAtivacao";
            this.nudTempoAtivacao.Size = new System.Drawing.Size(60, 20);
            this.nudTempoAtivacao.TabIndex = 0;
            this.nudTempoAtivacao.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // lblNumeroEntradas
            // 
            this.lblNumeroEntradas.AutoSize = true;
            this.lblNumeroEntradas.Location = new System.Drawing.Point(9, 38);
            this.lblNumeroEntradas.Name = "lblNumeroEntradas";
            this.lblNumeroEntradas.Size = new System.Drawing.Size(104, 13);
            this.lblNumeroEntradas.Text = "Número de entradas :";
            // 
            // nudNumeroEntradas
            // 
            this.nudNumeroEntradas.Location = new System.Drawing.Point(140, 35);
            this.nudNumeroEntradas.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudNumeroEntradas.Name = "nudNumeroEntradas";
            this.nudNumeroEntradas.Size = new System.Drawing.Size(60, 20);
            this.nudNumeroEntradas.TabIndex = 1;
            this.nudNumeroEntradas.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(44, 64);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancelar
            // 
            this.btnCancelar.Location = new System.Drawing.Point(125, 64);
            this.btnCancelar.Name = "btnCancelar";
            this.btnCancelar.Size = new System.Drawing.Size(75, 23);
            this.btnCancelar.TabIndex = 3;
            this.btnCancelar.Text = "Cancelar";
            this.btnCancelar.UseVisualStyleBackColor = true;
            this.btnCancelar.Click += new System.EventHandler(this.btnCancelar_Click);
            // 
            // frmTempoAtivacao
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancelar;
            this.ClientSize = new System.Drawing.Size(210, 96);
            this.Controls.Add(this.lblTempoAtivacao);
            this.Controls.Add(this.nudTempoAtivacao);
            this.Controls.Add(this.lblNumeroEntradas);
            this.Controls.Add(this.nudNumeroEntradas);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancelar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmTempoAtivacao";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Abertura";
            ((System.ComponentModel.ISupportInitialize)(this.nudTempoAtivacao)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudNumeroEntradas)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblTempoAtivacao;
        private System.Windows.Forms.NumericUpDown nudTempoAtivacao;
        private System.Windows.Forms.Label lblNumeroEntradas;
        private System.Windows.Forms.NumericUpDown nudNumeroEntradas;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancelar;
    }
}
