/*
 * Shows a checklist popup on the current level's book image and pops in a tick for each completed
 * step. Start hides every tick and adds the level's book sprite to the preload list before the
 * base popup starts loading. OnStart then assigns that loaded sprite, and OnShow scales in the
 * ticks for steps marked done on the game page, with staggered delays and a pencil sound for each.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class DecorateCheckListPopup : BasePopUp
{
    public Image bg;
    [Header("完成")]
    public Image step1;
    public Image step2;
    public Image step3;
    public Image step4;
    public Image step5;
    public Image step6;
    public Image step7;

    /// <summary>
    /// This override has no yield, so its body runs at once. Every change made here is in place
    /// before the base coroutine it returns starts loading.
    /// </summary>
    protected override IEnumerator Start()
    {
        if (step1) step1.transform.localScale = Vector3.zero;
        if (step2) step2.transform.localScale = Vector3.zero;
        if (step3) step3.transform.localScale = Vector3.zero;
        if (step4) step4.transform.localScale = Vector3.zero;
        if (step5) step5.transform.localScale = Vector3.zero;
        if (step6) step6.transform.localScale = Vector3.zero;
        if (step7) step7.transform.localScale = Vector3.zero;

        // The inherited array is copied into a list because an array cannot grow, and it is then
        // written back with the book asset appended.
        var preload = new List<BasePageManager.Asset>(preLoadTextures);

        BasePageManager.Asset asset = new BasePageManager.Asset();
        var lv = UnlockManager.currentLv;
        asset.path = string.Format("Level{0}/book.png", lv);
        asset.type = BasePageManager.AssetType.Sprite;
        asset.meshType = SpriteMeshType.FullRect;
        asset.pivot = Vector2.one * 0.5f;
        preload.Add(asset);

        preLoadTextures =  preload.ToArray();

        return base.Start();
    }

    protected override void OnStart()
    {
        base.OnStart();
        var lv = UnlockManager.currentLv;
        // This must build the same path as in Start, because it is the key into loadedSprite.
        string path = string.Format("Level{0}/book.png", lv);
        bg.sprite = loadedSprite[path];
    }

    protected override void OnShow()
    {
        base.OnShow();

        // count holds how many ticks have already been queued, and each new tick waits 0.15 s for
        // each of them. With only steps 2 and 4 done, step 2 starts at 0 s and step 4 at 0.15 s.
        int count = 0;
        float delay1 = 0.25f;
        float delay2 = 0.15f;

        if (GamePageManager.gamePageInstance.STEP_1)
        {
            AudioManager.Instance.PlaySoundEffect("UI/pencil");

            step1.transform.DOScale(1, delay1).SetEase(Ease.OutBack);
            count++;
        }
        if (GamePageManager.gamePageInstance.STEP_2)
        {
            AudioManager.Instance.PlaySoundEffect("UI/pencil", 1, delay2 * count);

            step2.transform.DOScale(1, delay1).SetEase(Ease.OutBack).SetDelay(delay2 * count);
            count++;
        }
        if (GamePageManager.gamePageInstance.STEP_3)
        {
            AudioManager.Instance.PlaySoundEffect("UI/pencil", 1, delay2 * count);

            step3.transform.DOScale(1, delay1).SetEase(Ease.OutBack).SetDelay(delay2 * count);
            count++;
        }
        if (GamePageManager.gamePageInstance.STEP_4)
        {
            AudioManager.Instance.PlaySoundEffect("UI/pencil", 1, delay2 * count);

            step4.transform.DOScale(1, delay1).SetEase(Ease.OutBack).SetDelay(delay2 * count);
            count++;
        }
        if (GamePageManager.gamePageInstance.STEP_5)
        {
            AudioManager.Instance.PlaySoundEffect("UI/pencil", 1, delay2 * count);

            step5.transform.DOScale(1, delay1).SetEase(Ease.OutBack).SetDelay(delay2 * count);
            count++;
        }
        if (GamePageManager.gamePageInstance.STEP_6)
        {
            AudioManager.Instance.PlaySoundEffect("UI/pencil", 1, delay2 * count);

            step6.transform.DOScale(1, delay1).SetEase(Ease.OutBack).SetDelay(delay2 * count);
            count++;
        }
        // Step 7 is the last one, so count is not raised after it.
        if (GamePageManager.gamePageInstance.STEP_7)
        {
            AudioManager.Instance.PlaySoundEffect("UI/pencil", 1, delay2 * count);

            step7.transform.DOScale(1, delay1).SetEase(Ease.OutBack).SetDelay(delay2 * count);
        }
    }
}
