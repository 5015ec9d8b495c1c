using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Five-step checklist on the level's book: the marks of the done steps pop in 0.15 s apart.
/// </summary>
public class CheckListPopup : BasePopUp
{
    public Image bg;
    public Image step1;
    public Image step2;
    public Image step3;
    public Image step4;
    public Image step5;

    private string BookPath
    {
        get { return string.Format("Level{0}/book.png", UnlockManager.currentLv); }
    }

    /// <summary>
    /// The book sprite joins the preload list before base.Start reads it.
    /// </summary>
    protected override IEnumerator Start()
    {
        foreach (Image step in Steps())
            if (step) step.transform.localScale = Vector3.zero;

        var preload = new List<Asset>(preLoadTextures);
        Asset asset = new Asset();
        asset.path = BookPath;
        asset.type = AssetType.Sprite;
        preload.Add(asset);
        preLoadTextures = preload.ToArray();
        return base.Start();
    }

    protected override void OnStart()
    {
        base.OnStart();
        bg.sprite = loadedSprite[BookPath];
    }

    protected override void OnShow()
    {
        base.OnShow();
        GamePageManager page = GamePageManager.gamePageInstance;
        bool[] done = { page.STEP_1, page.STEP_2, page.STEP_3, page.STEP_4, page.STEP_5 };
        Image[] steps = Steps();
        int count = 0;
        for (int i = 0; i < steps.Length; i++)
        {
            if (!done[i] || !steps[i])
                continue;
            AudioManager.Instance.PlaySoundEffect("UI/pencil", 1, 0.15f * count);
            steps[i].transform.DOScale(1, 0.25f).SetEase(Ease.OutBack).SetDelay(0.15f * count);
            count++;
        }
    }

    Image[] Steps()
    {
        return new Image[] { step1, step2, step3, step4, step5 };
    }
}
