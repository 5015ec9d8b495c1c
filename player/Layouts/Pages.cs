/*
 * Registers builders for the LaunchPage, HomePage, StoryPage and MapPage scenes as lambdas passed
 * to Engine.RegisterScene. Each builder creates the scene's canvas through Scene, adds the page's
 * manager component, and sets its fields to product ids, asset paths, child objects and button
 * handlers. Three of the four builders then pass the manager to Fill. MapPage also builds
 * world-space level markers and road nodes, unlike the canvas-placed buttons of the other pages.
 */
using UnityEngine;
using UnityEngine.UI;
using static Layout;

// Scenes LaunchPage, HomePage, StoryPage and MapPage.
static class PageLayouts
{
    public static void Register()
    {
        Engine.RegisterScene("LaunchPage", () =>
        {
            Transform canvas = Scene();
            LaunchPageManager m = Add<LaunchPageManager>("LaunchPageManager");
            // There are twelve product ids in all, four per store: full version, all content, all
            // levels and no ads.
            m.ios_full_version = "ios.fullversion";
            m.ios_all_content = "ios.allcontent";
            m.ios_all_level = "ios.alllevel";
            m.ios_no_ads = "ios.noads";
            m.gp_full_version = "gp.fullversion";
            m.gp_all_content = "gp.allcontent";
            m.gp_all_level = "gp.alllevel";
            m.gp_no_ads = "gp.noads";
            m.amazon_full_version = "amazon.fullversion";
            m.amazon_all_content = "amazon.allcontent";
            m.amazon_all_level = "amazon.alllevel";
            m.amazon_no_ads = "amazon.noads";
            m.bgVolume = 0.6f;
            // The splash image is the only visible object here, and its 768 by 1136 arguments
            // match those of the Loading prefab's background.
            Place(Add<Image>("splash", canvas), 0, 0, 768, 1136);
        });

        Engine.RegisterScene("HomePage", () =>
        {
            Transform canvas = Scene();
            HomePageManager m = Add<HomePageManager>("HomePageManager");
            m.privacyUrl = "https://www.example.com/privacy";
            Preload(m, null, "HomePage/logo.png", "HomePage/model.png");
            m.btnPrivacy = Add<RawImage>("btnPrivacy", canvas);
            m.btnReset = Add<RawImage>("btnReset", canvas);
            m.btnRateUs = Add<RawImage>("btnRateUs", canvas);
            m.btnStore = Add<RawImage>("btnStore", canvas);
            m.btnPlay = Add<RawImage>("btnPlay", canvas);
            // The four small buttons form a row at y 480, mirrored about the centre at x -300,
            // -150, 150 and 300; Play sits alone below the centre.
            Place(m.btnPrivacy, -300, 480); Place(m.btnReset, -150, 480); Place(m.btnRateUs, 150, 480); Place(m.btnStore, 300, 480);
            Place(m.btnPlay, 0, -400);
            Btn(m.btnPrivacy, m.OnClickPrivacy);
            Btn(m.btnReset, m.OnClickReset);
            Btn(m.btnRateUs, m.OnClickRateus);
            Btn(m.btnStore, m.OnClickStore);
            Btn(m.btnPlay, m.OnClickPlay);
            // The particle is a child of btnPlay, so it moves with the button. With playOnEnable
            // false, it does not start on its own when it is enabled.
            Add<Particle2DUGUI>("playParticle", m.btnPlay.transform).playOnEnable = false;
            Fill(m);
            // bgMusic is assigned after Fill, so this path is the value left on the manager.
            m.bgMusic = "Music/bgm";
        });

        Engine.RegisterScene("StoryPage", () =>
        {
            Transform canvas = Scene();
            StoryPageManager m = Add<StoryPageManager>("StoryPageManager");
            Preload(m, new[] { "StoryPage/bg1.png" }, "StoryPage/page1.png", "StoryPage/page2_1.png", "StoryPage/page2_2.png", "StoryPage/page3.png");
            m.gameView = Obj("gameView", m.transform).transform;
            m.bg = Add<SpriteRenderer>("bg", m.gameView);
            // There are exactly three pages, page1 to page3 under gameView. page2 is another name
            // for pages[1], not a fourth object.
            m.pages = new Transform[3];
            for (int i = 0; i < 3; i++) m.pages[i] = Obj("page" + (i + 1), m.gameView).transform;
            m.page2 = m.pages[1];
            // Page 3 starts hidden, while pages 1 and 2 start active.
            m.pages[2].gameObject.SetActive(false);
            m.page1Anim = Add<Animator>("page1Anim", m.pages[0]);
            m.page2Anim1 = Add<Animator>("page2Anim1", m.pages[1]);
            // Page 2 carries two animators, and pages 1 and 3 carry one each.
            m.page2Anim2 = Add<Animator>("page2Anim2", m.pages[1]);
            m.page3Anim = Add<Animator>("page3Anim", m.pages[2]);
            // The caption box rests below the screen, right of centre (HidePopBox lowers it only there).
            m.popBox = UI("popBox", canvas, 100, -134);
            m.text = Add<RawImage>("text", m.popBox);
            m.btnSkip = Add<Image>("btnSkip", canvas);
            Place(m.btnSkip, 300, 500);
            Btn(m.btnSkip, m.OnClickSkip);
            Fill(m);
        });

        Engine.RegisterScene("MapPage", () =>
        {
            Transform canvas = Scene();
            MapPageManager m = Add<MapPageManager>("MapPageManager");
            Preload(m, new[] { "MapPage/bj.jpg" });
            MapPageViewController v = m.viewController = Add<MapPageViewController>("viewController", m.transform);
            v.gameObject.AddComponent<SpriteLayerInputManager>();
            v.container = Obj("container", v.transform).transform;
            v.bg = Add<SpriteRenderer>("bg", v.container);
            v.roadLvs = Obj("roadLvs", v.container).transform;
            v.road = Obj("road", v.container).transform;
            // These are the world positions of the five level markers, climbing from y -4 to y 3.5
            // and alternating between left and right.
            Vector3[] lv = { new Vector3(-2, -4), new Vector3(1.5f, -2.5f), new Vector3(-1.5f, -0.5f), new Vector3(1.5f, 1.5f), new Vector3(-1, 3.5f) };
            for (int i = 0; i < 5; i++)
            {
                GameObject marker = Obj("L" + (i + 1), v.roadLvs, typeof(SpriteRenderer), typeof(BoxCollider2D));
                marker.transform.position = lv[i];
                // The collider starts disabled, so no marker takes pointer input until something
                // enables it.
                marker.GetComponent<BoxCollider2D>().enabled = false;
                marker.GetComponent<SpriteRenderer>().color = new Color(120, 120, 120);
                // Road nodes interleave with the levels: node 2i sits on level i+1, and node 2i+1
                // sits at the midpoint to the next level, giving nine nodes, node0 to node8. For i
                // 0, node1 is ((-2+1.5)/2, (-4-2.5)/2) = (-0.25, -3.25).
                Obj("node" + (2 * i), v.road).transform.position = lv[i];
                // The fifth level has no next level, so only the first four get a midpoint node.
                if (i < 4) Obj("node" + (2 * i + 1), v.road).transform.position = (lv[i] + lv[i + 1]) / 2;
            }
            Fill(v, v.container);
            // The SpriteLayerInputManager added to the view controller is filled on its own, after
            // the view itself.
            Fill(v.GetComponent<SpriteLayerInputManager>());
            MapUIController ui = m.uiController = Add<MapUIController>("uiController", canvas);
            ui.btnHome = UI("btnHome", canvas, -300, 500);
            ui.btnMoregame = UI("btnMoregame", canvas, -300, 390);
            ui.btnStore = UI("btnStore", canvas, 300, 500);
            // btnAudio is a Toggle and gets no handler here. btnMoregame receives only an Image
            // and no handler either.
            ui.btnAudio = Add<Toggle>("btnAudio", canvas);
            Place(ui.btnAudio, 300, 390);
            Btn(ui.btnHome, m.OnClickHome);
            Btn(ui.btnStore, m.OnClickStore);
            ui.btnMoregame.gameObject.AddComponent<Image>();
            Fill(m);
        });
    }
}
