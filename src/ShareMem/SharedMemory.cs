using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;

namespace ShareMem
{
    public enum ProtectionTypes : int
    {
        PageReadWrite = 0x04    // PAGE_READWRITE
    }

    public enum SectionTypes : int
    {
        SecCommit = 0x8000000   // SEC_COMMIT
    }

    /// <summary>
    /// A named block of memory that every process on this machine sees under the same name.
    /// Each name is backed by a file in the system's temporary folder, mapped with
    /// System.IO.MemoryMappedFiles, because named maps are not shared between processes on
    /// every runtime. Creating a name that exists opens the same memory, growing it when the
    /// new size is larger.
    /// </summary>
    public class SharedMemory : IDisposable
    {
        protected int size;
        private string name;
        private MemoryMappedFile map;
        private MemoryMappedViewAccessor view;

        public SharedMemory()
        {
        }

        public SharedMemory(int Size, string Name, ProtectionTypes Protection, SectionTypes Section, AccessTypes Access)
        {
            Create(Size, Name, Protection, Section, Access);
        }

        public virtual int Size
        {
            get { return size; }
        }

        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Address of the first byte of the mapped view, 0 when nothing is mapped.
        /// </summary>
        public long Address
        {
            get
            {
                if (view == null) return 0;
                return view.SafeMemoryMappedViewHandle.DangerousGetHandle().ToInt64() + view.PointerOffset;
            }
        }

        public void Create(int Size, string Name)
        {
            Create(Size, Name, ProtectionTypes.PageReadWrite, SectionTypes.SecCommit, AccessTypes.Full);
        }

        public void Create(int Size, string Name, ProtectionTypes Protection, SectionTypes Section, AccessTypes Access)
        {
            Create(Size, Name, 0, Protection, Section, Access);
        }

        public virtual void Create(int Size, string Name, int lpSecurityAttributes, ProtectionTypes Protection, SectionTypes Section, AccessTypes Access)
        {
            Close();
            string path = GetFileName(Name);
            long length = File.Exists(path) ? new FileInfo(path).Length : 0;
            Map(path, FileMode.OpenOrCreate, Math.Max(length, Size), 0, Size, Access);
            name = Name;
        }

        /// <summary>
        /// Opens a block that another process created. Size 0 maps the whole block from Offset.
        /// </summary>
        public virtual void Open(int Size, string Name, int Offset, AccessTypes Access)
        {
            Close();
            string path = GetFileName(Name);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("No shared memory named " + Name, path);
            }
            long length = new FileInfo(path).Length;
            Map(path, FileMode.Open, length, Offset, Size == 0 ? (int)(length - Offset) : Size, Access);
            name = Name;
        }

        private void Map(string path, FileMode mode, long capacity, int offset, int viewSize, AccessTypes access)
        {
            MemoryMappedFileAccess mapAccess = access == AccessTypes.Read ? MemoryMappedFileAccess.Read
                : access == AccessTypes.Copy ? MemoryMappedFileAccess.CopyOnWrite : MemoryMappedFileAccess.ReadWrite;
            map = MemoryMappedFile.CreateFromFile(path, mode, null, capacity, mapAccess);
            view = map.CreateViewAccessor(offset, viewSize, mapAccess);
            size = viewSize;
        }

        private static string GetFileName(string Name)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                Name = Name.Replace(c, '_');
            }
            return Path.Combine(Path.GetTempPath(), "ShareMem." + Name);
        }

        public virtual void CopyFrom(byte[] source, int startIndex, int length)
        {
            CheckLength(length);
            Marshal.Copy(source, startIndex, new IntPtr(Address), length);
        }

        public virtual void CopyTo(byte[] destination, int startIndex, int length)
        {
            CheckLength(length);
            Marshal.Copy(new IntPtr(Address), destination, startIndex, length);
        }

        /// <summary>
        /// Writes the text with a terminating zero, so a shorter text replaces a longer one whole.
        /// </summary>
        public void CopyFrom(string source)
        {
            byte[] bytes = System.Text.Encoding.Unicode.GetBytes(source + '\0');
            CheckLength(bytes.Length);
            Marshal.Copy(bytes, 0, new IntPtr(Address), bytes.Length);
        }

        public string CopyToString()
        {
            byte[] bytes = new byte[size];
            Marshal.Copy(new IntPtr(Address), bytes, 0, size);
            string text = System.Text.Encoding.Unicode.GetString(bytes);
            int end = text.IndexOf('\0');
            return end < 0 ? text : text.Substring(0, end);
        }

        private void CheckLength(int length)
        {
            if (view == null || length > size)
            {
                throw new ArgumentOutOfRangeException("length", length, "Shared memory " + name + " holds " + size + " bytes");
            }
        }

        public void Close()
        {
            if (view != null) view.Dispose();
            if (map != null) map.Dispose();
            view = null;
            map = null;
        }

        public virtual void Dispose()
        {
            Close();
        }
    }
}
