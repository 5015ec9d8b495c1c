/*
 * Plays level 3 through the scripted harness. Enter loads the level as the map does and stops at
 * the lock with its mini store. Play then buys the all-levels product and taps past the story
 * board. The step scripts Hair, Eye, Blusher and Mouth are shared by the tests, run whole or cut
 * short. Progress is read from MakeupPageManager's STEP flags, the number of magic sounds in the
 * log, and pixels of the painters' render textures. Enter is public because LockTests starts from
 * it too.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Level 3 (makeup), entered as the map does it: behind the level lock, opened by a paid all-levels purchase.
public class Level3Tests
{
    // Loads Level3 as the map does and waits for the lock and its small store.
    public static Game Enter()
    {
        Game g = new Game(null);
        // The current level is set and saved before Loading.Create, as the map does before it
        // opens a level.
        UnlockManager.currentLv = 3;
        UnlockManager.instance.SaveCurrentlv();
        Loading.Create("Level3", 0);
        g.Run("wait 3");
        Assert.NotNull(Game.Find("ScenLocked(Clone)"));
        Assert.NotNull(Game.Find("MiniIapPopup(Clone)"));
        return g;
    }

    // Past the lock (all levels bought) and the storyboard, with the tool bar in.
    static Game Play()
    {
        Game g = Enter();
        PluginManager.Instance.TestOnlyMarkPaid(UnlockManager.all_level);
        g.Run("tap btnAllLevel", "wait 2");
        Assert.Null(Game.Find("ScenLocked(Clone)"));
        // Tapping image ends the story board, and the 3-second wait lets the tool bar come in.
        g.Run("tap image", "wait 3");
        return g;
    }

    static MakeupPageManager Page { get { return MakeupPageManager.Instance; } }
    /// <summary>
    /// The tests expect one magic sound per step that ticks. A count that stays the same after a
    /// step is repeated shows it did not tick twice.
    /// </summary>
    static int Magic(Game g) { return g.Lines.Count(l => l == "play: UI/magic"); }
    /// <summary>
    /// The pixel array is read row by row, with row y starting at y * width. For a texture 200
    /// pixels wide, pixel (110,45) would be index 9110.
    /// </summary>
    static Color Pixel(RenderTexture rt, int x, int y) { return rt.pixels[y * rt.width + x]; }

    /// <summary>
    /// Covers both hair steps: the style drag, then the colour drag, an icon pick and btnBack. The
    /// full test runs the first two commands on their own and the rest with Skip(2).
    /// </summary>
    static readonly string[] Hair = { "drag hairTool hairZone 10", "wait 1", "drag hairColorTool 700,1020", "wait 3", "tap icon_1", "wait 1", "tap btnBack", "wait 2" };
    /// <summary>
    /// Ends with the eye popup still open. Callers close it with btnClose themselves, which lets a
    /// test inspect the popup before closing.
    /// </summary>
    static readonly string[] Eye = { "drag eyeTool eyeZone", "wait 3", "tap eyeshadow_1", "wait 0.5", "drag tempeyeshadowPaint 450,700",
        "tap tab_eyeshadowStickercolorIcons", "wait 1.5", "tap stick_1", "tap tab_eyelashIcons", "wait 1.5", "tap eyelash_2" };
    static readonly string[] Blusher = { "drag blusherTool blusherZone", "wait 5", "tap icon_2", "wait 1", "tap btnBack", "wait 2" };
    /// <summary>
    /// Mouth.Take(4) stops after lipstick_0 is picked, before the painting drag, so a test can
    /// paint with raw pointer events.
    /// </summary>
    static readonly string[] Mouth = { "drag mouthTool mouthZone", "wait 3", "tap lipstick_0", "wait 0.5", "drag templisptickPaint 450,600",
        "tap tab_tiezhiIcons", "wait 1.5", "tap tie_1", "wait 0.5", "tap btnClose", "wait 2" };

    [Fact]
    public void TheWholeLevelPlaysToTheMap()
    {
        using (Game g = Play())
        {
            // btnNext waits above the screen until the level is done: a tap there does nothing.
            Assert.Equal(new[] { "> tap btnNext", "(btnNext is off the screen)" }, g.Run("tap btnNext"));
            g.Run("drag hairTool hairZone 10", "wait 1");
            Assert.Equal("Level3/hair/5.png", Page.gameViewController.hairs[0].GetComponent<SpriteRenderer>().sprite.name);
            Assert.True(Page.STEP_1);
            // The first two commands of Hair already ran above, so only the colour part is run
            // here.
            g.Run(Hair.Skip(2).ToArray());
            Assert.True(Page.STEP_2);
            // The colour drag to 700,1020 must cover at least 40% of the hair canvas for step 2 to
            // count.
            Assert.True(Page.gameViewController.hair.PaintedRatio() >= 0.4f);
            // A colour picked after the highlight is complete shows in every pixel of it.
            g.Run("drag hairColorTool hairLightZone", "wait 5", "tap icon_2", "wait 1");
            Assert.All(Page.gameViewController.hair.renderTexture.pixels, p => Assert.Equal(new Color(200 / 255f, 60 / 255f, 60 / 255f, 1), p));
            g.Run("tap btnBack", "wait 2");
            g.Run(Eye);
            g.Run("tap btnClose", "wait 1");
            Assert.True(Page.STEP_3);
            g.Run(Blusher);
            Assert.Equal("Level3/blusher/3.png", Page.gameViewController.blusher.sprite.name);
            Assert.True(Page.STEP_4);
            // The next button moves from 155 before the last step to -170 after it, within 1 unit.
            Assert.Equal(155, Page.uiController.btnNext.anchoredPosition.y);
            g.Run(Mouth);
            Assert.True(Page.STEP_5);
            Assert.Equal(-170, Page.uiController.btnNext.anchoredPosition.y, 1);
            Assert.Equal(5, Magic(g));
            // Tapping btnNext returns to the map with level 4 unlocked and one level counted as
            // complete.
            g.Run("tap btnNext", "wait 5");
            Assert.Equal("MapPage", Game.Scene);
            Assert.Equal(4, UnlockManager.instance.GetUnlockMapLevel());
            Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        }
    }

    [Fact]
    public void TheEyeLookReachesBothEyesOnClose()
    {
        using (Game g = Play())
        {
            g.Run(Eye);
            MakeupEyePopupController popup = Game.Find("MakeupEyePopup(Clone)").GetComponent<MakeupEyePopupController>();
            RenderTexture look = popup.eyeshadowPaint.renderTexture;
            // The stroke from the painter's centre (canvas pixel 100,40) lies in the picked colour.
            Assert.Equal(new Color(60 / 255f, 130 / 255f, 200 / 255f, 1), Pixel(look, 110, 45));
            // The corner pixel stays fully transparent, so the paint landed only where the stroke
            // went.
            Assert.Equal(0, Pixel(look, 10, 10).a);
            MakeupGameViewController v = Page.gameViewController;
            // Before the popup closes, the eye shadow either has no material yet or shows some
            // other texture.
            Assert.True(v.leftEyeShadow.canvasMat == null || v.leftEyeShadow.canvasMat.mainTexture != look);
            Assert.False(Page.STEP_3);
            g.Run("tap btnClose", "wait 1");
            // After closing, both eyes use the very same render texture object, not copies of it.
            Assert.Same(look, v.leftEyeShadow.canvasMat.mainTexture);
            Assert.Same(look, v.rightEyeshadow.canvasMat.mainTexture);
            // Here stick_1 gives deco/2.png and eyelash_2 gives eyelash/3.png. The right side
            // shares the same sprite objects as the left.
            Assert.Equal("Level3/deco/2.png", v.leftSticker.sprite.name);
            Assert.Same(v.leftSticker.sprite, v.rightSticker.sprite);
            Assert.Equal("Level3/eyelash/3.png", v.leftEyelash.sprite.name);
            Assert.Same(v.leftEyelash.sprite, v.rightEyelash.sprite);
            Assert.True(Page.STEP_3);
        }
    }

    [Fact]
    public void TheLipStrokeIsStampedOnReleaseAndKeepsItsColour()
    {
        using (Game g = Play())
        {
            g.Run(Mouth.Take(4).ToArray());
            MakeupLisptickPopupController popup = Game.Find("MakeupMouthPopup(Clone)").GetComponent<MakeupLisptickPopupController>();
            RenderTexture kept = popup.lisptickPaint.renderTexture, temp = popup.templisptickPaint.renderTexture;
            Color red = new Color(210 / 255f, 30 / 255f, 60 / 255f, 1);
            Vector2 centre = Player.ScreenPoint(popup.lisptickPaint.gameObject);
            Engine.PointerDown(centre);
            Engine.Frame();
            Engine.PointerMove(centre + new Vector2(40, 0));
            Engine.Frame();
            // Canvas pixel 75,30 is the centre; 40 screen pixels right is 20 canvas pixels.
            Assert.Equal(red, Pixel(temp, 95, 30));
            Engine.PointerUp();
            Engine.Frame();
            // On release, the stroke is cleared from the temporary canvas.
            Assert.Equal(0, Pixel(temp, 95, 30).a);
            // The kept canvas shows the next colour picked, but for the stamped stroke.
            g.Run("tap lipstick_1", "wait 0.5");
            Assert.Equal(red, Pixel(kept, 95, 30));
            Assert.Equal(red, Pixel(kept, 75, 30));
            // The rest of the kept canvas takes the colour of lipstick_1.
            Assert.Equal(new Color(240 / 255f, 100 / 255f, 130 / 255f, 1), Pixel(kept, 5, 5));
            g.Run("tap btnClose", "wait 2");
            // On close, the face quad uses the popup's own kept-canvas material itself.
            Assert.Same(popup.lisptickPaint.canvasMat, Page.gameViewController.quad.material);
        }
    }

    [Fact]
    public void EachStepTicksOnce()
    {
        using (Game g = Play())
        {
            g.Run(Hair);
            g.Run("drag hairColorTool hairLightZone", "wait 5", "tap icon_2", "wait 1", "tap btnBack", "wait 2");
            // Hair gives two ticks, one per step. Colouring the highlight and closing again adds
            // none.
            Assert.Equal(2, Magic(g));
            // Closing the blusher bar ticks the blusher's own step, not the eye step.
            g.Run("drag blusherTool blusherZone", "wait 5", "tap btnBack", "wait 2");
            Assert.True(Page.STEP_4);
            Assert.False(Page.STEP_3);
            g.Run(Blusher);
            // Running the full blusher script after its step has already ticked leaves the count
            // at 3.
            Assert.Equal(3, Magic(g));
            // The eye and mouth scripts each run twice. The total reaching 5 shows the second
            // round added nothing.
            for (int i = 0; i < 2; i++) g.Run(Eye.Concat(new[] { "tap btnClose", "wait 1" }).Concat(Mouth).ToArray());
            Assert.Equal(5, Magic(g));
            Assert.True(Page.STEP_3 && Page.STEP_5);
        }
    }
}
