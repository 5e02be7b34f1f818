using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ProgramTests
{
    const string Program001 = "ascii.demo.pritenix";
    const string Program002 = "testAscii";

    /// <summary>
    /// Swaps the console output for a buffer and finds the named non-public static method on the
    /// assembly's Program type; only Main gets an argument, an empty args array.
    /// </summary>
    static string[] Run(string program, string method)
    {
        var output = new StringWriter();
        Console.SetOut(output);
        // One empty line of input lets a single console read return at once instead of blocking
        // the test.
        Console.SetIn(new StringReader(Environment.NewLine));
        Assembly.Load(program).GetType(program + ".Program")
            .GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, method == "Main" ? new object[] { new string[0] } : null);
        return output.ToString().Split(Environment.NewLine);
    }

    [Fact]
    public void Main001WritesFourSwitchOutputs()
    {
        // All four switches start at 0, so the expected 1010 afterwards shows the write arrived.
        using var module = new AsciiModule("COM3", "01", "5.872,2.721,0.392", "0000");

        Assert.Contains("接收数据：!:，写入成功", Run(Program001, "Main"));
        Assert.Equal("1010", module.Switches);
    }

    [Fact]
    public void Main001ReportsARefusedWrite()
    {
        using var module = new AsciiModule("COM3", "01", "5.872,2.721,0.392", "101");

        Assert.Contains("接收数据：?:，写入失败", Run(Program001, "Main"));
        Assert.Equal("101", module.Switches);
    }

    [Fact]
    public void Main001PrintsTheTimeoutWhenNoModuleAnswers()
    {
        using var module = new AsciiModule("COM3", "02");

        Assert.Contains(new TimeoutException().Message, Run(Program001, "Main"));
    }

    [Theory]
    [InlineData(Program001, "ReadAllChannels", "1010", "05.8720 02.7210 00.3920")]
    [InlineData(Program001, "ReadSingleChannel", "1010", "05.8720")]
    [InlineData(Program001, "ReadAllSwitchChannels", "1010", "True False True False")]
    [InlineData(Program001, "ReadSingleSwitchChannel", "0101", "False")]
    [InlineData(Program002, "Main", "1010", "05.8720")]
    [InlineData(Program002, "ReadAllChannels", "1010", "05.8720 02.7210 00.3920")]
    [InlineData(Program002, "ReadAllSwitchChannels", "1010", "True False True False")]
    [InlineData(Program001, "ReadAllChannels", "1010", "-05.8720 02.7210 -00.3920", "-5.872,2.721,-0.392")]
    [InlineData(Program002, "ReadAllChannels", "1010", "-05.8720 02.7210 -00.3920", "-5.872,2.721,-0.392")]
    public void ReadDemoPrintsEachChannel(string program, string method, string switches, string values, string analog = "5.872,2.721,0.392")
    {
        using var module = new AsciiModule("COM3", "01", analog, switches);

        // Values map to numbered lines in order, e.g. "05.8720 02.7210" gives 通道1,Value:05.8720
        // then 通道2,Value:02.7210.
        var expected = values.Split(' ').Select((value, i) => $"通道{i + 1},Value:{value}");
        Assert.Equal(expected, Run(program, method).Where(line => line.StartsWith("通道")));
    }
}
