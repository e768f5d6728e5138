using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using ShareMem;

namespace ShareMemExample
{
    /// <summary>
    /// Shows the library to a caller. Without arguments this process creates a block, writes a
    /// text and starts a second process ("read NAME") that opens the block by name. Each line the
    /// reader gets on its standard input makes it print the block's size and text; "write TEXT"
    /// makes it try to write, which an opener may not do past the size.
    /// </summary>
    public class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "read") return Read(args[1]);
            string name = args.Length > 0 ? args[0] : "ShareMemExample" + Process.GetCurrentProcess().Id;

            SharedMemoryEx block = new SharedMemoryEx();
            block.Create(16, name);
            Write(block, "hello");
            Console.WriteLine("creator: wrote \"hello\" into " + name + ", size " + block.Size);

            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Assembly.GetExecutingAssembly().Location + "\" read " + name);
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            Process reader = Process.Start(start);
            Ask(reader, "");

            Write(block, "a text longer than the first size");
            Console.WriteLine("creator: wrote 33 bytes, size now " + block.Size);
            Ask(reader, "");
            Ask(reader, "write " + new string('x', 40));
            reader.StandardInput.Close();
            reader.WaitForExit();
            block.Dispose();
            return reader.ExitCode;
        }

        static void Ask(Process reader, string line)
        {
            reader.StandardInput.WriteLine(line);
            reader.StandardInput.Flush();
            Console.WriteLine(reader.StandardOutput.ReadLine());
        }

        static void Write(SharedMemoryEx block, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            block.CopyFrom(bytes, 0, bytes.Length);
        }

        static int Read(string name)
        {
            SharedMemoryEx block = new SharedMemoryEx();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (block.Name == null) block.Open(name, AccessTypes.Full);
                if (line.StartsWith("write "))
                {
                    try
                    {
                        Write(block, line.Substring(6));
                        Console.WriteLine("reader: wrote " + (line.Length - 6) + " bytes");
                    }
                    catch (ApplicationException ex)
                    {
                        Console.WriteLine("reader: refused: " + ex.Message);
                    }
                    continue;
                }
                int size = block.Size;
                byte[] bytes = new byte[size];
                block.CopyTo(bytes, 0, size);
                Console.WriteLine("reader: size " + size + ", text \"" + Encoding.UTF8.GetString(bytes).TrimEnd('\0') + "\"");
            }
            block.Dispose();
            return 0;
        }
    }
}
