/*
 * Runs a calibration with a single curve. On load it finds the current calibration item's curve
 * and raw origin channel in the shared data set and attaches to three named shared-memory blocks.
 * A timer then reads the latest raw value from those blocks. Sampling averages timer readings over
 * a chosen number of seconds, once for a background point and once for a jig point; when both
 * exist, ComputeKB derives the coefficient and projected values. In Input mode the two measured
 * values are typed in instead and computed on OK. Results are stored per tool and source in
 * ".cali" files through Cali, and printing calls a report method loaded by reflection in the
 * constructor.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ShareMem;
using System.Runtime.InteropServices;
using System.Reflection;

namespace Calibration
{
    
    
    
    public partial class DispForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Sizes every per-channel array below; with a value of 1 only index 0 exists, and the
        /// load, timer and save code read index 0 directly.
        /// </summary>
        private const int MAX_CURVE_NUM = 1;

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox Ch1_Low_V;
        private System.Windows.Forms.Label labelCv1Cali;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox Ch1_High_Proj;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label labelCv1Std;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.ComboBox comboBoxToolSN;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.ComboBox comboBoxCalitype;
        private System.Windows.Forms.Button buttonInput;
        private System.Windows.Forms.Button buttonSample;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Button buttonPrint;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// The three blocks are created by name in CreateShareMem and closed in FreeShareMem when
        /// the form closes.
        /// </summary>
        SharedMemoryEx OrigMem = new SharedMemoryEx();
        SharedMemoryEx CommMem = new SharedMemoryEx();
        SharedMemoryEx PosMem = new SharedMemoryEx();
        /// <summary>
        /// CommBuf is replaced by the shared-memory copy in CreateShareMem, so it must not be read
        /// before that runs; PosBuf is re-read from its block on every GetOrigData call.
        /// </summary>
        public COMM_BUF CommBuf = new COMM_BUF();
        public POS_BUF PosBuf = new POS_BUF();

        private AxCali.CaliCurve caliCh1;
        /// <summary>
        /// Holds the values shared by computation, file loading, saving and printing, including the
        /// current calibration type.
        /// </summary>
        CaliData Cali = new CaliData();
        int CurveNum;
        private System.Windows.Forms.TextBox textBoxCh1Disp;
        private System.Windows.Forms.Label labelCh1Disp;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown numericUpDown1;
        private System.Windows.Forms.Label labelCaliTip;
        private System.Windows.Forms.Button buttonInputOK;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox Ch1_Low_Proj;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TextBox Ch1_High_V;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.TextBox Ch1_K;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBoxRadioSN;
        private System.Windows.Forms.TextBox Ch1_Std_High;
        private System.Windows.Forms.ContextMenuStrip PrintMenu;
        private System.Windows.Forms.ToolStripMenuItem MenuItemPrintCurrent;
        private System.Windows.Forms.ToolStripMenuItem MenuItemPrintALL;
        private System.Windows.Forms.Button buttonExit;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.RadioButton radioBKG;
        private System.Windows.Forms.RadioButton radioJig;
        /// <summary>
        /// Origin index per curve; -1 means no channel, and the timer then skips reading shared
        /// memory.
        /// </summary>
        int[] CH_OrigPtr = new int[MAX_CURVE_NUM];
        int[] CurveNo = new int[MAX_CURVE_NUM];
        float[] SampleCHVal = new float[MAX_CURVE_NUM];
        float[] SampleSum = new float[MAX_CURVE_NUM];
         
        /// <summary>
        /// 1 selects the background point and 2 the jig point; the same value is used as a bit in
        /// CompleteFlag.
        /// </summary>
        int SampleCount = 1;
        /// <summary>
        /// Bit mask of finished points: 1 is background, 2 is jig, and 3 means both, which triggers
        /// ComputeKB.
        /// </summary>
        int CompleteFlag = 0;

        bool IfSample = false;
        /// <summary>
        /// Timer period in milliseconds, also used as the progress-bar step; with 500 ms a 120 s
        /// sample takes 240 ticks.
        /// </summary>
        int timeUnit = 500;
        int SampleTotal;
        int nSecond;
        String CaliFilePath;
        String CaliFileName;
        /// <summary>
        /// Backslashes are swapped for the platform separator so the path also works where the
        /// separator differs.
        /// </summary>
        String BootDir = @"D:\Ace\Cali\".Replace('\\', System.IO.Path.DirectorySeparatorChar);
        AceControl AceCtrl;

        /// <summary>
        /// When this is false, buttonInputOK_Click restores editing and returns early, then sets it
        /// back to true.
        /// </summary>
        bool Successed = true;

        #region 刻度计算模块
        /// <summary>
        /// Captured at load so the tip colour can be restored after a red input-error message.
        /// </summary>
        Color CaliTipForeColor;
        String OldCaliTip = "";
        string CaliDllDir = @"D:\Ace\Bin\CaliDll\".Replace('\\', System.IO.Path.DirectorySeparatorChar);
        string CaliReportDll = "CaliReport.dll";
        /// <summary>
        /// Filled by LoadCaliReportAssembly and left null if loading fails; PrintReport checks the
        /// method for null before it invokes anything.
        /// </summary>
        private MethodInfo Method_Print_Cali_Report;
        private Type rTypeCaliReport;
        private object rObjExportFun;
        #endregion

        /// <summary>
        /// Raised by buttonSave_Click only after SaveCaliFile succeeds.
        /// </summary>
        public event System.EventHandler SaveCaliData;
        
        /// <summary>
        /// The wrapper is created before InitializeComponent. A failure to load the report assembly
        /// only shows a message, so the form is still built.
        /// </summary>
        public DispForm(object theAceCtrl)
		{
            AceCtrl = new AceControl(theAceCtrl);
			InitializeComponent();
            LoadCaliReportAssembly();
		}

		/// <summary>
		/// The order matters here. The directory must exist before InitToolNum lists its files, and
		/// CreateShareMem must run before CommBuf.CalMsg is read, because until then CommBuf is a
		/// default value.
		/// </summary>
		private void GrForm_Load(object sender, System.EventArgs e)
		{
            int i;
            CaliFilePath = BootDir + "GR" + System.IO.Path.DirectorySeparatorChar;
            System.IO.DirectoryInfo dir;

            dir = new System.IO.DirectoryInfo(CaliFilePath);
            if (!dir.Exists) dir.Create();
            InitToolNum();
            CreateShareMem();
            int CurCaliIndex;
            CurCaliIndex = CommBuf.CalMsg.CurCaliIndex;

            CurveNum = CommBuf.CalMsg.Item[CurCaliIndex].CurveNum;
            int ToolIndex = CommBuf.CalMsg.Item[CurCaliIndex].ToolIndex;
            System.Data.DataTable ParamTable = AceCtrl.DS.Tables["TOOL"];
            // Matches the tool index as text against the TOOLINDEX column; if several rows match,
            // the last one wins.
            for (i = 0; i < ParamTable.Rows.Count; i++)
            {
                if (ToolIndex.ToString() == ParamTable.Rows[i]["TOOLINDEX"].ToString().ToLower())
                {
                    Cali.ToolNum = ParamTable.Rows[i]["SN"].ToString();
                    Cali.ToolName = ParamTable.Rows[i]["Label"].ToString();
                }
            }
            Cali.FormatFile = "GR.xml";

            // Clamps the curve count to 0..MAX_CURVE_NUM so the loops below stay inside the
            // arrays.
            if (CurveNum < 0) CurveNum = 0;
            if (CurveNum > MAX_CURVE_NUM) CurveNum = MAX_CURVE_NUM;

            for (i = 0; i < MAX_CURVE_NUM; i++) CH_OrigPtr[i] = -1;

            String CalibString;
            int ptrOrigin = 0;
            // Looks up each curve's ORIG1 name by primary key in ORIGIN. If no row is found,
            // ptrOrigin keeps its earlier value (0 at first), and that value is stored for the
            // curve.
            for (i = 0; i < CurveNum; i++)
            {
                CurveNo[i] = CommBuf.CalMsg.Item[CurCaliIndex].CurveIndex[i];
                CalibString = AceCtrl.DS.Tables["CURVE"].Rows[CurveNo[i]]["ORIG1"].ToString();
                DataRow rowOrigin = AceCtrl.DS.Tables["ORIGIN"].Rows.Find(CalibString);
                if (rowOrigin != null)
                {
                    ptrOrigin = int.Parse(rowOrigin["ORIGININDEX"].ToString());
                    Cali.CurveName = AceCtrl.DS.Tables["CURVE"].Rows[CurveNo[i]]["LABEL"].ToString();
                    Cali.CurveUnit = AceCtrl.DS.Tables["CURVE"].Rows[CurveNo[i]]["UNIT"].ToString();
                    Cali.Orig1Name = AceCtrl.DS.Tables["CURVE"].Rows[CurveNo[i]]["ORIG1"].ToString();
                    Cali.Orig1Unit = rowOrigin["UNIT"].ToString();
                }
                CH_OrigPtr[i] = ptrOrigin;
            }
            // The labels always come from curve slot 0 and its origin row.
            labelCv1Cali.Text = AceCtrl.DS.Tables["CURVE"].Rows[CurveNo[0]]["LABEL"].ToString();
            labelCv1Std.Text = AceCtrl.DS.Tables["CURVE"].Rows[CurveNo[0]]["LABEL"].ToString();
            labelCh1Disp.Text = AceCtrl.DS.Tables["ORIGIN"].Rows[CH_OrigPtr[0]]["LABEL"].ToString();
            // Setting the index raises comboBoxCalitype_SelectedIndexChanged, which loads the main
            // calibration from the selected file if that file exists.
            comboBoxCalitype.SelectedIndex = 0;
            if (comboBoxToolSN.Items.Count > 0) comboBoxToolSN.SelectedIndex = 0;

            // Overrides the designer interval with timeUnit, so the sampling arithmetic in
            // timer1_Tick matches the actual tick period.
            timer1.Interval = timeUnit;
            timer1.Start();
            CaliTipForeColor = labelCaliTip.ForeColor;
            // Starting state: sampling, saving and printing stay disabled, and the selectors stay
            // locked, until Input and then OK are pressed.
            EnableSavePrintSample(false);
            VisibleInputAndInputOK(true);
            EnableToolSNRadioSNCaliType(false);
            Ch1_Std_High.ReadOnly = true;
		}

		/// <summary>
		/// Each block is sized from its struct. CommBuf is read from its block, OrigBufferMax is
		/// set to a fixed size, the origin buffer is created at that size, and both structs are
		/// written back so the block holds the new maximum.
		/// </summary>
		private void CreateShareMem()
		{
            PosMem.Create(Marshal.SizeOf(PosBuf), "PosBuffer");
            CommMem.Create(Marshal.SizeOf(CommBuf), "CommBuffer");
            CommBuf = (COMM_BUF)Marshal.PtrToStructure(new IntPtr(CommMem.Address), typeof(COMM_BUF));
            CommBuf.BufferRecord.OrigBufferMax = 6640000;
            OrigMem.Create((int)CommBuf.BufferRecord.OrigBufferMax, "OrigBuffer");
            Marshal.StructureToPtr(CommBuf, new IntPtr(CommMem.Address), false);
            Marshal.StructureToPtr(PosBuf, new IntPtr(PosMem.Address), false);
		}

		private void FreeShareMem()
		{
            OrigMem.Close();
            CommMem.Close();
            PosMem.Close();
		}

		/// <summary>
		/// Reads the newest float for one origin channel. The record start is WritePtr minus the
		/// record length, wrapped by the buffer size. Example: WritePtr 100, length 40, max 1000
		/// gives offset 60. With WritePtr 20, the unsigned subtraction wraps, and adding 1000
		/// brings it back, so the result is 980. RealOrigPtr[OrigSel] then adds the channel's
		/// offset inside the record.
		/// </summary>
		private float GetOrigData(int OrigSel)
		{
            float val = 0.0f;
            PosBuf = (POS_BUF)Marshal.PtrToStructure(new IntPtr(PosMem.Address), typeof(POS_BUF));
            uint RecordLengthOriginal;
            uint BufferMax;
            RecordLengthOriginal = CommBuf.BufferRecord.OrigRecordL;			
            BufferMax = CommBuf.BufferRecord.OrigBufferMax;
            // Forcing 1 keeps the modulo from dividing by zero.
            if (BufferMax == 0) BufferMax = 1;
			uint OffsetOrigin;
            OffsetOrigin = (PosBuf.WritePtr - RecordLengthOriginal + BufferMax) % BufferMax;
			OffsetOrigin += (uint)CommBuf.BufferRecord.RealOrigPtr[OrigSel];
            val = (float)Marshal.PtrToStructure(new IntPtr(OrigMem.Address + (int)OffsetOrigin), typeof(float));
			return val;
		}

        /// <summary>
        /// The timer is stopped first so that no tick reads shared memory after it is closed.
        /// </summary>
        private void GrForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            timer1.Stop();
            FreeShareMem();
        }

        /// <summary>
        /// Shows the form modelessly.
        /// </summary>
        public void DoCali()
        {
            Show();
        }

        #region 与Ui的操作有关

        /// <summary>
        /// Passing true locks both measured-value boxes.
        /// </summary>
        void SampleValueReadOnly(bool Flag)
        {
            Ch1_Low_V.ReadOnly = Flag;
            Ch1_High_V.ReadOnly = Flag;
        }

        /// <summary>
        /// Input and OK share one location, so exactly one of them is visible: true shows Input and
        /// false shows OK.
        /// </summary>
        void VisibleInputAndInputOK(bool Flag)
        {
            buttonInputOK.Visible = !Flag;
            buttonInput.Visible = Flag;
        }

        /// <summary>
        /// Enters edit mode. Clearing IfSample and stopping the timer cancel any sampling in
        /// progress and freeze the live display until OK.
        /// </summary>
        private void buttonInput_Click(object sender, EventArgs e)
        {
            // The combo index is cast straight to CaliType, so the order of the designer list and
            // the enum's numeric values must stay in step.
            Cali.type =(CaliType)comboBoxCalitype.SelectedIndex;
            IfSample = false;
            progressBar1.Value = 0;

            Ch1_Std_High.ReadOnly = false;
            VisibleInputAndInputOK(false);
            if(Cali.type ==  CaliType.Input) SampleValueReadOnly(false);
            EnableToolSNRadioSNCaliType(true);
            EnableSavePrintSample(false);
            timer1.Stop();
            // Saved here and restored by buttonInputOK_Click.
            OldCaliTip = labelCaliTip.Text;
        }

        /// <summary>
        /// Validation on leaving a box. If the text is not a float, the tip turns red and focus
        /// goes back to the box.
        /// </summary>
        private void textBoxText_Leave(object sender, EventArgs e)
        {
            float val = 0;
            Color OldColor = labelCaliTip.ForeColor;
            if (!float.TryParse(((TextBox)sender).Text, out val))
            {
                labelCaliTip.ForeColor = Color.Red;
                labelCaliTip.Text = "输入数据格式有误，请重新输入!";
                ((TextBox)sender).Focus();
            }
            else
            {
                labelCaliTip.Text = "";
                labelCaliTip.ForeColor = OldColor;
            }
        }

        private void buttonInputOK_Click(object sender, System.EventArgs e)
        {
            //输入刻度时，按了刻度按钮后需要得到碘度架种类 和 当前刻度类型 
            Cali.type = (CaliType)comboBoxCalitype.SelectedIndex;
            // The source number is taken from whatever text is in the combo box, even if that text
            // is not in the list.
            Cali.SourceNum = comboBoxRadioSN.Text;
            //输入刻度时需要--------Start
            Ch1_Std_High.ReadOnly = true;
            SampleValueReadOnly(true);
            EnableToolSNRadioSNCaliType(false);
            // TryParse sets the result to 0 when parsing fails. A reference of 0 then gives
            // ComputeKB a K of 0.
            float.TryParse(Ch1_Std_High.Text,out Cali.HIGH_STD);
            if (Cali.type == CaliType.Input)
            {
                // Only Input mode takes the typed measured values and computes from them; other
                // types keep their sampled or loaded values.
                float.TryParse(Ch1_Low_V.Text, out Cali.LOW_CALI); 
                float.TryParse(Ch1_High_V.Text, out Cali.HIGH_CALI);
                ComputeKB();
            }
            //输入刻度时需要--------End
            if(!Successed)
            {
                Ch1_Std_High.ReadOnly = false;
                if (Cali.type == CaliType.Input) SampleValueReadOnly(false);
                Successed = true;
                return;
            }
            // Sample, save and print become available only after OK succeeds.
            EnableSavePrintSample(true);

            Ch1_Std_High.ReadOnly = true;
            SampleValueReadOnly(true);
            labelCaliTip.ForeColor = CaliTipForeColor;
            labelCaliTip.Text = OldCaliTip;
            VisibleInputAndInputOK(true);
            //所有的计算需要 自己刻度本底，刻度夹--------Start
            if (Cali.type ==  CaliType.Calibrate || Cali.type ==  CaliType.Verify || Cali.type == CaliType.Before || Cali.type == CaliType.After)
            {
                // The timer restarts only for the four sampled types; Input and Default leave the
                // live reading stopped.
                timer1.Start();
            }
            //所有的计算需要 自己刻度本底，刻度夹--------End
        }

        void EnableSavePrintSample(bool Enable)
        {
            buttonPrint.Enabled = Enable;
            buttonSample.Enabled = Enable;
            buttonSave.Enabled = Enable;
        }

        void EnableToolSNRadioSNCaliType(bool Enable)
        {
            comboBoxRadioSN.Enabled = Enable;
            comboBoxToolSN.Enabled = Enable;
            comboBoxCalitype.Enabled = Enable;
        }

        /// <summary>
        /// Case-insensitive check of the typed tool number against the list entries.
        /// </summary>
        bool ToolSnExist()
        {
            bool bRet = false;
            string Str = comboBoxToolSN.Text.ToLower();
            for (int i = 0; i < comboBoxToolSN.Items.Count; i++)
            {
                if (Str == comboBoxToolSN.Items[i].ToString().ToLower())
                {
                    bRet = true;
                    break;
                }
            }
            return bRet;
        }

        /// <summary>
        /// Reloads the file for the new tool using the calibration type currently selected.
        /// </summary>
        private void comboBoxToolSN_SelectedIndexChanged(object sender, EventArgs e)
        {
            CaliType CaliMode = (CaliType)comboBoxCalitype.SelectedIndex;
            LoadCaliFile(CaliMode,false);
        }

        /// <summary>
        /// Switching type decides whether the measured-value boxes can be edited, and Input also
        /// stops live reading. Clearing CompleteFlag means both points must be sampled again before
        /// ComputeKB runs from the timer.
        /// </summary>
        private void comboBoxCalitype_SelectedIndexChanged(object sender, EventArgs e)
        {
            Cali.type = (CaliType)comboBoxCalitype.SelectedIndex;
            if (Cali.type == CaliType.Input)
            {
                SampleValueReadOnly(false);
                timer1.Stop();
            }
            else SampleValueReadOnly(true);
            
            LoadCaliFile(Cali.type,false);
            CompleteFlag = 0;
        }
        /// <summary>
        /// File names have the form "tool&amp;source.cali" and are split at the last '&amp;'. For
        /// example, "A12&amp;003.cali" gives tool "A12" and source "003". Both lists get one entry
        /// per file in the same order, so the same index pairs a tool with its source, and a tool
        /// with several sources appears more than once.
        /// </summary>
        void InitToolNum()
        {
            string[] CaliFiles = System.IO.Directory.GetFiles(CaliFilePath);
            comboBoxToolSN.Items.Clear();
            comboBoxRadioSN.Items.Clear();
            foreach (string FileName in CaliFiles)
            {


                if (System.IO.Path.GetExtension(FileName).ToLower() == ".cali")
                {
                    string ToolSN = System.IO.Path.GetFileNameWithoutExtension(FileName);
                    string RadioSN = ToolSN.Substring(ToolSN.LastIndexOf('&') + 1);
                    ToolSN = ToolSN.Substring(0, ToolSN.LastIndexOf('&'));
                    comboBoxToolSN.Items.Add(ToolSN);
                    comboBoxRadioSN.Items.Add(RadioSN);
                }
            }
            if (comboBoxToolSN.Items.Count > 0)
            {
                // Selecting index 0 fires comboBoxToolSN_SelectedIndexChanged, which loads a file
                // before the source list gets its selection below, using whatever source text is
                // current.
                comboBoxToolSN.SelectedIndex = 0;
                buttonPrint.Enabled = true;
            }
            else
            {
                buttonPrint.Enabled = false;
            }
            if (comboBoxRadioSN.Items.Count > 0) comboBoxRadioSN.SelectedIndex = 0;
        }
        /// <summary>
        /// Builds the path from the two combo texts. The check types need an existing file: without
        /// one, a message is shown and the type is reset to the main calibration, which raises the
        /// selection handler again. Returns true only after the values are loaded into the boxes;
        /// InputFlag true skips the load.
        /// </summary>
        bool LoadCaliFile(CaliType cali_type,bool InputFlag)
        {
            string FileName;
            
            FileName = CaliFilePath + comboBoxToolSN.Text + "&" + comboBoxRadioSN.Text + ".cali";
            switch (cali_type)
            {
                case CaliType.Verify:case CaliType.Before:case CaliType.After:
                    if (!System.IO.File.Exists(FileName))
                    {
                        System.Windows.Forms.MessageBox.Show("做刻度检查前，请先做主刻度.");
                        comboBoxCalitype.SelectedIndex = 0;
                        return false;
                    }
                    break;
            }
            if (!System.IO.File.Exists(FileName) || InputFlag) return false;
            Cali.OpenConnect(FileName);
            Cali.LoadTable(cali_type);
            Cali.CloseConnect();

            Ch1_K.Text = Cali.K.ToString();
            Ch1_Low_V.Text = Cali.LOW_CALI.ToString();
            Ch1_High_V.Text = Cali.HIGH_CALI.ToString();
            Ch1_Low_Proj.Text = Cali.LOW_PROJ.ToString();
            Ch1_High_Proj.Text = Cali.HIGH_PROJ.ToString();

            Ch1_Std_High.Text = Cali.HIGH_STD.ToString();
            return true;
        }
        /// <summary>
        /// For Calibrate and Input: K = HIGH_STD / (HIGH_CALI - LOW_CALI), and B = 0. For example,
        /// a background of 30, a jig reading of 90 and a reference of 120 give K = 2, LOW_PROJ = 60
        /// and HIGH_PROJ = 180. A zero difference is replaced by 1, so K equals the reference.
        /// </summary>
        void ComputeKB()
        {
            float CaliDiff;
            if (Cali.type == CaliType.Calibrate || Cali.type == CaliType.Input)
            {
                CaliDiff = Cali.HIGH_CALI - Cali.LOW_CALI;
                if (CaliDiff == 0) CaliDiff = 1;
                Cali.K = Cali.HIGH_STD / CaliDiff;
                Cali.B = 0.0f;
                Cali.LOW_PROJ = Cali.LOW_CALI * Cali.K;
                Cali.HIGH_PROJ = Cali.HIGH_CALI * Cali.K;
                Cali.LOW_ERROR = 0.0f;
                Cali.HIGH_ERROR = 0.0f;
            }
            else
            {
                // Check types reuse the loaded K and B. HIGH_ERROR is the percentage deviation of
                // the projected difference from the reference. Example: K = 2, B = 0, readings 30
                // and 92, reference 120 give a difference of 124, so the error is (124 - 120) /
                // 120 = 3.33%.
                Cali.LOW_PROJ = Cali.LOW_CALI * Cali.K + Cali.B;
                Cali.HIGH_PROJ = Cali.HIGH_CALI * Cali.K + Cali.B;
                Cali.LOW_ERROR = 0.0f;
                Cali.HIGH_ERROR = (Cali.HIGH_PROJ - Cali.LOW_PROJ - Cali.HIGH_STD) / Cali.HIGH_STD;
                // LOW_ERROR is always 0 here, so scaling it leaves it at 0.
                Cali.LOW_ERROR *= 100;
                Cali.HIGH_ERROR *= 100;
            }

            Ch1_K.Text = Cali.K.ToString();
            Ch1_Low_Proj.Text = Cali.LOW_PROJ.ToString();
            Ch1_High_Proj.Text = Cali.HIGH_PROJ.ToString();
        }

        /// <summary>
        /// On each tick the newest raw value is read, shown and plotted. While sampling is active,
        /// the value is also added to a running sum.
        /// </summary>
        private void timer1_Tick(object sender, System.EventArgs e)
        {
            if (CH_OrigPtr[0] > -1)
            {
                SampleCHVal[0] = GetOrigData(CH_OrigPtr[0]);
            }
            textBoxCh1Disp.Text = SampleCHVal[0].ToString();
            caliCh1.DrawCurve(2, 2000.0F, 0.0F, SampleCHVal[0]);
            if (IfSample)
            {
                SampleSum[0] = SampleSum[0] + SampleCHVal[0];
                SampleTotal++;
                if (SampleCount == 1) labelCaliTip.Text = "正在进行本底刻度采样...";
                else labelCaliTip.Text = "正在进行刻度夹采样...";
                progressBar1.PerformStep();
                // The sample ends when the elapsed ticks cover the chosen time. With 120 s and 500
                // ms per tick, it ends at tick 240, and the average is the sum divided by 240.
                if (SampleTotal * timeUnit >= nSecond*1000)
                {
                    switch (SampleCount)
                    {
                        case 1:
                            Cali.LOW_CALI = SampleSum[0] / SampleTotal;
                            Ch1_Low_V.Text = Cali.LOW_CALI.ToString();
                            break;
                        case 2:
                            Cali.HIGH_CALI = SampleSum[0] / SampleTotal;
                            Ch1_High_V.Text = Cali.HIGH_CALI.ToString();
                            break;
                    }
                    // ORs in this point's bit. Background followed by jig gives 1 | 2 = 3, and
                    // only then is K computed.
                    CompleteFlag |= SampleCount;
                    IfSample = false;
                    if (CompleteFlag == (1 + 2))
                    {
                        labelCaliTip.Text = "采样完成！";
                        ComputeKB();
                    }
                    // Re-enables the point selection and the buttons that buttonSample_Click
                    // disabled.
                    radioBKG.Enabled = true;
                    radioJig.Enabled = true;
                    EnableSavePrintSample(true);
                    progressBar1.Value = 0;
                }
            }
        }

        /// <summary>
        /// Selects the background point, which stores into LOW_CALI.
        /// </summary>
        private void radioBKG_CheckedChanged(object sender, System.EventArgs e)
        {
            SampleCount = 1;
            labelCaliTip.Text = "准备本底采样，等数值稳定后，进行采样...";
        }

        /// <summary>
        /// Selects the jig point, which stores into HIGH_CALI.
        /// </summary>
        private void radioJig_CheckedChanged(object sender, System.EventArgs e)
        {
            SampleCount = 2;
            labelCaliTip.Text = "准备刻度夹采样，等数值稳定后，进行采样...";
        }

        /// <summary>
        /// The progress maximum is in milliseconds, and the step is timeUnit, so the bar fills on
        /// the tick that ends sampling.
        /// </summary>
        private void buttonSample_Click(object sender, System.EventArgs e)
        {
            nSecond = (int)(numericUpDown1.Value);
            progressBar1.Maximum = nSecond * 1000;
            progressBar1.Minimum = 0;
            progressBar1.Step = timeUnit;
            progressBar1.Value = 0;
            Cali.SampleTime = nSecond* 1000;
            
            IfSample = true;
            SampleTotal = 0;
            for (int i=0;i<MAX_CURVE_NUM;i++)
            {
                SampleSum[i] = 0.0f;
            }
            comboBoxToolSN.Enabled = false;
            comboBoxCalitype.Enabled = false;
            
            // Clears only the bit of the point being resampled. For example, a flag of 3 becomes 1
            // when the jig is redone, so the background result stays valid.
            CompleteFlag &= ~SampleCount;
            EnableSavePrintSample(false);
            radioBKG.Enabled = false;
            radioJig.Enabled = false;
 	}
        /// <summary>
        /// After a successful file save, only Calibrate, Input and Default write K and B into curve
        /// 0's COEF1 and COEF2; check types leave the coefficients alone. SaveCaliData is raised
        /// for every type.
        /// </summary>
        private void buttonSave_Click(object sender, System.EventArgs e)
        {
            // 保存刻度数据时，按了保存后需要得到碘度架种类 和 当前刻度类型
            Cali.type = (CaliType)comboBoxCalitype.SelectedIndex;
            if (!SaveCaliFile()) return;
            if (AceCtrl != null)
            {
                if (Cali.type == CaliType.Calibrate || Cali.type == CaliType.Input || Cali.type == CaliType.Default)
                {
                    AceCtrl.DS.Tables["CURVE"].Rows[CurveNo[0]]["COEF1"] = Cali.K;
                    AceCtrl.DS.Tables["CURVE"].Rows[CurveNo[0]]["COEF2"] = Cali.B;
                }
                if (SaveCaliData != null)
                {
                    SaveCaliData(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// A missing file is created with its tables first. For an existing file, only Calibrate
        /// and Input ask before overwriting.
        /// </summary>
        private bool SaveCaliFile()
        {
            
            CaliFileName = CaliFilePath + comboBoxToolSN.Text + "&" + comboBoxRadioSN.Text + ".cali";
            Cali.ToolNum = comboBoxToolSN.Text;
            Cali.SourceNum = comboBoxRadioSN.Text;
            Cali.Operator = CommBuf.CalMsg.Operator;
            if (!System.IO.File.Exists(CaliFileName))
            {
                Cali.NewFile(CaliFileName);
                Cali.OpenConnect(CaliFileName);
                Cali.CreateTable();
                Cali.CloseConnect();
            }
            else
            {
                if (Cali.type == CaliType.Calibrate || Cali.type == CaliType.Input)
                {
                    if (System.Windows.Forms.MessageBox.Show(CaliFileName + "已经存在，是否覆盖?", "覆盖提示", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
                    {
                        // Declining saves nothing: buttonSave_Click then leaves the curve table
                        // and SaveCaliData alone.
                        return false;
                    }
                }

            }

            // Default writes no table, yet still returns true, so the coefficients are applied by
            // the caller.
            if (Cali.type != CaliType.Default)
            {
                Cali.OpenConnect(CaliFileName);
                // The table for this type is created on first save, then written.
                if (!Cali.TableExist(Cali.type)) Cali.CreateCaliTypeTable(Cali.type);
                Cali.SaveTable(Cali.type);
                Cali.CloseConnect();
            }
            return true;
        }

        /// <summary>
        /// Removes the whole file for the tool and source pair, which holds every calibration type
        /// at once.
        /// </summary>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            String FileName = CaliFilePath + comboBoxToolSN.Text + "&" + comboBoxRadioSN.Text + ".cali";
            if (System.IO.File.Exists(FileName))
            {
                if (System.Windows.Forms.MessageBox.Show("删除不可恢复，删除当前仪器的所有刻度数据吗？",
                    "删除确认", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                {
                    System.IO.File.Delete(FileName);
                }
            }
            else System.Windows.Forms.MessageBox.Show("'" + FileName + "'不存在，删除失败!", "删除提示");
        }
        #endregion

        #region 打印方式
        /// <summary>
        /// A left click prints the current type; the context menu offers both choices.
        /// </summary>
        private void buttonPrint_Click(object sender, System.EventArgs e)
        {
            MenuItemPrintCurrent_Click(this,null);
        }

        /// <summary>
        /// Passes the raw enum value of Cali.type with the all-reports flag set.
        /// </summary>
        private void MenuItemPrintALL_Click(System.Object sender, System.EventArgs e)
        {
            PrintReport((int)Cali.type, true);
        }

        /// <summary>
        /// Maps the type to a report index: main-like types give 0 and the three checks give 1 to
        /// 3. Any other value leaves -1.
        /// </summary>
        private void MenuItemPrintCurrent_Click(System.Object sender, System.EventArgs e)
        {
            int CaliTypeIndex = -1;
            switch (Cali.type)
            {
                case CaliType.Calibrate: case CaliType.Input: case CaliType.Default:
                    CaliTypeIndex = 0; break;
                case CaliType.Verify: CaliTypeIndex = 1; break;
                case CaliType.Before: CaliTypeIndex = 2; break;
                case CaliType.After: CaliTypeIndex = 3; break;
            }
            PrintReport(CaliTypeIndex, false);
        }

        /// <summary>
        /// Does nothing if the file is missing or the report method was not loaded. Errors are
        /// shown in a message box; errors raised inside the invoked method arrive wrapped by
        /// reflection.
        /// </summary>
        private void PrintReport(int CaliTypeIndex,bool AllPrintFlag)
        {
            try
            {
                string FileName;
                object[] Param;

                FileName = CaliFilePath + comboBoxToolSN.Text + "&" + comboBoxRadioSN.Text + ".cali";
                if (!System.IO.File.Exists(FileName)) return;

                if (Method_Print_Cali_Report != null)
                {

                    Param = new object[3];
                    Param[0] = FileName;
                    Param[1] = CaliTypeIndex;
                    Param[2] = AllPrintFlag;
                    Method_Print_Cali_Report.Invoke(rObjExportFun, Param);
                }

            }
            catch (Exception err) 
            {
                MessageBox.Show("GR  "+err.Message);
            }
        }
        #endregion

        #region 打印报表dll的加载
        /// <summary>
        /// If the assembly or type cannot be found, the exception is caught and a message is shown.
        /// The method field then stays null, so printing does nothing.
        /// </summary>
        void LoadCaliReportAssembly()
        {
            try
            {
                string DllFileName = CaliDllDir + CaliReportDll;
                
                Assembly MyAssembly = Assembly.LoadFrom(DllFileName);
                
                rTypeCaliReport = MyAssembly.GetType("CaliReport.ExportFun");
                rObjExportFun = Activator.CreateInstance(rTypeCaliReport);
                
                Method_Print_Cali_Report = rTypeCaliReport.GetMethod("PrintCaliReport");
            }
            catch (Exception err)
            {
                MessageBox.Show("CaliReport "+err.Message);
            }

        }

        #endregion

        /// <summary>
        /// Closing raises FormClosed, which stops the timer and frees the shared memory.
        /// </summary>
        private void buttonExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }
	}
}
