// A stand-in for the serial data-acquisition module that both programs talk to, not the module
// itself: it serves the module's ASCII commands (../shared/module-protocol.md) on a
// pseudo-terminal that a symbolic link at the port name points at.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace Stubs
{
    public sealed class AsciiModule : IDisposable
    {
        static readonly string[] Defaults = { "COM3", "01", "5.872,2.721,0.392", "1010" };

        [DllImport("libc", SetLastError = true)]
        static extern int openpty(out int master, out int slave, IntPtr name, IntPtr termios, IntPtr winsize);

        [DllImport("libc")]
        static extern IntPtr ptsname(int master);

        readonly string _portName;
        readonly string _address;
        readonly double[] _analog;
        readonly FileStream _master;
        readonly FileStream _slave;
        readonly Thread _reader;
        volatile bool _disposed;

        public string Switches { get; private set; }

        /// <summary>Settings, each optional: port, address, analog values, switch channels.</summary>
        public AsciiModule(params string[] settings)
        {
            settings = settings.Concat(Defaults.Skip(settings.Length)).ToArray();
            _portName = settings[0];
            _address = settings[1];
            _analog = settings[2].Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            Switches = settings[3];
            if (openpty(out int master, out int slave, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero) != 0)
            {
                throw new IOException($"openpty failed: errno {Marshal.GetLastWin32Error()}");
            }
            _master = new FileStream(new SafeFileHandle(master, true), FileAccess.ReadWrite, 0);
            _slave = new FileStream(new SafeFileHandle(slave, true), FileAccess.ReadWrite, 0);
            File.Delete(_portName);
            File.CreateSymbolicLink(_portName, Marshal.PtrToStringAnsi(ptsname(master)));
            _reader = new Thread(Serve) { IsBackground = true };
            _reader.Start();
        }

        static void Main(string[] args)
        {
            var module = new AsciiModule(args);
            using var terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => module.Dispose());
            using var interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, context => module.Dispose());
            Console.WriteLine($"Module stand-in at address {module._address} serving on {module._portName}");
            Thread.Sleep(Timeout.Infinite);
        }

        void Serve()
        {
            var command = new StringBuilder();
            var buffer = new byte[256];
            int count;
            while (!_disposed && (count = _master.Read(buffer, 0, buffer.Length)) > 0)
            {
                foreach (char c in Encoding.ASCII.GetString(buffer, 0, count))
                {
                    if (c != '\n')
                    {
                        command.Append(c);
                        continue;
                    }
                    string answer = Answer(command.ToString().Trim());
                    command.Clear();
                    if (answer != null && !_disposed)
                    {
                        _master.Write(Encoding.ASCII.GetBytes(answer + "\r\n"));
                    }
                }
            }
        }

        string Answer(string command)
        {
            if (!command.StartsWith("#" + _address))
            {
                return null;
            }
            string body = command.Substring(1 + _address.Length);
            if (body == "")
            {
                return "!" + _address + string.Concat(_analog.Select(v => (v < 0 ? "-" : "+") + Math.Abs(v).ToString("00.0000", CultureInfo.InvariantCulture)));
            }
            if (body == "K")
            {
                return "!" + _address + "K" + Switches;
            }
            if (body.StartsWith("Q"))
            {
                string outputs = body.Substring(1);
                if (outputs.Length != Switches.Length || outputs.Any(c => c != '0' && c != '1'))
                {
                    return "?:";
                }
                Switches = outputs;
                return "!:";
            }
            bool isSwitch = body.StartsWith("K");
            if (!int.TryParse(isSwitch ? body.Substring(1) : body, NumberStyles.None, CultureInfo.InvariantCulture, out int n)
                || n < 1 || n > (isSwitch ? Switches.Length : _analog.Length))
            {
                return "?:";
            }
            return isSwitch
                ? "!" + _address + "K" + Switches[n - 1]
                : "!" + _address + ";" + _analog[n - 1].ToString("00.0000", CultureInfo.InvariantCulture);
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            File.Delete(_portName);
            _slave.Write(Encoding.ASCII.GetBytes("\n"));
            _reader.Join();
            _slave.Dispose();
            _master.Dispose();
        }
    }
}
