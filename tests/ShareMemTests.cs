/*
 * Tests SharedMemoryEx, a named memory block that can be created, opened by name from this or
 * another process, and grown. Writes and reads go through CopyFrom and CopyTo. When a write
 * outgrows the block, the creator enlarges it and announces the new size as ChangeSize text in a
 * small side block, and openers then report the new Size; openers themselves may not grow the
 * block. The cross-process test runs ShareMemExample's program under mono in read mode.
 */
using System;
using System.Diagnostics;
using System.Text;
using ShareMem;
using Xunit;

namespace Tests
{
    public class ShareMemTests
    {
        static string NewName()
        {
            // T plus 32 hex digits, giving a fresh block name for each test.
            return "T" + Guid.NewGuid().ToString("N");
        }

        [Fact]
        public void CreatedBlockGivesBackWhatWasWritten()
        {
            SharedMemoryEx block = new SharedMemoryEx();
            block.Create(8, NewName());
            // The index and count apply to the array in both calls. Bytes 1 to 3 of the source go
            // in and come out into back[1] to back[3], leaving back[0] at 0.
            block.CopyFrom(new byte[] { 9, 1, 2, 3, 9 }, 1, 3);
            byte[] back = new byte[4];
            block.CopyTo(back, 1, 3);
            Assert.Equal(new byte[] { 0, 1, 2, 3 }, back);
            block.Dispose();
        }

        [Fact]
        public void AnotherProcessReadsTheBlockByName()
        {
            string name = NewName();
            SharedMemoryEx block = new SharedMemoryEx();
            block.Create(16, name);
            byte[] text = Encoding.UTF8.GetBytes("from the test");
            block.CopyFrom(text, 0, text.Length);

            // Runs the example program in read mode on the block's name. It reports the created
            // size of 16, not the 13 text bytes.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + typeof(ShareMemExample.Program).Assembly.Location + "\" read " + name);
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            Process reader = Process.Start(start);
            reader.StandardInput.WriteLine();
            reader.StandardInput.Close();
            string output = reader.StandardOutput.ReadToEnd();
            reader.WaitForExit();
            block.Dispose();
            Assert.Equal("reader: size 16, text \"from the test\"", output.Trim());
        }

        [Fact]
        public void CreatorGrowsTheBlockAndOpenerFollowsButMayNotGrowIt()
        {
            string name = NewName();
            SharedMemoryEx creator = new SharedMemoryEx(8, name);
            SharedMemoryEx opener = new SharedMemoryEx();
            // An opener sees the size the creator chose.
            opener.Open(name, AccessTypes.Full);
            Assert.Equal(8, opener.Size);

            byte[] longer = Encoding.ASCII.GetBytes("twenty bytes of text");
            // A 20-byte write on an 8-byte block grows it, and the opener's Size follows to 20
            // with the same contents.
            creator.CopyFrom(longer, 0, longer.Length);
            Assert.Equal(20, creator.Size);
            Assert.Equal(20, opener.Size);
            byte[] back = new byte[20];
            opener.CopyTo(back, 0, 20);
            Assert.Equal(longer, back);

            // Growing from the opener side throws and leaves the size at 20.
            Assert.Throws<ApplicationException>(() => opener.CopyFrom(new byte[21], 0, 21));
            Assert.Equal(20, creator.Size);
            opener.Dispose();
            creator.Dispose();
        }

        [Fact]
        public void SideBlockCarriesTheSizeUnderTheDerivedName()
        {
            string name = NewName().Substring(0, 12);
            SharedMemoryEx creator = new SharedMemoryEx();
            creator.Create(8, name);
            creator.CopyFrom(new byte[300], 0, 300);

            // The first five bytes of the UTF-16 name: "T" and a digit or letter, with their zero bytes.
            byte[] head = Encoding.Unicode.GetBytes(name);
            SharedMemory side = new SharedMemory();
            // The side block's name is the block name followed by the decimal values of the first
            // five UTF-16 bytes, because adding a byte to a string appends its number. For a name
            // starting Tab, the bytes 84, 0, 97, 0 and 98 give the suffix 84097098.
            side.Open(0, name + head[0] + head[1] + head[2] + head[3] + head[4], 0, AccessTypes.Full);
            Assert.Equal("ChangeSize:300", side.CopyToString());

            // Overwriting the side text does not change the size a later opener reports, which
            // stays 300.
            side.CopyFrom("Other");
            Assert.Equal("Other", side.CopyToString());
            SharedMemoryEx opener = new SharedMemoryEx();
            opener.Open(name, AccessTypes.Full);
            Assert.Equal(300, opener.Size);
            side.Dispose();
            opener.Dispose();
            creator.Dispose();

            // A side block named by the creator is the one announced in, and openers that name it follow.
            string named = NewName(), sideName = NewName();
            creator = new SharedMemoryEx();
            // The last argument names the side block, which the creator writes ChangeSize into and
            // the opener follows.
            creator.Create(8, named, 0, ProtectionTypes.PageReadWrite, SectionTypes.SecCommit, AccessTypes.Full, sideName);
            opener = new SharedMemoryEx();
            opener.Open(named, AccessTypes.Full, sideName);
            creator.CopyFrom(new byte[40], 0, 40);
            side = new SharedMemory();
            side.Open(0, sideName, 0, AccessTypes.Full);
            Assert.Equal("ChangeSize:40", side.CopyToString());
            Assert.Equal(40, opener.Size);
            side.Dispose();
            opener.Dispose();
            creator.Dispose();
        }
    }
}
