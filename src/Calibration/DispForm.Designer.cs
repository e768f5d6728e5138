namespace Calibration
{
    partial class DispForm
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label17 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.Ch1_High_V = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.Ch1_Low_Proj = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.Ch1_High_Proj = new System.Windows.Forms.TextBox();
            this.Ch1_Low_V = new System.Windows.Forms.TextBox();
            this.labelCv1Cali = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.Ch1_Std_High = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.Ch1_K = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.labelCv1Std = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxRadioSN = new System.Windows.Forms.ComboBox();
            this.label15 = new System.Windows.Forms.Label();
            this.comboBoxCalitype = new System.Windows.Forms.ComboBox();
            this.label14 = new System.Windows.Forms.Label();
            this.comboBoxToolSN = new System.Windows.Forms.ComboBox();
            this.label13 = new System.Windows.Forms.Label();
            this.buttonInput = new System.Windows.Forms.Button();
            this.buttonSample = new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonPrint = new System.Windows.Forms.Button();
            this.PrintMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.MenuItemPrintCurrent = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuItemPrintALL = new System.Windows.Forms.ToolStripMenuItem();
            this.textBoxCh1Disp = new System.Windows.Forms.TextBox();
            this.labelCh1Disp = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
            this.labelCaliTip = new System.Windows.Forms.Label();
            this.buttonInputOK = new System.Windows.Forms.Button();
            this.buttonExit = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.radioJig = new System.Windows.Forms.RadioButton();
            this.radioBKG = new System.Windows.Forms.RadioButton();
            this.caliCh1 = new AxCali.CaliCurve();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.PrintMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label17);
            this.groupBox1.Controls.Add(this.label16);
            this.groupBox1.Controls.Add(this.Ch1_High_V);
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.Ch1_Low_Proj);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.Ch1_High_Proj);
            this.groupBox1.Controls.Add(this.Ch1_Low_V);
            this.groupBox1.Controls.Add(this.labelCv1Cali);
            this.groupBox1.Location = new System.Drawing.Point(2, 5);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(313, 85);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(252, 37);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(41, 12);
            this.label17.TabIndex = 63;
            this.label17.Text = "刻度夹";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(187, 37);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(29, 12);
            this.label16.TabIndex = 62;
            this.label16.Text = "本底";
            // 
            // Ch1_High_V
            // 
            this.Ch1_High_V.Location = new System.Drawing.Point(112, 56);
            this.Ch1_High_V.Name = "Ch1_High_V";
            this.Ch1_High_V.ReadOnly = true;
            this.Ch1_High_V.Size = new System.Drawing.Size(63, 21);
            this.Ch1_High_V.TabIndex = 61;
            this.Ch1_High_V.Leave += new System.EventHandler(this.textBoxText_Leave);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(227, 17);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(41, 12);
            this.label12.TabIndex = 60;
            this.label12.Text = "工程值";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(95, 17);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(41, 12);
            this.label10.TabIndex = 58;
            this.label10.Text = "测量值";
            // 
            // Ch1_Low_Proj
            // 
            this.Ch1_Low_Proj.Location = new System.Drawing.Point(178, 56);
            this.Ch1_Low_Proj.Name = "Ch1_Low_Proj";
            this.Ch1_Low_Proj.ReadOnly = true;
            this.Ch1_Low_Proj.Size = new System.Drawing.Size(63, 21);
            this.Ch1_Low_Proj.TabIndex = 55;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(120, 37);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(41, 12);
            this.label3.TabIndex = 24;
            this.label3.Text = "刻度夹";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(49, 37);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(29, 12);
            this.label4.TabIndex = 15;
            this.label4.Text = "本底";
            // 
            // Ch1_High_Proj
            // 
            this.Ch1_High_Proj.Location = new System.Drawing.Point(244, 56);
            this.Ch1_High_Proj.Name = "Ch1_High_Proj";
            this.Ch1_High_Proj.ReadOnly = true;
            this.Ch1_High_Proj.Size = new System.Drawing.Size(63, 21);
            this.Ch1_High_Proj.TabIndex = 12;
            // 
            // Ch1_Low_V
            // 
            this.Ch1_Low_V.Location = new System.Drawing.Point(46, 56);
            this.Ch1_Low_V.Name = "Ch1_Low_V";
            this.Ch1_Low_V.ReadOnly = true;
            this.Ch1_Low_V.Size = new System.Drawing.Size(63, 21);
            this.Ch1_Low_V.TabIndex = 4;
            this.Ch1_Low_V.Leave += new System.EventHandler(this.textBoxText_Leave);
            // 
            // labelCv1Cali
            // 
            this.labelCv1Cali.AutoSize = true;
            this.labelCv1Cali.Location = new System.Drawing.Point(6, 59);
            this.labelCv1Cali.Name = "labelCv1Cali";
            this.labelCv1Cali.Size = new System.Drawing.Size(41, 12);
            this.labelCv1Cali.TabIndex = 4;
            this.labelCv1Cali.Text = "Curve1";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.Ch1_Std_High);
            this.groupBox2.Controls.Add(this.label19);
            this.groupBox2.Controls.Add(this.Ch1_K);
            this.groupBox2.Controls.Add(this.label18);
            this.groupBox2.Controls.Add(this.labelCv1Std);
            this.groupBox2.Location = new System.Drawing.Point(2, 88);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(313, 64);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            // 
            // Ch1_Std_High
            // 
            this.Ch1_Std_High.Location = new System.Drawing.Point(53, 35);
            this.Ch1_Std_High.Name = "Ch1_Std_High";
            this.Ch1_Std_High.Size = new System.Drawing.Size(72, 21);
            this.Ch1_Std_High.TabIndex = 26;
            this.Ch1_Std_High.Text = "120";
            this.Ch1_Std_High.Leave += new System.EventHandler(this.textBoxText_Leave);
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(197, 19);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(53, 12);
            this.label19.TabIndex = 25;
            this.label19.Text = "刻度系数";
            // 
            // Ch1_K
            // 
            this.Ch1_K.Location = new System.Drawing.Point(197, 35);
            this.Ch1_K.Name = "Ch1_K";
            this.Ch1_K.ReadOnly = true;
            this.Ch1_K.Size = new System.Drawing.Size(72, 21);
            this.Ch1_K.TabIndex = 22;
            this.Ch1_K.Text = "1";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(62, 17);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(53, 12);
            this.label18.TabIndex = 21;
            this.label18.Text = "刻度架值";
            // 
            // labelCv1Std
            // 
            this.labelCv1Std.AutoSize = true;
            this.labelCv1Std.Location = new System.Drawing.Point(6, 40);
            this.labelCv1Std.Name = "labelCv1Std";
            this.labelCv1Std.Size = new System.Drawing.Size(41, 12);
            this.labelCv1Std.TabIndex = 4;
            this.labelCv1Std.Text = "Curve1";
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.progressBar1.Location = new System.Drawing.Point(9, 228);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(223, 12);
            this.progressBar1.TabIndex = 5;
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.comboBoxRadioSN);
            this.groupBox3.Controls.Add(this.label15);
            this.groupBox3.Controls.Add(this.comboBoxCalitype);
            this.groupBox3.Controls.Add(this.label14);
            this.groupBox3.Controls.Add(this.comboBoxToolSN);
            this.groupBox3.Controls.Add(this.label13);
            this.groupBox3.Location = new System.Drawing.Point(4, 254);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(311, 59);
            this.groupBox3.TabIndex = 6;
            this.groupBox3.TabStop = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(5, 36);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 12);
            this.label2.TabIndex = 13;
            this.label2.Text = "放射源号";
            // 
            // comboBoxRadioSN
            // 
            this.comboBoxRadioSN.FormattingEnabled = true;
            this.comboBoxRadioSN.Location = new System.Drawing.Point(64, 32);
            this.comboBoxRadioSN.Name = "comboBoxRadioSN";
            this.comboBoxRadioSN.Size = new System.Drawing.Size(103, 20);
            this.comboBoxRadioSN.TabIndex = 12;
            this.comboBoxRadioSN.Text = "001";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(175, 18);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(53, 12);
            this.label15.TabIndex = 10;
            this.label15.Text = "刻度类型";
            // 
            // comboBoxCalitype
            // 
            this.comboBoxCalitype.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCalitype.FormattingEnabled = true;
            this.comboBoxCalitype.Items.AddRange(new object[] {
            "主刻度",
            "主刻度校验",
            "测前刻度检查",
            "测后刻度检查",
            "输入刻度",
            "缺省刻度"});
            this.comboBoxCalitype.Location = new System.Drawing.Point(174, 32);
            this.comboBoxCalitype.Name = "comboBoxCalitype";
            this.comboBoxCalitype.Size = new System.Drawing.Size(137, 20);
            this.comboBoxCalitype.TabIndex = 9;
            this.comboBoxCalitype.SelectedIndexChanged += new System.EventHandler(this.comboBoxCalitype_SelectedIndexChanged);
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(6, 14);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(53, 12);
            this.label14.TabIndex = 8;
            this.label14.Text = "仪器编号";
            // 
            // comboBoxToolSN
            // 
            this.comboBoxToolSN.FormattingEnabled = true;
            this.comboBoxToolSN.Location = new System.Drawing.Point(64, 10);
            this.comboBoxToolSN.Name = "comboBoxToolSN";
            this.comboBoxToolSN.Size = new System.Drawing.Size(103, 20);
            this.comboBoxToolSN.TabIndex = 7;
            this.comboBoxToolSN.Text = "001";
            this.comboBoxToolSN.SelectedIndexChanged += new System.EventHandler(this.comboBoxToolSN_SelectedIndexChanged);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(8, 29);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(11, 12);
            this.label13.TabIndex = 7;
            this.label13.Text = " ";
            // 
            // buttonInput
            // 
            this.buttonInput.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonInput.Location = new System.Drawing.Point(2, 318);
            this.buttonInput.Name = "buttonInput";
            this.buttonInput.Size = new System.Drawing.Size(54, 23);
            this.buttonInput.TabIndex = 7;
            this.buttonInput.Text = "输入";
            this.buttonInput.UseVisualStyleBackColor = true;
            this.buttonInput.Click += new System.EventHandler(this.buttonInput_Click);
            // 
            // buttonSample
            // 
            this.buttonSample.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonSample.Location = new System.Drawing.Point(65, 319);
            this.buttonSample.Name = "buttonSample";
            this.buttonSample.Size = new System.Drawing.Size(54, 23);
            this.buttonSample.TabIndex = 8;
            this.buttonSample.Text = "采样";
            this.buttonSample.UseVisualStyleBackColor = true;
            this.buttonSample.Click += new System.EventHandler(this.buttonSample_Click);
            // 
            // buttonSave
            // 
            this.buttonSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonSave.Location = new System.Drawing.Point(128, 319);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(54, 23);
            this.buttonSave.TabIndex = 9;
            this.buttonSave.Text = "保存";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonPrint
            // 
            this.buttonPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonPrint.ContextMenuStrip = this.PrintMenu;
            this.buttonPrint.Location = new System.Drawing.Point(191, 319);
            this.buttonPrint.Name = "buttonPrint";
            this.buttonPrint.Size = new System.Drawing.Size(54, 23);
            this.buttonPrint.TabIndex = 10;
            this.buttonPrint.Text = "打印";
            this.buttonPrint.UseVisualStyleBackColor = true;
            this.buttonPrint.Click += new System.EventHandler(this.buttonPrint_Click);
            // 
            // PrintMenu
            // 
            this.PrintMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuItemPrintCurrent,
            this.MenuItemPrintALL});
            this.PrintMenu.Name = "PrintMenu";
            this.PrintMenu.Size = new System.Drawing.Size(173, 48);
            // 
            // MenuItemPrintCurrent
            // 
            this.MenuItemPrintCurrent.Name = "MenuItemPrintCurrent";
            this.MenuItemPrintCurrent.Size = new System.Drawing.Size(172, 22);
            this.MenuItemPrintCurrent.Text = "打印当前刻度报告";
            this.MenuItemPrintCurrent.Click += new System.EventHandler(this.MenuItemPrintCurrent_Click);
            // 
            // MenuItemPrintALL
            // 
            this.MenuItemPrintALL.Name = "MenuItemPrintALL";
            this.MenuItemPrintALL.Size = new System.Drawing.Size(172, 22);
            this.MenuItemPrintALL.Text = "打印全部刻度报告";
            this.MenuItemPrintALL.Click += new System.EventHandler(this.MenuItemPrintALL_Click);
            // 
            // textBoxCh1Disp
            // 
            this.textBoxCh1Disp.Location = new System.Drawing.Point(468, 226);
            this.textBoxCh1Disp.Name = "textBoxCh1Disp";
            this.textBoxCh1Disp.ReadOnly = true;
            this.textBoxCh1Disp.Size = new System.Drawing.Size(58, 21);
            this.textBoxCh1Disp.TabIndex = 43;
            // 
            // labelCh1Disp
            // 
            this.labelCh1Disp.AutoSize = true;
            this.labelCh1Disp.Location = new System.Drawing.Point(439, 229);
            this.labelCh1Disp.Name = "labelCh1Disp";
            this.labelCh1Disp.Size = new System.Drawing.Size(23, 12);
            this.labelCh1Disp.TabIndex = 42;
            this.labelCh1Disp.Text = "CH1";
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(239, 213);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(71, 12);
            this.label1.TabIndex = 51;
            this.label1.Text = "采样时间[S]";
            // 
            // numericUpDown1
            // 
            this.numericUpDown1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.numericUpDown1.Location = new System.Drawing.Point(241, 228);
            this.numericUpDown1.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.numericUpDown1.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Size = new System.Drawing.Size(69, 21);
            this.numericUpDown1.TabIndex = 52;
            this.numericUpDown1.Value = new decimal(new int[] {
            120,
            0,
            0,
            0});
            // 
            // labelCaliTip
            // 
            this.labelCaliTip.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelCaliTip.AutoSize = true;
            this.labelCaliTip.Location = new System.Drawing.Point(11, 213);
            this.labelCaliTip.Name = "labelCaliTip";
            this.labelCaliTip.Size = new System.Drawing.Size(53, 12);
            this.labelCaliTip.TabIndex = 53;
            this.labelCaliTip.Text = "刻度提示";
            // 
            // buttonInputOK
            // 
            this.buttonInputOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonInputOK.Location = new System.Drawing.Point(2, 318);
            this.buttonInputOK.Name = "buttonInputOK";
            this.buttonInputOK.Size = new System.Drawing.Size(54, 23);
            this.buttonInputOK.TabIndex = 54;
            this.buttonInputOK.Text = "确定";
            this.buttonInputOK.UseVisualStyleBackColor = true;
            this.buttonInputOK.Click += new System.EventHandler(this.buttonInputOK_Click);
            // 
            // buttonExit
            // 
            this.buttonExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonExit.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonExit.Location = new System.Drawing.Point(254, 319);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new System.Drawing.Size(54, 23);
            this.buttonExit.TabIndex = 62;
            this.buttonExit.Text = "退出";
            this.buttonExit.UseVisualStyleBackColor = true;
            this.buttonExit.Click += new System.EventHandler(this.buttonExit_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonDelete.Location = new System.Drawing.Point(595, 319);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(54, 23);
            this.buttonDelete.TabIndex = 64;
            this.buttonDelete.Text = "删除";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.radioJig);
            this.groupBox4.Controls.Add(this.radioBKG);
            this.groupBox4.Location = new System.Drawing.Point(351, 292);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(244, 43);
            this.groupBox4.TabIndex = 63;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "采样点选择";
            // 
            // radioJig
            // 
            this.radioJig.AutoSize = true;
            this.radioJig.Location = new System.Drawing.Point(113, 20);
            this.radioJig.Name = "radioJig";
            this.radioJig.Size = new System.Drawing.Size(59, 16);
            this.radioJig.TabIndex = 1;
            this.radioJig.Text = "刻度夹";
            this.radioJig.UseVisualStyleBackColor = true;
            this.radioJig.CheckedChanged += new System.EventHandler(this.radioJig_CheckedChanged);
            // 
            // radioBKG
            // 
            this.radioBKG.AutoSize = true;
            this.radioBKG.Checked = true;
            this.radioBKG.Location = new System.Drawing.Point(8, 20);
            this.radioBKG.Name = "radioBKG";
            this.radioBKG.Size = new System.Drawing.Size(47, 16);
            this.radioBKG.TabIndex = 0;
            this.radioBKG.TabStop = true;
            this.radioBKG.Text = "本底";
            this.radioBKG.UseVisualStyleBackColor = true;
            this.radioBKG.CheckedChanged += new System.EventHandler(this.radioBKG_CheckedChanged);
            // 
            // caliCh1
            // 
            this.caliCh1.BackColor = System.Drawing.Color.AliceBlue;
            this.caliCh1.Location = new System.Drawing.Point(321, 5);
            this.caliCh1.Name = "caliCh1";
            this.caliCh1.Size = new System.Drawing.Size(321, 215);
            this.caliCh1.TabIndex = 38;
            // 
            // DispForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(649, 347);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.buttonExit);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.labelCaliTip);
            this.Controls.Add(this.textBoxCh1Disp);
            this.Controls.Add(this.numericUpDown1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelCh1Disp);
            this.Controls.Add(this.buttonPrint);
            this.Controls.Add(this.caliCh1);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.buttonSample);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.buttonInput);
            this.Controls.Add(this.buttonInputOK);
            this.Name = "DispForm";
            this.ShowInTaskbar = false;
            this.Text = "自然伽马刻度";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.GrForm_FormClosed);
            this.Load += new System.EventHandler(this.GrForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.PrintMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
