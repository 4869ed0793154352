using UnityEngine;
using Xunit;

public class DriveTests : SceneTest
{
    [Fact]
    public void TapToPlayThenPedalDrivesTheCarForward()
    {
        DriveScript car = StartRun();
        Assert.True(car.startedDriving);
        Drive(3);
        Assert.True(car.nowSpeed * 3.6f > 35f);
        Assert.True(-car.transform.position.x > 20f);
        Assert.Empty(Host.errors);
    }
}
