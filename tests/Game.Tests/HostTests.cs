using UnityEngine;
using Xunit;

public class HostTests
{
    [Fact]
    public void HostRunsFramesAndQuits()
    {
        Engine.Reset();
        Host.Program.Setup();
        Host.Program.Execute("wait 1");
        Assert.Equal(50, Time.frameCount);
        Host.Program.Execute("quit");
        Assert.True(Engine.QuitRequested);
    }
}
