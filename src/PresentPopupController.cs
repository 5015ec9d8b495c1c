/*
 * Shows a present where the player picks one of three boxes. Once the boxes are clickable, a click
 * opens the chosen box and picks a random reward from datas. The reward is saved through
 * UnlockManager at once, then its image is loaded and animated. When the animation ends, the popup
 * calls OnComplete and, if autoMap is set, loads the map page.
 */
using System.Collections;
using DG.Tweening;
using PluginsAdapterConfigure;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PresentPopupController : BasePopUp
{
    [Space]
    public Image bg;
    public Image title;
    public Image box1;
    public Image box2;
    public Image box3;
    public Image reward;

    public ParticleSystem paticle;
    [Header("数据")]
    public TextAsset csv;
    /// <summary>
    /// Must hold at least one entry, because OnClickBox indexes it with Random.Range(0, Length),
    /// whose upper bound is exclusive.
    /// </summary>
    public Data[] datas;

    public System.Action OnComplete;
    public bool autoMap = true;

    protected override void OnStart()
    {
        base.OnStart();
        this.bg.sprite = loadedSprite["comm/box/bg.png"];
        this.title.sprite = loadedSprite["comm/box/choose.png"];

        this.box1.sprite = loadedSprite["comm/box/box1_2.png"];
        this.box2.sprite = loadedSprite["comm/box/box2_2.png"];
        this.box3.sprite = loadedSprite["comm/box/box3_2.png"];
    }

    protected override void OnShow()
    {
        base.OnShow();
        GetComponent<Animator>().enabled = true;
    }

    /// <summary>
    /// Makes the three boxes clickable. OnClickBox disables them again, so only one box can be
    /// picked.
    /// </summary>
    public void OnAnimComplete()
    {
        box1.GetComponent<Button>().interactable = true;
        box2.GetComponent<Button>().interactable = true;
        box3.GetComponent<Button>().interactable = true;
    }

    public void OnClickBox(Image img)
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");

        box1.GetComponent<Button>().interactable = false;
        box2.GetComponent<Button>().interactable = false;
        box3.GetComponent<Button>().interactable = false;

        // The opened sprite is found by the box object's name. For example, an Image named box1
        // gets comm/box/box1_1.png in place of box1_2.png.
        img.sprite = loadedSprite["comm/box/" + img.name + "_1.png"];
        img.SetNativeSize();

        reward.rectTransform.anchoredPosition = img.rectTransform.anchoredPosition;

        Data nowdata = datas[Random.Range(0, datas.Length)];
        string imgPath = "rewards/" + nowdata.img + ".png";
        StartCoroutine(LoadSpriteAndReplace(imgPath, reward, (Texture2D obj) =>
        {
            reward.SetNativeSize();
            StartCoroutine(ShowRewardAnim());
        }));

        // Saved right after the choice, before the reward image has loaded or animated.
        UnlockManager.instance.SaveById(nowdata.id);
    }

    private IEnumerator ShowRewardAnim()
    {
        AudioManager.Instance.PlaySoundEffect("UI/magic");
        reward.color = Color.white;
        reward.transform.localScale = Vector3.zero;
        reward.transform.DOScale(1f, 1.0f);
        reward.rectTransform.DOAnchorPos(new Vector2(0f, 70f), 1.0f).SetEase(Ease.OutSine);
        // The reward grows and rises to y 70 over 1 s. After a 1.2 s delay it falls to y -80 over
        // 1 s. The coroutine waits only for this last tween, about 2.2 s in all.
        yield return reward.rectTransform.DOAnchorPos(new Vector2(0f, -80f), 1f).SetEase(Ease.InSine).SetDelay(1.2f).WaitForCompletion();

        box1.DOFade(0, 0.3f);
        box2.DOFade(0, 0.3f);
        box3.DOFade(0, 0.3f);
        paticle.transform.position = reward.transform.position;
        paticle.Play();

        // Pulses between scale 1 and 1.5 forever while the 3 s wait runs.
        reward.transform.DOScale(1.5f, 0.75f).SetLoops(-1, LoopType.Yoyo);
        yield return new WaitForSeconds(3f);
        if (OnComplete != null) OnComplete();
        if (autoMap)
            Loading.Create("MapPage", 0);
    }
    [System.Serializable]
    public class Data
    {
        public string lv;
        public string id;
        public string img;
    }
}
