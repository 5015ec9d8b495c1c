using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Layout;

// Scene Level1 (spa) and the prefabs only it loads: WaterPopup and SpaCheckListPopup (the five-step
// checklist, which Levels 2 and 5 open too). World units: the face sits right of centre, the tool
// bar slides in at the left edge; UI objects anchored to an edge hang under "left", "top", "right".
static class Level1Layout
{
    public static void Register()
    {
        Engine.RegisterScene("Level1", Spa);
        Engine.RegisterPrefab("WaterPopup", Water);
        Engine.RegisterPrefab("SpaCheckListPopup", CheckList);
    }

    static void Spa()
    {
        Transform canvas = Scene();
        SpaPageManager m = Add<SpaPageManager>("SpaPageManager");

        // Serena waits off screen at the right and walks in to x 0 (local -8.08) for the dialogue.
        SpaPageStoryController s = m.storyController = Add<SpaPageStoryController>("storyController", m.transform);
        s.transform.localPosition = new Vector3(8.08f, 0, 0);
        Preload(s, null, "Level1/skeleton.png");
        s.serenaAnim = Add<Animator>("serena", s.transform);
        s.serenaAnim.transform.localPosition = new Vector3(2, 0, 0);

        // Bella waits off screen too; her face parts are in the zoomable container.
        SpaPageViewController v = m.viewController = Add<SpaPageViewController>("viewController", m.transform);
        Preload(v, new[] { "Level1/facedirty.png", "Level1/hair.png", "Level1/woundplast_u.png" }, "Level1/model.png");
        v.bella = Obj("bella", v.transform).transform;
        v.bella.localPosition = new Vector3(8, 0, 0);
        Transform c = v.container = Obj("container", v.bella).transform;
        v.hair = Part("hair", c, 0.6f, 2.6f);
        SpriteRenderer face = Part("face", c, 0.6f, 1.6f, 2.6f, 3f);
        v.faceDiry = Part("faceDiry", face.transform, 0, 0);
        SpriteRenderer foam = Part("foam", face.transform, 0, 0);
        foam.color = new Color(1, 1, 1, 0);
        foam.gameObject.SetActive(false);

        // The mask area: its four marks show (and rub off) once the drink mask is on.
        SpriteRenderer drug = Part("drug", c, 0.6f, 1.6f, 0.9f, 0.9f);
        for (int i = 0; i < 4; i++)
        {
            SpriteRenderer mark = Part("mask" + (i + 1), drug.transform, i % 2 == 0 ? -0.25f : 0.25f, i < 2 ? 0.25f : -0.25f, 0.3f, 0.3f);
            Part("hint", mark.transform, 0, 0).gameObject.SetActive(false);
            Touch(mark, () => v.DrugDown(mark)).enabled = false;
            mark.gameObject.SetActive(false);
        }

        Collider2D[] brows = new Collider2D[3];
        for (int i = 0; i < 3; i++)
            brows[i] = Part("brow" + (i + 1), c, new[] { 0f, 1.2f, 0.6f }[i], i < 2 ? 2.7f : 2.95f, 0.3f, 0.3f).GetComponent<Collider2D>();

        // Pimples (pop: child 0 animates, child 1 stays), the acne marks over them, and the cream
        // spots (anneCream/pN) that each mark reveals.
        Vector2[] spots = { new Vector2(-0.2f, 1.9f), new Vector2(1.4f, 1.9f), new Vector2(-0.1f, 1.2f), new Vector2(1.3f, 1.2f) };
        Collider2D[] pimples = new Collider2D[4], marks = new Collider2D[4];
        v.anneCream = Obj("anneCream", c).transform;
        v.anneCream.localPosition = new Vector3(0.6f, 1.55f, 0);
        for (int i = 0; i < 4; i++)
        {
            SpriteRenderer pimple = Part("pimple" + (i + 1), c, spots[i].x, spots[i].y, 0.3f, 0.3f);
            pimples[i] = pimple.GetComponent<Collider2D>();
            Obj("boom", pimple.transform, typeof(Animator)).SetActive(false);
            pimple.transform.GetChild(0).GetComponent<Animator>().enabled = false;
            Part("popped", pimple.transform, 0, 0).gameObject.SetActive(false);
            marks[i] = Part("mark_" + (i + 1), c, spots[i].x, spots[i].y, 0.3f, 0.3f).GetComponent<Collider2D>();
            SpriteRenderer cream = Part("p" + (i + 1), v.anneCream, spots[i].x - 0.6f, spots[i].y - 1.55f, 0.3f, 0.3f);
            Part("hint", cream.transform, 0, 0).gameObject.SetActive(false);
            Touch(cream, () => v.OnTouchAcneCream(cream));
            cream.gameObject.SetActive(false);
        }

        Collider2D mustache = Part("mustache", c, 0.6f, 0.6f, 0.8f, 0.3f).GetComponent<Collider2D>();
        v.paster = Part("paster", c, 0.6f, 0.6f, 0.8f, 0.4f);
        Part("pasterTip", v.paster.transform, 0, 0).gameObject.SetActive(false);
        SpriteTouch pull = v.paster.gameObject.AddComponent<SpriteTouch>();
        pull.enabled = false;
        pull.onDown.AddListener(v.MustacheDown);
        pull.onUp.AddListener(v.MustacheUp);
        v.paster.gameObject.SetActive(false);

        // The magnifier: a pinch on its lens pops the pimple.
        GlassPopupCtr glass = v.glassPopup = Add<GlassPopupCtr>("glassPopup", c);
        glass.gameObject.AddComponent<SpriteLayerInputManager>();
        glass.spriteContainer = Obj("spriteContainer", glass.transform).transform;
        Part("lens", glass.spriteContainer, 0, 0, 4, 4).transform.localPosition = new Vector3(0, 0, -1);
        glass.transform.localScale = Vector3.zero;
        glass.gameObject.SetActive(false);

        // UI: edges, tool bar, top buttons, progress button, hand tips, dialogue.
        RectTransform left = UI("left", canvas, -384), top = UI("top", canvas, 0, 568), right = UI("right", canvas, 384);
        SpaPageUIController ui = m.uiController = Add<SpaPageUIController>("uiController", canvas);
        RectTransform bar = ui.firstBar = UI("firstBar", left, -90);
        Place(Add<Image>("bg", bar), 0, 0, 120, 800);
        FoamTool t1 = v.foamTool = Tool<FoamTool>("Tool1", bar, 360, face.GetComponent<Collider2D>());
        FoamCleanTool t2 = Tool<FoamCleanTool>("Tool2", bar, 360, face.GetComponent<Collider2D>());
        t1.foam = t2.foam = foam;
        t1.onComplete.AddListener(v.OnTool1Complete);
        t2.onComplete.AddListener(v.OnTool2Complete);
        t2.gameObject.SetActive(false);
        Image tip3 = Add<Image>("tool3Tip", bar);
        Place(tip3, 0, 240, 60, 30);
        CollisionTriggerTool t3 = Tool<CollisionTriggerTool>("Tool3", bar, 180, drug.GetComponent<Collider2D>());
        t3.onHover.AddListener(v.OnHoverDrug);
        v.tool3 = t3.GetComponent<UGUIDrag>();
        v.tool3Sp = t3.GetComponent<Image>();
        v.tool3.onBeginDrag.AddListener(() => v.OnTool3Begin(tip3));
        v.tool3.onTweenOver.AddListener(() => v.OnTool3Back(tip3));
        CollisionTriggerTool t4 = Tool<CollisionTriggerTool>("Tool4", bar, 0, brows);
        v.tool4Aanim = t4.gameObject.AddComponent<Animator>();
        t4.onHover.AddListener(v.OnHoverBrow);
        t4.onHoverOut.AddListener(v.OutHoverBrow);
        t4.onToolEnd.AddListener(v.BrowToolEnd);
        CollisionTriggerTool t5 = Tool<CollisionTriggerTool>("Tool5", bar, -180, pimples);
        t5.onHover.AddListener(v.OnHoverPimples);
        v.tool5 = t5.GetComponent<UGUIDrag>();
        CollisionTriggerTool t6 = Tool<CollisionTriggerTool>("Tool6", bar, -180, marks);
        t6.onHover.AddListener(v.OnHoverMarks);
        v.tool6 = t6.GetComponent<UGUIDrag>();
        t6.gameObject.SetActive(false);
        Tool<CollisionTriggerTool>("Tool7", bar, -360, mustache).onHover.AddListener(v.OnHoverMustache);

        ui.btnHome = UI("btnHome", top, -300, 60);
        Btn(ui.btnHome, m.OnClickHome);
        ui.btnMoregame = UI("btnMoregame", top, -180, 60);
        ui.btnMoregame.gameObject.AddComponent<Image>();
        ui.btnStore = UI("btnStore", top, 300, -60);
        Btn(ui.btnStore, m.OnClickStore);
        ui.btnProgress = UI("btnProgress", right, 88, 380);
        Btn(ui.btnProgress, () => ui.ShowChecklistPopup(ui.btnProgress));
        ui.handTip = Hand("handTip", canvas);
        v.handTip = Hand("maskHandTip", canvas);

        // The talk UI (and its Skip) shows with the first line; TalkUIController wires btnNext itself.
        TalkUIController talk = s.talkUIController = Add<TalkUIController>("talkUI", canvas);
        talk.leftTxt = Bubble("leftTxt", talk.transform, -150);
        talk.rightTxt = Bubble("rightTxt", talk.transform, 150);
        talk.btnNext = Btn("btnNext", talk.transform, null);
        Place(talk.btnNext, 250, -480);
        talk.btnNext.gameObject.SetActive(false);
        Image skip = Add<Image>("btnSkip", talk.transform);
        Place(skip, 300, 480);
        Btn(skip, s.OnClickSkip);
        s.btnSkip = skip.transform;
        talk.gameObject.SetActive(false);
        Fill(s);
        Fill(v);
        Fill(ui);
        Fill(m);
    }

    // A sprite at local (x, y), with a w x h box collider when w > 0.
    static SpriteRenderer Part(string name, Transform parent, float x, float y, float w = 0, float h = 0)
    {
        SpriteRenderer sr = Add<SpriteRenderer>(name, parent);
        sr.transform.localPosition = new Vector3(x, y, 0);
        if (w > 0) sr.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
        return sr;
    }

    // Rubbing the sprite (pressed and held on its own collider) calls onRub every frame.
    static MySpriteTouch Touch(SpriteRenderer sr, UnityAction onRub)
    {
        MySpriteTouch t = sr.gameObject.AddComponent<MySpriteTouch>();
        t.layerMask = -1;
        t.colliders = new[] { sr.GetComponent<Collider2D>() };
        t.onHoverCollisionsEvt.AddListener(onRub);
        return t;
    }

    // A draggable tool: an Image with a UGUIDrag and the tool T aimed at the colliders.
    static T Tool<T>(string name, Transform parent, float y, params Collider2D[] colliders) where T : BaseTool
    {
        return Tool<T>(name, parent, 0, y, 100, colliders);
    }

    static T Tool<T>(string name, Transform parent, float x, float y, float size, params Collider2D[] colliders) where T : BaseTool
    {
        Image img = Add<Image>(name, parent);
        Place(img, x, y, size, size);
        img.gameObject.AddComponent<UGUIDrag>();
        T t = img.gameObject.AddComponent<T>();
        t.colliders = colliders;
        return t;
    }

    // A hand tip that lets taps through; hidden until shown.
    static RectTransform Hand(string name, Transform parent)
    {
        Image hand = Add<Image>(name, parent);
        hand.raycastTarget = false;
        hand.gameObject.SetActive(false);
        return hand.rectTransform;
    }

    // A speech bubble: the speaker's Image with a Text below it; hidden.
    static RectTransform Bubble(string name, Transform parent, float x)
    {
        Image bubble = Add<Image>(name, parent);
        Place(bubble, x, -250, 300, 200);
        Place(Add<Text>("text", bubble.transform), 0, -60, 280, 80);
        bubble.gameObject.SetActive(false);
        return bubble.rectTransform;
    }


    static Image Pic(string name, Transform parent, float x, float y, float w, float h)
    {
        Image img = Add<Image>(name, parent);
        Place(img, x, y, w, h);
        return img;
    }

    // The five-step checklist on the level's book.
    static void CheckList(GameObject root)
    {
        CheckListPopup p = Popup<CheckListPopup>(root);
        p.bg = Pic("bg", p.container, 0, 0, 640, 900);
        Image[] steps = new Image[5];
        for (int i = 0; i < 5; i++) steps[i] = Pic("step" + (i + 1), p.container, -200, 300 - 150 * i, 60, 60);
        p.step1 = steps[0];
        p.step2 = steps[1];
        p.step3 = steps[2];
        p.step4 = steps[3];
        p.step5 = steps[4];
        Place(Btn("btnClose", p.container, p.Close), 280, 420, 80, 80);
    }

    // The drink: fruits (top) into the blender (Jiqi), Start, pour into the bowl (Wan), milk, stir
    // with the spoon (Shaozi), then two scoops into the jar (Bottle). Shaozi and Bottle wait off the
    // panel until their turn.
    static void Water(GameObject root)
    {
        WaterPopupController p = Popup<WaterPopupController>(root);
        Transform c = p.container;
        p.bg = Pic("bg", c, 0, 0, 640, 900);
        p.Wan = Pic("Wan", c, 107.4f, -330, 160, 120).transform;
        Collider2D wan = Box(p.Wan, 160, 120);
        p.drugwater = Pic("drugwater", p.Wan, 0, 0, 140, 80);
        p.drugwater.gameObject.AddComponent<Animator>();
        p.drugmilk = Pic("drugmilk", p.Wan, 0, 0, 140, 80);
        p.drugmilk.gameObject.AddComponent<Animator>();
        p.water = Pic("water", c, 107.4f, -280, 140, 60);
        p.bottle = Pic("Bottle", c, -690, -330, 140, 160).transform;
        p.bottle.gameObject.AddComponent<Animator>();
        Collider2D jar = Box(p.bottle, 140, 160);
        p.bottomParts = UI("bottomParts", c, -150, -50);
        for (int i = 0; i < 3; i++) Pic("b" + i, p.bottomParts, 0, 40 * i - 40, 120, 40).gameObject.SetActive(false);

        // The blender: three slots take the three fruits; once blended it is poured into the bowl.
        CollisionTriggerTool jiqi = Tool<CollisionTriggerTool>("Jiqi", c, -150, -50, 200, wan);
        jiqi.onHover.AddListener(p.OnHoverWan);
        jiqi.GetComponent<UGUIDrag>().enabled = false;
        p.Jiqi = jiqi.transform;
        Collider2D[] slots = new Collider2D[3];
        for (int i = 0; i < 3; i++) slots[i] = Box(UI("machine" + i, p.Jiqi), 200, 200);
        p.gaizi = Pic("gaizi", p.Jiqi, 0, 110, 200, 40);
        p.gaizi.gameObject.SetActive(false);
        p.destPos = UI("destPos", c, -150, 60);
        p.jiqiDestPos = UI("jiqiDestPos", c, 0, -150);
        p.milkDestPos = UI("milkDestPos", c, 180, -150);
        Button start = Btn("startBtn", c, p.OnStartClick);
        Place(start, -150, -250);
        start.enabled = false;
        p.startBtn = start.transform;

        CollisionTriggerTool milk = Tool<CollisionTriggerTool>("milk", c, 250, -100, 100, wan);
        milk.onHover.AddListener(p.OnHoverMilk);
        milk.GetComponent<UGUIDrag>().enabled = false;
        p.milk = milk.transform;
        CollisionTriggerTool spoon = Tool<CollisionTriggerTool>("Shaozi", c, 690, 100, 100, wan, jar);
        spoon.onHover.AddListener(p.OnHoverShaozi);
        spoon.onHover.AddListener(p.OnHoverBottle);
        spoon.onHoverOut.AddListener(p.OnHoverOutShaozi);
        spoon.onToolEnd.AddListener(p.ShaoziOnBack);
        p.Shaozi = spoon.transform;
        Pic("drug", p.Shaozi, 0, -30, 60, 30).enabled = false;

        p.topParts = UI("topParts", c, 0, 330);
        for (int i = 0; i < 4; i++)
            Tool<CollisionTriggerTool>("fruit" + i, p.topParts, 150 * i - 225, 0, 120, slots).onHover.AddListener(p.OnPartHoverMachine);
        p.TipParts = UI("TipParts", c, 0, 200);
        for (int i = 0; i < 3; i++) UI("t" + i, p.TipParts, 100 * i - 100).gameObject.SetActive(false);
        foreach (string n in new[] { "fruitParticle", "milkParticle", "waterParticle" })
            Obj(n, c, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
        p.fruitParticle = c.Find("fruitParticle").GetComponent<ParticleSystem>();
        p.milkParticle = c.Find("milkParticle").GetComponent<ParticleSystem>();
        p.waterParticle = c.Find("waterParticle").GetComponent<ParticleSystem>();
        p.handTip = Hand("handTip", c);
        p.rotateHandtip = Hand("rotateHandtip", c);
    }

    static Collider2D Box(Transform t, float w, float h)
    {
        BoxCollider2D box = t.gameObject.AddComponent<BoxCollider2D>();
        box.size = new Vector2(w, h);
        return box;
    }
}
