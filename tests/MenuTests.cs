using System;
using System.IO;
using Xunit;

public class MenuTests
{
    [Fact]
    public void OptionsButtonShowsAndHidesThePanel()
    {
        var play = new Play();
        Assert.Equal("hidden", play.Show("options"));
        play.Do("click options");
        Assert.Equal("shown", play.Show("options"));
        play.Do("click options");
        Assert.Equal("hidden", play.Show("options"));
    }

    [Fact]
    public void QuitLogsAndEndsTheProgram()
    {
        var log = new StringWriter();
        var error = Console.Error;
        // Console.Error is shared by the whole process, so the finally puts it back before any
        // other test writes there.
        Console.SetError(log);
        try
        {
            var play = new Play();
            // Quit ends the program, so the trailing show prints nothing.
            Assert.Equal("", play.Do("click quit", "show"));
        }
        finally { Console.SetError(error); }
        Assert.Contains("Aplicaçao terminada!", log.ToString());
    }
}
