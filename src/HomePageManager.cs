/*
 * Runs the home screen. Once loading is removed it plays the logo animation and brings in the play
 * button, then routes button presses to the story scene, a progress reset, a rate popup or the
 * privacy link. The play button starts shrunk, turned 90 degrees and disabled, and only becomes
 * pressable when ShowAnim ends. Escape opens a quit confirmation.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class HomePageManager : GamePageManager
{
    [Space]
    public Animator logoAnimator;
    public RawImage btnPrivacy;
    public RawImage btnReset;
    public RawImage btnRateUs;
    public RawImage btnPlay;
    public RawImage btnStore;
    public SpriteRenderer bg;
    public string privacyUrl;
    public Material logoMat;
    public Material modelMat;

    protected override void Init()
    {
        // Textures come from the page's loaded-texture table, keyed by asset path, and are put on
        // shared materials.
        logoMat.mainTexture = loadedTexture2D["HomePage/logo.png"];
        modelMat.mainTexture = loadedTexture2D["HomePage/model.png"];

        btnPlay.transform.localScale = Vector3.zero;
        btnPlay.transform.localRotation = Quaternion.Euler(0, 0, 90);
        btnPlay.GetComponent<Button>().enabled = false;
    }

    protected override void OnLoadingRemoved()
    {
        // The second argument is true only while ads have not been removed by purchase.
        ModuleManager.Instance.EnterModule("comb1.0_home", !PluginManager.Instance.IsAdRemovedByIAP);
        StartCoroutine(ShowAnim());
    }

    private IEnumerator ShowAnim()
    {
        logoAnimator.Play("01");
        yield return new WaitForSeconds(1.5f);

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        AudioManager.Instance.PlaySoundEffect("Home/logo");
        // Waits for the pop-in to finish; the next tweens then turn the button from 90 degrees
        // back to upright.
        yield return btnPlay.transform.DOScale(new Vector3(0.8f, 0.8f, 1), 0.5f).SetEase(Ease.OutBack).WaitForCompletion();

        btnPlay.transform.DOScale(new Vector3(0.8f, 0.8f, 1), 0.4f).SetEase(Ease.OutBack);
        btnPlay.transform.DOLocalRotate(Vector3.zero, 0.4f).SetEase(Ease.OutBack);
        btnPlay.GetComponent<Button>().enabled = true;
    }

    public void OnClickPlay()
    {
        DataManger.instance.ShowAD = false;
        // Disabled at once so repeated taps during the 1.5 s wait cannot start GoNextScene twice.
        btnPlay.GetComponent<Button>().enabled = false;
        AudioManager.Instance.PlaySoundEffect("Home/play");
        AudioManager.Instance.PlaySoundEffect("UI/playButton");
        btnPlay.GetComponentInChildren<Particle2DUGUI>().Play();
        StartCoroutine(GoNextScene());
    }

    public IEnumerator GoNextScene()
    {
        yield return new WaitForSeconds(1.5f);
        Loading.Create("StoryPage");
    }

    //You can also register these methods in the OnClick Event of your component.
    public void OnClickReset()
    {
        ConfirmPopUpController window = ConfirmPopUpController.CreateAlert();
        window.Show("reset", delegate(bool obj)
            {
                // Progress is reset only when the player confirms.
                if (obj)
                {
                    UnlockManager.instance.ResetMapLevel();
                }
            });
    }

    public void OnClickRateus()
    {
        BasePopUp.Show<RateUsPopUp2>("RateUsPopUp2", null);
    }

    public void OnClickPrivacy()
    {
        Application.OpenURL(privacyUrl);
    }

    void OnDisable()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // No dialog opens while a loading screen is up, and the instance check keeps a second
        // alert from stacking on an open one.
        if(Loading.current == null && Input.GetKeyDown(KeyCode.Escape) && ConfirmPopUpController.instance == null)
        {
            ConfirmPopUpController controller = ConfirmPopUpController.CreateAlert();
            controller.Show("endgame", (result)=>{
                if(result)
                {
                    PluginManager.Instance.QuitGame();
                }
            });
        }
    }
}
