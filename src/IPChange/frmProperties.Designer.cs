namespace IPChange
{
    partial class frmProperties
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
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOpenLeft = new System.Windows.Forms.Button();
            this.btnOpenRight = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.pictureBoxLeft = new System.Windows.Forms.PictureBox();
            this.chkLeftPassMessageActive = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.edtLeftStaticCounterValue = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.edtLeftCounterValue = new System.Windows.Forms.TextBox();
            this.chkLeftCounterActive = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cmbLeftPassMode = new System.Windows.Forms.ComboBox();
            this.edtLeftPassageLCDText = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.edtLeftNumberPasses = new System.Windows.Forms.NumericUpDown();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.pictureBoxRight = new System.Windows.Forms.PictureBox();
            this.chkRightPassMessageActive = new System.Windows.Forms.CheckBox();
            this.label9 = new System.Windows.Forms.Label();
            this.edtRightStaticCounterValue = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.edtRightCounterValue = new System.Windows.Forms.TextBox();
            this.chkRightCounterActive = new System.Windows.Forms.CheckBox();
            this.label12 = new System.Windows.Forms.Label();
            this.cmbRightPassMode = new System.Windows.Forms.ComboBox();
            this.edtRightPassageLCDText = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.edtRightNumberPasses = new System.Windows.Forms.NumericUpDown();
            this.btnSetProperties = new System.Windows.Forms.Button();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.edtWelcomeText2 = new System.Windows.Forms.TextBox();
            this.edtWelcomeText1 = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.edtBlockTime = new System.Windows.Forms.NumericUpDown();
            this.label16 = new System.Windows.Forms.Label();
            this.edtAlarmTimeout = new System.Windows.Forms.NumericUpDown();
            this.label15 = new System.Windows.Forms.Label();
            this.edtPassTimeout = new System.Windows.Forms.NumericUpDown();
            this.label14 = new System.Windows.Forms.Label();
            this.btnArmUp = new System.Windows.Forms.Button();
            this.btnArmDown = new System.Windows.Forms.Button();
            this.pictureBoxPictogram = new System.Windows.Forms.PictureBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.btnAdvancedProperties = new System.Windows.Forms.Button();
            this.btnChangePassword = new System.Windows.Forms.Button();
            this.listBox = new System.Windows.Forms.ListBox();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edtLeftNumberPasses)).BeginInit();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edtRightNumberPasses)).BeginInit();
            this.groupBox5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edtBlockTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edtAlarmTimeout)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edtPassTimeout)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPictogram)).BeginInit();
            this.groupBox3.SuspendLayout();
            this.groupBox8.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(589, 451);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(78, 23);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "&Close";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOpenLeft
            // 
            this.btnOpenLeft.Location = new System.Drawing.Point(17, 21);
            this.btnOpenLeft.Name = "btnOpenLeft";
            this.btnOpenLeft.Size = new System.Drawing.Size(199, 23);
            this.btnOpenLeft.TabIndex = 1;
            this.btnOpenLeft.Text = "Open Left";
            this.btnOpenLeft.UseVisualStyleBackColor = true;
            this.btnOpenLeft.Click += new System.EventHandler(this.btnOpenLeft_Click);
            // 
            // btnOpenRight
            // 
            this.btnOpenRight.Location = new System.Drawing.Point(439, 21);
            this.btnOpenRight.Name = "btnOpenRight";
            this.btnOpenRight.Size = new System.Drawing.Size(203, 23);
            this.btnOpenRight.TabIndex = 2;
            this.btnOpenRight.Text = "Open Right";
            this.btnOpenRight.UseVisualStyleBackColor = true;
            this.btnOpenRight.Click += new System.EventHandler(this.btnOpenRight_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.pictureBoxLeft);
            this.groupBox1.Controls.Add(this.chkLeftPassMessageActive);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.edtLeftStaticCounterValue);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.edtLeftCounterValue);
            this.groupBox1.Controls.Add(this.chkLeftCounterActive);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.cmbLeftPassMode);
            this.groupBox1.Location = new System.Drawing.Point(12, 10);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(322, 140);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Left Rotation";
            // 
            // pictureBoxLeft
            // 
            this.pictureBoxLeft.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBoxLeft.Image = global::SmartValidatorServer.Properties.Resources.sem_proibido_dir_100;
            this.pictureBoxLeft.Location = new System.Drawing.Point(204, 23);
            this.pictureBoxLeft.Name = "pictureBoxLeft";
            this.pictureBoxLeft.Size = new System.Drawing.Size(104, 104);
            this.pictureBoxLeft.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBoxLeft.TabIndex = 31;
            this.pictureBoxLeft.TabStop = false;
            // 
            // chkLeftPassMessageActive
            // 
            this.chkLeftPassMessageActive.AutoSize = true;
            this.chkLeftPassMessageActive.Location = new System.Drawing.Point(17, 53);
            this.chkLeftPassMessageActive.Name = "chkLeftPassMessageActive";
            this.chkLeftPassMessageActive.Size = new System.Drawing.Size(86, 17);
            this.chkLeftPassMessageActive.TabIndex = 15;
            this.chkLeftPassMessageActive.Text = "Send events";
            this.chkLeftPassMessageActive.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(14, 110);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(79, 13);
            this.label4.TabIndex = 9;
            this.label4.Text = "Static counter :";
            // 
            // edtLeftStaticCounterValue
            // 
            this.edtLeftStaticCounterValue.Location = new System.Drawing.Point(98, 107);
            this.edtLeftStaticCounterValue.Name = "edtLeftStaticCounterValue";
            this.edtLeftStaticCounterValue.ReadOnly = true;
            this.edtLeftStaticCounterValue.Size = new System.Drawing.Size(95, 20);
            this.edtLeftStaticCounterValue.TabIndex = 8;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(14, 82);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(79, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Counter value :";
            // 
            // edtLeftCounterValue
            // 
            this.edtLeftCounterValue.Location = new System.Drawing.Point(98, 79);
            this.edtLeftCounterValue.Name = "edtLeftCounterValue";
            this.edtLeftCounterValue.ReadOnly = true;
            this.edtLeftCounterValue.Size = new System.Drawing.Size(95, 20);
            this.edtLeftCounterValue.TabIndex = 6;
            // 
            // chkLeftCounterActive
            // 
            this.chkLeftCounterActive.AutoSize = true;
            this.chkLeftCounterActive.Location = new System.Drawing.Point(109, 53);
            this.chkLeftCounterActive.Name = "chkLeftCounterActive";
            this.chkLeftCounterActive.Size = new System.Drawing.Size(84, 17);
            this.chkLeftCounterActive.TabIndex = 5;
            this.chkLeftCounterActive.Text = "Use counter";
            this.chkLeftCounterActive.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 26);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Pass mode :";
            // 
            // cmbLeftPassMode
            // 
            this.cmbLeftPassMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLeftPassMode.FormattingEnabled = true;
            this.cmbLeftPassMode.Items.AddRange(new object[] {
            "Always Closed",
            "Always Open",
            "Controlled"});
            this.cmbLeftPassMode.Location = new System.Drawing.Point(98, 23);
            this.cmbLeftPassMode.Name = "cmbLeftPassMode";
            this.cmbLeftPassMode.Size = new System.Drawing.Size(95, 21);
            this.cmbLeftPassMode.TabIndex = 2;
            this.cmbLeftPassMode.SelectedIndexChanged += new System.EventHandler(this.cmbLeftPassage_SelectedIndexChanged);
            // 
            // edtLeftPassageLCDText
            // 
            this.edtLeftPassageLCDText.Location = new System.Drawing.Point(88, 79);
            this.edtLeftPassageLCDText.MaxLength = 32;
            this.edtLeftPassageLCDText.Name = "edtLeftPassageLCDText";
            this.edtLeftPassageLCDText.Size = new System.Drawing.Size(128, 20);
            this.edtLeftPassageLCDText.TabIndex = 12;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(15, 82);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(67, 13);
            this.label6.TabIndex = 11;
            this.label6.Text = "Display text :";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(15, 56);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(98, 13);
            this.label5.TabIndex = 10;
            this.label5.Text = "Number of passes :";
            // 
            // edtLeftNumberPasses
            // 
            this.edtLeftNumberPasses.Location = new System.Drawing.Point(142, 52);
            this.edtLeftNumberPasses.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.edtLeftNumberPasses.Name = "edtLeftNumberPasses";
            this.edtLeftNumberPasses.Size = new System.Drawing.Size(74, 20);
            this.edtLeftNumberPasses.TabIndex = 5;
            this.edtLeftNumberPasses.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.pictureBoxRight);
            this.groupBox2.Controls.Add(this.chkRightPassMessageActive);
            this.groupBox2.Controls.Add(this.label9);
            this.groupBox2.Controls.Add(this.edtRightStaticCounterValue);
            this.groupBox2.Controls.Add(this.label10);
            this.groupBox2.Controls.Add(this.edtRightCounterValue);
            this.groupBox2.Controls.Add(this.chkRightCounterActive);
            this.groupBox2.Controls.Add(this.label12);
            this.groupBox2.Controls.Add(this.cmbRightPassMode);
            this.groupBox2.Location = new System.Drawing.Point(345, 10);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(322, 140);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Right Rotation";
            // 
            // pictureBoxRight
            // 
            this.pictureBoxRight.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBoxRight.Image = global::SmartValidatorServer.Properties.Resources.sem_proibido_dir_100;
            this.pictureBoxRight.Location = new System.Drawing.Point(205, 23);
            this.pictureBoxRight.Name = "pictureBoxRight";
            this.pictureBoxRight.Size = new System.Drawing.Size(104, 104);
            this.pictureBoxRight.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBoxRight.TabIndex = 30;
            this.pictureBoxRight.TabStop = false;
            // 
            // chkRightPassMessageActive
            // 
            this.chkRightPassMessageActive.AutoSize = true;
            this.chkRightPassMessageActive.Location = new System.Drawing.Point(18, 53);
            this.chkRightPassMessageActive.Name = "chkRightPassMessageActive";
            this.chkRightPassMessageActive.Size = new System.Drawing.Size(86, 17);
            this.chkRightPassMessageActive.TabIndex = 29;
            this.chkRightPassMessageActive.Text = "Send events";
            this.chkRightPassMessageActive.UseVisualStyleBackColor = true;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(15, 110);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(79, 13);
            this.label9.TabIndex = 23;
            this.label9.Text = "Static counter :";
            // 
            // edtRightStaticCounterValue
            // 
            this.edtRightStaticCounterValue.Location = new System.Drawing.Point(99, 107);
            this.edtRightStaticCounterValue.Name = "edtRightStaticCounterValue";
            this.edtRightStaticCounterValue.ReadOnly = true;
            this.edtRightStaticCounterValue.Size = new System.Drawing.Size(95, 20);
            this.edtRightStaticCounterValue.TabIndex = 22;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(15, 82);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(79, 13);
            this.label10.TabIndex = 21;
            this.label10.Text = "Counter value :";
            // 
            // edtRightCounterValue
            // 
            this.edtRightCounterValue.Location = new System.Drawing.Point(99, 79);
            this.edtRightCounterValue.Name = "edtRightCounterValue";
            this.edtRightCounterValue.ReadOnly = true;
            this.edtRightCounterValue.Size = new System.Drawing.Size(95, 20);
            this.edtRightCounterValue.TabIndex = 20;
            // 
            // chkRightCounterActive
            // 
            this.chkRightCounterActive.AutoSize = true;
            this.chkRightCounterActive.Location = new System.Drawing.Point(108, 53);
            this.chkRightCounterActive.Name = "chkRightCounterActive";
            this.chkRightCounterActive.Size = new System.Drawing.Size(84, 17);
            this.chkRightCounterActive.TabIndex = 19;
            this.chkRightCounterActive.Text = "Use counter";
            this.chkRightCounterActive.UseVisualStyleBackColor = true;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(15, 26);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(65, 13);
            this.label12.TabIndex = 16;
            this.label12.Text = "Pass mode :";
            // 
            // cmbRightPassMode
            // 
            this.cmbRightPassMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRightPassMode.FormattingEnabled = true;
            this.cmbRightPassMode.Items.AddRange(new object[] {
            "Always Closed",
            "Always Open",
            "Controlled"});
            this.cmbRightPassMode.Location = new System.Drawing.Point(99, 23);
            this.cmbRightPassMode.Name = "cmbRightPassMode";
            this.cmbRightPassMode.Size = new System.Drawing.Size(95, 21);
            this.cmbRightPassMode.TabIndex = 15;
            this.cmbRightPassMode.SelectedIndexChanged += new System.EventHandler(this.cmbRightPassage_SelectedIndexChanged);
            // 
            // edtRightPassageLCDText
            // 
            this.edtRightPassageLCDText.Location = new System.Drawing.Point(512, 79);
            this.edtRightPassageLCDText.MaxLength = 32;
            this.edtRightPassageLCDText.Name = "edtRightPassageLCDText";
            this.edtRightPassageLCDText.Size = new System.Drawing.Size(130, 20);
            this.edtRightPassageLCDText.TabIndex = 26;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(439, 82);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(67, 13);
            this.label7.TabIndex = 25;
            this.label7.Text = "Display text :";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(439, 56);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(98, 13);
            this.label8.TabIndex = 24;
            this.label8.Text = "Number of passes :";
            // 
            // edtRightNumberPasses
            // 
            this.edtRightNumberPasses.Location = new System.Drawing.Point(568, 52);
            this.edtRightNumberPasses.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.edtRightNumberPasses.Name = "edtRightNumberPasses";
            this.edtRightNumberPasses.Size = new System.Drawing.Size(74, 20);
            this.edtRightNumberPasses.TabIndex = 18;
            this.edtRightNumberPasses.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // btnSetProperties
            // 
            this.btnSetProperties.Location = new System.Drawing.Point(459, 451);
            this.btnSetProperties.Name = "btnSetProperties";
            this.btnSetProperties.Size = new System.Drawing.Size(123, 23);
            this.btnSetProperties.TabIndex = 5;
            this.btnSetProperties.Text = "Send &Properties";
            this.btnSetProperties.UseVisualStyleBackColor = true;
            this.btnSetProperties.Click += new System.EventHandler(this.btnSetProperties_Click);
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.edtWelcomeText2);
            this.groupBox5.Controls.Add(this.edtWelcomeText1);
            this.groupBox5.Controls.Add(this.label17);
            this.groupBox5.Controls.Add(this.edtBlockTime);
            this.groupBox5.Controls.Add(this.label16);
            this.groupBox5.Controls.Add(this.edtAlarmTimeout);
            this.groupBox5.Controls.Add(this.label15);
            this.groupBox5.Controls.Add(this.edtPassTimeout);
            this.groupBox5.Controls.Add(this.label14);
            this.groupBox5.Location = new System.Drawing.Point(453, 274);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(214, 165);
            this.groupBox5.TabIndex = 6;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "General settings";
            // 
            // edtWelcomeText2
            // 
            this.edtWelcomeText2.Location = new System.Drawing.Point(99, 131);
            this.edtWelcomeText2.MaxLength = 16;
            this.edtWelcomeText2.Name = "edtWelcomeText2";
            this.edtWelcomeText2.Size = new System.Drawing.Size(95, 20);
            this.edtWelcomeText2.TabIndex = 23;
            // 
            // edtWelcomeText1
            // 
            this.edtWelcomeText1.Location = new System.Drawing.Point(99, 110);
            this.edtWelcomeText1.MaxLength = 16;
            this.edtWelcomeText1.Name = "edtWelcomeText1";
            this.edtWelcomeText1.Size = new System.Drawing.Size(95, 20);
            this.edtWelcomeText1.TabIndex = 22;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(16, 113);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(78, 13);
            this.label17.TabIndex = 21;
            this.label17.Text = "Welcome text :";
            // 
            // edtBlockTime
            // 
            this.edtBlockTime.DecimalPlaces = 1;
            this.edtBlockTime.Location = new System.Drawing.Point(127, 82);
            this.edtBlockTime.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.edtBlockTime.Name = "edtBlockTime";
            this.edtBlockTime.Size = new System.Drawing.Size(67, 20);
            this.edtBlockTime.TabIndex = 18;
            this.edtBlockTime.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(15, 84);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(62, 13);
            this.label16.TabIndex = 17;
            this.label16.Text = "Block time :";
            // 
            // edtAlarmTimeout
            // 
            this.edtAlarmTimeout.Location = new System.Drawing.Point(127, 55);
            this.edtAlarmTimeout.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.edtAlarmTimeout.Name = "edtAlarmTimeout";
            this.edtAlarmTimeout.Size = new System.Drawing.Size(67, 20);
            this.edtAlarmTimeout.TabIndex = 16;
            this.edtAlarmTimeout.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(15, 57);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(76, 13);
            this.label15.TabIndex = 15;
            this.label15.Text = "Alarm timeout :";
            // 
            // edtPassTimeout
            // 
            this.edtPassTimeout.Location = new System.Drawing.Point(127, 28);
            this.edtPassTimeout.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.edtPassTimeout.Name = "edtPassTimeout";
            this.edtPassTimeout.Size = new System.Drawing.Size(67, 20);
            this.edtPassTimeout.TabIndex = 14;
            this.edtPassTimeout.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(15, 30);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(73, 13);
            this.label14.TabIndex = 13;
            this.label14.Text = "Pass timeout :";
            // 
            // btnArmUp
            // 
            this.btnArmUp.Location = new System.Drawing.Point(17, 61);
            this.btnArmUp.Name = "btnArmUp";
            this.btnArmUp.Size = new System.Drawing.Size(147, 23);
            this.btnArmUp.TabIndex = 20;
            this.btnArmUp.Text = "ArmUp";
            this.btnArmUp.UseVisualStyleBackColor = true;
            this.btnArmUp.Click += new System.EventHandler(this.btnArmUp_Click);
            // 
            // btnArmDown
            // 
            this.btnArmDown.Location = new System.Drawing.Point(17, 29);
            this.btnArmDown.Name = "btnArmDown";
            this.btnArmDown.Size = new System.Drawing.Size(147, 23);
            this.btnArmDown.TabIndex = 19;
            this.btnArmDown.Text = "Arm Down";
            this.btnArmDown.UseVisualStyleBackColor = true;
            this.btnArmDown.Click += new System.EventHandler(this.btnArmDown_Click);
            // 
            // pictureBoxPictogram
            // 
            this.pictureBoxPictogram.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBoxPictogram.Image = global::SmartValidatorServer.Properties.Resources.pictograma_cruz;
            this.pictureBoxPictogram.Location = new System.Drawing.Point(235, 22);
            this.pictureBoxPictogram.Name = "pictureBoxPictogram";
            this.pictureBoxPictogram.Size = new System.Drawing.Size(184, 79);
            this.pictureBoxPictogram.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBoxPictogram.TabIndex = 24;
            this.pictureBoxPictogram.TabStop = false;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.groupBox6);
            this.groupBox3.Controls.Add(this.groupBox4);
            this.groupBox3.Controls.Add(this.pictureBoxPictogram);
            this.groupBox3.Controls.Add(this.btnOpenLeft);
            this.groupBox3.Controls.Add(this.edtLeftNumberPasses);
            this.groupBox3.Controls.Add(this.btnOpenRight);
            this.groupBox3.Controls.Add(this.edtRightPassageLCDText);
            this.groupBox3.Controls.Add(this.edtLeftPassageLCDText);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.edtRightNumberPasses);
            this.groupBox3.Controls.Add(this.label8);
            this.groupBox3.Location = new System.Drawing.Point(12, 155);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(655, 113);
            this.groupBox3.TabIndex = 27;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Pass Test";
            // 
            // groupBox6
            // 
            this.groupBox6.Location = new System.Drawing.Point(429, 17);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(2, 84);
            this.groupBox6.TabIndex = 28;
            this.groupBox6.TabStop = false;
            // 
            // groupBox4
            // 
            this.groupBox4.Location = new System.Drawing.Point(224, 17);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(2, 84);
            this.groupBox4.TabIndex = 27;
            this.groupBox4.TabStop = false;
            // 
            // groupBox8
            // 
            this.groupBox8.Controls.Add(this.btnAdvancedProperties);
            this.groupBox8.Controls.Add(this.btnChangePassword);
            this.groupBox8.Controls.Add(this.btnArmDown);
            this.groupBox8.Controls.Add(this.btnArmUp);
            this.groupBox8.Location = new System.Drawing.Point(256, 274);
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.Size = new System.Drawing.Size(183, 165);
            this.groupBox8.TabIndex = 30;
            this.groupBox8.TabStop = false;
            this.groupBox8.Text = "Other Options";
            // 
            // btnAdvancedProperties
            // 
            this.btnAdvancedProperties.Location = new System.Drawing.Point(17, 125);
            this.btnAdvancedProperties.Name = "btnAdvancedProperties";
            this.btnAdvancedProperties.Size = new System.Drawing.Size(147, 23);
            this.btnAdvancedProperties.TabIndex = 24;
            this.btnAdvancedProperties.Text = "Advanced Properties";
            this.btnAdvancedProperties.UseVisualStyleBackColor = true;
            this.btnAdvancedProperties.Click += new System.EventHandler(this.btnAdvancedProperties_Click);
            // 
            // btnChangePassword
            // 
            this.btnChangePassword.Location = new System.Drawing.Point(17, 93);
            this.btnChangePassword.Name = "btnChangePassword";
            this.btnChangePassword.Size = new System.Drawing.Size(147, 23);
            this.btnChangePassword.TabIndex = 23;
            this.btnChangePassword.Text = "&Change Password";
            this.btnChangePassword.UseVisualStyleBackColor = true;
            this.btnChangePassword.Click += new System.EventHandler(this.btnChangePassword_Click);
            // 
            // listBox
            // 
            this.listBox.FormattingEnabled = true;
            this.listBox.Location = new System.Drawing.Point(17, 28);
            this.listBox.Name = "listBox";
            this.listBox.Size = new System.Drawing.Size(199, 121);
            this.listBox.TabIndex = 28;
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.listBox);
            this.groupBox7.Location = new System.Drawing.Point(12, 274);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(231, 165);
            this.groupBox7.TabIndex = 29;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "Events Received";
            // 
            // frmProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(682, 487);
            this.Controls.Add(this.groupBox8);
            this.Controls.Add(this.groupBox7);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.btnSetProperties);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmProperties";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Properties";
            this.Load += new System.EventHandler(this.frmProperties_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edtLeftNumberPasses)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edtRightNumberPasses)).EndInit();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edtBlockTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edtAlarmTimeout)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edtPassTimeout)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPictogram)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox8.ResumeLayout(false);
            this.groupBox7.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOpenLeft;
        private System.Windows.Forms.Button btnOpenRight;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox chkLeftCounterActive;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cmbLeftPassMode;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox edtLeftStaticCounterValue;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox edtLeftCounterValue;
        private System.Windows.Forms.TextBox edtLeftPassageLCDText;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.NumericUpDown edtLeftNumberPasses;
        private System.Windows.Forms.Button btnSetProperties;
        private System.Windows.Forms.TextBox edtRightPassageLCDText;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.NumericUpDown edtRightNumberPasses;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox edtRightStaticCounterValue;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox edtRightCounterValue;
        private System.Windows.Forms.CheckBox chkRightCounterActive;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.ComboBox cmbRightPassMode;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.NumericUpDown edtBlockTime;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.NumericUpDown edtAlarmTimeout;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.NumericUpDown edtPassTimeout;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Button btnArmUp;
        private System.Windows.Forms.Button btnArmDown;
        private System.Windows.Forms.TextBox edtWelcomeText1;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.TextBox edtWelcomeText2;
        private System.Windows.Forms.CheckBox chkLeftPassMessageActive;
        private System.Windows.Forms.CheckBox chkRightPassMessageActive;
        private System.Windows.Forms.PictureBox pictureBoxPictogram;
        private System.Windows.Forms.PictureBox pictureBoxLeft;
        private System.Windows.Forms.PictureBox pictureBoxRight;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.GroupBox groupBox8;
        private System.Windows.Forms.Button btnAdvancedProperties;
        private System.Windows.Forms.Button btnChangePassword;
        private System.Windows.Forms.ListBox listBox;
        private System.Windows.Forms.GroupBox groupBox7;
    }
}
