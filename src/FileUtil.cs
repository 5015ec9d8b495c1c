using UnityEngine;

public static class FileUtil
{
    /// <summary>
    /// URL prefix of StreamingAssets for WWW, ending in "/"; a plain folder gets "file://".
    /// </summary>
    public static string streamingAssetPath
    {
        get
        {
            string path = Application.streamingAssetsPath;
            if (!path.Contains("://"))
                path = "file://" + path;
            return path + "/";
        }
    }
}
