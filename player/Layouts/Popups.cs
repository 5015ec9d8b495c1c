/*
 * Registers the prefab builders the engine instantiates by name; each lambda receives the new root
 * object and builds the popup's hierarchy on it. Most popups get their controller from Popup<T>
 * and hang their buttons on it through Button<T>, which takes a name, the controller, a position
 * and a click handler. ConfirmPopUp, ScenLocked and GameTipAlertPop instead add their controller,
 * mask and buttons by hand. Blocker and Store are shared builders. The two block layers get one
 * layout, and the full and mini stores differ only in shop type and in which buttons stay active.
 */
using UnityEngine;
using UnityEngine.UI;
using static Layout;

// Prefabs the pages and the framework load: loading screen, blockers, dialogs, store, rate, lock,
// story board, tip and surprise box.
static class PopupLayouts
{
    public static void Register()
    {
        Engine.RegisterPrefab("Loading", root =>
        {
            RectTransform rt = Full(root);
            // The root is scaled to a hundredth of its size. A Canvas with sorting order 100 draws
            // over canvases that have lower orders.
            rt.localScale = new Vector3(0.01f, 0.01f, 1);
            root.AddComponent<Canvas>().sortingOrder = 100;
            root.AddComponent<Loading>();
            Place(Add<Image>("bg", rt), 0, 0, 768, 1136);
            Fill(Add<ProgressBar>("progressBar", rt));
        });
        // Both block layers get the same blocker layout; only the prefab name tells them apart.
        Engine.RegisterPrefab("BlockLayer", root => Blocker(root));
        Engine.RegisterPrefab("BlockLayer2", root => Blocker(root));

        Engine.RegisterPrefab("ConfirmPopUp", root =>
        {
            Full(root);
            ConfirmPopUpController p = root.AddComponent<ConfirmPopUpController>();
            p.mask = Mask(root);
            p.container = UI("container", root.transform);
            // Both message objects start hidden, so neither shows until something activates one.
            UI("reset", p.container).gameObject.SetActive(false);
            UI("endgame", p.container).gameObject.SetActive(false);
            // Yes and No are mirrored at x -120 and 120 below the message.
            Place(Btn("btnYes", p.container, p.OnClickYes), -120, -150);
            Place(Btn("btnNo", p.container, p.OnClickNo), 120, -150);
        });

        Engine.RegisterPrefab("RateUsPopUp", root =>
        {
            RateUsPopUp p = Popup<RateUsPopUp>(root);
            Preload(p, new[] { "comm/rate/RateBg.png", "comm/rate/rateusWhy.png", "comm/rate/BtnRate.png", "comm/rate/BtnNotNow.png", "comm/rate/BtnClose.png" });
            p.btnRateus = Button<Image>("btnRateus", p, -120, -200, p.OnClickRateUs);
            // Not Now and the close button both just call Close; only btnRateus has a handler of
            // its own.
            p.btnNotNow = Button<Image>("btnNotNow", p, 120, -200, p.Close);
            p.btnClose = Button<Image>("btnClose", p, 250, 300, p.Close);
            Fill(p, p.container);
        });
        Engine.RegisterPrefab("RateUsPopUp2", root =>
        {
            RateUsPopUp2 p = Popup<RateUsPopUp2>(root);
            // This variant has no btnClose, so btnNotNow is the button wired to Close.
            Preload(p, new[] { "comm/rate/RateBg.png", "comm/rate/text.png", "comm/rate/BtnRate.png", "comm/rate/BtnWhy.png" });
            p.btnRateus = Button<Image>("btnRateus", p, -120, -200, p.OnClickRateUs);
            p.btnNotNow = Button<Image>("btnNotNow", p, 120, -200, p.Close);
            Fill(p, p.container);
        });

        Engine.RegisterPrefab("IapPopUp", root => Store(root, true));
        Engine.RegisterPrefab("MiniIapPopup", root => Store(root, false));

        Engine.RegisterPrefab("ScenLocked", root =>
        {
            Full(root);
            ScenLockedController p = root.AddComponent<ScenLockedController>();
            p.mask = Mask(root);
            // The controller keeps the lock button's transform rather than the button component.
            p.lockBtn = Btn("lockBtn", root.transform, p.OnClickLock).transform;
            Place(Btn("btnMap", root.transform, p.OnClickMap), -300, 500);
        });

        Engine.RegisterPrefab("StoryBoardPopup", root =>
        {
            StoryBoardPopup p = Popup<StoryBoardPopup>(root);
            // The picture itself is the close button, so tapping it closes the popup. The next
            // Place repeats the position and adds the arguments 600 and 700.
            p.image = Button<Image>("image", p, 0, 50, p.Close);
            Place(p.image, 0, 50, 600, 700);
            p.text = Add<Text>("text", p.container);
            Place(p.text, 0, -400, 600, 80);
        });

        Engine.RegisterPrefab("GameTipAlertPop", root =>
        {
            Full(root);
            GameTipPopUpController p = root.AddComponent<GameTipPopUpController>();
            p.mask = Mask(root);
            p.container = UI("container", root.transform);
            p.word = Add<Text>("word", p.container);
            Place(Btn("btnClose", p.container, p.OnClickClose), 0, -150);
        });

        Engine.RegisterPrefab("PresentPopup", root =>
        {
            PresentPopupController p = Popup<PresentPopupController>(root);
            // The intro clip enables the boxes at its end (an animation event in the Unity prefab).
            root.AddComponent<Animator>().enabled = false;
            // ClipEvent is set to call OnAnimComplete at 1.5 seconds, while the Animator itself
            // stays disabled.
            root.AddComponent<ClipEvent>().method = "OnAnimComplete";
            root.GetComponent<ClipEvent>().time = 1.5f;
            Preload(p, new[] { "comm/box/bg.png", "comm/box/choose.png", "comm/box/box1_2.png", "comm/box/box2_2.png", "comm/box/box3_2.png",
                "comm/box/box1_1.png", "comm/box/box2_1.png", "comm/box/box3_1.png" });
            Image[] boxes = new Image[3];
            for (int i = 0; i < 3; i++)
            {
                Image box = boxes[i] = Add<Image>("box" + (i + 1), p.container);
                // The boxes sit at x -200, 0 and 200 (200*i - 200 for i = 0, 1, 2), all at y -100.
                Place(box, 200 * i - 200, -100);
                // box is declared inside the loop, so each handler captures its own box rather
                // than the last one. The buttons start non-interactable, so no box can be chosen
                // before they are enabled.
                Btn(box, () => p.OnClickBox(box)).interactable = false;
            }
            p.box1 = boxes[0];
            p.box2 = boxes[1];
            p.box3 = boxes[2];
            p.datas = new PresentPopupController.Data[3];
            for (int i = 0; i < 3; i++)
                p.datas[i] = new PresentPopupController.Data { lv = "" + (i + 1), id = "reward" + (i + 1), img = "reward" + (i + 1) };
            Fill(p, p.container);
        });
    }

    /// <summary>
    /// Shared by BlockLayer and BlockLayer2.
    /// </summary>
    static void Blocker(GameObject root)
    {
        Full(root);
        // Alpha 0 makes the image invisible, but a UI Graphic is a raycast target by default, so
        // it still catches taps aimed at what lies beneath it.
        root.AddComponent<Image>().color = new Color(0, 0, 0, 0);
        root.AddComponent<BlockLayer>();
    }

    // The full store (All) or the small one (Full_Level by default; the opener sets its type).
    static void Store(GameObject root, bool full)
    {
        IapPopUp p = Popup<IapPopUp>(root);
        // A full store shows everything; a mini store starts as the full-level type.
        p.shopType = full ? IapPopUp.IapShopType.All : IapPopUp.IapShopType.Full_Level;
        Preload(p, new[] { "comm/store/Bg.png", "comm/store/miniBg.png", "comm/store/FullVersion.png", "comm/store/BackStore.png",
            "comm/store/Decoration.png", "comm/store/levels.png", "comm/store/free.png" });
        // Button<Image> returns the Image, and the store keeps the Button component found on the
        // same object.
        p.btnFullVersion = Button<Image>("btnFullVersion", p, -150, 250, p.OnClickGetFullVersion).GetComponent<Button>();
        p.btnAllLevel = Button<Image>("btnAllLevel", p, 150, 250, p.OnClickGetAllLevel).GetComponent<Button>();
        p.btnAllContent = Button<Image>("btnAllContent", p, -150, 100, p.OnClickGetAllContent).GetComponent<Button>();
        p.btnNoAds = Button<Image>("btnNoAds", p, 150, 100, p.OnClickGetNoAds).GetComponent<Button>();
        p.btnRestore = Button<Image>("btnRestore", p, -150, -100, p.OnClickRestore).GetComponent<Button>();
        p.btnVideo = Button<Image>("btnVideo", p, 150, -100, p.OnClickVideo).GetComponent<Button>();
        p.miniMainShop = Button<Image>("miniMainShop", p, 0, -250, p.OnClickStore);
        Button<Image>("btnClose", p, 250, 380, p.Close);
        // The full store hides btnVideo and miniMainShop. The mini store hides the five purchase
        // and restore buttons, leaving btnVideo, miniMainShop and the close button.
        foreach (Component c in full ? new Component[] { p.btnVideo, p.miniMainShop }
            : new Component[] { p.btnFullVersion, p.btnNoAds, p.btnRestore, p.btnAllLevel, p.btnAllContent })
            c.gameObject.SetActive(false);
        Fill(p, p.container);
    }
}
