/*
 * A first rate-us prompt. Rating goes straight to the store, while any other close opens
 * RateUsPopUp.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RateUsPopUp2 : BasePopUp
{
    public Image bg;
    public Image btnRateus;
    public Image btnNotNow;
    public Image text;

    protected override void OnStart()
    {
        base.OnStart();
        this.bg.sprite = loadedSprite["comm/rate/RateBg.png"];
        this.text.sprite = loadedSprite["comm/rate/text.png"];
        this.btnRateus.sprite = loadedSprite["comm/rate/BtnRate.png"];
        this.btnNotNow.sprite = loadedSprite["comm/rate/BtnWhy.png"];
    }

    public void OnClickRateUs()
    {
        if (this.enabled)
        {
            UnlockManager.instance.SaveRateused();
            PluginManager.Instance.internalSDk.rateUs();
        }
        // base.Close skips the override, so rating neither opens RateUsPopUp nor resets the
        // level-complete count.
        base.Close();
    }

    public override void Close()
    {
        base.Close();
        Show<RateUsPopUp>("RateUsPopUp");

        UnlockManager.instance.ResetLvCompleteCount();
    }
}
