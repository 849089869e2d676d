/*
 * Starts from an empty save and checks the intro: the logo and build text after three seconds,
 * then the first mall at 1/20 four seconds later. The second test sets PLAYFAB_OFFLINE after
 * Play.Start, which clears it, has run no time, so login shows its error until Retry.
 */
using System;
using UnityEngine;
using Xunit;

public class IntroTests
{
    [Fact]
    public void StartShowsLogoLogsInAndOpensTheMall()
    {
        Play.Start(true, 3);
        Assert.Equal("shown", Play.Show("IntroManager.logoCanvas"));
        Assert.Matches(@"^""1.0 ID: [0-9A-F]{16}-0""$", Play.Show("IntroManager.buildText"));
        Host.Run(4);
        Assert.Equal("\"1/20\"", Play.Show("FloorManager.totalFloorText"));
    }

    [Fact]
    public void OfflineLoginShowsUnableAndRetryGoesOn()
    {
        Play.Start(true, 0);
        Environment.SetEnvironmentVariable("PLAYFAB_OFFLINE", "1");
        Host.Run(3);
        Assert.Equal("shown", Play.Show("LoginManager.unableContainer"));
        Play.Do("call LoginManager.Retry");
        Assert.Equal("hidden", Play.Show("LoginManager.unableContainer"));
        Host.Run(5);
        Assert.Equal("\"1/20\"", Play.Show("FloorManager.totalFloorText"));
    }
}
