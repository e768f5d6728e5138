using System;
using System.Data;
using System.Reflection;

namespace Calibration
{
    class AceControl
    {
        private object rObject;
        private Type rTypeAceControl;

        public DataSet DS;
        private PropertyInfo propDS;
        public AceControl(object AceCtrl)
        {
            rObject = AceCtrl;
            
            LoadMemberInfo();
        }

        private void LoadMemberInfo()
        {
            try
            {
                Assembly AceAssembly;
                AceAssembly = Assembly.LoadFrom("D:\\Ace\\Bin\\LogBin\\AceSample.dll".Replace('\\', System.IO.Path.DirectorySeparatorChar));
                rTypeAceControl = AceAssembly.GetType("AceSample.AceControl");

                propDS = rTypeAceControl.GetProperty("DS");
                // Reads DS from the supplied object through the type loaded above; GetProperty
                // returns null when no public DS exists, which fails here.
                DS = (DataSet)propDS.GetValue(rObject, null);
            }
            catch (Exception ex)
            {
                // Any load or lookup failure is shown and passed on, so the constructor never
                // returns with DS null.
                System.Windows.Forms.MessageBox.Show(ex.Message);
                throw;
            }
        }

        public void UpdateData()
        {
        }
    }
}
