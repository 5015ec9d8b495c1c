/*
 * Builds the party-decoration level in code: Register gives Engine a builder for the Level4 scene
 * and builders for eight prefab names, four of them made by Stage. The scene builder lays the
 * decoration sprites, plus one 2.4 x 1.6 drop zone per tool, under the wide background bg. It then
 * builds the canvas bars, whose seven drag tools hover those zones and call the view controller.
 * Because sprites and zones are both children of bg, moving bg by an offsetPos value moves them
 * together. The helpers return what they make, so calls can be nested and assigned in one line.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Layout;

// Scene Level4 (party decoration) and its prefabs: stage choice, the four stage popups, drinks,
// cake and checklist. The wide background shows one third at a time: the left third (table, word)
// at offsetPos[0], the middle (stage, light, decoration) at [1], the right (drinks, cake) at [2];
// each tool's drop zone is then at the same screen point (see Level4Tests).
static class Level4Layout
{
    public static void Register()
    {
        Engine.RegisterScene("Level4", () =>
        {
            Transform canvas = Scene();
            DecoratePageManager m = Add<DecoratePageManager>("DecoratePageManager");
            DecoratePageViewController v = m.viewController = Add<DecoratePageViewController>("viewController", m.transform);
            Preload(v, new[] { "Level4/bg.jpg" });
            v.container = Obj("container", v.transform).transform;
            v.bg = Add<SpriteRenderer>("bg", v.container);
            // With bg at offsetPos[0] = 7.68, the table at -7.68 inside bg ends up at container x
            // 0; at offsetPos[2] = -7.68, the drinks at 6.2 and the cake at 9.2 land at -1.48 and
            // 1.52.
            v.offsetPos = new[] { 7.68f, 0f, -7.68f };
            Transform bg = v.bg.transform;
            bg.localPosition = new Vector3(v.offsetPos[0], 0, 0);
            v.table = Sprite("table", bg, -7.68f, -2.5f);
            v.word = Sprite("word", bg, -7.68f, 2.5f);
            // The stage object gets an Animator that is disabled at once; the two stage
            // backgrounds are its children at x -1.5 and 1.5, y 3.
            Transform stage = Obj("stage", bg, typeof(Animator)).transform;
            v.stageAnim = stage.GetComponent<Animator>();
            v.stageAnim.enabled = false;
            v.stageBg = new[] { Sprite("stageBg1", stage, -1.5f, 3), Sprite("stageBg2", stage, 1.5f, 3) };
            v.lightSp = new[] { Sprite("lightL", bg, -2.5f, 0.5f), Sprite("lightR", bg, 2.5f, 0.5f) };
            // Each light sprite gets its own Animator, kept in lightLAnim and lightRAnim.
            v.lightLAnim = v.lightSp[0].gameObject.AddComponent<Animator>();
            v.lightRAnim = v.lightSp[1].gameObject.AddComponent<Animator>();
            v.decoration = Sprite("decoration", bg, 0, -2);
            v.drinks = Sprite("drinks", bg, 6.2f, -1).transform;
            v.cake = Sprite("cake", bg, 9.2f, -1).transform;
            v.drinks.gameObject.SetActive(false);
            v.cake.gameObject.SetActive(false);
            Fill(v);

            DecoratePageUIController ui = m.uiController = Add<DecoratePageUIController>("uiController", canvas);
            // Edge holders stand in for the anchors: the bars sit on the left edge, the top buttons on
            // the top edge, the progress button on the right edge.
            RectTransform left = UI("left", canvas, -384, 0), top = UI("top", canvas, 0, 568), right = UI("right", canvas, 384, 0);
            // Place returns the RectTransform for a Button and the component itself otherwise, so
            // btnHome, btnStore and btnNext get transforms, while btnMoregame and btnProgress take
            // the rectTransform of their images.
            ui.btnHome = Place(Btn("btnHome", top, m.OnClickHome), -300, 100);
            ui.btnMoregame = Place(Add<Image>("btnMoregame", top), -180, 100).rectTransform;
            ui.btnStore = Place(Btn("btnStore", top, m.OnClickStore), 300, -60);
            ui.btnProgress = Place(Add<Image>("btnProgress", right), 100, 380).rectTransform;
            Btn(ui.btnProgress, () => ui.ShowChecklistPopup(ui.btnProgress));
            ui.btnNext = Place(Btn("btnNext", top, ui.OnclickNext), 180, 100);
            ui.btnNext.gameObject.AddComponent<UITouchScale>();

            ui.firstBar = Place(UI("firstBar", left), -90, 0, 170, 1000);
            UI("barBg", ui.firstBar);
            // zones, at and hover are parallel arrays read by the same index, so all three need
            // seven entries in matching order; each zone sits at the bg point of the sprite it
            // changes, e.g. tableZone at (-7.68, -2.5) like table.
            string[] zones = { "tableZone", "wordZone", "stageZone", "lightZone", "decoZone", "drinkZone", "cakeZone" };
            Vector2[] at = { new Vector2(-7.68f, -2.5f), new Vector2(-7.68f, 2.5f), new Vector2(0, 3), new Vector2(0, 0.5f),
                new Vector2(0, -2), new Vector2(6.2f, -1), new Vector2(9.2f, -1) };
            UnityAction<CollisionTriggerTool>[] hover = { v.OnHoverTable, v.OnHoverWord, v.OnHoverStageBg, v.OnHoverLight,
                v.OnHoverDecoration, v.OnHoverDrink, v.OnHoverCake };
            for (int i = 0; i < 7; i++)
            {
                // Tools stack from y 380 downward in steps of 125: 380, 255, 130, 5, -120, -245
                // and -370.
                RectTransform t = Place(Add<Image>("Tool" + (i + 1), ui.firstBar), 0, 380 - 125 * i, 110, 110).rectTransform;
                CollisionTriggerTool tool = Piece(t, Zone(zones[i], bg, at[i].x, at[i].y, 2.4f, 1.6f), hover[i]);
                // t is declared inside the loop body, so each onBeginDrag lambda passes its own
                // tool's object to OntoolTouch.
                tool.drager.onBeginDrag.AddListener(() => v.OntoolTouch(t.gameObject));
            }

            // The second bar is the same 170 x 1000 as the first but 30 units further left.
            ui.secondBar = Place(UI("secondBar", left), -120, 0, 170, 1000);
            UI("Content", UI("ViewPort", UI("ScrollBar", ui.secondBar)));
            Place(Btn("btnBack", ui.secondBar, ui.HideSecondBar), 0, -420);
            // Each of the four item bars calls its own view-controller change handler with the
            // picked icon.
            ui.tableIcons = Icons("tableIcons", ui, v.ChangeTable);
            ui.wordIcons = Icons("wordIcons", ui, v.ChangeWord);
            ui.lightIcons = Icons("lightIcons", ui, v.ChangeLight);
            ui.decoIcons = Icons("decoIcons", ui, v.ChangeDecoration);
            ui.handTip = UI("handTip", canvas);
            ui.handTip.gameObject.SetActive(false);
            Add<Image>("hand", ui.handTip).raycastTarget = false;
            Fill(m);
        });

        Engine.RegisterPrefab("StageSelectPopup", root =>
        {
            StageBgSelectCtr p = Popup<StageBgSelectCtr>(root);
            // Copying i into n gives each click lambda its own number; capturing i would leave all
            // four buttons calling OnClickStage(5). Buttons sit at x -225, -75, 75 and 225.
            for (int i = 1; i <= 4; i++)
            {
                int n = i;
                Place(Btn("stage" + n, p.container, () => p.OnClickStage(n)), -225 + 150 * (n - 1), 0, 140, 200);
            }
        });
        // These calls register StagebgPopup1 to StagebgPopup4, each with its own controller type,
        // and the lambda picks that controller's OnClickYes.
        Stage<StagePopupCtr1>(1, p => p.OnClickYes);
        Stage<StagePopupCtr2>(2, p => p.OnClickYes);
        Stage<StagePopupCtr3>(3, p => p.OnClickYes);
        Stage<StagePopupCtr4>(4, p => p.OnClickYes);

        Engine.RegisterPrefab("Drinkpopup", root =>
        {
            DrinkPopupCtr p = Popup<DrinkPopupCtr>(root);
            Place(Btn("btnYes", p.container, p.OnClickYes), 0, -300);
        });

        Engine.RegisterPrefab("DecorateChecklistPopup", root =>
        {
            DecorateCheckListPopup p = Popup<DecorateCheckListPopup>(root);
            p.bg = Place(Add<Image>("bg", p.container), 0, 0, 640, 900);
            Image[] steps = new Image[7];
            // Seven steps form a column at x 200, from y 300 down by 100 to -300.
            for (int i = 0; i < 7; i++) steps[i] = Place(Add<Image>("step" + (i + 1), p.container), 200, 300 - 100 * i, 60, 60);
            p.step1 = steps[0]; p.step2 = steps[1]; p.step3 = steps[2]; p.step4 = steps[3];
            p.step5 = steps[4]; p.step6 = steps[5]; p.step7 = steps[6];
            Place(Btn("btnClose", p.container, p.Close), 280, 400);
        });

        // Plate pieces 1-3 and cake pieces 4-7 on the board, each dropped on its own slot; slot N
        // reveals topParts child N-1.
        Engine.RegisterPrefab("CakePopup", root =>
        {
            CakePopupController p = Popup<CakePopupController>(root);
            Preload(p, new[] { "Level4/cake/yinying1.png" });
            p.shaden = Place(Add<Image>("shaden", p.container), 0, 150, 400, 200);
            p.shadow = Place(Add<Image>("shadow", p.container), 0, 120, 400, 100);
            p.shaden.raycastTarget = p.shadow.raycastTarget = false;
            // topParts holds top1 to top7 in order, so slot N's top is child N - 1; each starts
            // disabled and scaled to zero.
            p.topParts = UI("topParts", p.container, 0, 150);
            for (int i = 1; i <= 7; i++)
            {
                Image top = Place(Add<Image>("top" + i, p.topParts), 0, 0, 300, 200);
                top.enabled = false;
                top.transform.localScale = Vector3.zero;
            }
            // The board starts inactive, 700 below the container's centre, and its cake row is
            // also inactive inside it.
            p.uiBoard = UI("uiBoard", p.container, 0, -700);
            p.uiBoard.gameObject.SetActive(false);
            p.plateParts = UI("plateParts", p.uiBoard);
            p.cakeParts = UI("cakeParts", p.uiBoard);
            p.cakeParts.gameObject.SetActive(false);
            // Slots use x = 160 * ((i - 1) % 4) - 240, giving -240, -80 and 80 for slots 1 to 3 at
            // y 80, and -240, -80, 80 and 240 for slots 4 to 7 at y 280. Plates sit at x -130, 0
            // and 130, cakes at -195, -65, 65 and 195, and every piece shares OnPartHover.
            for (int i = 1; i <= 7; i++)
            {
                BoxCollider2D slot = Zone("slot" + i, p.container, 160 * ((i - 1) % 4) - 240, i <= 3 ? 80 : 280, 120, 120);
                Transform parts = i <= 3 ? p.plateParts : p.cakeParts;
                Piece(Place(Add<Image>((i <= 3 ? "plate" : "cake") + i, parts), 130 * (i <= 3 ? i - 2 : i - 5.5f), 0, 110, 110), slot, p.OnPartHover);
            }
            p.handTip = UI("handTip", p.container);
            p.handTip.gameObject.SetActive(false);
            Add<Image>("hand", p.handTip).raycastTarget = false;
        });
    }

    /// <summary>
    /// Layout.Place is named in full because an unqualified Place here would resolve to this
    /// class's own methods first and call itself.
    /// </summary>
    static T Place<T>(T c, float x, float y, float w = 100, float h = 100) where T : Component
    {
        Layout.Place(c, x, y, w, h);
        return c;
    }

    /// <summary>
    /// For a Button argument, C# prefers this non-generic overload over Place&lt;T&gt;, so the
    /// caller gets the button's RectTransform back.
    /// </summary>
    static RectTransform Place(Button b, float x, float y, float w = 100, float h = 100)
    {
        return Place((RectTransform)b.transform, x, y, w, h);
    }

    static SpriteRenderer Sprite(string name, Transform parent, float x, float y)
    {
        SpriteRenderer s = Add<SpriteRenderer>(name, parent);
        s.transform.localPosition = new Vector3(x, y, 0);
        return s;
    }

    static BoxCollider2D Zone(string name, Transform parent, float x, float y, float w, float h)
    {
        // A RectTransform parent gets a UI child, any other parent a plain object; either way
        // localPosition is then set to (x, y, 0) and the box to w x h, which for cake slots means
        // 120 x 120 canvas units.
        BoxCollider2D c = (parent is RectTransform ? UI(name, parent, x, y).gameObject : Obj(name, parent)).AddComponent<BoxCollider2D>();
        c.transform.localPosition = new Vector3(x, y, 0);
        c.size = new Vector2(w, h);
        return c;
    }

    // A drag tool over one drop zone, its hover wired to the handler.
    static CollisionTriggerTool Piece(Component c, Collider2D zone, UnityAction<CollisionTriggerTool> onHover)
    {
        // The drag is handed to the tool as drager, which the scene reaches through
        // tool.drager.onBeginDrag; colliders holds just the one zone.
        UGUIDrag drag = c.gameObject.AddComponent<UGUIDrag>();
        CollisionTriggerTool tool = c.gameObject.AddComponent<CollisionTriggerTool>();
        tool.drager = drag;
        tool.colliders = new[] { zone };
        tool.onHover.AddListener(onHover);
        return tool;
    }

    // An item bar (parked under the UI controller) of four icons icon_0..icon_3; the last one is
    // locked behind the all-content purchase or a video.
    static RectTransform Icons(string name, DecoratePageUIController ui, UnityAction<GameObject> onPick)
    {
        // The bar is parked off screen at (2000, 2000) and inactive; its icons sit at y 225, 75,
        // -75 and -225.
        RectTransform bar = Place(UI(name, ui.transform), 2000, 2000, 150, 600);
        bar.gameObject.SetActive(false);
        for (int i = 0; i < 4; i++)
        {
            ToolIconButton icon = Place(Add<Image>("icon_" + i, bar), 0, 225 - 150 * i, 120, 120).gameObject.AddComponent<ToolIconButton>();
            icon.onClick.AddListener(onPick);
            if (i < 3) continue;
            icon.lockType = ToolIconButton.LockType.Video;
            // Only icon_3 reaches these lines; its id is, for example, lv4_tableIcons_3, and its
            // lock image sits at (30, -30) on the icon.
            icon.id = "lv4_" + name + "_" + i;
            icon.lockIcon = Place(Add<Image>("lock", icon.transform), 30, -30, 40, 40).gameObject;
        }
        return bar;
    }

    /// <summary>
    /// The func lets one builder serve four controller types that share only BasePopUp: it is
    /// called on the built popup to get the Yes handler.
    /// </summary>
    static void Stage<T>(int n, System.Func<T, UnityAction> yes) where T : BasePopUp
    {
        Engine.RegisterPrefab("StagebgPopup" + n, root =>
        {
            T p = Popup<T>(root);
            Place(Add<Image>("preview", p.container), 0, 100, 500, 400);
            Place(Btn("btnYes", p.container, yes(p)), 0, -300);
            Place(Btn("btnClose", p.container, p.Close), 280, 400);
        });
    }
}
