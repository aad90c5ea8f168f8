/*
 * Drives the player with scripted mouse and key input, then checks the camera and body. The mouse
 * axes turn and pitch the view, and the vertical axis walks the body. With the inventory open
 * (Tab), neither one responds.
 */
using Xunit;

public class PlayerTests : HostTest
{
    [Fact]
    public void MouseTurnsTheViewAndPitchStopsAtStraightUpButNotWhileTheInventoryIsOpen()
    {
        StartGame();
        // A negative MouseX held for 0.9 s swings the view a quarter turn so it faces -X, and
        // Camera and Orientation must agree within 0.01.
        Play("axis MouseX -1 0.9");
        foreach (string obj in new[] { "Camera", "Orientation" })
            Assert.Equal(new[] { -1f, 0f, 0f }, Vector(obj, "forward"), new Near(0.01f));
        // MouseY is held longer than a half turn of pitch needs, so the check shows the pitch
        // stops at -90 instead of passing straight up.
        Play("axis MouseY 1 2");
        Assert.Equal(-90, Number("Camera", "xRotation"));
        string view = Get("Camera", "rotation");
        Play("press Tab", "axis MouseX 1 0.5", "axis MouseY -1 0.5");
        Assert.Equal(view, Get("Camera", "rotation"));
    }

    [Fact]
    public void WalkingMovesAlongTheFlatViewAtMostMoveSpeedOnTheGroundAndNotWithTheInventoryOpen()
    {
        StartGame();
        Play("wait 0.1");
        Assert.Equal("True", Get("Player", "useGravity"));
        // The view is pitched upward before walking, so the y check below shows that movement uses
        // only the flat part of the view.
        Play("axis MouseY 1 0.2", "axis Vertical 1");
        float[] last = Vector("Player", "position");
        for (int frame = 0; frame < 100; frame++)
        {
            Play("wait 0.02");
            float[] now = Vector("Player", "position");
            // A speed cap of 5 units per second allows 5 × 0.02 = 0.1 on z per step, plus 0.001
            // slack.
            Assert.True(now[2] - last[2] <= 5 * 0.02f + 0.001f);
            Assert.Equal(0, now[1]);
            Assert.Equal(Vector("CameraPos", "position"), Vector("CameraHolder", "position"));
            last = now;
        }
        Play("axis Vertical 0", "wait 2");
        float[] walked = Vector("Player", "position");
        // 2 s of walking at 5 units per second gives about 10, so the range 8 to 12 leaves room
        // for speeding up and stopping.
        Assert.InRange(walked[2], 8, 12);
        Assert.Equal(0, walked[0], 2);
        // The positive quarter turn now faces +X, so the same walk lands near 10 on x instead.
        Play("axis MouseX 1 0.9", "axis Vertical 1 2", "wait 2");
        Assert.InRange(Vector("Player", "position")[0], 8, 12);
        string place = Get("Player", "position");
        Play("press Tab", "axis Vertical 1 2");
        Assert.Equal(place, Get("Player", "position"));
    }
}
