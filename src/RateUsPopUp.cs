/*
 * A rate-us popup that swaps in its loaded sprites on start and resets the level-complete count
 * whenever it closes through its own Close.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RateUsPopUp : BasePopUp
{
    public Image bg;
    public Image btnRateus;
    public Image btnNotNow;
    public Image btnClose;
    public Image text;

    protected override void OnStart()
    {
        base.OnStart();
        this.bg.sprite = loadedSprite["comm/rate/RateBg.png"];
        this.text.sprite = loadedSprite["comm/rate/rateusWhy.png"];
        this.btnRateus.sprite = loadedSprite["comm/rate/BtnRate.png"];
        this.btnNotNow.sprite = loadedSprite["comm/rate/BtnNotNow.png"];
        this.btnClose.sprite = loadedSprite["comm/rate/BtnClose.png"];
    }

    public void OnClickRateUs()
    {
        // The rating is saved only while the popup is enabled. Calling base.Close skips the
        // override, so the count reset does not run after rating.
        if (this.enabled)
        {
            UnlockManager.instance.SaveRateused();
            PluginManager.Instance.internalSDk.rateUs();
        }
        base.Close();
    }

    public override void Close()
    {
        base.Close();
        UnlockManager.instance.ResetLvCompleteCount();
    }
}
