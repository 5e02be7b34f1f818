/*
 * Demonstrates an ASCII command exchange with a device on a serial port. Each demo opens COM3 at
 * 9600 baud, 8 data bits, no parity and one stop bit, writes one command line, reads one reply
 * line and prints the values parsed from it. Main runs only the single-channel demo and then waits
 * for Enter. Each demo opens and disposes its own port inside a using block, so the demos share no
 * port state.
 */
using System;
using System.IO.Ports;
using System.Text;

namespace testAscii
{
    class Program
    {
        /// <summary>
        /// 串口名称
        /// </summary>
        private const string SerialPortName = "COM3";
        static void Main(string[] args)
        {
            Console.WriteLine("示例公司模块ASCII指令Demo");

            ReadSingleChannel();

            // Waits for Enter so the console output stays visible after the demo finishes.
            Console.ReadLine();
        }

        /// <summary>
        /// 批量读取模拟通道数据示例
        /// </summary>
        private static void ReadAllChannels()
        {
            Console.WriteLine("读取所有通道数据命令Demo,#aa<cr>[III]");
            // The using block closes and releases the port when the exchange ends, including when
            // Open, Write or ReadLine throws.
            using (var serialPort = new SerialPort(SerialPortName))
            {
                serialPort.BaudRate = 9600;   //波特率
                serialPort.DataBits = 8;      //数据位
                serialPort.Parity = Parity.None; //校验位
                serialPort.StopBits = StopBits.One;//停止位
                // With a 1000 ms timeout, ReadLine throws TimeoutException if no newline arrives
                // within one second, and nothing here catches it.
                serialPort.ReadTimeout = 1000;
                Console.WriteLine($"打开串口：{SerialPortName},波特率：{serialPort.BaudRate}，数据位：{serialPort.DataBits}");
                serialPort.Open();

                //发送
                var sendMsg = "#01\r\n";
                // The command is plain ASCII, so each character becomes one byte under the default
                // encoding.
                byte[] sendBytes = Encoding.Default.GetBytes(sendMsg);
                Console.WriteLine("发送数据：" + sendMsg.Trim());
                serialPort.Write(sendBytes, 0, sendBytes.Length);

                //接收
                var receMsg = serialPort.ReadLine();
                // ReadLine returns the text up to the port's NewLine, "\n" by default, so a
                // trailing '\r' can remain; the Trim below removes it.
                if (!String.IsNullOrEmpty(receMsg))
                {
                    Console.WriteLine("接收数据：" + receMsg);
                    // The "!01" prefix is dropped and each value splits off at its '+' or '-' sign,
                    // which a negative value keeps.
                    var receMsgValues = receMsg.Trim().Remove(0, 3).Replace("-", "+-").Split(new[] { '+' }, StringSplitOptions.RemoveEmptyEntries);
                    // Channel numbers start at 1 while the array starts at 0. For a remainder
                    // "+1.23-4.56" the array is {"1.23", "-4.56"}, printed as channel 1 and
                    // channel 2.
                    for (var channelIndex = 1; channelIndex <= receMsgValues.Length; channelIndex++)
                    {
                        Console.WriteLine($"通道{channelIndex},Value:{receMsgValues[channelIndex - 1]}");
                    }
                }
            }
        }

        /// <summary>
        /// 读取一个模拟通道数据示例
        /// </summary>
        private static void ReadSingleChannel()
        {
            Console.WriteLine("读取单通道数据命令Demo, #aan<cr>");
            using (var serialPort = new SerialPort(SerialPortName))
            {
                serialPort.BaudRate = 9600;   //波特率
                serialPort.DataBits = 8;      //数据位
                serialPort.Parity = Parity.None; //校验位
                serialPort.StopBits = StopBits.One;//停止位
                serialPort.ReadTimeout = 1000;
                Console.WriteLine($"打开串口：{SerialPortName},波特率：{serialPort.BaudRate}，数据位：{serialPort.DataBits}");
                serialPort.Open();

                //发送
                var sendMsg = "#011\r\n";
                // "#011" fills the address aa with "01" and the channel n with "1", matching the
                // format printed above.
                byte[] sendBytes = Encoding.Default.GetBytes(sendMsg);
                Console.WriteLine("发送数据：" + sendMsg.Trim());
                serialPort.Write(sendBytes, 0, sendBytes.Length);

                //接收
                var receMsg = serialPort.ReadLine();
                if (!String.IsNullOrEmpty(receMsg))
                {
                    Console.WriteLine("接收数据：" + receMsg);
                    // Remove(0, 4) drops the reply's "!01;" prefix before the value; a reply shorter
                    // than four characters after Trim throws ArgumentOutOfRangeException.
                    var receMsgValues = receMsg.Trim().Remove(0, 4).Split('+');
                    // If the remainder holds no '+', Split returns it whole as one entry, so one
                    // channel is printed.
                    for (var channelIndex = 1; channelIndex <= receMsgValues.Length; channelIndex++)
                    {
                        Console.WriteLine($"通道{channelIndex},Value:{receMsgValues[channelIndex - 1]}");
                    }
                }
            }
        }

        /// <summary>
        /// 批量读取开关量通道数据示例
        /// </summary>
        private static void ReadAllSwitchChannels()
        {
            Console.WriteLine("读取所有开关量通道Demo, #aaK<cr>");
            using (var serialPort = new SerialPort(SerialPortName))
            {
                serialPort.BaudRate = 9600;   //波特率
                serialPort.DataBits = 8;      //数据位
                serialPort.Parity = Parity.None; //校验位
                serialPort.StopBits = StopBits.One;//停止位
                serialPort.ReadTimeout = 1000;
                Console.WriteLine($"打开串口：{SerialPortName},波特率：{serialPort.BaudRate}，数据位：{serialPort.DataBits}");
                serialPort.Open();

                //发送
                var sendMsg = "#01K\r\n";
                byte[] sendBytes = Encoding.Default.GetBytes(sendMsg);
                Console.WriteLine("发送数据：" + sendMsg.Trim());
                serialPort.Write(sendBytes, 0, sendBytes.Length);

                //接收
                var receMsg = serialPort.ReadLine();
                if (!String.IsNullOrEmpty(receMsg))
                {
                    Console.WriteLine("接收数据：" + receMsg);
                    // After the four-character prefix, each remaining character stands for one
                    // switch channel. A trimmed reply shorter than four characters makes Remove
                    // throw ArgumentOutOfRangeException.
                    var receMsgValues = receMsg.Trim().Remove(0, 4);
                    // Only '1' counts as on. For a remainder "1010", channels 1 and 3 print True
                    // and channels 2 and 4 print False.
                    for (var channelIndex = 1; channelIndex <= receMsgValues.Length; channelIndex++)
                    {
                        Console.WriteLine($"通道{channelIndex},Value:{receMsgValues[channelIndex - 1] == '1'}");
                    }
                }
            }
        }
    }
}
