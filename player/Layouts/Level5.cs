/*
 * Builds the party-stage level in code: Register gives Engine a builder for the Level5 scene and
 * for the photopopup, DrinkSelectPopup and QueenPopup prefabs. The scene builder lays the level 4
 * decorations and eight characters under the wide background bg. It then builds the dialogue UI,
 * the HUD with the phone and three cups, the story and preview controllers, and the nextStory
 * panel, each assigned into the page manager m. The phone and cups are drag tools whose trigger
 * colliders are the characters' own boxes, so Person must run for a character before a Tool call
 * names it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Layout;

// Scene Level5 (party stage) and its prefabs: photo, drink question and queen vote. The wide
// background shows one third at a time: the left third (table, word, Serena and Nate) at
// offsetPos[0], the middle (stage, lights, deco, Katie) at [1], the right (the toast) at [2].
// The phone slides in on the right edge; it is dropped on Nate (first photo) or Katie (selfie).
static class Level5Layout
{
    public static void Register()
    {
        Engine.RegisterScene("Level5", () =>
        {
            Transform canvas = Scene();
            StagePageManager m = Add<StagePageManager>("StagePageManager");
            m.bgMusic = "Music/bgm";
            StagePageViewController v = m.viewController = Add<StagePageViewController>("viewController", m.transform);
            Preload(v, new[] { "Level4/bg.jpg", "Level5/katie.png" }, "Level5/serenaMat1.png", "Level5/serenaMat2.png",
                "Level5/nateMat1.png", "Level5/nateMat2.png", "Level5/katieMat1.png", "Level5/katieMat2.png");
            v.container = Obj("container", v.transform).transform;
            v.bg = Add<SpriteRenderer>("bg", v.container);
            // With bg at 7.68, a character at bg x -8.2 stands at container x -0.52; at
            // offsetPos[2] = -7.68, the toast group from 6.4 to 9 lands between -1.28 and 1.32.
            v.offsetPos = new[] { 7.68f, 0f, -7.68f };
            Transform bg = v.bg.transform;
            bg.localPosition = new Vector3(v.offsetPos[0], 0, 0);
            // The level 4 choices; the scene's own sprites stay where nothing was saved.
            v.table = Sprite("table", bg, -7.68f, -3.5f, true);
            v.word = Sprite("word", bg, -7.68f, 3.5f, true);
            v.decoration = Sprite("deco", bg, 0, -3.5f, true);
            v.stageBg = new[] { Sprite("stageBg1", bg, -1.5f, 3, true), Sprite("stageBg2", bg, 1.5f, 3, true) };
            v.lightSp = new[] { Sprite("lightL", bg, -2.5f, 0.5f, true), Sprite("lightR", bg, 2.5f, 0.5f, true) };
            v.lightLAnim = v.lightSp[0].gameObject.AddComponent<Animator>();
            v.lightRAnim = v.lightSp[1].gameObject.AddComponent<Animator>();
            // Each Person stands at y -1 with its own Animator and a 1.6 x 4 box; the numbers here
            // are x in bg.
            v.serenaAnim1 = Person("serenaAnim1", bg, -8.2f);
            v.nateAnim1 = Person("nateAnim1", bg, -5.6f);
            v.serenaAnim2 = Person("serenaAnim2", bg, -1.2f);
            v.nateAnim2 = Person("nateAnim2", bg, -2.4f);
            v.katieAnim2 = Person("katieAnim2", bg, 1.75f);
            v.serenaAnim3 = Person("serenaAnim3", bg, 6.4f);
            v.katieAnim3 = Person("katieAnim3", bg, 7.7f);
            v.nateAnim3 = Person("nateAnim3", bg, 9f);
            // serenaAnim1, serenaAnim2 and nateAnim2 start inactive; the other five start shown.
            v.serenaAnim1.gameObject.SetActive(false);
            v.serenaAnim2.gameObject.SetActive(false);
            v.nateAnim2.gameObject.SetActive(false);
            v.handTip = Obj("handTip", bg).transform;
            v.handTip.gameObject.SetActive(false);
            // glassLight is placed by world position at (-0.5, 1.5) and is not a child of bg, so
            // it does not move with the background.
            v.glassLight = Obj("glassLight", v.transform).transform;
            v.glassLight.position = new Vector3(-0.5f, 1.5f, 0);
            v.glassLight.gameObject.SetActive(false);
            // The dialogue; its Next button wires itself (TalkUIController.Awake).
            TalkUIController talk = v.talkUIController = Add<TalkUIController>("talkUI", canvas);
            // Both bubbles sit at y -350, the left one at x -200 and the right one at x 200, and
            // both start inactive.
            talk.leftTxt = Bubble("leftTxt", talk.transform, -200);
            talk.rightTxt = Bubble("rightTxt", talk.transform, 200);
            talk.btnNext = Btn("btnNext", talk.transform, null);
            Place(talk.btnNext, 280, -520);
            talk.gameObject.SetActive(false);
            Fill(v);

            StagePageUIController ui = m.uiController = Add<StagePageUIController>("uiController", canvas);
            // Edge holders stand in for the anchors.
            RectTransform left = UI("left", canvas, -384, 0), top = UI("top", canvas, 0, 568), right = UI("right", canvas, 384, 0);
            // At's overloads return a RectTransform for buttons and images, so every ui field here
            // gets a transform; for an Image, C# picks the non-generic At over At<T>.
            ui.btnHome = At(Btn("btnHome", top, m.OnClickHome), -300, 60);
            ui.btnMoregame = At(Add<Image>("btnMoregame", top), -180, 60);
            ui.btnStore = At(Btn("btnStore", top, m.OnClickStore), 300, -60);
            ui.btnProgress = At(Add<Image>("btnProgress", right), -60, 380);
            Btn(ui.btnProgress, () => ui.ShowChecklistPopup(ui.btnProgress));
            ui.cameraTool = At(Add<Image>("cameraTool", right), 70, -145);
            // The phone's colliders are the boxes of nateAnim1 and katieAnim2, so hovering either
            // one calls OnHoverPhone.
            Tool(ui.cameraTool, v.OnHoverPhone, v.nateAnim1, v.katieAnim2);
            ui.plate = At(Add<Image>("plate", left), -122, -250, 160, 420);
            // Each cup is an image on the plate, 130 apart at y 130, 0 and -130, whose only
            // collider is its drinker in the toast group; all three share OnHoverHands.
            Tool(At(Add<Image>("s_cup", ui.plate), 0, 130), v.OnHoverHands, v.serenaAnim3);
            Tool(At(Add<Image>("k_cup", ui.plate), 0, 0), v.OnHoverHands, v.katieAnim3);
            Tool(At(Add<Image>("n_cup", ui.plate), 0, -130), v.OnHoverHands, v.nateAnim3);
            ui.grade = UI("grade", canvas, 0, 250);
            ui.grade.gameObject.SetActive(false);
            // The two grade texts sit 150 either side of the grade holder at y 250, which starts
            // hidden.
            ui.serenaText = At(Add<Text>("serenaText", ui.grade), -150, 0);
            ui.reginaText = At(Add<Text>("reginaText", ui.grade), 150, 0);
            ui.handTip = UI("handTip", canvas);
            ui.handTip.gameObject.SetActive(false);
            Add<Image>("hand", ui.handTip).raycastTarget = false;

            StageStoryViewCtr story = m.storyController = Add<StageStoryViewCtr>("storyController", m.transform);
            Preload(story, null, "Level5/storyFace.png");
            Fill(story);
            story.caidai.gameObject.SetActive(false);
            story.gameObject.SetActive(false);

            PreViewCtr pre = m.preViewConctoller = Add<PreViewCtr>("preViewConctoller", m.transform);
            // The phone starts at x 8 in the preview controller; the two photos inside it sit 3.87
            // apart and get no sprite, since own is false.
            pre.phone = Obj("phone", pre.transform).transform;
            pre.phone.localPosition = new Vector3(8, 0, 0);
            pre.pic1 = Sprite("pic1", pre.phone, -0.03f, 0.5f, false);
            pre.pic2 = Sprite("pic2", pre.phone, 3.84f, 0.5f, false);
            Fill(pre);
            pre.bg.gameObject.SetActive(false);
            pre.preText.gameObject.SetActive(false);
            pre.handTip.gameObject.SetActive(false);
            pre.gameObject.SetActive(false);

            m.nextStory = UI("nextStory", canvas);
            Place(Add<Image>("Bg", m.nextStory), 0, 0, 768, 1136);
            // The colour (0, 0, 0, 0) is black at zero alpha, so the first Image found under
            // nextStory starts fully transparent.
            m.nextStory.GetComponentInChildren<Image>().color = new Color(0, 0, 0, 0);
            Place(Add<Text>("text", m.nextStory), 0, 0, 600, 300);
            m.nextStory.gameObject.SetActive(false);
            // The Next button that slides in after the vote.
            ui.btnNext = At(Btn("btnNext", top, story.OnClickNext), 180, 150);
            Fill(m);
        });

        Engine.RegisterPrefab("photopopup", root =>
        {
            PhotopopupCtr p = Popup<PhotopopupCtr>(root);
            // The photo sits on a 560 x 700 background at y 50, with the download button at the
            // lower left and close at the upper right.
            Preload(p, new[] { "Level5/photo/1.png", "Level5/photo/2.png" });
            p.bg = Add<Image>("bg", p.container);
            Place(p.bg, 0, 50, 560, 700);
            Place(Btn("btnDownload", p.container, p.OnDownload), -150, -380);
            Place(Btn("btnClose", p.container, p.OnCloseUp), 260, 400);
        });

        Engine.RegisterPrefab("DrinkSelectPopup", root =>
        {
            DrinkSelectPopupController p = Popup<DrinkSelectPopupController>(root);
            Place(Btn("btnYes", p.container, p.OnClickYes), 0, -300);
        });

        Engine.RegisterPrefab("QueenPopup", root =>
        {
            QueenPopupController p = Popup<QueenPopupController>(root);
            Place(Btn("btnYes", p.container, p.OnClickYes), 0, -300);
        });
    }

    /// <summary>
    /// The unqualified Place resolves to Layout's method, because this class defines no Place of
    /// its own.
    /// </summary>
    static T At<T>(T c, float x, float y, float w = 100, float h = 100) where T : Component
    {
        Place(c, x, y, w, h);
        return c;
    }

    /// <summary>
    /// The Button is cast to its RectTransform, which is placed at the default 100 x 100.
    /// </summary>
    static RectTransform At(Button b, float x, float y) { return At((RectTransform)b.transform, x, y); }

    static RectTransform At(Image i, float x, float y, float w = 100, float h = 100) { return At(i.rectTransform, x, y, w, h); }

    // A sprite at (x, y) in parent, with the scene's own sprite when given one.
    static SpriteRenderer Sprite(string name, Transform parent, float x, float y, bool own)
    {
        SpriteRenderer s = Add<SpriteRenderer>(name, parent);
        s.transform.localPosition = new Vector3(x, y, 0);
        if (own) s.sprite = Resources.Load<Sprite>("Level5/scene/" + name);
        return s;
    }

    // A character standing in parent at x, its body a 1.6 x 4 box the phone and the cups hit.
    static Animator Person(string name, Transform parent, float x)
    {
        // Obj is given a SpriteRenderer, an Animator and a BoxCollider2D; Tool later reads that
        // box from each Animator's object.
        GameObject go = Obj(name, parent, typeof(SpriteRenderer), typeof(Animator), typeof(BoxCollider2D));
        go.transform.localPosition = new Vector3(x, -1, 0);
        go.GetComponent<BoxCollider2D>().size = new Vector2(1.6f, 4);
        return go.GetComponent<Animator>();
    }

    // Makes t a drag tool whose hover (over one of the people) calls onHover.
    static void Tool(RectTransform t, UnityAction<CollisionTriggerTool> onHover, params Animator[] targets)
    {
        UGUIDrag drag = t.gameObject.AddComponent<UGUIDrag>();
        CollisionTriggerTool tool = t.gameObject.AddComponent<CollisionTriggerTool>();
        tool.drager = drag;
        // ConvertAll maps each target Animator to the BoxCollider2D on its object, giving the tool
        // one collider per person, in the order given.
        tool.colliders = System.Array.ConvertAll(targets, a => (Collider2D)a.GetComponent<BoxCollider2D>());
        tool.onHover.AddListener(onHover);
    }

    // A speech bubble: the speaker's portrait (Image) with the line (Text) below it.
    static RectTransform Bubble(string name, Transform parent, float x)
    {
        // Neither the portrait nor its text takes raycasts; the text sits 120 below the portrait's
        // centre.
        Image portrait = Add<Image>(name, parent);
        Place(portrait, x, -350, 300, 200);
        portrait.raycastTarget = false;
        Text text = Add<Text>("text", portrait.transform);
        Place(text, 0, -120, 300, 80);
        text.raycastTarget = false;
        portrait.gameObject.SetActive(false);
        return portrait.rectTransform;
    }

}
