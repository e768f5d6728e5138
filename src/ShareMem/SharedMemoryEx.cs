/*
 * Extends SharedMemory so a block can grow after creation. Each data block has a side block of
 * msgmemsize bytes carrying a "ChangeSize:<n>" message. Create writes this message once, and
 * CopyFrom writes it again when more room is needed, then recreates the block at the new size.
 * Opening processes read the message before Size and CopyTo, and reopen when the announced size
 * exceeds theirs. The side block name is taken from MsgMemName or else derived from the data
 * block's name, and the Create/Open parameters are kept for these rebuilds.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ShareMem
{	
    public class SharedMemoryEx:SharedMemory
    {
        private const int msgmemsize =512;
        private const string CHANGESIZE = "ChangeSize";
        private const char SplitChar = ':';
        /// <summary>
        /// Set by Create and cleared by Open: only the creator grows the block, and the other sides
        /// follow.
        /// </summary>
        private bool creator;
        private SharedMemory msgmem;
        private string msgmemname;
        
        /// <summary>
        /// The arguments of the last Create or Open, reused when CheckFrom or CheckTo rebuilds the
        /// block.
        /// </summary>
        private int curlpSecuAttrs;
        private ProtectionTypes curProtection;
        private SectionTypes curSection;
        private AccessTypes curAccess;
        private int curOffset;
        /// <summary>
        /// Readers check for an announced size change first, so Size reflects growth made by the
        /// creator.
        /// </summary>
        public override int Size
        {
            get
            {
                CheckTo();
                return base.Size;
            }
        }
        public SharedMemoryEx()
            : base()
        {

        }
        public SharedMemoryEx(int Size, string Name)
            : this(Size, Name, ProtectionTypes.PageReadWrite, SectionTypes.SecCommit, AccessTypes.Full)
        {
        }
        public SharedMemoryEx(int Size, string Name, ProtectionTypes Protection, SectionTypes Section, AccessTypes Access)
               : base(Size, Name, Protection, Section, Access)
        {
        }
        public override void Dispose()
        {
            if (msgmem != null) msgmem.Dispose();
            base.Dispose();
        }
        
        public override void Open(int Size, string Name, int Offset, AccessTypes Access)
        {
           creator = false;
           // The side block is opened only once per instance; later Opens reuse it even if the
           // name passed differs.
           if (msgmem == null)
           {
               msgmem = new SharedMemory();
               if (msgmemname == null) msgmemname = GetMsgMemName(Name);   
               msgmem.Open(msgmemsize, msgmemname,0,AccessTypes.Full);
           }
           curOffset = Offset;
           curAccess = Access;
           base.Open(Size, Name, Offset, Access);           
        }

        public virtual void Open(string Name)
        {
            Open(Name, 0, AccessTypes.Read);
        }
        public virtual void Open(string Name, AccessTypes Access)
        {
            Open(Name, 0, Access);
        }
        public virtual void Open(string Name, int Offset)
        {
            Open(Name, Offset, AccessTypes.Read);
        }
        /// <summary>
        /// Passes the stored msgmemname, so a side block name set by an earlier call persists.
        /// </summary>
        public virtual void Open(string Name, int Offset, AccessTypes Access)
        {
            Open(Name, Offset, Access, msgmemname);
        }
        public virtual void Open(string Name, string MsgMemName)
        {
            Open(Name, 0, AccessTypes.Read, MsgMemName);
        }
        public virtual void Open(string Name, AccessTypes Access, string MsgMemName)
        {
            Open(Name, 0, Access, MsgMemName);
        }
        public virtual void Open(string Name, int Offset, string MsgMemName)
        {
            Open(Name, Offset, AccessTypes.Read, MsgMemName);
        }
        public virtual void Open(string Name, int Offset, AccessTypes Access,string MsgMemName)
        {
            Open(0, Name, Offset, Access, MsgMemName);
        }
        /// <summary>
        /// The side block is opened under MsgMemName; a null MsgMemName derives it from Name.
        /// </summary>
        public virtual void Open(int Size, string Name, int Offset, AccessTypes Access,string MsgMemName)
        {
           msgmemname = MsgMemName;
           Open(Size, Name, Offset, Access);
        }
        public override void Create(int Size, string Name, int lpSecurityAttributes, ProtectionTypes Protection, SectionTypes Section, AccessTypes Access)
        {
            // The side block is created and the initial size announced before the data block
            // itself exists.
            creator = true;
            if (msgmem == null)
            {
                msgmem = new SharedMemory();
                if (msgmemname == null) msgmemname = GetMsgMemName(Name);                
                msgmem.Create(msgmemsize, msgmemname, ProtectionTypes.PageReadWrite, SectionTypes.SecCommit, AccessTypes.Full);
                SendChangeMsg(Size);
            }            
            curlpSecuAttrs = lpSecurityAttributes;
            curProtection = Protection;
            curSection = Section;
            curAccess = Access;
            base.Create(Size, Name, lpSecurityAttributes, Protection, Section, Access);
        }
        public void Create(int Size, string Name, int lpSecurityAttributes, ProtectionTypes Protection, SectionTypes Section, AccessTypes Access,string MsgMemName)
        {
            msgmemname = MsgMemName;
            Create(Size, Name, lpSecurityAttributes, Protection, Section, Access);
        }
        public override void CopyFrom(byte[] source, int startIndex, int length)
        {
            // A length beyond Size is checked before copying; e.g. Size 1024 and length 4096
            // triggers a rebuild to 4096 bytes.
            CheckFrom(length);
            base.CopyFrom(source, startIndex, length);
        }

        private void CheckFrom(int length)
        {
            // A reader cannot grow the block and throws instead. A creator announces the new
            // length so readers reopen, then recreates the block with its saved arguments.
            if (length > Size) //超出范围重建
            {
                if (!creator)
                {
                    throw new ApplicationException("Can't Write so many bytes. Writalbe size "+Size+" .Want write size "+length);
                }
                SendChangeMsg(length);
				//重建
                Create(length, Name,curlpSecuAttrs,curProtection,curSection,curAccess);
            }
        }

        /// <summary>
        /// E.g. a length of 4096 writes the text "ChangeSize:4096".
        /// </summary>
        private void SendChangeMsg(int length)
        {
            msgmem.CopyFrom(CHANGESIZE + SplitChar + length);
        }
        public override void CopyTo(byte[] destination, int startIndex, int length)
        {
            CheckTo();
            base.CopyTo(destination, startIndex, length);
        }

        private void CheckTo()
        {
            int length;
            // The creator always holds the current size; a reader reopens with its saved offset
            // and access only when the announced length is larger.
            if (creator) return;
            length = ReceiveChangeMsg();
            if (size < length)
            {
                Open(length, Name,curOffset,curAccess);
            }                
        }

        private void ReceiveChangeMsg(out int length)
        {
            length = ReceiveChangeMsg();
        }

        /// <summary>
        /// Returns 0 unless the text splits into exactly two parts starting with the marker;
        /// "ChangeSize:4096" gives 4096, and a non-numeric tail makes Int32.Parse throw.
        /// </summary>
        private int ReceiveChangeMsg()
        {
            string s = msgmem.CopyToString();
            string[] values = s.Split(SplitChar);
            if (values.Length != 2 || values[0] != CHANGESIZE)
            {
                return 0;
            }
            return Int32.Parse(values[1]);
        }
        /// <summary>
        /// Appends the first five bytes of Name's UTF-16 form as decimal numbers, zero-filled if
        /// shorter; e.g. "AB" has bytes 65,0,66,0, giving "AB6506600".
        /// </summary>
        private static string GetMsgMemName(string Name)
        {
            byte[] NamePrefix = new byte[5];
            byte[] namebytes = System.Text.Encoding.Unicode.GetBytes(Name);
            Array.Copy(namebytes, 0, NamePrefix, 0, namebytes.Length >= NamePrefix.Length ? NamePrefix.Length : namebytes.Length);
            for (int i = 0; i < NamePrefix.Length; i++)
            {
                Name += NamePrefix[i];
            }
            return Name;
        }
    }
}
