using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void MainMenuShowsItsButtonsAndNoContinueWithoutASave()
    {
        string screen = Do("look");

        Assert.Contains("[button] PLAY", screen);
        Assert.Contains("[button] DAILY_CHALLENGE", screen);
        Assert.DoesNotContain("[button] CONTINUE", screen);
    }
}
