/*
 * Checks the game controller's number shortening, its money and level-bar bookkeeping, and the
 * level-up that a full bar starts. Each test opens a fresh Play, so statics and the save folder
 * start new. It then drives the controller singleton and reads the static save fields and screen
 * texts the controller updates.
 */
using Xunit;

public class GameControllerTests
{
    [Fact]
    public void GetNumberShortensWithUnitsCuttingNotRounding()
    {
        using Play play = new Play();
        GameController game = GameController._Instance;
        Assert.Equal("0", game.GetNumber("0"));
        Assert.Equal("999", game.GetNumber("999"));
        Assert.Equal("1K", game.GetNumber("1000"));
        // 1239 gives 1.23K, not 1.24K, because digits past the second decimal are dropped.
        Assert.Equal("1.23K", game.GetNumber("1239"));
        Assert.Equal("45.6M", game.GetNumber("45600000"));
        Assert.Equal("100K", game.GetNumber("100000"));
        Assert.Equal("1aa", game.GetNumber("1000000000000000"));
        Assert.Equal("-1.5K", game.GetNumber("-1500"));
    }

    [Fact]
    public void MoneyKeepsTheSaveTextAndShownTextInStepAndOnlyIncomeFillsTheBar()
    {
        using Play play = new Play(beforeStart: Play.Returning);
        GameController game = GameController._Instance;
        game.AddMoney(50);
        // Passing false adds the money without counting it toward the level bar, so the counter
        // holds only the first 50.
        game.AddMoney(1000, false);
        game.SpendMoney(25);
        // Money starts at 0, so 50 + 1000 - 25 = 1025. The save field keeps the exact digits while
        // the panel shows 1.02K.
        Assert.Equal("1025", GameMaster.money);
        Assert.Equal("1.02K", play.Get<TMPro.TextMeshProUGUI>("TopPanel/Money").text);
        Assert.Equal("50", GameMaster.levelCounter);
        Assert.Equal(50f / 80f, game.levelBar.fillAmount, 2);

        ABTest_Save._Instance.LevelUp2TimesFaster = true;
        // With the faster-levelling flag, income of 10 adds 20 to the counter: 50 + 20 = 70.
        game.AddMoney(10);
        Assert.Equal("70", GameMaster.levelCounter);
    }

    [Fact]
    public void AFullBarLevelsUpThroughTheGiftPanelAndOpensTheNextRow()
    {
        using Play play = new Play();
        GameController game = GameController._Instance;
        Assert.Equal("Level 2", play.Row("Revolver").lockText.text);
        // The level-up gift is one minute of per-second earnings, read before the level-up
        // happens.
        BigInteger reward = LinesCalculator._Instance.earningPerSec * 60;

        game.AddMoney(80);

        Assert.Equal(2, GameMaster.level);
        Assert.Equal("0", GameMaster.levelCounter);
        // The bar for the next level doubles, from 80 to 160.
        Assert.Equal("160", GameMaster.amountToNextLevel);
        Assert.Equal(0f, game.levelBar.fillAmount);
        Assert.Equal((80 + reward).ToString(), GameMaster.money);
        Assert.True(play.Active("giftPanel"));
        Assert.Equal("Level 2", play.Get<TMPro.TextMeshProUGUI>("TopPanel/Level").text);
        Assert.Equal("200", play.Row("Revolver").lockText.text);
        Assert.True(play.Row("Revolver").lockBtn.interactable);
    }
}
