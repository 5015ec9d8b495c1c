/*
 * Builds the makeup level's object tree in code: Register hands Engine one builder for the Level3
 * scene and one for each of the three popup prefabs. The scene builder first lays out the face
 * under bella (sprites, paint canvases and box zones). It then builds the canvas UI, whose drag
 * tools are wired to those zones and to the view controller's hover and change handlers, so the
 * face objects must exist before the tools that name them. The popup builders do the same inside
 * each popup's container, with item bars switched by tab buttons. The private helpers each create
 * one kind of piece and return it for further wiring.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Layout;

// Scene Level3 (makeup) and its prefabs MakeupEyePopup, MakeupMouthPopup, MakeupChecklistPopup.
// The face is in world units (bella at the origin); the bars hang from edge anchors of the canvas.
static class Level3Layout
{
    public static void Register()
    {
        Engine.RegisterScene("Level3", () =>
        {
            Transform canvas = Scene();
            // m is created first because the view and UI controllers are both stored in its
            // fields, and the view controller lives under its transform.
            MakeupPageManager m = Add<MakeupPageManager>("MakeupPageManager");
            MakeupGameViewController v = m.gameViewController = Add<MakeupGameViewController>("gameViewController", m.transform);
            Preload(v, new[] { "Level3/hair/1.png", "Level3/hair/hair1.png" }, "Level3/haircolor/1.png");
            v.container = Obj("container", v.transform).transform;
            v.bella = Obj("bella", v.container).transform;
            // Every face part below is placed relative to bella, so moving bella moves the
            // sprites, painters and zones together.
            v.bella.localPosition = new Vector3(8, 0, 0);
            Transform b = v.bella;
            // Both hair layers share the point (0, 2.6) under bella; the array holds the back
            // layer first, then the front.
            v.hairs = new[] { Sr("hairBack", b, 0, 2.6f).transform, Sr("hairFront", b, 0, 2.6f).transform };
            // At 100 pixels a unit the 128 x 64 canvas is 1.28 x 0.64 units; the scale of 2 on the
            // next line makes it 2.56 x 1.28, close to the 2.6 x 1.4 of hairLightZone at the same
            // point.
            v.hair = Painter("hairLight", b, 0, 3, 128, 64);
            v.hair.transform.localScale = new Vector3(2, 2, 1);
            // Each eye painter, 64 x 32 pixels or 0.64 x 0.32 units, sits 0.5 units either side of
            // centre at y 2.1, both inside the 2-unit-wide eyeZone at that height.
            v.leftEyeShadow = Painter("leftEyeShadow", b, -0.5f, 2.1f, 64, 32);
            v.rightEyeshadow = Painter("rightEyeshadow", b, 0.5f, 2.1f, 64, 32);
            v.leftEyelash = Sr("leftEyelash", b, -0.5f, 2.1f);
            v.rightEyelash = Sr("rightEyelash", b, 0.5f, 2.1f);
            v.leftSticker = Sr("leftSticker", b, -0.5f, 2.1f);
            v.rightSticker = Sr("rightSticker", b, 0.5f, 2.1f);
            v.blusher = Sr("blusher", b, 0, 1.6f);
            // The lipstick painter, the quad, lipTiezhi and mouthZone all sit at y 1.1, so
            // drawing, overlay and drop area line up on the mouth.
            v.lipstickCanvas = Painter("lipstickCanvas", b, 0, 1.1f, 64, 32);
            v.quad = Obj("quad", b, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            v.quad.transform.localPosition = new Vector3(0, 1.1f, 0);
            v.lipTiezhi = Sr("lipTiezhi", b, 0, 1.1f);
            // hairZone and hairLightZone are the same 2.6 x 1.4 box at (0, 3); only the light zone
            // gets path points, and each is listed by a different tool.
            Collider2D hairZone = Zone("hairZone", b, 0, 3, 2.6f, 1.4f, false);
            Collider2D hairLightZone = Zone("hairLightZone", b, 0, 3, 2.6f, 1.4f, true);
            Collider2D eyeZone = Zone("eyeZone", b, 0, 2.1f, 2, 0.6f, true);
            Collider2D blusherZone = Zone("blusherZone", b, 0, 1.6f, 2.2f, 0.5f, true);
            Collider2D mouthZone = Zone("mouthZone", b, 0, 1.1f, 1, 0.4f, true);

            // The edge holders on the next line are plain RectTransforms offset 384 across and 568
            // up from the canvas centre, so buttons are placed relative to the left edge and the
            // two top corners.
            MakeupUIController ui = m.uiController = Add<MakeupUIController>("uiController", canvas);
            RectTransform left = UI("left", canvas, -384, 0), topLeft = UI("topLeft", canvas, -384, 568), topRight = UI("topRight", canvas, 384, 568);
            ui.btnHome = Button("btnHome", topLeft, 60, 60, m.OnClickHome);
            ui.btnMoregame = Button("btnMoregame", topLeft, 170, 60, null);
            ui.btnStore = Button("btnStore", topLeft, 280, -60, m.OnClickStore);
            ui.btnProgress = Button("btnProgress", topRight, 88, -60, null);
            // btnProgress is created with no click action and then wired with a lambda that reads
            // ui.btnProgress, which the line above has already assigned.
            Btn(ui.btnProgress, () => ui.ShowProgressPopup(ui.btnProgress));
            ui.btnNext = Button("btnNext", topRight, -88, 155, ui.OnclickNextBtn);
            ui.btnNext.gameObject.AddComponent<UITouchScale>();

            // First bar: child 0 stays, the five tools (children 1-5) slide in.
            ui.firstBar = UI("firstBar", left, -90, 0);
            // The bg image is created first, so it is child 0; the five tools must keep this
            // creation order, since it sets their child indices 1 to 5.
            Place(Add<Image>("bg", ui.firstBar), 0, 0, 150, 900);
            Tool("hairTool", ui.firstBar, 300, hairZone, v.OnHoverHair);
            // The hair color tool is built by hand rather than with Tool because it also paints:
            // ScribbleTool draws into the hair painter and reports through onComplete to
            // OnHairLightComplete.
            RectTransform colorTool = UI("hairColorTool", ui.firstBar, 0, 150);
            v.hairColorTool = colorTool.gameObject;
            // Its drag and its trigger both start disabled, so this tool neither moves nor fires
            // hover until both are enabled.
            colorTool.gameObject.AddComponent<UGUIDrag>().enabled = false;
            Add<Image>("Image", colorTool).color = new Color(0.5f, 0.5f, 0.5f, 1);
            ScribbleTool scribble = colorTool.gameObject.AddComponent<ScribbleTool>();
            scribble.painterCanvas = v.hair;
            scribble.draggingTip = Add<Image>("draggingTip", colorTool).gameObject;
            scribble.draggingTip.SetActive(false);
            scribble.onComplete.AddListener(v.OnHairLightComplete);
            CollisionTriggerTool colorTrigger = colorTool.gameObject.AddComponent<CollisionTriggerTool>();
            colorTrigger.colliders = new[] { hairLightZone };
            colorTrigger.onHover.AddListener(v.OnHoverHairLight);
            colorTrigger.enabled = false;
            Tool("eyeTool", ui.firstBar, 0, eyeZone, v.OnHoverEyeshadowZone);
            Tool("blusherTool", ui.firstBar, -150, blusherZone, v.OnHoverBlusherZone);
            // Of the five tools, only the mouth tool is passed to Lock.
            CollisionTriggerTool mouthTool = Tool("mouthTool", ui.firstBar, -300, mouthZone, v.OnHoverMouthZone);
            Lock(mouthTool, "makeup_tool_lipstick");

            // The second bar is a separate holder 30 units further left than the first; ScrollBar,
            // Viewport and Content are nested in that order, Content innermost.
            ui.secondBar = UI("secondBar", left, -120, 0);
            UI("Content", UI("Viewport", UI("ScrollBar", ui.secondBar)));
            Place(Btn("btnBack", ui.secondBar, ui.HideSecondBar), 0, 420, 80, 80);
            // Both item bars live under the UI controller, not under secondBar, and are vertical
            // with four icons each; with n = 4 the offsets are -195, -65, 65 and 195, so icon_0
            // lands at y 195, on top.
            ui.colorHairIcons = Bar("colorHairIcons", ui.transform, false, 4, "icon", v.ChangeHairColor);
            ui.blusherIcons = Bar("blusherIcons", ui.transform, false, 4, "icon", v.ChangeBlusher);
            foreach (RectTransform bar in new[] { ui.colorHairIcons, ui.blusherIcons })
            {
                // GetChild(3) is the fourth and last icon, because Bar creates exactly four here;
                // the lock id takes the bar's name, giving for example makeup_colorHairIcons_4.
                ToolIconButton last = bar.GetChild(3).GetComponent<ToolIconButton>();
                Lock(last, "makeup_" + bar.name + "_4");
                bar.gameObject.SetActive(false);
            }
            ui.handTip = HandTip(canvas);
            Fill(v, v.container);
            Fill(m);
        });

        // The container c holds the head picture and then eyeContainer at the same point (0, 100),
        // whose children are created in this order: eye, the two eyeshadow painters, stick,
        // eyelash and deco.
        Engine.RegisterPrefab("MakeupEyePopup", root =>
        {
            MakeupEyePopupController p = Popup<MakeupEyePopupController>(root);
            RectTransform c = p.container;
            p.head = Add<Image>("head", c);
            Place(p.head, 0, 100, 600, 500);
            // With raycasts off, the head image never catches the touches meant for the painter
            // images in eyeContainer.
            p.head.raycastTarget = false;
            p.eyeContainer = UI("eyeContainer", c, 0, 100);
            p.eye = Add<SpriteRenderer>("eye", p.eyeContainer);
            // Both painters are 200 x 80 canvas pixels, so their clear images span 400 x 160 of
            // the popup around the eye.
            p.eyeshadowPaint = Painter("eyeshadowPaint", p.eyeContainer, 0, 0, 200, 80);
            p.tempeyeshadowPaint = Painter("tempeyeshadowPaint", p.eyeContainer, 0, 0, 200, 80);
            p.stick = Add<SpriteRenderer>("stick", p.eyeContainer);
            p.eyelash = Add<SpriteRenderer>("eyelash", p.eyeContainer);
            p.deco = Add<SpriteRenderer>("deco", p.eyeContainer);
            // Only the holder goes under the bottom object; the three bars themselves are parented
            // to c.
            p.secondContent = BarHolder(c);
            p.eyeShadowIcon = Bar("eyeShadowIcon", c, true, 3, "eyeshadow", p.ChangeEyeshadowColor);
            p.eyeshadowStickercolorIcons = Bar("eyeshadowStickercolorIcons", c, true, 3, "stick", p.ChangeEyeStickColor);
            // eyelashIcons is built with five items that all call ChangeEyelash; the loop below
            // renames items 3 and 4 to deco_0 and deco_1 and swaps their listener for ChangeDeco,
            // so only items 0 to 2 stay lashes.
            p.eyelashIcons = Bar("eyelashIcons", c, true, 5, "eyelash", p.ChangeEyelash);
            for (int i = 3; i < 5; i++)
            {
                ToolIconButton deco = p.eyelashIcons.GetChild(i).GetComponent<ToolIconButton>();
                deco.name = "deco_" + (i - 3);
                // RemoveAllListeners is needed because Bar already added ChangeEyelash to every
                // item; without it a deco click would call ChangeEyelash as well.
                deco.onClick.RemoveAllListeners();
                deco.onClick.AddListener(p.ChangeDeco);
            }
            // The sticker and lash items are toggles (the reset turns them off).
            foreach (RectTransform bar in new[] { p.eyeshadowStickercolorIcons, p.eyelashIcons })
                for (int i = 0; i < 3; i++) bar.GetChild(i).gameObject.AddComponent<Toggle>();
            // This makes three tabs at x -200, 0 and 200, one per bar, each calling ShowSecondBar
            // with its own bar.
            Tabs(c, p.ShowSecondBar, p.eyeShadowIcon, p.eyeshadowStickercolorIcons, p.eyelashIcons);
            Place(Btn("btnReset", c, p.ResetMakeupEye), -250, 400, 80, 80);
            Place(Btn("btnClose", c, p.Close), 250, 400, 80, 80);
            p.handTip = HandTip(c);
        });

        Engine.RegisterPrefab("MakeupMouthPopup", root =>
        {
            // The mouth popup follows the eye popup's plan: head at (0, 100), and a mouth
            // container at the same point holding two 150 x 60 painters (300 x 120 on screen) and
            // the sticker sprite.
            MakeupLisptickPopupController p = Popup<MakeupLisptickPopupController>(root);
            RectTransform c = p.container;
            p.head = Add<Image>("head", c);
            Place(p.head, 0, 100, 600, 500);
            p.head.raycastTarget = false;
            p.mouthContainer = UI("mouthContainer", c, 0, 100);
            p.lisptickPaint = Painter("lisptickPaint", p.mouthContainer, 0, 0, 150, 60);
            p.templisptickPaint = Painter("templisptickPaint", p.mouthContainer, 0, 0, 150, 60);
            p.mouthSitck = Add<SpriteRenderer>("mouthSitck", p.mouthContainer);
            // mouthSitck is the only sprite in either popup given a BoxCollider2D.
            p.mouthSitck.gameObject.AddComponent<BoxCollider2D>();
            p.secondContent = BarHolder(c);
            p.lisptickIcon = Bar("lisptickIcon", c, true, 3, "lipstick", p.ChangeLipstickColor);
            p.stickercolorIcons = Bar("stickercolorIcons", c, true, 3, "gloss", p.ChangeMouthstickColor);
            // Item 8 takes the sticker off.
            p.tiezhiIcons = Bar("tiezhiIcons", c, true, 4, "tie", p.ChangeMouthPaster);
            // Renaming the fourth icon from tie_3 to tie_8 changes only its name; its listener
            // stays ChangeMouthPaster.
            p.tiezhiIcons.GetChild(3).name = "tie_8";
            Tabs(c, p.ShowSecondBar, p.lisptickIcon, p.stickercolorIcons, p.tiezhiIcons);
            Place(Btn("btnClose", c, p.Close), 250, 400, 80, 80);
            p.handTip = HandTip(c);
            Fill(p, c);
        });

        Engine.RegisterPrefab("MakeupChecklistPopup", root =>
        {
            // Five step images go down a column at x -200 and y 250, 130, 10, -110 and -230, then
            // are copied to step1 to step5 in that order.
            CheckListPopup p = Popup<CheckListPopup>(root);
            p.bg = Add<Image>("bg", p.container);
            Place(p.bg, 0, 0, 600, 800);
            p.bg.raycastTarget = false;
            Image[] steps = new Image[5];
            for (int i = 0; i < 5; i++) Place(steps[i] = Add<Image>("step" + (i + 1), p.container), -200, 250 - 120 * i, 60, 60);
            p.step1 = steps[0]; p.step2 = steps[1]; p.step3 = steps[2]; p.step4 = steps[3]; p.step5 = steps[4];
            Place(Btn("btnClose", p.container, p.Close), 250, 370, 80, 80);
        });
    }

    // The hint hand: shown by the code, it takes no touches.
    static RectTransform HandTip(Transform parent)
    {
        // The tip is created inactive at (0, 100) in its parent, the same point as the popups'
        // head and painting containers.
        RectTransform tip = UI("handTip", parent, 0, 100);
        Add<Image>("hand", tip).raycastTarget = false;
        tip.gameObject.SetActive(false);
        return tip;
    }

    // The popup's bar holder: the popup puts it at anchored (0, 0), which the scene anchors to the
    // panel's bottom edge, clear of the brush's reach from the painting area.
    static RectTransform BarHolder(RectTransform panel)
    {
        // This builds two levels: bottom at (0, -250) in the panel, and secondContent inside it,
        // which is what the popup receives.
        return UI("secondContent", UI("bottom", panel, 0, -250));
    }

    static SpriteRenderer Sr(string name, Transform parent, float x, float y)
    {
        // Adds a SpriteRenderer child and sets only its local position; no sprite is assigned
        // here.
        SpriteRenderer r = Add<SpriteRenderer>(name, parent);
        r.transform.localPosition = new Vector3(x, y, 0);
        return r;
    }

    // A painter of w x h canvas pixels: on a plain object 100 pixels a unit, on a UI object over its
    // rect (then it is also the touch area of the popup).
    static RenderTexturePainter Painter(string name, Transform parent, float x, float y, int w, int h)
    {
        // The parent's type decides the kind: a RectTransform parent gives a UI object with an
        // Image of 2w x 2h, for example 400 x 160 for 200 x 80, while any other parent gives a
        // MeshRenderer object placed in world units.
        bool ui = parent is RectTransform;
        GameObject go = ui ? UI(name, parent, x, y).gameObject : Obj(name, parent, typeof(MeshRenderer));
        if (ui) Place(go.AddComponent<Image>(), x, y, 2 * w, 2 * h);
        else go.transform.localPosition = new Vector3(x, y, 0);
        // The image is made fully transparent, so only the painter's output shows while the rect
        // stays in place.
        if (ui) go.GetComponent<Image>().color = Color.clear;
        RenderTexturePainter p = go.AddComponent<RenderTexturePainter>();
        p.width = w;
        p.height = h;
        return p;
    }

    // A box collider; a zone that a tool walks along gets the four path points p0-p3.
    static Collider2D Zone(string name, Transform parent, float x, float y, float w, float h, bool path)
    {
        BoxCollider2D box = Obj(name, parent, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
        box.transform.localPosition = new Vector3(x, y, 0);
        box.size = new Vector2(w, h);
        // The path points spread across the box at x = (i - 1.5) * w / 4, with the middle two
        // raised 0.1; for the 2.6-wide hair light zone that gives -0.975, -0.325, 0.325 and 0.975.
        for (int i = 0; path && i < 4; i++)
            Obj("p" + i, box.transform).transform.localPosition = new Vector3((i - 1.5f) * w / 4, (i == 1 || i == 2) ? 0.1f : 0, 0);
        return box;
    }

    /// <summary>
    /// This creates a UI object at (x, y) and passes onClick to Btn; callers may pass null and wire
    /// the click afterwards, as btnProgress does.
    /// </summary>
    static RectTransform Button(string name, Transform parent, float x, float y, UnityAction onClick)
    {
        RectTransform rt = UI(name, parent, x, y);
        Btn(rt, onClick);
        return rt;
    }

    // A first-bar tool: an image that drags and triggers over its zone.
    static CollisionTriggerTool Tool(string name, RectTransform bar, float y, Collider2D zone, UnityAction<CollisionTriggerTool> onHover)
    {
        // The Image, the drag and the trigger all go on one object at x 0 and the given y in the
        // bar, and the tool's colliders list holds only the given zone.
        RectTransform rt = UI(name, bar, 0, y);
        rt.gameObject.AddComponent<Image>();
        rt.gameObject.AddComponent<UGUIDrag>();
        CollisionTriggerTool t = rt.gameObject.AddComponent<CollisionTriggerTool>();
        t.colliders = new[] { zone };
        t.onHover.AddListener(onHover);
        return t;
    }

    // A bar of n item icons named prefix_0.. calling onClick; vertical in the level, horizontal in
    // the popups. Parked off screen as the bars' own Clear does.
    static RectTransform Bar(string name, Transform parent, bool horizontal, int n, string prefix, UnityAction<GameObject> onClick)
    {
        // Icons are 130 apart and centred on the bar: d = 130 * (i - (n - 1) / 2), so for n = 3 d
        // is -130, 0 and 130. Horizontal bars use d as x, and vertical bars use -d as y, so item 0
        // is on top.
        RectTransform bar = UI(name, parent, 2000, 2000);
        bar.sizeDelta = horizontal ? new Vector2(130 * n, 120) : new Vector2(120, 130 * n);
        for (int i = 0; i < n; i++)
        {
            float d = 130 * (i - (n - 1) / 2f);
            Image icon = Add<Image>(prefix + "_" + i, bar);
            Place(icon, horizontal ? d : 0, horizontal ? 0 : -d);
            icon.gameObject.AddComponent<ToolIconButton>().onClick.AddListener(onClick);
        }
        return bar;
    }

    static void Lock(Component item, string id)
    {
        // The lock image is added to any component, but the type checks set the lock fields only
        // for a BaseTool or a ToolIconButton, which get different shop types, Full_Level and
        // Full_Decora.
        GameObject icon = Add<Image>("lock", item.transform).gameObject;
        if (item is BaseTool t) { t.lockType = BaseTool.LockType.Video; t.iapShopType = IapPopUp.IapShopType.Full_Level; t.id = id; t.lockIcon = icon; }
        if (item is ToolIconButton b) { b.lockType = ToolIconButton.LockType.Video; b.iapShopType = IapPopUp.IapShopType.Full_Decora; b.id = id; b.lockIcon = icon; }
    }

    // Tab buttons under a popup's bar: tab_<bar> shows that bar.
    static void Tabs(RectTransform c, Action<RectTransform> show, params RectTransform[] bars)
    {
        for (int i = 0; i < bars.Length; i++)
        {
            // Copying bars[i] into a local gives each lambda its own bar; capturing i instead
            // would leave every tab reading bars[bars.Length] after the loop. Tabs sit at x = 200
            // * i - 200 and y -400.
            RectTransform bar = bars[i];
            Place(Btn("tab_" + bar.name, c, () => show(bar)), 200 * i - 200, -400, 160, 60);
        }
    }
}
