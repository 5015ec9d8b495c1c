/*
 * Keeps a lazily created single instance that stores five level-4 choice IDs as PlayerPrefs
 * integers under fixed keys. ResetDate sets all five to 0, SaveDataForKey writes one key and then
 * logs all five, and getDataForKey reads a key, giving 0 when it is missing.
 */
using UnityEngine;

public class DataManger {

    public static string Lv4_table = "table";
    public static string Lv4_word= "word";
    public static string Lv4_deco= "deco";
    public static string Lv4_light = "light";
    public static string Lv4_stagebg = "stagebg";
    static DataManger m_instance;
    private bool m_showAD = false;

    public static DataManger instance {
    	get { 
    		if (m_instance == null) {
    			m_instance = new DataManger();
    		}
    		return m_instance; 
    	}
    }
    public void Init() {

    }

    public bool ShowAD {
    	get { return m_showAD; }
    	set { m_showAD = value; }
    }

    #region  处理对应关卡的ID保存并获取方法 

    public void ResetDate()
    {
        PlayerPrefs.SetInt(Lv4_table, 0);
        PlayerPrefs.SetInt(Lv4_word, 0);
        PlayerPrefs.SetInt(Lv4_deco, 0);
        PlayerPrefs.SetInt(Lv4_light, 0);
        PlayerPrefs.SetInt(Lv4_stagebg, 0);
        PlayerPrefs.Save();
    }

    public void SaveDataForKey(string s, int id) {

        // A null or empty key skips the write, but the log of all five keys still runs.
        if (!string.IsNullOrEmpty(s)) {
            PlayerPrefs.SetInt(s, id);
            PlayerPrefs.Save();
        }


        string[] s_array = new string[] { Lv4_deco, Lv4_light, Lv4_stagebg, Lv4_table, Lv4_word, };
        for (int i = 0; i < s_array.Length; i++)
        {
            // A stored value that is 0 or below is logged as the text "0".
            if (instance.getDataForKey(s_array[i]) > 0)
            {
                Debug.Log(s_array[i] + "  ------------- " + instance.getDataForKey(s_array[i]));
            }
            else
            {
                Debug.Log(s_array[i] + "  ------------- 0");
            }
        }
    }

    public int getDataForKey(string s) {
        return PlayerPrefs.GetInt(s, 0);
    }

    #endregion
}
