// Stand-in for System.IO.Ports.SerialPort, compiled into the Corel and SerialPortList parts when
// UseSerialPortStandIn is true (Directory.Build.props). Mono's SerialPort can neither open a
// pseudo-terminal nor raise DataReceived, so this one opens PortName as a file (a serial device or
// a socat pty such as stubs/board.py makes) and raises DataReceived from a reader thread. Reading
// and writing go through two streams: Mono's FileStream is not safe to share between threads.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace System.IO.Ports
{
    internal class SerialPort
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private FileStream FStream;
        private FileStream FWriteStream;
        private Thread FReader;
        private readonly StringBuilder FReceived = new StringBuilder();

        public string PortName { get; set; }
        public int BaudRate { get; set; }
        public Parity Parity { get; set; }
        public int DataBits { get; set; }
        public StopBits StopBits { get; set; }
        public int WriteTimeout { get; set; }
        public bool IsOpen { get { return FStream != null; } }

        public event SerialDataReceivedEventHandler DataReceived;
        public event SerialErrorReceivedEventHandler ErrorReceived;

        public void Open()
        {
            FStream = new FileStream(PortName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            FWriteStream = new FileStream(PortName, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            FileStream stream = FStream;
            FReader = new Thread(() => Read(stream));
            FReader.IsBackground = true;
            FReader.Start();
        }

        private void Read(FileStream stream)
        {
            byte[] buffer = new byte[256];
            try
            {
                int count;
                while (stream == FStream && (count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    lock (FReceived) FReceived.Append(Latin1.GetString(buffer, 0, count));
                    if (DataReceived != null) DataReceived(this, null);
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        public string ReadExisting()
        {
            lock (FReceived)
            {
                string result = FReceived.ToString();
                FReceived.Length = 0;
                return result;
            }
        }

        public void WriteLine(string text)
        {
            byte[] bytes = Latin1.GetBytes(text + "\n");
            FWriteStream.Write(bytes, 0, bytes.Length);
            FWriteStream.Flush();
        }

        public void Close()
        {
            FileStream stream = FStream;
            FStream = null;
            if (stream != null) stream.Dispose();
            if (FWriteStream != null) FWriteStream.Dispose();
        }

        /// <summary>
        /// The serial devices present, USB adapters and pseudo-terminals included.
        /// </summary>
        public static string[] GetPortNames()
        {
            List<string> names = new List<string>();
            foreach (string pattern in new[] { "ttyS*", "ttyUSB*", "ttyACM*" })
                names.AddRange(Directory.GetFiles("/dev", pattern));
            if (Directory.Exists("/dev/pts"))
                foreach (string name in Directory.GetFiles("/dev/pts"))
                    if (Path.GetFileName(name) != "ptmx") names.Add(name);
            return names.ToArray();
        }
    }
}
