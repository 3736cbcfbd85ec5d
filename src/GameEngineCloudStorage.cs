/*
 * Keeps a cloud save as a GameEnginePropertyList holding the played seconds, the game version and
 * base64 file contents under "Files". On load, OnCloudStorageLoaded parses the received bytes and,
 * if LoadSavedGame armed it, writes cloud files back to local storage. It then hands the result to
 * the one-shot callback. Save limits uploads to one per five seconds and SaveNow builds a fresh
 * list that onCloudStorageSave subscribers fill, for example through AddFileContent. GetSaveData
 * serializes that list. ResetGameProgress asks for confirmation in a dialog, then a coroutine
 * clears storage and reloads a scene.
 */
using UnityEngine;
using System.Text;
using System.IO;
using System.Collections;
using System;
using System.Collections.Generic;

[Prefab]
public class GameEngineCloudStorage : GameEngineSingleton<GameEngineCloudStorage> {

    /// <summary>
    /// Subscribers get the list being built by SaveNow and can add their own entries to it; SaveNow
    /// ignores the bool they return.
    /// </summary>
    public delegate bool OnCloudStorageSave(GameEnginePropertyList plist);
    public event OnCloudStorageSave onCloudStorageSave;

    private System.Action<bool> onAuthenticated;
    private System.Action<bool, GameEnginePropertyList> onCloudStorageLoaded;

    public byte[] cloudStorageDataToSave;
    /// <summary>
    /// Starts at DateTime.MinValue in Awake, so the first Save sees a huge span and saves at once.
    /// </summary>
    public DateTime lastSaveDate;

    private GameEnginePropertyList cloudStorageSaveData;
    public GameEnginePropertyList downloadedCloudStorageData;

    /// <summary>
    /// Set by LoadSavedGame and cleared after every OnCloudStorageLoaded, so only a load it armed
    /// writes files to disk.
    /// </summary>
    public bool updateLocalGameData;

    public void Awake()
    {
        lastSaveDate = DateTime.MinValue;
    }

    public bool IsSupported()
    {
        return GameEngine.buildConfiguration.enableCloudStorage;
    }

    public void OnCloudStorageLoaded(bool loaded, byte[] data)
    {
        if (loaded && data != null && data.Length > 0)
        {
            try
            {
                // The out call below overwrites these defaults with the locally stored version and
                // play time.
                string gameVersion = "0.0.0";
                int playedSeconds = 0;
                GameEngineStorage.GetCloudRelatedStorage(out gameVersion, out playedSeconds);
                Debug.Log("GameEngineCloudStorage: local gameVersion: " + gameVersion + " playedSeconds: " + playedSeconds);

                // Replaced on every non-empty download, even one that fails to parse; SaveNow
                // later compares against whatever this holds.
                downloadedCloudStorageData = new GameEnginePropertyList();
                bool success = downloadedCloudStorageData.LoadFromBytes(data);
                if (!success)
                {
                    Debug.LogWarning("OnCloudStorageLoaded: can't load data from cloud, invalid format");
                    loaded = false;
                }
                else
                {
                    Debug.Log("OnCloudStorageLoaded: cloud gameVersion: " + downloadedCloudStorageData.getString("GameVersion", String.Empty) + " playedSeconds: " + downloadedCloudStorageData.getInt("PlayedSeconds", 0));
                    // A version string that Version cannot parse throws, lands in the catch below,
                    // and reports loaded as false.
                    Version cloud = new Version(downloadedCloudStorageData.getString("GameVersion", "0.0.0"));
                    Version local = new Version(GameEngine.buildConfiguration.gameVersion);
                    // For example, local 1.2.0 against cloud 1.3.0 gives -1, so nothing is
                    // restored but the data is still passed to the callback.
                    if (local.CompareTo(cloud) == -1)
                    {
                        Debug.LogWarning("GameEngineCloudStorage: don't use cloud data as local version is older than cloud version");
                    }
                    else
                    {
                        if (updateLocalGameData)
                        {
                            // Update local game
                            GameEnginePropertyList fileList = downloadedCloudStorageData.getPropertyList("Files");
                            if (fileList == null)
                            {
                                Debug.LogWarning("OnCloudStorageLoaded: no files in save game");
                            }
                            else
                            {
                                foreach (string fileName in fileList.Keys)
                                {
                                    // Entry names come from downloaded data, so each is checked
                                    // before it is joined to the storage path.
                                    if (!IsRelativeStorageName(fileName))
                                    {
                                        Debug.LogWarning("OnCloudStorageLoaded: invalid file name " + fileName);
                                        continue;
                                    }
                                    GameEnginePropertyList file = fileList.getPropertyList(fileName);
                                    if (file == null)
                                    {
                                        Debug.LogWarning("OnCloudStorageLoaded: no file content record for " + fileName);
                                        continue;
                                    }
                                    string content = file.getString("Content", String.Empty);
                                    if (content == null)
                                    {
                                        Debug.LogWarning("OnCloudStorageLoaded: no file content for " + fileName);
                                        continue;
                                    }

                                    bool restore = false;
                                    // A file is restored if it is missing locally, or if the
                                    // cloud's played seconds exceed the local value. With cloud
                                    // 3600 and local 1200 it is overwritten; with equal values the
                                    // local copy is kept.
                                    if (!File.Exists(GameEngineStorage.GetAbsoluteStoragePath(fileName)))
                                    {
                                        Debug.Log("OnCloudStorageLoaded: restore " + fileName + " because missing");
                                        restore = true;
                                    }
                                    else
                                    if (downloadedCloudStorageData.getInt("PlayedSeconds", 0) > playedSeconds)
                                    {
                                        Debug.Log("OnCloudStorageLoaded: restore " + fileName + " because newer");
                                        restore = true;
                                    }
                                    if (restore)
                                    {
                                        byte[] fileData = System.Convert.FromBase64String(content);
                                        System.IO.File.WriteAllBytes(GameEngineStorage.GetAbsoluteStoragePath(fileName), fileData);
                                        // Bumps a counter in the downloaded list, so the callback
                                        // can see whether files were restored.
                                        downloadedCloudStorageData.addInt("RestoredFiles", 1);
                                    }
                                }
                            }
                        }
                    }
                    
                }
            }
            catch
            {
                Debug.LogError("OnCloudStorageLoaded: Exception while trying to restore form cloud");
                loaded = false;
            }
        }
        else
        {
            Debug.Log("GameEngineCloudStorage: No save game available");
        }

        // The callback receives the downloaded list even when loaded is false. With no data it
        // gets the previous download, or null if there never was one.
        if (onCloudStorageLoaded != null)
        {
            onCloudStorageLoaded(loaded, downloadedCloudStorageData);
        }
        // Callback and restore flag are one-shot: a later load without a new LoadSavedGame neither
        // calls back nor writes files.
        onCloudStorageLoaded = null;
        updateLocalGameData = false;
    }

    /// <summary>
    /// Accepts only non-empty, non-rooted names with no ".." segment, splitting on both slash
    /// kinds. "saves/slot1.dat" passes; "saves/../x" and "/etc/x" fail.
    /// </summary>
    private static bool IsRelativeStorageName(string fileName)
    {
        if (string.IsNullOrEmpty(fileName) || Path.IsPathRooted(fileName))
        {
            return false;
        }
        foreach (string part in fileName.Split('/', '\\'))
        {
            if (part == "..")
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Forwards the result to the callback stored by Authenticate; the callback is kept, so later
    /// calls reach it again.
    /// </summary>
    public void Authenticated(bool success)
    {
        if (onAuthenticated != null)
        {
            onAuthenticated(success);
        }
    }

    public void Authenticate(System.Action<bool> _onAuthenticated)
    {
        onAuthenticated = _onAuthenticated;
    }

    /// <summary>
    /// Only arms the restore and stores the callback; the restore runs when OnCloudStorageLoaded is
    /// next called.
    /// </summary>
    public void LoadSavedGame(System.Action<bool, GameEnginePropertyList> _onCloudStorageLoaded)
    {
        updateLocalGameData = true;
        onCloudStorageLoaded = _onCloudStorageLoaded;
    }

    public void DeleteCloudStorage()
    {
        if (!GameEngine.buildConfiguration.enableCloudStorage)
        {
            return;
        }
    }

    /// <summary>
    /// Stores data as base64 under Files/fileName/Content, creating both nested lists if absent. A
    /// second call with the same name replaces the earlier content.
    /// </summary>
    public bool AddFileContent(GameEnginePropertyList plist, string fileName, byte[] data)
    {
        GameEnginePropertyList g = plist.getPropertyList("Files");
        if (g == null)
        {
            g = new GameEnginePropertyList();
            plist.setPropertyList("Files", g);
        }
        GameEnginePropertyList f = g.getPropertyList(fileName);
        if (f == null)
        {
            f = new GameEnginePropertyList();
            g.setPropertyList(fileName, f);
        }
        f.setString("Content", System.Convert.ToBase64String(data));
        return true;
    }

    /// <summary>
    /// Returns false without building anything if the last downloaded cloud copy has more played
    /// seconds or a newer version than the local game. With cloud 5000 seconds and local 4000, it
    /// refuses. With nothing downloaded, both checks are skipped.
    /// </summary>
    public bool SaveNow()
    {
        // Set before the guards, so a refused save still restarts the five-second window in Save.
        lastSaveDate = DateTime.Now;
        if (downloadedCloudStorageData != null)
        {
            if (downloadedCloudStorageData.getInt("PlayedSeconds", 0) > GameEngineSingleton<GameEngineStorage>.Instance.lastSavedPlayedSeconds)
            {
                Debug.LogWarning("GameEngineCloudStorage: don't save game into cloud as local play data is older");
                return false;
            }
            Version cloud = new Version(downloadedCloudStorageData.getString("GameVersion", "0.0.0"));
            Version local = new Version(GameEngine.buildConfiguration.gameVersion);
            if (local.CompareTo(cloud) == -1)
            {
                Debug.LogWarning("GameEngineCloudStorage: don't save game into cloud as local game is older than cloud version");
                return false;
            }
        }

        Debug.Log("GameEngineCloudStorage: Saving to cloud...");

        cloudStorageSaveData = new GameEnginePropertyList();
        cloudStorageSaveData.setInt("PlayedSeconds", GameEngineSingleton<GameEngineStorage>.Instance.lastSavedPlayedSeconds);
        cloudStorageSaveData.setString("GameVersion", GameEngine.buildConfiguration.gameVersion);
        cloudStorageSaveData.setDate("UploadDate", DateTime.Now);

        // Add result of delegates
        onCloudStorageSave(cloudStorageSaveData);

        return true;
    }

    /// <summary>
    /// Reads the list built by the latest SaveNow, so SaveNow must have run first. It returns only
    /// the binary part and discards the metadata; returns null if serialization fails.
    /// </summary>
    public byte[] GetSaveData()
    {
        byte[] binary = null;
        byte[] metaData = null;
        if (cloudStorageSaveData.GetBytes(out binary, out metaData, null))
        {
            return binary;
        }
        return null;
    }

    public bool Save()
    {
        if (!GameEngine.buildConfiguration.enableCloudStorage)
        {
            return false;
        }

        // Seconds since the last SaveNow, used to keep saves at least five seconds apart.
        double span = DateTime.Now.Subtract(lastSaveDate).TotalSeconds;

        // Example: last save 2 s ago gives span 2, so SaveNow is scheduled in 3 s unless one is
        // already pending. At 5 s or more it saves now and drops any pending call.
        if (span >= 5)
        {
            // First cancel old invokations
            this.CancelInvoke("SaveNow");
            SaveNow();
        }
        else
        {
            if (!this.IsInvoking("SaveNow"))
            {
                this.Invoke("SaveNow", (float)(5 - span));
            }
        }

        return true;
    }


    private GameEngineMenuManager resetGameProgressMenuManager;
    private string resetGameProgressSceneToLoad;
    private Dialog resetGameProgressPrefabDialog;
    /// <summary>
    /// The arguments are kept in fields because OnResetGameProgress is used as a parameterless
    /// dialog callback and needs them later. The current menu is made non-interactive first.
    /// </summary>
    public void ResetGameProgress(GameEngineMenu menuCurrent, GameEngineMenuManager menuManager, Dialog prefabDialog_, string sceneToLoad)
    {
        resetGameProgressPrefabDialog = prefabDialog_;
        resetGameProgressMenuManager = menuManager;
        resetGameProgressSceneToLoad = sceneToLoad;

        if (menuCurrent && menuCurrent.GetComponent<CanvasGroup>())
        {
            menuCurrent.GetComponent<CanvasGroup>().interactable = false;
        }

        if (resetGameProgressPrefabDialog)
        {
            Dialog d = (GameObject.Instantiate(resetGameProgressPrefabDialog.gameObject) as GameObject).GetComponent<Dialog>();
            d.labelHeader.text = "重置游戏进程";
            d.labelButtonLeft.text = "取消";
            d.labelButtonRight.text = "重置";
            d.labelTitle.text = "该举动将重置除已购物品外游戏所有进程，是否继续？";
            d.labelText.text = string.Empty;
            // Only the right button starts the reset; closing the dialog counts as the left
            // (cancel) button, which is also preselected.
            d.onRightButton = OnResetGameProgress;
            d.initialSelectedGameObject = d.panelButtonLeft;
            d.onCloseIsLeft = true;
            resetGameProgressMenuManager.PushMenu(d);
        }
        else
        {
            // Without a dialog prefab there is no confirmation and the reset starts at once.
            OnResetGameProgress();
        }
    }

    /// <summary>
    /// Shows a dialog with both buttons hidden, so the wait message cannot be dismissed, then
    /// starts the worker coroutine.
    /// </summary>
    public void OnResetGameProgress()
    {
        if (resetGameProgressPrefabDialog)
        {
            Dialog progress = (GameObject.Instantiate(resetGameProgressPrefabDialog.gameObject) as GameObject).GetComponent<Dialog>();
            progress.labelHeader.text = "重置游戏进程";
            progress.panelButtonLeft.gameObject.SetActive(false);
            progress.panelButtonRight.gameObject.SetActive(false);
            progress.labelTitle.text = "请等待...";
            progress.labelText.text = string.Empty;
            resetGameProgressMenuManager.PushMenu(progress);
        }
        StartCoroutine(ResetGameProgressWorker());
    }

    /// <summary>
    /// Waits two seconds after the cloud delete, when cloud storage is enabled, and two more after
    /// the local storage reset before loading the scene.
    /// </summary>
    public IEnumerator ResetGameProgressWorker()
    {
        if (GameEngine.buildConfiguration.enableCloudStorage)
        {
            GameEngineSingleton<GameEngineCloudStorage>.Instance.DeleteCloudStorage();
            yield return new WaitForSeconds(2);
        }

        GameEngineSingleton<GameEngineStorage>.Instance.Reset();
        yield return new WaitForSeconds(2);

        // A null scene name leaves the current scene loaded after the reset.
        if (resetGameProgressSceneToLoad != null)
        {
            Application.LoadLevel(resetGameProgressSceneToLoad);
        }
    }
}
