/*
 * Runs the expansion-file stage before the next scene. When an expansion path exists, it either
 * loads scene index 1 at once or starts a coroutine that does the following: it repeats a native
 * Android permission request until granted, shows a settings prompt after a permanent denial,
 * fetches the expansion file, waits for its main path and checks it through the WWW cache before
 * loading scene 1. Native callbacks reach the coroutine only through static fields, which it
 * polls. OnGUI draws one of two full-screen backgrounds depending on whether the scene load has
 * begun.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class OBBSceneLoader : MonoBehaviour
{
    /// <summary>
    /// onComplete casts its int directly to this enum, so the values 0, 1 and 2 must match what the
    /// native side sends.
    /// </summary>
    public enum Result
    {
        Ok,
        Denied,
        DeniedAlways
    }

    private sealed class PermissionListnerProxy : AndroidJavaProxy
    {
        public PermissionListnerProxy() : base("com.sellaria.cops.PermissionRequester$Listener")
        {
        }

        public void onComplete(int res)
        {
            // Only the listener created by the latest request may change state; a callback from
            // any other listener instance is ignored.
            if (OBBSceneLoader.s_currentListener == this)
            {
                OBBSceneLoader.s_currentListener = null;
                OBBSceneLoader.permissionState = (Result)res;
                OBBSceneLoader.permissionWaiting = false;
            }
        }
    }

    private sealed class SettingsListenerProxy : AndroidJavaProxy
    {
        public SettingsListenerProxy() : base("com.sellaria.cops.SettingsPrompt$Listener")
        {
        }

        public void onComplete()
        {
            OBBSceneLoader.waitingToGoToSettings = false;
        }
    }

    public Texture2D m_backgroundDownloadingObb;

    public Texture2D m_backgroundLoadingNextScene;

    private bool m_isLoadingLevel;

    private static PermissionListnerProxy s_currentListener;

    /// <summary>
    /// Starts as Denied so the first pass of the coroutine issues a request.
    /// </summary>
    private static Result permissionState = Result.Denied;

    private static bool permissionWaiting;

    private static bool waitingToGoToSettings;

    private void Start()
    {
        // With a null path no coroutine starts and this component loads no scene.
        string expansionFilePath = GooglePlayDownloader.GetExpansionFilePath();
        if (expansionFilePath != null)
        {
            if (SceneManager.sceneCount > 1)
            {
                LoadNextScene();
                return;
            }
            StartCoroutine(DownloadOBBSequence(expansionFilePath));
        }
    }

    private IEnumerator DownloadOBBSequence(string expPath)
    {
        using (AndroidJavaClass permissionFragmentClass = new AndroidJavaClass("com.sellaria.cops.PermissionFragment"))
        {
            permissionFragmentClass.SetStatic("sEducationalPromptTitle", I2.Loc.ScriptLocalization.Get("Permissions-Educational-Prompt-Title"));
            permissionFragmentClass.SetStatic("sEducationalPromptText", I2.Loc.ScriptLocalization.Get("Permissions-Educational-Prompt-Text"));
        }
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        while (permissionState != Result.Ok)
        {
            while (permissionState == Result.Denied && s_currentListener == null)
            {
                currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(delegate
                {
                    s_currentListener = new PermissionListnerProxy();
                    AndroidJavaObject androidJavaObject = new AndroidJavaObject("com.sellaria.cops.PermissionRequester", currentActivity, s_currentListener);
                }));
                // The flag is raised here and cleared by onComplete, and the loop polls it twice a
                // second; if the result is still Denied the loop issues a new request.
                permissionWaiting = true;
                while (permissionWaiting)
                {
                    yield return new WaitForSeconds(0.5f);
                }
            }
            if (permissionState == Result.DeniedAlways)
            {
                currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(delegate
                {
                    AndroidJavaObject androidJavaObject = new AndroidJavaObject("com.sellaria.cops.SettingsPrompt", currentActivity, new SettingsListenerProxy());
                }));
                waitingToGoToSettings = true;
                while (waitingToGoToSettings)
                {
                    yield return new WaitForSeconds(0.05f);
                }
                // Resetting to Denied makes the outer loop request the permission again once the
                // settings prompt reports completion.
                permissionState = Result.Denied;
            }
        }
        GooglePlayDownloader.FetchOBB();
        string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
        // Polls every half second until the main expansion path becomes available.
        while (mainPath == null)
        {
            yield return new WaitForSeconds(0.5f);
            mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
        }
        string uri = "file://" + mainPath;
        WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
        yield return www;
        // On success scene 1 loads. Otherwise the file is deleted, any exception from the delete
        // is swallowed, and the coroutine ends without loading a scene.
        if (www.error == null)
        {
            LoadNextScene();
            yield break;
        }
        try
        {
            File.Delete(mainPath);
        }
        catch
        {
        }
    }

    private void LoadNextScene()
    {
        // Switches OnGUI to the second background; nothing in this class sets the flag back to
        // false.
        m_isLoadingLevel = true;
        SceneManager.LoadSceneAsync(1);
    }

    private void OnGUI()
    {
        if (!m_isLoadingLevel)
        {
            if (m_backgroundDownloadingObb != null)
            {
                GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), m_backgroundDownloadingObb, ScaleMode.ScaleAndCrop);
            }
        }
        else if (m_backgroundLoadingNextScene != null)
        {
            GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), m_backgroundLoadingNextScene, ScaleMode.ScaleAndCrop);
        }
    }
}
