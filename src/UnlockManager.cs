/*
 * Keeps unlock and progress state in PlayerPrefs: current and map level, purchase flags, 24-hour
 * unlocks per item id, the rate-us flag and a count of finished levels. The static product strings
 * double as the PlayerPrefs keys of the purchase flags. LaunchPageManager therefore sets them to
 * the store IDs before flags are read or saved. The full-version flag unlocks everything, while
 * the content and level flags each unlock their own kind of item.
 */
using UnityEngine;

//store parameter for locking mechanism
public class UnlockManager
{
    public const string Level1 = "Level1";
    public const string Level2 = "Level2";
    public const string Level3 = "Level3";
    public const string Level4 = "Level4";
    public const string Level5 = "Level5";

    private static UnlockManager m_instance;
    /// <summary>
    /// Created on first access without reading anything; Init is what loads currentLv.
    /// </summary>
    public static UnlockManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new UnlockManager();
            }
            return m_instance;
        }
    }

    public static int currentLv = 1;

    /// <summary>
    /// These defaults hold until LaunchPageManager replaces them with trimmed store product IDs.
    /// </summary>
    public static string full_version = "full_version";
    public static string all_content = "all_content";
    public static string all_level = "all_level";
    public static string no_ads = "no_ads";



    public void Init()
    {
        // Only reads the value; SaveCurrentlv must be called after changing currentLv for the
        // change to persist.
        currentLv = PlayerPrefs.GetInt("CurrentLv", 1);
    }

    public void SaveCurrentlv()
    {
        PlayerPrefs.SetInt("CurrentLv", currentLv);
        PlayerPrefs.Save();
    }

    public int GetUnlockMapLevel()
    {
        return PlayerPrefs.GetInt("UnlockMapLevel", 1);
    }

    public void SetMapLevel(int value)
    {
        // Only raises the stored level: with 3 stored, SetMapLevel(2) leaves 3.
        if (GetUnlockMapLevel() < value)
        {
            PlayerPrefs.SetInt("UnlockMapLevel", value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// CurrentLv is saved as 1 along with currentLv, so a restart also starts on level 1.
    /// </summary>
    public void ResetMapLevel()
    {
        PlayerPrefs.SetInt("UnlockMapLevel", 1);
        PlayerPrefs.SetInt("CurrentLv", 1);
        PlayerPrefs.Save();
        currentLv = 1;
    }

    public bool GetUnlockFullVersion()
    {

        // Unlocked by the full_version flag, or by both pack flags together when ads have also
        // been removed by purchase.
        if (PlayerPrefs.GetInt(full_version, 0) == 1)
        {
            return true;
        }
        else if (PlayerPrefs.GetInt(all_content, 0) == 1 && PlayerPrefs.GetInt(all_level, 0) == 1 && PluginManager.Instance.IsAdRemovedByIAP)
        {//Use all content and level to unlock fullVersion
            return true;
        }
        else
        {
            return false;
        }
    }

    public void SaveUnlockFullVersion()
    {
        PlayerPrefs.SetInt(full_version, 1);
        PlayerPrefs.Save();
    }


    public bool GetUnlockAllContent()
    {
        // Reads the raw full_version flag rather than GetUnlockFullVersion. The combined-packs
        // path there already requires all_content, so the result is the same.
        if (PlayerPrefs.GetInt(full_version, 0) == 1)
        {
            return true;
        }
        else if (PlayerPrefs.GetInt(all_content, 0) == 1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void SaveUnlockAllContent()
    {
        PlayerPrefs.SetInt(all_content, 1);
        PlayerPrefs.Save();
    }

    public bool GetUnlockAllLevel()
    {
        if (PlayerPrefs.GetInt(full_version, 0) == 1)
        {
            return true;
        }
        else if (PlayerPrefs.GetInt(all_level, 0) == 1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void SaveUnlockAllLevel()
    {
        PlayerPrefs.SetInt(all_level, 1);
        PlayerPrefs.Save();
    }



    /************************************************************************/

    //Camera page Clip-on
    public bool GetMapSceneUnlockStatus(string id)
    {
        if (GetUnlockFullVersion())
        {
            return true;
        }

        if (GetUnlockAllLevel())
        {
            return true;
        }

        if (PlayerPrefs.HasKey(id))
        {
            // Stored ticks are 100-nanosecond units, so multiplying by 1e-7 gives seconds and
            // dividing by 3600 gives hours. For example, a record 10 hours old is 360,000,000,000
            // ticks, or 36,000 s, or 10 h, which is under 24, so the scene stays unlocked. The
            // saved string must parse as a long.
            long lastRecord = long.Parse(PlayerPrefs.GetString(id));
            float delta = (System.DateTime.Now.Ticks - lastRecord) * 0.0000001f / 3600;
            if (delta < 24)
            {
                return true;
            }
        }

        return false;
    }

    public void SaveMapSceneUnlocked(string id)
    {
        if (!string.IsNullOrEmpty(id))
        {
            // Stores the current local time in ticks; saving again restarts the 24-hour window.
            PlayerPrefs.SetString(id, System.DateTime.Now.Ticks.ToString());
            PlayerPrefs.Save();
        }
    }


    /************************************************************************/

    //SideIcon in PhotoPage Title
    public bool GetSideIconUnlockStatus(ToolIconButton icon)
    {
        if (PlayerPrefs.GetInt(full_version, 0) == 1)
        {
            return true;
        }


        // Each pack flag only unlocks icons of its own shop type; an icon of any other type falls
        // through to the video check.
        if (icon.iapShopType == IapPopUp.IapShopType.Full_Decora && PlayerPrefs.GetInt(all_content, 0) == 1)
        {
            return true;
        }

        if (icon.iapShopType == IapPopUp.IapShopType.Full_Level && PlayerPrefs.GetInt(all_level, 0) == 1)
        {
            return true;
        }


        // Only video-locked icons with a non-empty id can use a timed unlock.
        if (icon.lockType == ToolIconButton.LockType.Video &&
            !string.IsNullOrEmpty(icon.id) && PlayerPrefs.HasKey(icon.id))
        {
            long lastRecord = long.Parse(PlayerPrefs.GetString(icon.id));
            float delta = (System.DateTime.Now.Ticks - lastRecord) * 0.0000001f / 3600;
            if (delta < 24)
            {
                return true;
            }
        }

        return false;        
    }

    public void SaveSideIconUnlock(ToolIconButton icon)
    {
        if (!string.IsNullOrEmpty(icon.id))
        {
            PlayerPrefs.SetString(icon.id, System.DateTime.Now.Ticks.ToString());
            PlayerPrefs.Save();
        }
    }


    /// <summary>
    /// Writes the same timestamp format the timed checks read, for callers that hold only an id.
    /// </summary>
    public void SaveById(string id)
    {
        if (!string.IsNullOrEmpty(id))
        {
            PlayerPrefs.SetString(id, System.DateTime.Now.Ticks.ToString());
            PlayerPrefs.Save();
        }
    }

    /************************************************************************/
    //Tool in DecPage Top Bar
    public bool GetToolUnlockStatus(BaseTool icon)
    {
        if (PlayerPrefs.GetInt(full_version, 0) == 1)
        {
            return true;
        }

        // Unlike the side icons, any tool whose shop type is not Full_Decora is unlocked by the
        // level pack.
        if (icon.iapShopType == IapPopUp.IapShopType.Full_Decora)
        {
            if (PlayerPrefs.GetInt(all_content, 0) == 1)
            {
                return true;
            }
        }
        else
        {
            if (PlayerPrefs.GetInt(all_level, 0) == 1)
            {
                return true;
            }
        }

        if (icon.lockType == BaseTool.LockType.Video &&
            !string.IsNullOrEmpty(icon.id) && PlayerPrefs.HasKey(icon.id))
        {
            long lastRecord = long.Parse(PlayerPrefs.GetString(icon.id));
            float delta = (System.DateTime.Now.Ticks - lastRecord) * 0.0000001f / 3600;
            if (delta < 24)
            {
                return true;
            }
        }

        return false;
    }

    public void SaveToolUnlock(BaseTool icon)
    {
        if (!string.IsNullOrEmpty(icon.id))
        {
            PlayerPrefs.SetString(icon.id, System.DateTime.Now.Ticks.ToString());
            PlayerPrefs.Save();
        }
    }

    /************************************************************************/
    //RateUs
    public void SaveRateused()
    {
        PlayerPrefs.SetInt("rate_us", 1);
        PlayerPrefs.Save();
    }

    public bool GetRateused()
    {
        // Any stored value other than 1 counts as not rated.
        return PlayerPrefs.GetInt("rate_us", 0) == 1;
    }


    public void SaveLvCompleteCount()
    {
        // Adds one to the stored count, which starts at 0 when unset.
        PlayerPrefs.SetInt("lv_complete_count", GetLvCompleteCount() + 1);
        PlayerPrefs.Save();
    }

    public void ResetLvCompleteCount()
    {
        PlayerPrefs.SetInt("lv_complete_count", 0);
        PlayerPrefs.Save();
    }

    public int GetLvCompleteCount()
    {
        return PlayerPrefs.GetInt("lv_complete_count", 0);
    }
}
