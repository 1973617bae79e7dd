namespace SmartValidatorServer
{
    partial class uctrlTerminal
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing && _temporizador != null)
            {
                _temporizador.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(uctrlTerminal));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsDescricao = new System.Windows.Forms.ToolStripLabel();
            this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsPrevista = new System.Windows.Forms.ToolStripMenuItem();
            this.tsReal = new System.Windows.Forms.ToolStripMenuItem();
            this.tsEventos = new System.Windows.Forms.ToolStripMenuItem();
            this.tsConfigurarTerminal = new System.Windows.Forms.ToolStripMenuItem();
            this.lblMensagem = new System.Windows.Forms.Label();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tsIP = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsModelo = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsEntradas = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsSaidas = new System.Windows.Forms.ToolStripStatusLabel();
            this.pFundo = new System.Windows.Forms.Panel();
            this.picImagem = new System.Windows.Forms.PictureBox();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsAbrir = new System.Windows.Forms.ToolStripMenuItem();
            this.tsFechar = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.pFundo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picImagem)).BeginInit();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.BackColor = System.Drawing.Color.Lavender;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsDescricao,
            this.toolStripDropDownButton1});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Padding = new System.Windows.Forms.Padding(0);
            this.toolStrip1.Size = new System.Drawing.Size(261, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tsDescricao
            // 
            this.tsDescricao.BackColor = System.Drawing.SystemColors.Control;
            this.tsDescricao.Name = "tsDescricao";
            this.tsDescricao.Size = new System.Drawing.Size(62, 22);
            this.tsDescricao.Text = "Terminal 1";
            // 
            // toolStripDropDownButton1
            // 
            this.toolStripDropDownButton1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripDropDownButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsPrevista,
            this.tsEventos,
            this.tsConfigurarTerminal,
            this.toolStripMenuItem1,
            this.tsReal,
            this.tsAbrir,
            this.tsFechar});
            this.toolStripDropDownButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownButton1.Image")));
            this.toolStripDropDownButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            this.toolStripDropDownButton1.Size = new System.Drawing.Size(29, 22);
            this.toolStripDropDownButton1.Text = "toolStripDropDownButton1";
            this.toolStripDropDownButton1.ToolTipText = "Opções";
            // 
            // tsPrevista
            // 
            this.tsPrevista.Image = ((System.Drawing.Image)(resources.GetObject("tsPrevista.Image")));
            this.tsPrevista.Name = "tsPrevista";
            this.tsPrevista.Size = new System.Drawing.Size(241, 22);
            this.tsPrevista.Text = "Simular uma marcação";
            this.tsPrevista.Click += new System.EventHandler(this.tsPrevista_Click);
            // 
            // tsReal
            // 
            this.tsReal.Image = ((System.Drawing.Image)(resources.GetObject("tsReal.Image")));
            this.tsReal.Name = "tsReal";
            this.tsReal.Size = new System.Drawing.Size(241, 22);
            this.tsReal.Text = "Abertura com código";
            this.tsReal.Click += new System.EventHandler(this.tsReal_Click);
            // 
            // tsEventos
            // 
            this.tsEventos.Image = ((System.Drawing.Image)(resources.GetObject("tsEventos.Image")));
            this.tsEventos.Name = "tsEventos";
            this.tsEventos.Size = new System.Drawing.Size(241, 22);
            this.tsEventos.Text = "Consultar os eventos registados";
            this.tsEventos.Click += new System.EventHandler(this.tsEventos_Click);
            // 
            // tsConfigurarTerminal
            // 
            this.tsConfigurarTerminal.Image = ((System.Drawing.Image)(resources.GetObject("tsConfigurarTerminal.Image")));
            this.tsConfigurarTerminal.Name = "tsConfigurarTerminal";
            this.tsConfigurarTerminal.Size = new System.Drawing.Size(241, 22);
            this.tsConfigurarTerminal.Text = "Configurar terminal";
            this.tsConfigurarTerminal.Click += new System.EventHandler(this.tsConfiguracao_Click);
            // 
            // lblMensagem
            // 
            this.lblMensagem.BackColor = System.Drawing.Color.White;
            this.lblMensagem.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblMensagem.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMensagem.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblMensagem.Location = new System.Drawing.Point(62, 0);
            this.lblMensagem.Margin = new System.Windows.Forms.Padding(0);
            this.lblMensagem.Name = "lblMensagem";
            this.lblMensagem.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.lblMensagem.Size = new System.Drawing.Size(197, 60);
            this.lblMensagem.TabIndex = 2;
            this.lblMensagem.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsIP,
            this.tsModelo,
            this.tsEntradas,
            this.tsSaidas});
            this.statusStrip1.Location = new System.Drawing.Point(0, 87);
            this.statusStrip1.Margin = new System.Windows.Forms.Padding(3);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.ShowItemToolTips = true;
            this.statusStrip1.Size = new System.Drawing.Size(261, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 3;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // tsIP
            // 
            this.tsIP.Name = "tsIP";
            this.tsIP.Size = new System.Drawing.Size(46, 17);
            this.tsIP.Text = "10.0.0.1";
            // 
            // tsModelo
            // 
            this.tsModelo.Name = "tsModelo";
            this.tsModelo.Size = new System.Drawing.Size(156, 17);
            this.tsModelo.Spring = true;
            this.tsModelo.Text = "NuxIO";
            this.tsModelo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tsEntradas
            // 
            this.tsEntradas.Name = "tsEntradas";
            this.tsEntradas.Size = new System.Drawing.Size(22, 17);
            this.tsEntradas.Text = "E:0";
            // 
            // tsSaidas
            // 
            this.tsSaidas.Name = "tsSaidas";
            this.tsSaidas.Size = new System.Drawing.Size(22, 17);
            this.tsSaidas.Text = "S:0";
            // 
            // pFundo
            // 
            this.pFundo.BackColor = System.Drawing.Color.White;
            this.pFundo.Controls.Add(this.lblMensagem);
            this.pFundo.Controls.Add(this.picImagem);
            this.pFundo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pFundo.Location = new System.Drawing.Point(0, 25);
            this.pFundo.Margin = new System.Windows.Forms.Padding(0);
            this.pFundo.Name = "pFundo";
            this.pFundo.Padding = new System.Windows.Forms.Padding(2, 0, 2, 2);
            this.pFundo.Size = new System.Drawing.Size(261, 62);
            this.pFundo.TabIndex = 5;
            // 
            // picImagem
            // 
            this.picImagem.Dock = System.Windows.Forms.DockStyle.Left;
            this.picImagem.Location = new System.Drawing.Point(2, 0);
            this.picImagem.Margin = new System.Windows.Forms.Padding(0);
            this.picImagem.Name = "picImagem";
            this.picImagem.Size = new System.Drawing.Size(60, 60);
            this.picImagem.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picImagem.TabIndex = 1;
            this.picImagem.TabStop = false;
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(238, 6);
            // 
            // tsAbrir
            // 
            this.tsAbrir.Name = "tsAbrir";
            this.tsAbrir.Size = new System.Drawing.Size(241, 22);
            this.tsAbrir.Text = "Abertura forçada";
            this.tsAbrir.Click += new System.EventHandler(this.tsAbrir_Click);
            // 
            // tsFechar
            // 
            this.tsFechar.Name = "tsFechar";
            this.tsFechar.Size = new System.Drawing.Size(241, 22);
            this.tsFechar.Text = "Fechar";
            this.tsFechar.Click += new System.EventHandler(this.tsFechar_Click);
            // 
            // uctrlTerminal
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.pFundo);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "uctrlTerminal";
            this.Size = new System.Drawing.Size(261, 109);
            this.Load += new System.EventHandler(this.uctrlTerminal_Load);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.pFundo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picImagem)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip1;
        public SmartTicketLibrary.ATerminal _term;
        private System.Windows.Forms.ToolStripLabel tsDescricao;
        private System.Windows.Forms.PictureBox picImagem;
        private System.Threading.Timer _temporizador;
        private System.Windows.Forms.Label lblMensagem;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel tsIP;
        private System.Windows.Forms.ToolStripStatusLabel tsModelo;
        private System.Windows.Forms.Panel pFundo;
        private System.Windows.Forms.ToolStripStatusLabel tsEntradas;
        private System.Windows.Forms.ToolStripStatusLabel tsSaidas;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
        private System.Windows.Forms.ToolStripMenuItem tsPrevista;
        private System.Windows.Forms.ToolStripMenuItem tsReal;
        private System.Windows.Forms.ToolStripMenuItem tsEventos;
        private System.Windows.Forms.ToolStripMenuItem tsConfigurarTerminal;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem tsAbrir;
        private System.Windows.Forms.ToolStripMenuItem tsFechar;
    }
}
