/*
 * Shows a fixed dialog whose buttons switch two relays and two outputs on or off through the
 * shared AValidatorObjects._NuxIO object. Each click sends a channel number, an on/off flag and
 * _strEndereco, so the caller must set that field before the user clicks. The form keeps no state
 * of its own beyond that address.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SmartTicketLibrary
{
    public class frmSmartIO : Form
    {
        /// <summary>
        /// Device address passed unchanged with every relay and output command; nothing in this
        /// form assigns it, so it stays null unless the caller sets it.
        /// </summary>
        public string _strEndereco;

        private IContainer components;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private Button btnR1ON;
        private Button btnR1OFF;
        private Button btnR2OFF;
        private Button btnR2ON;
        private Button btnIO6OFF;
        private Button btnIO6ON;
        private Button btnIO5OFF;
        private Button btnIO5ON;
        private Button btnCancelar;

        public frmSmartIO()
        {
            this.InitializeComponent();
        }

        private void btnR1ON_Click(object sender, EventArgs e)
        {
            AValidatorObjects._NuxIO.SetRelay(1, true, this._strEndereco);
        }

        private void btnR1OFF_Click(object sender, EventArgs e)
        {
            AValidatorObjects._NuxIO.SetRelay(1, false, this._strEndereco);
        }

        private void btnR2ON_Click(object sender, EventArgs e)
        {
            AValidatorObjects._NuxIO.SetRelay(2, true, this._strEndereco);
        }

        private void btnR2OFF_Click(object sender, EventArgs e)
        {
            AValidatorObjects._NuxIO.SetRelay(2, false, this._strEndereco);
        }

        /// <summary>
        /// The button labelled IO 5 drives output channel 1, and IO 6 drives channel 2.
        /// </summary>
        private void btnIO5ON_Click(object sender, EventArgs e)
        {
            AValidatorObjects._NuxIO.SetOutput(1, true, this._strEndereco);
        }

        private void btnIO5OFF_Click(object sender, EventArgs e)
        {
            AValidatorObjects._NuxIO.SetOutput(1, false, this._strEndereco);
        }

        private void btnIO6ON_Click(object sender, EventArgs e)
        {
            AValidatorObjects._NuxIO.SetOutput(2, true, this._strEndereco);
        }

        private void btnIO6OFF_Click(object sender, EventArgs e)
        {
            AValidatorObjects._NuxIO.SetOutput(2, false, this._strEndereco);
        }

        /// <summary>
        /// Closes the dialog without sending any command.
        /// </summary>
        private void btnCancelar_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Releases designer-held components before the base form disposes its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupBox1 = new GroupBox();
            this.btnR1ON = new Button();
            this.btnR1OFF = new Button();
            this.btnR2OFF = new Button();
            this.btnR2ON = new Button();
            this.groupBox2 = new GroupBox();
            this.btnIO6OFF = new Button();
            this.btnIO6ON = new Button();
            this.btnIO5OFF = new Button();
            this.btnIO5ON = new Button();
            this.btnCancelar = new Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            this.groupBox1.Controls.Add(this.btnR2OFF);
            this.groupBox1.Controls.Add(this.btnR2ON);
            this.groupBox1.Controls.Add(this.btnR1OFF);
            this.groupBox1.Controls.Add(this.btnR1ON);
            this.groupBox1.Location = new Point(5, 5);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(182, 84);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Relés";
            this.btnR1ON.Location = new Point(15, 19);
            this.btnR1ON.Name = "btnR1ON";
            this.btnR1ON.Size = new Size(75, 23);
            this.btnR1ON.TabIndex = 1;
            this.btnR1ON.Tag = "";
            this.btnR1ON.Text = "Relé 1 ON";
            this.btnR1ON.UseVisualStyleBackColor = true;
            this.btnR1ON.Click += new EventHandler(this.btnR1ON_Click);
            this.btnR1OFF.Location = new Point(96, 19);
            this.btnR1OFF.Name = "btnR1OFF";
            this.btnR1OFF.Size = new Size(75, 23);
            this.btnR1OFF.TabIndex = 2;
            this.btnR1OFF.Tag = "";
            this.btnR1OFF.Text = "Relé 1 OFF";
            this.btnR1OFF.UseVisualStyleBackColor = true;
            this.btnR1OFF.Click += new EventHandler(this.btnR1OFF_Click);
            this.btnR2OFF.Location = new Point(96, 48);
            this.btnR2OFF.Name = "btnR2OFF";
            this.btnR2OFF.Size = new Size(75, 23);
            this.btnR2OFF.TabIndex = 4;
            this.btnR2OFF.Tag = "";
            this.btnR2OFF.Text = "Relé 2 OFF";
            this.btnR2OFF.UseVisualStyleBackColor = true;
            this.btnR2OFF.Click += new EventHandler(this.btnR2OFF_Click);
            this.btnR2ON.Location = new Point(15, 48);
            this.btnR2ON.Name = "btnR2ON";
            this.btnR2ON.Size = new Size(75, 23);
            this.btnR2ON.TabIndex = 3;
            this.btnR2ON.Tag = "";
            this.btnR2ON.Text = "Relé 2 ON";
            this.btnR2ON.UseVisualStyleBackColor = true;
            this.btnR2ON.Click += new EventHandler(this.btnR2ON_Click);
            this.groupBox2.Controls.Add(this.btnIO6OFF);
            this.groupBox2.Controls.Add(this.btnIO6ON);
            this.groupBox2.Controls.Add(this.btnIO5OFF);
            this.groupBox2.Controls.Add(this.btnIO5ON);
            this.groupBox2.Location = new Point(5, 95);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(182, 84);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Saídas";
            this.btnIO6OFF.Location = new Point(96, 48);
            this.btnIO6OFF.Name = "btnIO6OFF";
            this.btnIO6OFF.Size = new Size(75, 23);
            this.btnIO6OFF.TabIndex = 4;
            this.btnIO6OFF.Text = "IO 6 OFF";
            this.btnIO6OFF.UseVisualStyleBackColor = true;
            this.btnIO6OFF.Click += new EventHandler(this.btnIO6OFF_Click);
            this.btnIO6ON.Location = new Point(15, 48);
            this.btnIO6ON.Name = "btnIO6ON";
            this.btnIO6ON.Size = new Size(75, 23);
            this.btnIO6ON.TabIndex = 3;
            this.btnIO6ON.Text = "IO 6 ON";
            this.btnIO6ON.UseVisualStyleBackColor = true;
            this.btnIO6ON.Click += new EventHandler(this.btnIO6ON_Click);
            this.btnIO5OFF.Location = new Point(96, 19);
            this.btnIO5OFF.Name = "btnIO5OFF";
            this.btnIO5OFF.Size = new Size(75, 23);
            this.btnIO5OFF.TabIndex = 2;
            this.btnIO5OFF.Text = "IO 5 OFF";
            this.btnIO5OFF.UseVisualStyleBackColor = true;
            this.btnIO5OFF.Click += new EventHandler(this.btnIO5OFF_Click);
            this.btnIO5ON.Location = new Point(15, 19);
            this.btnIO5ON.Name = "btnIO5ON";
            this.btnIO5ON.Size = new Size(75, 23);
            this.btnIO5ON.TabIndex = 1;
            this.btnIO5ON.Text = "IO 5 ON";
            this.btnIO5ON.UseVisualStyleBackColor = true;
            this.btnIO5ON.Click += new EventHandler(this.btnIO5ON_Click);
            this.btnCancelar.Location = new Point(112, 185);
            this.btnCancelar.Name = "btnCancelar";
            this.btnCancelar.Size = new Size(75, 23);
            this.btnCancelar.TabIndex = 5;
            this.btnCancelar.Text = "Cancelar";
            this.btnCancelar.UseVisualStyleBackColor = true;
            this.btnCancelar.Click += new EventHandler(this.btnCancelar_Click);
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(193, 214);
            this.Controls.Add(this.btnCancelar);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSmartIO";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Propriedades";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
