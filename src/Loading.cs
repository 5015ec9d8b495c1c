using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loading screen: kept across the scene change it starts, fills its ProgressBar and removes
/// itself once the scene is in and at least the wait has passed.
/// </summary>
public class Loading : MonoBehaviour
{
    /// <summary>
    /// Set while a loading screen is up.
    /// </summary>
    public static Loading current;

    /// <summary>
    /// A request while a loading screen is up is ignored.
    /// </summary>
    public static void Create(string scene, float wait = 1f)
    {
        if (current != null)
            return;
        GameObject go = Object.Instantiate<GameObject>(Resources.Load<GameObject>("Loading"));
        DontDestroyOnLoad(go);
        current = go.GetComponent<Loading>();
        current.StartCoroutine(current.Load(scene, wait));
    }

    IEnumerator Load(string scene, float wait)
    {
        ProgressBar bar = GetComponentInChildren<ProgressBar>();
        float start = Time.time;
        if (bar) bar.progress = 0f;
        yield return null;
        SceneManager.LoadScene(scene);
        yield return null;
        while (Time.time - start < wait)
        {
            if (bar) bar.progress = (Time.time - start) / wait;
            yield return null;
        }
        if (bar) bar.progress = 1f;
        // Lets the bar's last 0.15 s tween finish.
        yield return new WaitForSeconds(0.15f);
        current = null;
        Destroy(gameObject);
    }
}
