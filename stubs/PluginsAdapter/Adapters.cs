// Stand-in for the SDK's helper objects: PluginsAdapterConfigure (native alert, rating, gallery saving, Android IAP manager), ModuleManager and AndroidHelper.
using System;
using System.IO;
using UnityEngine;
using PluginsAdapterConfigure;

namespace PluginsAdapterConfigure
{
    public class InternalSDK
    {
        public void popAlertDialog(string message)
        {
            Engine.Print("alert: " + message);
        }

        public void rateUs()
        {
            Engine.Print("rate page opened");
        }
    }

    public class SharePlugin
    {
        readonly PluginManager owner;

        internal SharePlugin(PluginManager owner) { this.owner = owner; }

        // Saves the image into a gallery folder under the persistent data folder, then reports the result.
        public void SaveImage(string album, byte[] data, int length)
        {
            bool ok;
            try
            {
                string dir = Path.Combine(Application.persistentDataPath, "Gallery", album);
                Directory.CreateDirectory(dir);
                string file = Path.Combine(dir, "IMG_" + (Directory.GetFiles(dir).Length + 1) + ".jpg");
                File.WriteAllBytes(file, data.AsSpan(0, Math.Min(length, data.Length)).ToArray());
                Engine.Print("image saved: " + file);
                ok = true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                Engine.Print("image not saved: " + e.Message);
                ok = false;
            }
            owner.ImageSaved(ok);
        }
    }

    // The Android IAP manager's Java class; its static platformCode names the store (setting SDK_PLATFORM_CODE, default 32 = Google Play).
    public class IapManagerJavaObject
    {
        public T GetStatic<T>(string fieldName)
        {
            if (fieldName != "platformCode") throw new ArgumentException("no static field " + fieldName);
            int code;
            if (!int.TryParse(Environment.GetEnvironmentVariable("SDK_PLATFORM_CODE"), out code)) code = 32;
            return (T)Convert.ChangeType(code, typeof(T));
        }
    }
}

public class ModuleManager
{
    static ModuleManager instance;

    public static ModuleManager Instance
    {
        get { return instance ?? (instance = new ModuleManager()); }
    }

    // Reports the module entered; showAd asks for an ad there.
    public void EnterModule(string moduleName, bool showAd = false)
    {
        Engine.Print("module: " + moduleName + (showAd ? " (ad)" : ""));
    }
}

public static class AndroidHelper
{
    public static IapManagerJavaObject getIapManagerAndroidObject()
    {
        return new IapManagerJavaObject();
    }
}
