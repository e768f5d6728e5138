/*
 * Runs the calibration window against a sample acquisition control inside a throwaway copy of the
 * host's folder layout, then checks what the window shows, saves and hands back. The constructor
 * copies the two plug-ins into that layout, makes it the current directory, fills the control's
 * TOOL, CURVE and ORIGIN tables and starts acquisition, and Dispose undoes all of this. Each test
 * opens the form through Open, drives its private controls by reflection through Get, Click, Input
 * and Sample, and pumps the message loop so the form's handlers and timers run. Saved files are
 * then read back directly with CaliData, outside the window.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Calibration;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives the calibration window the way the Ace host does (needs an X display), from a
    /// working folder laid out as the host's: D:/Ace/Bin/... with the plug-ins, D:/Ace/Cali/GR.
    /// </summary>
    [Collection("Calibration")]
    public class CalibrationTests : IDisposable
    {
        /// <summary>
        /// Per-test temporary root. Everything the host layout needs is created under it, and
        /// Dispose deletes it recursively.
        /// </summary>
        readonly string work;
        /// <summary>
        /// Folder where the window keeps its calibration files, named tool&amp;source.cali, for
        /// example GR-5&amp;S1.cali.
        /// </summary>
        readonly string grDir;
        readonly AceSample.AceControl ace;
        /// <summary>
        /// The current test's window. A test may close it and open a new one, so this always holds
        /// the latest.
        /// </summary>
        DispForm form;
        /// <summary>
        /// Counts SaveCaliData raises over the whole test, across reopened windows, so two saves in
        /// one test give 2.
        /// </summary>
        int saved;

        public CalibrationTests()
        {
            // The plug-ins are copied by file name from the folder of the built test assembly, so
            // they must be built next to it.
            string bin = Path.GetDirectoryName(typeof(CalibrationTests).Assembly.Location);
            work = Path.Combine(Path.GetTempPath(), "cali-" + Guid.NewGuid().ToString("N"));
            string[] plugins = { "D:/Ace/Bin/LogBin/AceSample.dll", "D:/Ace/Bin/CaliDll/CaliReport.dll" };
            foreach (string plugin in plugins)
            {
                // The nesting relies on "D:" not being a root, as on the Unix systems with an X
                // display that this class needs. On Windows, Path.Combine would return the drive
                // path itself.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(work, plugin)));
                File.Copy(Path.Combine(bin, Path.GetFileName(plugin)), Path.Combine(work, plugin));
            }
            grDir = Path.Combine(work, "D:/Ace/Cali/GR");
            Directory.CreateDirectory(grDir);
            // The working folder becomes the current directory so that lookups of the host layout
            // by relative path land in this temporary copy.
            Environment.CurrentDirectory = work;

            ace = new AceSample.AceControl();
            ace.DS.Tables["TOOL"].Rows.Add(5, "GR-5", "自然伽马");
            // The curve row gives the label GR and names the origin GRCPS, whose ORIGIN row gives
            // the channel label. After a master is saved, this row's COEF1 and COEF2 hold its K
            // and B.
            ace.DS.Tables["CURVE"].Rows.Add("GR", "API", "GRCPS", 1f, 0f);
            ace.DS.Tables["ORIGIN"].Rows.Add("GRCPS", 0, "CPS", "GR计数");
            ace.StartAcquisition(5, new short[] { 0 }, "tester", 20);
        }

        public void Dispose()
        {
            // The check skips a form that a test has already closed.
            if (form != null && !form.IsDisposed) form.Close();
            ace.StopAcquisition();
            // Leaves the working folder before deleting it, so the recursive delete does not
            // remove the process's current directory.
            Environment.CurrentDirectory = Path.GetTempPath();
            Directory.Delete(work, true);
        }

        void Open()
        {
            form = new DispForm(ace);
            // The handler is attached before DoCali, so a save at any later step is counted.
            form.SaveCaliData += delegate { saved++; };
            form.DoCali();
            // Gives the newly shown window 200 ms of message processing before the test reads its
            // controls.
            Pump(200);
        }

        /// <summary>
        /// Runs the message loop by hand for about ms milliseconds. The tests own no
        /// Application.Run loop, so without this no WinForms timer or posted event of the form
        /// would fire. Each pass handles the waiting messages and then sleeps 10 ms.
        /// </summary>
        static void Pump(int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        T Get<T>(string name)
        {
            // With these flags, GetField finds only fields declared on DispForm itself. A wrong
            // name gives null and a NullReferenceException at GetValue, and a wrong T gives an
            // InvalidCastException.
            return (T)typeof(DispForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        string Text(string name)
        {
            return Get<Control>(name).Text;
        }

        void Click(string button)
        {
            Button b = Get<Button>(button);
            // A disabled or hidden button would not take the click. The test therefore fails here,
            // with the button's name, rather than later on a missing result.
            Assert.True(b.Enabled && b.Visible, button + " can't be clicked");
            b.PerformClick();
            // 50 ms lets the handlers run that the click set off.
            Pump(50);
        }

        /// <summary>Input, then the tool, source, type and standard typed in, then OK.</summary>
        void Input(string tool, string source, int type, string std, string low = null, string high = null)
        {
            Click("buttonInput");
            Get<ComboBox>("comboBoxToolSN").Text = tool;
            Get<ComboBox>("comboBoxRadioSN").Text = source;
            // The type is a combo index. These tests use 0 for a sampled master, 1 for a check
            // that is stored as CaliType.Verify, and 4 for typed readings from which K is computed
            // at once.
            Get<ComboBox>("comboBoxCalitype").SelectedIndex = type;
            Get<TextBox>("Ch1_Std_High").Text = std;
            // Readings are typed only when they are given. Sampled types leave them to Sample.
            if (low != null) Get<TextBox>("Ch1_Low_V").Text = low;
            if (high != null) Get<TextBox>("Ch1_High_V").Text = high;
            Click("buttonInputOK");
        }

        /// <summary>Samples one point over the minimum 10 s, one timer tick each 500 ms.</summary>
        void Sample(string radio, float reading)
        {
            // The control reports this constant reading, so the sampled value equals it. For
            // example, 20 gives Ch1_Low_V "20".
            ace.Reading = reading;
            // The radio chooses the point to sample: radioBKG fills the low reading and radioJig
            // fills the high one.
            Get<RadioButton>(radio).Checked = true;
            Pump(100);
            Get<NumericUpDown>("numericUpDown1").Value = 10;
            Click("buttonSample");
            MethodInfo tick = typeof(DispForm).GetMethod("timer1_Tick", BindingFlags.NonPublic | BindingFlags.Instance);
            // Instead of waiting 10 real seconds, the test calls the private tick handler directly
            // 20 times, which matches 10 s at 500 ms per tick.
            for (int i = 0; i < 20; i++) tick.Invoke(form, new object[] { null, EventArgs.Empty });
        }

        void MasterBySampling(string tool, string source)
        {
            // Standard 120, background 20 and jig 80 give K = 120 / (80 - 20) = 2 and B = 0. The
            // projections are 20·2 = 40 and 80·2 = 160, the values the save tests check.
            Input(tool, source, 0, "120");
            Sample("radioBKG", 20);
            Sample("radioJig", 80);
        }

        static CaliData Load(string file, CaliType type)
        {
            // Fills the fields from the table of the given type and closes the connection before
            // returning, so the window or a later step can use the file.
            CaliData data = new CaliData();
            data.OpenConnect(file);
            data.LoadTable(type);
            data.CloseConnect();
            return data;
        }

        [Fact]
        public void OpenShowsHostLabelsAndSavedToolsSplitOnTheLastAmpersand()
        {
            CaliData data = new CaliData { type = CaliType.Calibrate, K = 3, HIGH_STD = 90 };
            // The file name carries the tool and the source. The window splits it on the last '&'
            // only, so the tool "A&B" keeps its own '&' and the source is "S2".
            string file = Path.Combine(grDir, "A&B&S2.cali");
            Assert.True(data.NewFile(file));
            data.OpenConnect(file);
            // The file needs the base table and a Calibrate table before SaveTable can write K and
            // HIGH_STD into it.
            data.CreateTable();
            data.CreateCaliTypeTable(CaliType.Calibrate);
            data.SaveTable(CaliType.Calibrate);
            data.CloseConnect();

            Open();
            // The labels come from the host tables: the curve name GR and the origin's display
            // name.
            Assert.Equal("GR", Text("labelCv1Cali"));
            Assert.Equal("GR计数", Text("labelCh1Disp"));
            Assert.Equal("A&B", Text("comboBoxToolSN"));
            Assert.Equal("S2", Text("comboBoxRadioSN"));
            // K 3 and standard 90 are shown as "3" and "90", with no decimals.
            Assert.Equal("3", Text("Ch1_K"));
            Assert.Equal("90", Text("Ch1_Std_High"));
        }

        [Fact]
        public void LiveReadingFollowsTheAcquisition()
        {
            // The ring's first record, written before the window opens, stays as it was.
            ShareMem.SharedMemoryEx ring = new ShareMem.SharedMemoryEx();
            ring.Open("OrigBuffer", ShareMem.AccessTypes.Full);
            // Writes 12.5 as the first four bytes of the ring, one float record.
            System.Runtime.InteropServices.Marshal.Copy(BitConverter.GetBytes(12.5f), 0, new IntPtr(ring.Address), 4);
            ace.Reading = 12.5f;
            Open();
            Assert.Equal(12.5f, (float)System.Runtime.InteropServices.Marshal.PtrToStructure(new IntPtr(ring.Address), typeof(float)));
            ring.Dispose();
            ace.Reading = 37.5f;
            // 1500 ms of pumping lets the form's timer pick up the new reading. The box then shows
            // 37.5 and later 41, with no trailing zero.
            Pump(1500);
            Assert.Equal("37.5", Text("textBoxCh1Disp"));
            ace.Reading = 41f;
            Pump(1500);
            Assert.Equal("41", Text("textBoxCh1Disp"));
        }

        [Fact]
        public void SampledMasterIsSavedToFileAndHost()
        {
            Open();
            MasterBySampling("GR-5", "S1");
            Assert.Equal("20", Text("Ch1_Low_V"));
            Assert.Equal("80", Text("Ch1_High_V"));
            Assert.Equal("2", Text("Ch1_K"));

            // Saving writes GR-5&S1.cali into the GR folder, raises SaveCaliData once and puts K =
            // 2 and B = 0 into the host's curve row.
            Click("buttonSave");
            string file = Path.Combine(grDir, "GR-5&S1.cali");
            Assert.True(File.Exists(file));
            Assert.Equal(1, saved);
            Assert.Equal(2f, (float)ace.DS.Tables["CURVE"].Rows[0]["COEF1"]);
            Assert.Equal(0f, (float)ace.DS.Tables["CURVE"].Rows[0]["COEF2"]);
            CaliData back = Load(file, CaliType.Calibrate);
            Assert.Equal(2f, back.K);
            // The projections are the readings times K: 20·2 = 40 and 80·2 = 160.
            Assert.Equal(40f, back.LOW_PROJ);
            Assert.Equal(160f, back.HIGH_PROJ);
        }

        [Fact]
        public void InputComputesKAndFlagsANonNumber()
        {
            Open();
            // Type 4 with standard 120 and readings 10 and 70 gives K = 120 / (70 - 10) = 2 and a
            // high projection of 70·2 = 140.
            Input("GR-5", "S1", 4, "120", "10", "70");
            Assert.Equal("2", Text("Ch1_K"));
            Assert.Equal("140", Text("Ch1_High_Proj"));

            // Equal readings: the divisor becomes 1, so K is the standard itself.
            Input("GR-5", "S1", 4, "120", "10", "10");
            Assert.Equal("120", Text("Ch1_K"));

            Click("buttonInput");
            TextBox low = Get<TextBox>("Ch1_Low_V");
            low.Text = "1o";
            // OnLeave is called by reflection because the test never moves the focus, so Leave
            // would not fire on its own. "1o", with a letter o, is not a number, so the tip label
            // shows the format message.
            typeof(Control).GetMethod("OnLeave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(low, new object[] { EventArgs.Empty });
            Assert.Equal("输入数据格式有误，请重新输入!", Text("labelCaliTip"));
            // A valid value clears the tip again.
            low.Text = "10";
            typeof(Control).GetMethod("OnLeave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(low, new object[] { EventArgs.Empty });
            Assert.Equal("", Text("labelCaliTip"));
        }

        [Fact]
        public void ReopenedWindowLoadsTheSavedTypeAndCheckIsComputedAgainstTheMaster()
        {
            Open();
            MasterBySampling("GR-5", "S1");
            Click("buttonSave");
            // Closing the window makes the next Open load the file saved above from the start.
            form.Close();

            Open();
            // The reopened window picks the saved tool and shows the master's K and high reading.
            Assert.Equal("GR-5", Text("comboBoxToolSN"));
            Assert.Equal("2", Text("Ch1_K"));
            Assert.Equal("80", Text("Ch1_High_V"));

            // Type 1 is a check against the saved master. With K 2 the jig reading 82 projects to
            // 164, not to a K recomputed from 21 and 82.
            Input("GR-5", "S1", 1, "120");
            Sample("radioBKG", 21);
            Sample("radioJig", 82);
            Assert.Equal("164", Text("Ch1_High_Proj"));
            Click("buttonSave");
            Assert.Equal(2, saved);
            // The check counts as a second save but leaves the host coefficient at the master's 2.
            Assert.Equal(2f, (float)ace.DS.Tables["CURVE"].Rows[0]["COEF1"]);

            CaliData verify = Load(Path.Combine(grDir, "GR-5&S1.cali"), CaliType.Verify);
            Assert.Equal(21f, verify.LOW_CALI);
            // The error is (high projection - low projection - standard) / standard · 100, with a
            // low projection of 21·2 = 42: (164 - 42 - 120) / 120 · 100 ≈ 1.667, compared to 3
            // decimals.
            Assert.Equal((164f - 42f - 120f) / 120f * 100f, verify.HIGH_ERROR, 3);
        }

        [Fact]
        public void PrintHandsTheFileToTheReportPlugin()
        {
            Open();
            MasterBySampling("GR-5", "S1");
            Click("buttonSave");
            // The report plug-in copied in the constructor writes to standard output, which is
            // captured here. The finally block restores the console even if the click fails.
            TextWriter console = Console.Out;
            StringWriter report = new StringWriter();
            Console.SetOut(report);
            try
            {
                Click("buttonPrint");
            }
            finally
            {
                Console.SetOut(console);
            }
            // The captured text names the saved file, its type and tool, and channel 1's K and B.
            Assert.Contains("GR-5&S1.cali", report.ToString());
            Assert.Contains("[Calibrate] tool GR-5", report.ToString());
            Assert.Contains("ch1 K 2, B 0", report.ToString());
        }

        [Fact]
        public void ExitStopsTheTimerAndReleasesTheSharedBlocks()
        {
            Open();
            Click("buttonExit");
            // A released shared block reports Address 0.
            Assert.False(Get<System.Windows.Forms.Timer>("timer1").Enabled);
            Assert.Equal(0, Get<ShareMem.SharedMemoryEx>("OrigMem").Address);
            Assert.Equal(0, Get<ShareMem.SharedMemoryEx>("CommMem").Address);
        }

        [Fact]
        public void NewMasterDropsTheChecksAndACheckWithoutTableKeepsTheMaster()
        {
            // The file is built directly with CaliData, holding a master and two check tables that
            // were all saved with K 2.
            string file = Path.Combine(grDir, "GR-5&S1.cali");
            CaliData data = new CaliData { K = 2, HIGH_STD = 120, LOW_CALI = 20, HIGH_CALI = 80, CurveName = "GR2", Orig1Unit = "CPM" };
            data.NewFile(file);
            data.OpenConnect(file);
            data.CreateTable();
            foreach (CaliType type in new[] { CaliType.Calibrate, CaliType.Verify, CaliType.After })
            {
                data.CreateCaliTypeTable(type);
                data.SaveTable(type);
            }
            Assert.True(data.TableExist(CaliType.Verify));
            data.K = 4;
            // Saving an Input master, now with K 4, deletes the Verify and After tables that were
            // made against the old master.
            data.SaveTable(CaliType.Input);
            Assert.False(data.TableExist(CaliType.Verify));
            Assert.False(data.TableExist(CaliType.After));
            data.LoadBaseTable();
            // The base table still has a single CaliInfo row after the re-save.
            Assert.Equal(1, data.DS.Tables["CaliInfo"].Rows.Count);
            data.CloseConnect();

            // Loading a check type that has no table leaves the fields at zero and does not fail.
            CaliData check = Load(file, CaliType.Before);
            Assert.Equal(0f, check.K);
            Assert.Equal(0f, check.HIGH_STD);
            // Default loads the master: the new K 4, together with HIGH_CALI 80, the curve name
            // and the unit, which were saved again with it.
            CaliData master = Load(file, CaliType.Default);
            Assert.Equal(4f, master.K);
            Assert.Equal(80f, master.HIGH_CALI);
            Assert.Equal("GR2", master.CurveName);
            Assert.Equal("CPM", master.Orig1Unit);
        }
    }
}
