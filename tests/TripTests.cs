using UnityEngine;
using Xunit;

public class TripTests
{
    [Fact]
    public void NormalTrip()
    {
        Play.Home();
        Play.Do("tap Cat", "wait 0.3", "click Cat NormalTravel", "wait 1");
        Assert.Equal(eCatState.Hidden, Cat.maincat.currentState);
        Assert.Equal(1, PlayerPrefs.GetInt("moneyforcollege.txt?tag=TheftTimes"));
        Assert.True(PlayerPrefs.HasKey("moneyforcollege.txt?tag=CatWantsFish"));
        Assert.True(PlayerPrefs.HasKey("CoinsToAdd"));
        Assert.EndsWith(" sec", Play.Text("CatTimer"));
    }
}
