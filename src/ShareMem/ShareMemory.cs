/*
 * Declares byte-packed sequential structures that marshal to a fixed raw layout, for exchange
 * through shared memory. COMM_BUF nests CALI_S, which nests CALI_ITEM entries, together with a
 * DiskRecord. AccessTypes supplies the access flags that SharedMemoryEx passes when mapping.
 */
using System;
using System.Runtime.InteropServices;


namespace ShareMem
{
    /// <summary>
    /// Pack=1 removes padding, so offsets are 0, 2, 10, 14 and 18 (the double follows the short
    /// directly), and the 256-entry array makes the total 1042 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DiskRecord  // 记录磁盘个类型数据的结构
    {
        public short PerforationCount;   // 当前记录中穿孔个数
        public double RecordDepth;        // 记录深度
        public uint OrigBufferMax;        // 原始数据环形缓冲区的字节数
        public uint OrigRecordL;          // 一条原始记录的字节数
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public Int32[] RealOrigPtr;       // 各原始通道在记录中的字节偏移
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct POS_BUF
    {
        public uint WritePtr;             // 环形缓冲区的写入位置
    }
    
    /// <summary>
    /// Arrays and the text field are stored inline at fixed sizes, so this struct has a constant
    /// size for each entry of CALI_S.Item.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack =1)]
    public struct CALI_ITEM
    {
        public Int32 CaliNo;
        public Int32 ToolIndex;
        public Int32 CurveNum;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public short[] CurveIndex;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=256)]
        public string CaliDllName;
    }
    /// <summary>
    /// A bool marshals by default as a 4-byte value, and Item stores 32 CALI_ITEM entries inline.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CALI_S
    {
        public Int32 CaliNum; 
        public bool CurCaliDone;
        public byte CurCaliLowHighLog;
        public Int32 CurCaliIndex;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string CurCaliWndName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string CurCaliToolNum;

        /// <summary>
        /// Though private, this field is still marshaled; removing it would shift Operator and
        /// Item.
        /// </summary>
        Int32 CurCaliType;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string Operator;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public CALI_ITEM[] Item;
        
    }

    /// <summary>
    /// Every member has a fixed inline size, so the whole buffer marshals as one contiguous block.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct COMM_BUF
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public Byte[] param1;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public Byte[] param2;
        public CALI_S CalMsg;

        public DiskRecord BufferRecord;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public Byte[] NoUse;
    }

    public enum AccessTypes : int
    {
        Copy = 0x0001,	// Map view is copy-on-write
        Read = 0x0004,	// Map view is read-only
        Write= 0x0002,	// Map view is write-able
        Full = 0x000F001F 
    }

}
