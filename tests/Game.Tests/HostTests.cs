using UnityEngine;
using Xunit;

public class HostTests
{
    [Fact]
    public void HostRunsFramesRefusesUnknownKeysAndQuits()
    {
        Engine.Reset();
        Host.Program.Setup();
        Host.Program.Execute("wait 1");
        Assert.Equal(50, Time.frameCount);
        // The host prints a FormatException as a line starting with "?" and goes on.
        Assert.Throws<System.FormatException>(() => Host.Program.Execute("key Foo"));
        Assert.Throws<System.FormatException>(() => Host.Program.Execute("hold 999"));
        Host.Program.Execute("quit");
        Assert.True(Engine.QuitRequested);
    }
}
