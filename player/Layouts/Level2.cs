using UnityEngine;
using UnityEngine.UI;
using static Layout;

// Scene Level2 (dress-up) and its prefabs ClothPopup, DecoratePopup, NecklacePopup, ShoesPopup.
static class Level2Layout
{
    // Where the tape rests once the tool bar is in (bar at 85 from the left edge).
    static readonly Vector3 TapeHome = new Vector3(-2.99f, 0);

    public static void Register()
    {
        Engine.RegisterScene("Level2", () =>
        {
            Transform canvas = Scene();
            // Anchors: the UI code moves anchored positions relative to the screen's edges.
            RectTransform left = UI("left", canvas, -384), right = UI("right", canvas, 384), top = UI("top", canvas, 0, 568);
            DressupPageManager m = Add<DressupPageManager>("DressupPageManager");

            DressupGameViewController v = m.gameViewController = Add<DressupGameViewController>("gameView", m.transform);
            Preload(v, null, "Level2/model.png");
            v.serena = Obj("serena", v.transform, typeof(SpriteRenderer)).transform;
            v.serena.localPosition = new Vector3(6, 0);
            v.cloth = new[] { Part("cloth1", v.serena, true), Part("cloth2", v.serena, false) };
            v.top = new[] { Part("top1", v.serena, true), Part("top2", v.serena, false) };
            v.shoes = new[] { Part("shoes1", v.serena, true), Part("shoes2", v.serena, false) };
            v.flower = Part("flower", v.serena, false);
            v.necklace = Part("necklace", v.serena, false);
            v.tip = Obj("tip", v.transform, typeof(SpriteRenderer)).transform;
            v.tip.gameObject.SetActive(false);

            // Five measurements in the score board's order, each group at its end marker (child 1);
            // the start marker (child 0) lies on the way from the tape to it, so one stroke meets both.
            v.steps = Obj("steps", v.transform).transform;
            string[] names = { "Shoulder", "Waist", "Hips", "BackLength", "Outseam" };
            Vector3[] ends = { new Vector3(3.0f, 2.4f), new Vector3(2.9f, 0.6f), new Vector3(3.0f, -0.6f), new Vector3(3.1f, 1.6f), new Vector3(3.2f, -3.6f) };
            Collider2D[] markers = new Collider2D[10];
            for (int i = 0; i < 5; i++)
            {
                Transform step = Obj(names[i], v.steps).transform;
                step.position = ends[i];
                markers[2 * i] = Spot("start", step, Vector3.Lerp(TapeHome, ends[i], 0.75f) - ends[i], 0.5f, 0.5f);
                markers[2 * i + 1] = Spot("end", step, Vector3.zero, 0.5f, 0.5f);
                markers[2 * i].gameObject.SetActive(i == 0);
                markers[2 * i + 1].gameObject.SetActive(false);
            }
            // The tape drawn between the markers.
            v.measure = UI("measure", canvas);
            v.measure.gameObject.AddComponent<Image>().raycastTarget = false;
            v.measure.gameObject.AddComponent<Animator>();
            v.measure.gameObject.SetActive(false);

            DressupUIController ui = m.uiController = Add<DressupUIController>("uiController", canvas);
            ui.firstBar = UI("firstBar", left, -90);
            Place(Add<Image>("bg", ui.firstBar), 0, 0, 120, 800);
            CollisionTriggerTool tape = Tool("tape", ui.firstBar, 0, markers);
            v.tool1 = tape.drager;
            tape.gameObject.AddComponent<Animator>();
            // A stroke starts from the current measurement's start marker (ShowPoint, which resets
            // the tape through Tool1Begin); the release clears the markers (Tool1End).
            tape.drager.onBeginDrag.AddListener(v.ShowPoint);
            tape.onHover.AddListener(v.OnHoverMeasure);
            tape.onToolEnd.AddListener(v.Tool1End);
            // Model targets of the four dress-up tools, which wake only after the measuring.
            CollisionTriggerTool cloth = Tool("clothTool", ui.firstBar, 300, Spot("body", v.serena, new Vector3(0, 0.3f), 1.4f, 2.6f));
            CollisionTriggerTool deco = Tool("decorateTool", ui.firstBar, 150, Spot("hair", v.serena, new Vector3(0, 3.2f), 1, 0.8f));
            CollisionTriggerTool neck = Tool("necklaceTool", ui.firstBar, -150, Spot("neck", v.serena, new Vector3(0, 2.3f), 0.5f, 0.4f));
            CollisionTriggerTool shoes = Tool("shoesTool", ui.firstBar, -300, Spot("feet", v.serena, new Vector3(0, -3.7f), 1.2f, 0.6f));
            cloth.onHover.AddListener(v.OnHoverCloth);
            deco.onHover.AddListener(v.OnHoverDecorate);
            neck.onHover.AddListener(v.OnHoverNecklace);
            shoes.onHover.AddListener(v.OnHoverShoes);
            v.tools = new Transform[] { cloth.transform, deco.transform, neck.transform, shoes.transform };
            foreach (Transform t in v.tools)
            {
                t.GetComponent<UGUIDrag>().enabled = false;
                t.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
            }

            ui.btnHome = UI("btnHome", top, -300, 60);
            ui.btnMoregame = UI("btnMoregame", top, -180, 60);
            ui.btnStore = UI("btnStore", top, 300, -60);
            ui.btnProgress = UI("btnProgress", right, 88, 350);
            Btn(ui.btnHome, m.OnClickHome);
            Btn(ui.btnStore, m.OnClickStore);
            Btn(ui.btnProgress, () => ui.ShowChecklistPopup(ui.btnProgress));
            ui.btnMoregame.gameObject.AddComponent<Image>();
            ui.scoreboard = UI("scoreboard", right, 88, -300);
            ui.steps = UI("lines", ui.scoreboard);
            for (int i = 0; i < 5; i++)
                Place(Add<Text>("line" + (i + 1), ui.steps), 0, 80 - 40 * i, 200, 40);
            ui.handTip = UI("handTip", canvas);
            Add<Image>("hand", ui.handTip);
            ui.handTip.gameObject.SetActive(false);
            Fill(ui);
            Fill(v);
            Fill(m);
        });

        Engine.RegisterPrefab("ClothPopup", root => { ClothPopup p = Popup<ClothPopup>(root); Yes(p, p.OnClickYes); });
        Engine.RegisterPrefab("DecoratePopup", root => { DecoratePopupController p = Popup<DecoratePopupController>(root); Yes(p, p.OnClickYes); });
        Engine.RegisterPrefab("NecklacePopup", root => { NecklacePopup p = Popup<NecklacePopup>(root); Yes(p, p.OnClickYes); });

        Engine.RegisterPrefab("ShoesPopup", root =>
        {
            ShoesPopup p = Popup<ShoesPopup>(root);
            p.shaden = Add<Image>("shaden", p.container);
            p.shaden.raycastTarget = false;
            p.bottomPartsPoints = UI("bottomPartsPoints", p.container, 0, -200);
            p.topParts = UI("topParts", p.container, 0, 250);
            string[] parts = { "heel", "sole", "strap" };
            for (int i = 0; i < parts.Length; i++)
            {
                // An outline, and its part, which flies to the outline's place in the parts' frame.
                RectTransform outline = UI(parts[i], p.bottomPartsPoints, 180 * i - 180, 0);
                outline.localEulerAngles = new Vector3(0, 0, 10 * i);
                BoxCollider2D c = outline.gameObject.AddComponent<BoxCollider2D>();
                c.size = new Vector2(100, 100);
                Tool(parts[i], p.topParts, -40, c).onHover.AddListener(p.OnPartHover);
            }
            p.handTip = UI("handTip", p.container, 0, 150);
            p.handTip.gameObject.SetActive(false);
            p.closeBtn = Add<UITouchScale>("closeBtn", p.container);
            Place(p.closeBtn, 280, 400);
            Btn(p.closeBtn, p.Close);
        });
    }

    // A piece of the model's dress, shown or hidden.
    static Transform Part(string name, Transform serena, bool shown)
    {
        GameObject go = Obj(name, serena, typeof(SpriteRenderer));
        go.SetActive(shown);
        return go.transform;
    }

    // A sprite target with a box of w x h world units at local position pos.
    static BoxCollider2D Spot(string name, Transform parent, Vector3 pos, float w, float h)
    {
        GameObject go = Obj(name, parent, typeof(SpriteRenderer), typeof(BoxCollider2D));
        go.transform.localPosition = pos;
        BoxCollider2D c = go.GetComponent<BoxCollider2D>();
        c.size = new Vector2(w, h);
        return c;
    }

    // A draggable UI tool at (0, y) that triggers over the given colliders.
    static CollisionTriggerTool Tool(string name, Transform parent, float y, params Collider2D[] colliders)
    {
        Image img = Add<Image>(name, parent);
        Place(img, 0, y);
        CollisionTriggerTool t = img.gameObject.AddComponent<CollisionTriggerTool>();
        t.drager = img.gameObject.AddComponent<UGUIDrag>();
        t.colliders = colliders;
        return t;
    }


    // The popup's choice: a Yes button on its panel.
    static void Yes(BasePopUp p, UnityEngine.Events.UnityAction onClick)
    {
        Place(Btn("btnYes", p.container, onClick), 0, -300, 200, 100);
    }
}
