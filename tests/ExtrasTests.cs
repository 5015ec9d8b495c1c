/*
 * Four xUnit tests, each in its own Game session, drive popups, the present box and the loading
 * bar with waits and taps, then check components, saved keys, printed lines and the active scene.
 * The waits decide how far each coroutine or tween has run when an assertion reads it. The
 * gradient test alone builds a mesh by hand and calls the effect directly.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The tip popup, the surprise box, the text gradient and the loading bar.
public class ExtrasTests
{
    [Fact]
    public void TheTipPopupShowsItsTextAndRunsEveryCallbackOnceAfterClosing()
    {
        using (Game g = new Game("HomePage"))
        {
            int a = 0, b = 0;
            GameTipPopUpController p = GameTipPopUpController.CreateAlert();
            // Two Show calls land before any frame: the later text wins, yet both callbacks are
            // kept and each runs once.
            p.Show("first", () => a++);
            p.Show("Tip!", () => b++);
            g.Run("wait 1");
            Assert.Same(GameObject.FindGameObjectWithTag("Canvas").transform, p.transform.parent);
            Assert.Equal("Tip!", p.word.text);
            // One second in, the opening animation is over: the backdrop is at half alpha and the
            // container at full scale.
            Assert.Equal(0.5f, p.mask.color.a, 3);
            Assert.Equal(1f, p.container.localScale.x, 3);

            // Close is tapped twice; no callback runs until the closing animation ends, and the
            // second tap neither repeats the callbacks nor plays the close sound again.
            g.Run("tap btnClose", "tap btnClose");
            Assert.Equal(0, a + b);
            g.Run("wait 1");
            Assert.Equal(1, a);
            Assert.Equal(1, b);
            Assert.Null(Game.Find("GameTipAlertPop(Clone)"));
            Assert.Single(g.Lines, l => l == "play: UI/pop_up_close");

            // Without the prefab there is no popup.
            g.Restart("HomePage");
            // Engine keeps prefabs in a private static dictionary, reached by reflection; with the
            // entry gone CreateAlert returns null rather than throwing.
            IDictionary prefabs = (IDictionary)typeof(Engine).GetField("prefabs", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            prefabs.Remove("GameTipAlertPop");
            Assert.Null(GameTipPopUpController.CreateAlert());
        }
    }

    [Fact]
    public void ThePresentBoxGivesOneRewardForADayThenLoadsTheMap()
    {
        using (Game g = new Game("HomePage"))
        {
            int done = 0;
            PresentPopupController p = BasePopUp.Show<PresentPopupController>("PresentPopup");
            p.OnComplete = () => done++;
            Button[] boxes = { p.box1.GetComponent<Button>(), p.box2.GetComponent<Button>(), p.box3.GetComponent<Button>() };
            g.Run("wait 1");
            // The boxes stay locked through the intro: still locked at 1 second, all unlocked by
            // 2.5.
            Assert.DoesNotContain(boxes, x => x.interactable);
            g.Run("wait 1.5");
            Assert.True(boxes.All(x => x.interactable));

            // Only the first tap counts: box2 gets its _1 sprite, box1, tapped after it, gets its
            // _2 sprite, and all three lock again.
            g.Run("tap box2", "tap box1", "wait 1");
            Assert.DoesNotContain(boxes, x => x.interactable);
            Assert.Equal("comm/box/box2_1.png", p.box2.sprite.name);
            Assert.Equal("comm/box/box1_2.png", p.box1.sprite.name);
            // The reward sprite's name, built as rewards/ + img + .png, matches exactly one data
            // entry; only that entry's id is saved and its map scene unlocked.
            PresentPopupController.Data won = p.datas.Single(d => "rewards/" + d.img + ".png" == p.reward.sprite.name);
            Assert.Single(p.datas, d => PlayerPrefs.HasKey(d.id));
            Assert.True(UnlockManager.instance.GetMapSceneUnlockStatus(won.id));

            // OnComplete fires between 3.5 and 5 seconds after the pick, and MapPage is loaded
            // within two seconds after that.
            g.Run("wait 3.5");
            Assert.Equal(0, done);
            g.Run("wait 1.5");
            Assert.Equal(1, done);
            g.Run("wait 2");
            Assert.Equal("MapPage", Game.Scene);
        }
    }

    [Fact]
    public void TheGradientColoursGlyphTopsAndBottomsOnlyWhileActive()
    {
        using (Game g = new Game(null))
        {
            Text text = Layout.Add<Text>("text", Layout.Canvas(null));
            TextVerticalGradientTwoColor fx = text.gameObject.AddComponent<TextVerticalGradientTwoColor>();
            fx.colorTop = Color.red;
            fx.colorBottom = Color.blue;
            VertexHelper vh = new VertexHelper();
            // Two hand-built unit quads side by side, x 0 to 1 and 1 to 2, tops at y 1 and bottoms
            // at y 0, all white.
            for (int i = 0; i < 2; i++)
            {
                UIVertex[] quad = new UIVertex[4];
                Vector3[] corners = { new Vector3(i, 1), new Vector3(i + 1, 1), new Vector3(i + 1, 0), new Vector3(i, 0) };
                for (int k = 0; k < 4; k++) quad[k] = new UIVertex { position = corners[k], color = Color.white };
                vh.AddUIVertexQuad(quad);
            }
            List<UIVertex> verts = new List<UIVertex>();

            // ModifyMesh is called directly, bypassing the enabled check in Graphic.vertexStream,
            // so the effect itself has to leave colours alone while disabled.
            fx.enabled = false;
            fx.ModifyMesh(vh);
            vh.GetUIVertexStream(verts);
            Assert.All(verts, v => Assert.Equal((Color32)Color.white, v.color));

            fx.enabled = true;
            fx.ModifyMesh(vh);
            vh.GetUIVertexStream(verts);
            // Two quads of two triangles with three indices each give 12 vertices in the stream.
            Assert.Equal(12, verts.Count);
            foreach (UIVertex v in verts) Assert.Equal((Color32)(v.position.y > 0.5f ? Color.red : Color.blue), v.color);
        }
    }

    [Fact]
    public void TheLoadingBarFillsAndClampsItsProgress()
    {
        using (Game g = new Game("HomePage"))
        {
            g.Run("wait 1");
            Loading.Create("MapPage", 2);
            g.Run("wait 1");
            ProgressBar bar = Game.Find("progressBar").GetComponent<ProgressBar>();
            // One second into the loading screen the bar is part-way, neither empty nor full.
            Assert.InRange(bar.progress, 0.3f, 0.7f);
            Assert.InRange(bar.probar.sizeDelta.x, 100f, 250f);
            g.Run("wait 1.5");
            Assert.Null(Game.Find("progressBar"));
            Assert.Equal("MapPage", Game.Scene);

            bar = Layout.Fill(Layout.Add<ProgressBar>("bar"));
            // Progress outside 0 to 1 is clamped, and the short wait lets the bar redraw: at 1 the
            // knob sits at x 335 and the fill is 306 wide, at 0 they are x 0 and 30 wide.
            bar.progress = 3;
            g.Run("wait 0.3");
            Assert.Equal(1f, bar.progress);
            Assert.Equal(335f, bar.bar.anchoredPosition.x, 2);
            Assert.Equal(306f, bar.probar.sizeDelta.x, 2);
            bar.progress = -1;
            g.Run("wait 0.3");
            Assert.Equal(0f, bar.progress);
            Assert.Equal(0f, bar.bar.anchoredPosition.x, 2);
            Assert.Equal(30f, bar.probar.sizeDelta.x, 2);
        }
    }
}
