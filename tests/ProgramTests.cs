using System;
using System.IO;
using System.Reflection;
using Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ProgramTests
{
    const string Program001 = "ascii.demo.pritenix";
    const string Program002 = "testAscii";

    static string[] Run(string program, string method)
    {
        var output = new StringWriter();
        Console.SetOut(output);
        Console.SetIn(new StringReader(Environment.NewLine));
        Assembly.Load(program).GetType(program + ".Program")
            .GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, method == "Main" ? new object[] { new string[0] } : null);
        return output.ToString().Split(Environment.NewLine);
    }

    [Fact]
    public void Main001WritesFourSwitchOutputs()
    {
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

}
