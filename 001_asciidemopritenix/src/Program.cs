/*
 * Talks ASCII commands to a device on a serial port and prints the parsed replies. Each demo
 * method opens its own SerialPort inside a using block, so the port closes when the method
 * returns. Every method uses 9600 baud, 8 data bits, no parity, one stop bit and one-second
 * timeouts. Each sends one command ending in CR LF, reads one reply line and splits it into
 * per-channel values or a success or failure verdict. Main runs the switch-output write under a
 * catch-all handler, so an open failure or read timeout prints its message instead of ending the
 * program.
 */
using System;
using System.IO.Ports;

namespace ascii.demo.pritenix
{
   
    class Program
    {
        /// <summary>
        /// Every method builds a new SerialPort from this one name, so changing it moves all the
        /// demos to another port at once.
        /// </summary>
        const string SerialPortName = "COM3";
        static void Main(string[] args)
        {
            Console.WriteLine("诚控电子模块ASCII指令Demo");
            //测试写开关量输出
            try
            {
                // Exceptions from Open, Write or ReadLine inside the demo, such as a
                // TimeoutException after one silent second, land in the catch below.
                WriteSwitchChannel();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            // Keeps the console open until Enter is pressed, so the output can be read.
            Console.ReadLine();

        }

        /// <summary>
        /// 读取所有通道数据命令#aa<cr>,[III],如获取地址01的所有通道数据：
        /// #01
       ///  !01+05.8720+02.7210+00.3920
        /// </summary>
        private static void ReadAllChannels()
        {
            Console.WriteLine("读取所有通道数据命令Demo,#aa<cr>[III]");
            using (SerialPort port = new SerialPort(SerialPortName))
            {
                port.BaudRate = 9600;
                port.DataBits = 8;
                port.Parity = Parity.None;
                port.StopBits = StopBits.One;
                // ReadLine throws TimeoutException if no newline arrives within 1000 ms, so a
                // device that does not answer shows up as an exception in Main.
                port.ReadTimeout = 1000;
                port.WriteTimeout = 1000;
                // The handler only logs the error type, and the read still goes ahead afterwards.
                port.ErrorReceived += Port_ErrorReceived;
                Console.WriteLine(string.Format("打开串口：{0},波特率：{1}，数据位：{2}",SerialPortName,port.BaudRate,port.DataBits));
                port.Open();
                string cmd = "#01\r\n";
                // The command is plain ASCII, so each character becomes one byte under the default
                // encoding.
                byte[] cmdBytes=System.Text.Encoding.Default.GetBytes(cmd);
                Console.WriteLine("发送数据："+cmd.Trim());
                port.Write(cmdBytes, 0, cmdBytes.Length);
                // ReadLine stops at the port's NewLine, which defaults to "\n", so a trailing "\r"
                // stays in the string until Trim removes it below.
                string readLine=port.ReadLine();
                if (!string.IsNullOrEmpty(readLine))
                {
                    Console.WriteLine("接收数据：" + readLine);
                    // "!01" is dropped and each value splits off at its sign, so
                    // "!01+05.8720-02.7210+00.3920" gives "05.8720", "-02.7210" and "00.3920".
                    var channelInfo = readLine.Trim().Remove(0, 3).Replace("-", "+-").Split(new[] { '+' }, StringSplitOptions.RemoveEmptyEntries);
                    // Channels are numbered from 1 for display, so element i-1 is printed as
                    // channel i.
                    for (int i = 1; i <= channelInfo.Length; i++)
                    {
                        Console.WriteLine(string.Format("通道{0},Value:{1}", i,channelInfo[i - 1]));
                    }
                }

            }
        }

        /// <summary>
        /// Shared by all the demo methods; SerialPort raises this event on a separate thread when
        /// the driver reports a line error, and it prints only the event type.
        /// </summary>
        private static void Port_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            Console.WriteLine(string.Format("异常：{0}", e.EventType));
        }

        /// <summary>
        /// 读取单通道数据命令Demo, #aan<cr>
        /// #011
        ///!01;05.8720
        /// </summary>
        private static void ReadSingleChannel()
        {
            Console.WriteLine("读取单通道数据命令Demo, #aan<cr>");
            using (SerialPort port = new SerialPort(SerialPortName))
            {

                port.BaudRate = 9600;
                port.DataBits = 8;
                port.Parity = Parity.None;
                port.StopBits = StopBits.One;
                port.ReadTimeout = 1000;
                port.WriteTimeout = 1000;
                port.ErrorReceived += Port_ErrorReceived;
                Console.WriteLine(string.Format("打开串口：{0},波特率：{1}，数据位：{2}", SerialPortName, port.BaudRate, port.DataBits));
                port.Open();
                // Per the summary pattern #aan, this is address 01 and channel 1.
                string cmd = "#011\r\n";
                byte[] cmdBytes = System.Text.Encoding.Default.GetBytes(cmd);
                Console.WriteLine("发送数据：" + cmd.Trim());
                port.Write(cmdBytes, 0, cmdBytes.Length);
                string readLine = port.ReadLine();
                if (!string.IsNullOrEmpty(readLine))
                {
                    Console.WriteLine("接收数据：" + readLine);
                    // The single-channel reply "!01;05.8720" has no '+', so Split gives one
                    // element, "05.8720", and only channel 1 prints.
                    var channelInfo = readLine.Trim().Remove(0, 4).Split('+');
                    for (int i = 1; i <= channelInfo.Length; i++)
                    {
                        Console.WriteLine(string.Format("通道{0},Value:{1}", i, channelInfo[i - 1]));
                    }
                }

            }
        }

        /// <summary>
        /// 读取所有开关量通道#aaK<cr>,[DDDD],#01K
        ///!01K
        /// </summary>
        private static void ReadAllSwitchChannels()
        {
            Console.WriteLine("读取所有开关量通道Demo, #aaK<cr>");
            using (SerialPort port = new SerialPort(SerialPortName))
            {
                port.BaudRate = 9600;
                port.DataBits = 8;
                port.Parity = Parity.None;
                port.StopBits = StopBits.One;
                port.ReadTimeout = 1000;
                port.WriteTimeout = 1000;
                port.ErrorReceived += Port_ErrorReceived;
                Console.WriteLine(string.Format("打开串口：{0},波特率：{1}，数据位：{2}", SerialPortName, port.BaudRate, port.DataBits));
                port.Open();
                string cmd = "#01K\r\n";
                byte[] cmdBytes = System.Text.Encoding.Default.GetBytes(cmd);
                Console.WriteLine("发送数据：" + cmd.Trim());
                port.Write(cmdBytes, 0, cmdBytes.Length);
                string readLine = port.ReadLine();
                if (!string.IsNullOrEmpty(readLine))
                {
                    Console.WriteLine("接收数据：" + readLine);
                    // "!01K" is removed, so for "!01K1010" every remaining character is one channel.
                    var channelInfo = readLine.Trim().Remove(0, 4);
                    for (int i = 1; i <= channelInfo.Length; i++)
                    {
                        // Any character other than '1' prints as False, so "!01K1010" gives True,
                        // False, True, False for channels 1 to 4.
                        bool value = channelInfo[i - 1] == '1';
                        Console.WriteLine(string.Format("通道{0},Value:{1}", i, value));
                    }
                }

            }
        }

        /// <summary>
        ///读取单通道开关量通道Demo, #aaKn<cr> ,#01K1
        /// !01K1
        /// </summary>
        private static void ReadSingleSwitchChannel()
        {
            Console.WriteLine("读取单通道开关量通道Demo, #aaKn<cr>");
            using (SerialPort port = new SerialPort(SerialPortName))
            {
                port.BaudRate = 9600;
                port.DataBits = 8;
                port.Parity = Parity.None;
                port.StopBits = StopBits.One;
                port.ReadTimeout = 1000;
                port.WriteTimeout = 1000;
                port.ErrorReceived += Port_ErrorReceived;
                Console.WriteLine(string.Format("打开串口：{0},波特率：{1}，数据位：{2}", SerialPortName, port.BaudRate, port.DataBits));
                port.Open();
                // Per the summary pattern #aaKn, this asks address 01 for switch channel 1.
                string cmd = "#01K1\r\n";
                byte[] cmdBytes = System.Text.Encoding.Default.GetBytes(cmd);
                Console.WriteLine("发送数据：" + cmd.Trim());
                port.Write(cmdBytes, 0, cmdBytes.Length);
                string readLine = port.ReadLine();
                if (!string.IsNullOrEmpty(readLine))
                {
                    Console.WriteLine("接收数据：" + readLine);
                    // Dropping "!01K" from the reply "!01K1" leaves "1", so the loop prints
                    // channel 1 as True; numbering starts at 1 whatever channel was requested.
                    var channelInfo = readLine.Trim().Remove(0, 4);
                    for (int i = 1; i <= channelInfo.Length; i++)
                    {
                        bool value = channelInfo[i - 1] == '1';
                        Console.WriteLine(string.Format("通道{0},Value:{1}", i, value));
                    }
                }

            }
        }
        /// <summary>
        ///&写开关量输出Demo,  #aaQnnnn<cr> 65535-2的11次方（从0开始），#01Q1010<cr>    
        ///成功!:
        ///失败? 
        /// </summary>
        private static void WriteSwitchChannel()
        {
            Console.WriteLine("写开关量输出Demo,  #aaQxxxx<cr>");
            using (SerialPort port = new SerialPort(SerialPortName))
            {
                port.BaudRate = 9600;
                port.DataBits = 8;
                port.Parity = Parity.None;
                port.StopBits = StopBits.One;
                port.ReadTimeout = 1000;
                port.WriteTimeout = 1000;
                port.ErrorReceived += Port_ErrorReceived;
                Console.WriteLine(string.Format("打开串口：{0},波特率：{1}，数据位：{2}", SerialPortName, port.BaudRate, port.DataBits));
                port.Open();
                // Per the summary pattern #aaQnnnn, the digits after Q go out exactly as written
                // here, with no check in this code.
                string cmd = "#01Q1010\r\n";
                byte[] cmdBytes = System.Text.Encoding.Default.GetBytes(cmd);
                Console.WriteLine("发送数据：" + cmd.Trim());
                port.Write(cmdBytes, 0, cmdBytes.Length);
                string readLine = port.ReadLine();
                // The prefix test runs on the untrimmed line and the result is trimmed only for
                // printing. "!:" counts as success, "?:" as failure and anything else as
                // unexpected data.
                if (readLine.StartsWith("!:"))
                {
                    Console.WriteLine("接收数据：" + readLine.Trim() + "，写入成功");
                }
                else if (readLine.StartsWith("?:"))
                {
                    Console.WriteLine("接收数据：" + readLine.Trim() + "，写入失败");
                }
                else
                {
                    Console.WriteLine("接收数据：" + readLine.Trim() + "，数据异常");
                }
            }
        }
    }
    
}
