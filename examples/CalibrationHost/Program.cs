using System;
using System.Data;
using System.Windows.Forms;
using Calibration;

namespace CalibrationHost
{
    /// <summary>
    /// Plays the Ace host's part for the GR calibration plug-in: tool data, the acquisition side
    /// and the window. Each number read from standard input becomes the current reading.
    /// Usage: CalibrationHost.exe [toolSN] [operator]
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            AceSample.AceControl ace = new AceSample.AceControl();
            ace.DS.Tables["TOOL"].Rows.Add(3, args.Length > 0 ? args[0] : "GR-1", "自然伽马");
            ace.DS.Tables["CURVE"].Rows.Add("GR", "API", "GRCPS", 1f, 0f);
            ace.DS.Tables["ORIGIN"].Rows.Add("GRCPS", 0, "CPS", "GR计数");
            ace.StartAcquisition(3, new short[] { 0 }, args.Length > 1 ? args[1] : Environment.UserName, 100);

            new System.Threading.Thread(() =>
            {
                string line;
                float value;
                while ((line = Console.ReadLine()) != null)
                {
                    if (float.TryParse(line, out value)) ace.Reading = value;
                }
            }) { IsBackground = true }.Start();

            DispForm form = new DispForm(ace);
            form.SaveCaliData += delegate
            {
                DataRow curve = ace.DS.Tables["CURVE"].Rows[0];
                Console.WriteLine("SaveCaliData: " + curve["LABEL"] + " COEF1 (K) " + curve["COEF1"] + ", COEF2 (B) " + curve["COEF2"]);
            };
            form.FormClosed += delegate { ace.StopAcquisition(); Application.ExitThread(); };
            form.DoCali();
            Application.Run();
        }
    }
}
