/*
 * Runs the vote result sequence. StartGame plays a timed coroutine that shows the grade panel,
 * counts both scores up in parallel coroutines as spaced digits, plays the celebration effects and
 * finally shows the next button. OnClickNext hides the panel and hands over to the manager's level
 * complete coroutine.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class StageStoryViewCtr : BaseView
{
    [Space(10)]
    public Animator progressAnim;

    public Particle2DSystem caidai;
    public ParticleSystem quanpinsmall;

    public Material faceMat;

    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();

        faceMat.mainTexture = loadedTexture2D["Level5/storyFace.png"];
    }

    public void StartGame()
    {
        StartCoroutine(StartAnim());
    }

    /// <summary>
    /// Timeline: the panel appears, then after 5 seconds the bar and both counters start. The
    /// counters need about 5.1 s (220 × 0.023) and 4.9 s (190 × 0.026) plus frame time, so both
    /// finish within the 9 second wait before the ribbons.
    /// </summary>
    private IEnumerator StartAnim()
    {
		AudioManager.Instance.PlaySoundEffect("Level5/vote");
        StagePageManager.Instance.uiController.grade.gameObject.SetActive(true);
        yield return new WaitForSeconds(5f);
        progressAnim.Play("progressAnim");
        StartCoroutine(ChangeSerenaScore());
        StartCoroutine(ChangeReginaScore());
        AudioManager.Instance.PlaySoundEffect("effect/rollup");

        yield return new WaitForSeconds(9f);

        this.caidai.gameObject.SetActive(true);
		AudioManager.Instance.PlaySoundEffect("Level5/new prom queen");
		AudioManager.Instance.PlaySoundEffect("Level5/Cheersbg");

        quanpinsmall.transform.position = new Vector3(-1.68f, -0.04f, 0);
        quanpinsmall.Play();

        yield return new WaitForSeconds(5);
        StagePageManager.Instance.uiController.ShowNextBtn();
    }

    private IEnumerator ChangeSerenaScore()
    {
        int score = 0;

        while (score < 220) //220
        {
            score++;
            // The update runs after the wait, so the first value shown is 1, and the last one is
            // 220.
            yield return new WaitForSeconds(0.023f);
            StagePageManager.Instance.uiController.ChangeSerenaScore(GetScoreFromInteger(score));
        }
    }

    private IEnumerator ChangeReginaScore()
    {
        int score = 0;

        while (score < 190) //190
        {
            score++;
            yield return new WaitForSeconds(0.026f);
            StagePageManager.Instance.uiController.ChangeReginaScore(GetScoreFromInteger(score));
        }
    }

    /// <summary>
    /// Splits a score into hundreds, tens and units separated by spaces: 220 gives "2 2 0" and 7
    /// gives "0 0 7". At 1000 or more the hundreds part keeps all the upper digits, so 1234 gives
    /// "12 3 4".
    /// </summary>
    public string GetScoreFromInteger(int score)
    {
        int m = score % 10;
        int n = (score / 10) % 10;
        int o = (score / 100);

        return string.Format("{0} {1} {2}", o, n, m);
    }

    public void OnClickNext()
    {
        StagePageManager.Instance.uiController.grade.gameObject.SetActive(false);
        StagePageManager.Instance.uiController.HideNextBtn();
        StartCoroutine(StagePageManager.Instance.ShowLevelComplete());
    }
}
