// Stand-in for the Ace logging system's host object (AceSample.AceControl in AceSample.dll),
// which this repository does not hold. It keeps the tool data set that a calibration plug-in
// reads (TOOL, CURVE, ORIGIN) and plays the acquisition side: the calibration message in
// "CommBuffer", and records written into the "OrigBuffer" ring with the write position in
// "PosBuffer". The value it records is the one last set through Reading, so the caller chooses it.
using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Threading;
using ShareMem;

namespace AceSample
{
    public class AceControl
    {
        private readonly DataSet ds = new DataSet("Ace");
        private readonly object gate = new object();
        private SharedMemoryEx commMem, posMem, origMem;
        private Timer writer;
        private uint recordLength;

        /// <summary>The value written into every channel of the next records.</summary>
        public volatile float Reading;

        public DataSet DS
        {
            get { return ds; }
        }

        public AceControl()
        {
            DataTable tool = ds.Tables.Add("TOOL");
            tool.Columns.Add("TOOLINDEX", typeof(int));
            tool.Columns.Add("SN");
            tool.Columns.Add("Label");
            DataTable curve = ds.Tables.Add("CURVE");
            curve.Columns.Add("LABEL");
            curve.Columns.Add("UNIT");
            curve.Columns.Add("ORIG1");
            curve.Columns.Add("COEF1", typeof(float));
            curve.Columns.Add("COEF2", typeof(float));
            DataTable origin = ds.Tables.Add("ORIGIN");
            DataColumn name = origin.Columns.Add("NAME");
            origin.Columns.Add("ORIGININDEX", typeof(int));
            origin.Columns.Add("UNIT");
            origin.Columns.Add("LABEL");
            origin.PrimaryKey = new DataColumn[] { name };
        }

        /// <summary>
        /// Publishes the calibration of the given curves of one tool and starts writing one record
        /// of all ORIGIN channels (a float each) every period.
        /// </summary>
        public void StartAcquisition(int toolIndex, short[] curveIndexes, string operatorName, int periodMs)
        {
            COMM_BUF comm = new COMM_BUF();
            commMem = new SharedMemoryEx(Marshal.SizeOf(comm), "CommBuffer");
            comm = (COMM_BUF)Marshal.PtrToStructure(new IntPtr(commMem.Address), typeof(COMM_BUF));
            comm.CalMsg.CaliNum = 1;
            comm.CalMsg.CurCaliIndex = 0;
            comm.CalMsg.Operator = operatorName;
            comm.CalMsg.Item[0].ToolIndex = toolIndex;
            comm.CalMsg.Item[0].CurveNum = curveIndexes.Length;
            Array.Copy(curveIndexes, comm.CalMsg.Item[0].CurveIndex, curveIndexes.Length);
            int channels = ds.Tables["ORIGIN"].Rows.Count;
            recordLength = (uint)(channels * sizeof(float));
            comm.BufferRecord.OrigRecordL = recordLength;
            for (int i = 0; i < channels; i++) comm.BufferRecord.RealOrigPtr[i] = i * sizeof(float);
            if (comm.BufferRecord.OrigBufferMax == 0) comm.BufferRecord.OrigBufferMax = recordLength * 1024;
            Marshal.StructureToPtr(comm, new IntPtr(commMem.Address), false);
            posMem = new SharedMemoryEx(Marshal.SizeOf(typeof(POS_BUF)), "PosBuffer");
            origMem = new SharedMemoryEx((int)comm.BufferRecord.OrigBufferMax, "OrigBuffer");
            writer = new Timer(WriteRecord, null, 0, periodMs);
        }

        private void WriteRecord(object state)
        {
            lock (gate)
            {
                if (origMem == null) return;
                // The plug-in may set a larger ring size; records wrap at the size now published.
                uint max = (uint)Marshal.ReadInt32(new IntPtr(commMem.Address), (int)Marshal.OffsetOf(typeof(COMM_BUF), "BufferRecord") + (int)Marshal.OffsetOf(typeof(DiskRecord), "OrigBufferMax"));
                if (max > origMem.Size) origMem.Create((int)max, "OrigBuffer");
                POS_BUF pos = (POS_BUF)Marshal.PtrToStructure(new IntPtr(posMem.Address), typeof(POS_BUF));
                byte[] value = BitConverter.GetBytes(Reading);
                for (uint b = 0; b < recordLength; b++)
                {
                    Marshal.WriteByte(new IntPtr(origMem.Address + (pos.WritePtr + b) % max), value[b % sizeof(float)]);
                }
                pos.WritePtr = (pos.WritePtr + recordLength) % max;
                Marshal.StructureToPtr(pos, new IntPtr(posMem.Address), false);
            }
        }

        public void StopAcquisition()
        {
            lock (gate)
            {
                if (writer != null) writer.Dispose();
                if (origMem != null)
                {
                    origMem.Dispose();
                    posMem.Dispose();
                    commMem.Dispose();
                }
                origMem = null;
            }
        }
    }
}
