/*
 * Runs the level map: level nodes along a road, plus a marker sprite that walks the road to a
 * chosen level before that level's scene loads. Awake hides every node, makes the unlocked ones
 * clickable and puts the marker on the current level. Init sets the background and, if another
 * page left a newly unlocked level in shared data, greys that node out. ShowAnim then pops the
 * nodes in and reveals that level with particles. OnClick builds the list of road points between
 * the current and chosen level; Move walks the marker through them, then LoadNextLv saves the
 * level and loads its scene.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using System.Collections;

public class MapPageViewController : MonoBehaviour {
    
    public Transform container;
    public Transform animsContainer;
    public SpriteRenderer bg;
    public Transform roadLvs;
    public Transform road;
    public Sprite mapStatusGray;
    public Sprite mapStatusUnlocked;
    public Sprite mapStatusCurrent;
    public Sprite mapStatusClick;
    public Transform sign;


    /// <summary>
    /// Set only by Init when shared data carries a newly unlocked level (1-based), so ShowAnim
    /// knows which node to reveal.
    /// </summary>
    private bool m_HaveUnlockMap = false;
    private int m_CurrentUnlockMap = 0;
    
    /// <summary>
    /// 1-based level the marker stands on; m_NextLv is the level picked by the last click.
    /// </summary>
    private int m_CurrentLv = 0;
    private int m_NextLv = 0;
    /// <summary>
    /// Queue of road points the marker still has to visit; Move takes them from the front until it
    /// is empty.
    /// </summary>
    private List<Transform> m_PathNodes = new List<Transform>();

    private void Awake() {
        // Every node starts at scale zero so ShowAnim can pop each one in.
        for (int i = 0; i < roadLvs.childCount; i++) {
            Transform item = roadLvs.GetChild(i);
            item.localScale = Vector3.zero;
        }
        // The first currentLv nodes are made clickable, so this count must not exceed
        // roadLvs.childCount.
        int currentLv = UnlockManager.instance.GetUnlockMapLevel();
        for (int i = 0; i < currentLv; i++) {
            Transform lv = roadLvs.GetChild(i);
            lv.GetComponent<Collider2D>().enabled = true;
            lv.GetComponent<SpriteRenderer>().color = new Color(255, 255, 255);
        }
        sign.localScale = Vector3.zero;
        m_CurrentLv = UnlockManager.currentLv;
        // Level n maps to child n - 1, so UnlockManager.currentLv must be at least 1.
        sign.position = roadLvs.GetChild(m_CurrentLv - 1).position;
    }
    public void Init() {
        bg.sprite = BasePageManager.loadedSprite["MapPage/bj.jpg"];
        // The key is removed once read, so the reveal plays only on the first Init after the
        // handoff.
        if (BasePageManager.sharedData.ContainsKey("UnlockedMap")) {
            m_CurrentUnlockMap = (int)BasePageManager.sharedData["UnlockedMap"];
            BasePageManager.sharedData.Remove("UnlockedMap");
            m_HaveUnlockMap = true;
            Transform lv = roadLvs.GetChild(m_CurrentUnlockMap - 1);
            lv.GetComponent<Collider2D>().enabled = false;
            // The new level stays grey and unclickable until ShowAnim re-enables it.
            lv.GetComponent<SpriteRenderer>().color = new Color(120 / 255f, 120 / 255f, 120 / 255f);
        }
    }

    public IEnumerator ShowAnim() {
        for (int i = 0; i < roadLvs.childCount; i++) {
            // Nodes start 0.1 s apart; with six nodes the last one starts growing at 0.6 s.
            yield return new WaitForSeconds(0.1f);
            Transform item = roadLvs.GetChild(i);
            item.DOScale(1, 0.5f).SetEase(Ease.OutBack);
        }
        if (m_HaveUnlockMap) {
            Transform lv = roadLvs.GetChild(m_CurrentUnlockMap - 1);
            lv.GetComponent<Collider2D>().enabled = true;
            lv.GetComponent<SpriteRenderer>().color = new Color(255, 255, 255);
            MapPageManager.Instance.togetherParticle.transform.position = lv.position;
            MapPageManager.Instance.togetherParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }
        AudioManager.Instance.PlaySoundEffect("Map/jump");
        sign.DOScale(1, 0.4f).SetEase(Ease.OutBack);
    }



    private void OnClick(SpriteLayerInputManager.TouchEvent evt) {
        if (evt.pointerOnObject.name == "ButtonStore") {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            return;
        }
        BlockLayer.Show("BlockLayer2");
        AudioManager.Instance.PlaySoundEffect("UI/hd_fx_sys_itemplus");
        // The level number is the node name with its first character dropped; a name whose
        // remainder is not an integer makes int.Parse throw.
        m_NextLv = int.Parse(evt.pointerOnObject.name.Substring(1));
        MapPageManager.Instance.togetherParticle.transform.position = evt.pointerOnObject.transform.position;
        MapPageManager.Instance.togetherParticle.Play();
        Sequence seq = DOTween.Sequence();
        Vector3 val = new Vector3(1, 1, 1);
        float scale = 0.3f;
        float duration = 0.5f;
        // Squash and stretch: 1.3 by 0.7 for 0.125 s, then 0.7 by 1.3 for 0.125 s, then back to 1
        // over about 0.167 s.
        seq.Append(evt.pointerOnObject.transform.DOScale(new Vector3(val.x + scale, val.y - scale, 1), duration / 4));
        seq.Append(evt.pointerOnObject.transform.DOScale(new Vector3(val.x - scale, val.y + scale, 1), duration / 4));
        seq.Append(evt.pointerOnObject.transform.DOScale(new Vector3(val.x, val.y, 1), duration / 3));
        seq.Play();
        // Picking the level the marker is already on skips the walk and loads at once.
        if (m_NextLv == m_CurrentLv) {
            LoadNextLv();
            return;
        }
        int min = Mathf.Min(m_CurrentLv, m_NextLv);
        int max = Mathf.Max(m_CurrentLv, m_NextLv);
        m_PathNodes.Clear();
        // Each level step spans two road children; from level 3 to level 1, min 1 and max 3 give
        // children 0 to 4.
        for (int i = 2 * min - 2; i < 2 * max - 1; i++) {
            Transform node = road.GetChild(i);
            m_PathNodes.Add(node);
        }
        if (m_NextLv < m_CurrentLv) {
            // Walking down to a lower level visits the same points in reverse, from child 4 back
            // to 0 in that example.
            m_PathNodes.Reverse();
        }
        StartCoroutine(Move());
    }

    /// <summary>
    /// Each call moves the marker to one point over 0.75 s and then starts a new call for the rest,
    /// so five points take 3.75 s.
    /// </summary>
    IEnumerator Move() {
        if (m_PathNodes.Count > 0) {
            Transform node = m_PathNodes[0];
            m_PathNodes.RemoveAt(0);
            sign.DOKill();
            yield return sign.DOMove(node.position, 0.75f).SetEase(Ease.Linear).WaitForCompletion();

            StartCoroutine(Move());
            yield break;
        }
        // The arrival level becomes current before the 1.5 s pause that precedes loading.
        m_CurrentLv = m_NextLv;
        yield return new WaitForSeconds(1.5f);
        LoadNextLv();
    }

    private void LoadNextLv() {
        // Levels 2 to 5 get their own scene name; any other number falls back to Level1.
        string lv = "Level1";
        if (m_NextLv == 2) {
            lv = "Level2";
        } else if (m_NextLv == 3) {
            lv = "Level3";
        } else if (m_NextLv == 4) {
            lv = "Level4";
        } else if (m_NextLv == 5) {
            lv = "Level5";
        }
        UnlockManager.currentLv = m_NextLv;
        UnlockManager.instance.SaveCurrentlv();
        // The container zooms over 3 s while GoNextScene starts loading after 1.5 s, so loading
        // begins mid-zoom.
        container.DOScale(1.3f, 3);
        StartCoroutine(GoNextScene(lv));
    }

    public IEnumerator GoNextScene(string lv) {
        yield return new WaitForSeconds(1.5f);
        Loading.Create(lv, 0);
    }
}
