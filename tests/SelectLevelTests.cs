// Level select and the extra progress bar.
using UnityEngine;
using Xunit;

public class SelectLevelTests : GameTest
{
    static RectTransform Content ()
    {
        return (RectTransform)Find ("SelectLevel/mainUI/scrollRect/scrollContent").transform;
    }

    [Fact]
    public void TheUnlockedSubworldScrollsToTheUnlockedLevelsButton ()
    {
        PlayerPrefs.SetInt ("unlocked_level", 9);
        Open ("SelectLevel");
        Run (0.2f);
        RectTransform content = Content ();
        // The content holds one more button than unlocked_level, ten here.
        Assert.Equal (10, content.childCount);
        // Four buttons a row: the tenth sits in the third row, 290 down, in a 300-high view that shows 150 above it.
        Assert.Equal (-290, content.GetChild (9).localPosition.y, 3);
        Assert.Equal (140, content.localPosition.y, 3);
    }

    [Fact]
    public void AnotherSubworldListsItsOwnLevelsUnscrolled ()
    {
        PlayerPrefs.SetInt ("unlocked_level", 5);
        // Subworld 1 is not the unlocked subworld's page, so no scroll is applied.
        GameState.currentSubWorld = 1;
        Open ("SelectLevel");
        Run (0.2f);
        // With unlocked_level 5 this gives six buttons.
        Assert.Equal (6, Content ().childCount);
        Assert.Equal (0, Content ().localPosition.y, 3);
    }

    [Fact]
    public void TheExtraProgressBarTakesItsShareOfTheWidthItHadAtAwake ()
    {
        ExtraProgress bar = null;
        // The bar is built 400 wide. That width, read at Awake, is kept as its full width.
        Engine.Build (() => Ui.Size (bar = Ui.Make<ExtraProgress> ("bar", null), 400, 20));
        bar.current = 30;
        // Before target is set, setting current leaves the width unchanged.
        Assert.Equal (400, ((RectTransform)bar.transform).sizeDelta.x);
        bar.target = 120;
        bar.current = 30;
        // With target 120, current 30 is a quarter of 400, which is 100.
        Assert.Equal (100, ((RectTransform)bar.transform).sizeDelta.x, 3);
    }
}
