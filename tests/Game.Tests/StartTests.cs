using SYVORIX.UIFrame;
using Xunit;

public class StartTests
{
    [Fact]
    public void TheStartReachesHomeScreen()
    {
        AY_ViewManager views = Harness.StartGame();
        Assert.Equal("HomeScreen", views.GetCurrScreenName());
    }
}
