/*
 * Keeps the game's single PlayerData object. It changes the object's funds and tells registered
 * listeners, then stores it as JSON in a local file and, on device, in a cloud saved game through
 * EasyMobile GameServices. In the editor, loading and saving use only the local file. On device, a
 * load opens the cloud save, keeps the longer-played copy on a conflict, then reads and parses it;
 * an open, read or parse error falls back to the local file, and ReadingDataSuccessful ends each
 * path. m_saving and m_initializing are shared across the async callbacks: m_saving drops saves
 * while one is outstanding, and m_initializing tells a load-time open from a reopen for writing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EasyMobile;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.IO.IsolatedStorage;
using Fabric.Crashlytics;

using TMPro;


public class DataManager : MonoBehaviour
{
    //##############################################################################################################
    //# HELPER ENUMS
    //##############################################################################################################

    public enum DataType
    {
        /// <summary>
        /// Each value picks the PlayerData counter that ModifyPlayerDataFunds changes.
        /// </summary>
        COINS,
        FREEZE,
        TELEPORT,
        LIGHTNING,
        FORTUNA,
        SUPER_FORTUNA
    }

    //##############################################################################################################
    //# INSTANCES
    //##############################################################################################################

    public static DataManager Instance;

    /// <summary>
    /// Null until a load sets it, so ModifyPlayerDataFunds and both save paths must run only after
    /// loading.
    /// </summary>
    public PlayerData PlayerData { get; set; }

    //##############################################################################################################
    //# EVENTS
    //##############################################################################################################

    public System.Action OpeningSaveSuccessful;
    /// <summary>
    /// Invoked directly, so it needs a subscriber before OpenAndDeleteSave's open succeeds. It
    /// fires straight after DeleteSavedGame is called.
    /// </summary>
    public System.Action DeleteSuccessful;
    /// <summary>
    /// Invoked directly on every load path, so a subscriber must be attached before LoadPlayerData
    /// is called.
    /// </summary>
    public System.Action ReadingDataSuccessful;

    /// <summary>
    /// Created only by the instance that becomes Instance.
    /// </summary>
    private List<IPlayerDataFundsListener> m_fundListeners;

    //##############################################################################################################
    //# PRIVATE CLASS VARIABLES
    //##############################################################################################################

    private bool m_initializing;
    /// <summary>
    /// The cloud save last opened, set by the conflict function or by the open callback.
    /// WriteSavedGame reopens when it is null or closed.
    /// </summary>
    private SavedGame m_savedGame;
    /// <summary>
    /// Kept in a field because a write that must reopen the save first picks these bytes up later
    /// in OpenSavedGameCallback.
    /// </summary>
    private byte[] m_playerDataAsBytes;
    /// <summary>
    /// True from SavePlayerData until that save ends; a save requested meanwhile is dropped, not
    /// queued.
    /// </summary>
    private bool m_saving;
    /// <summary>
    /// TimeSpan.Zero until the load-time open stores the save's total; each cloud write adds the
    /// session time to it.
    /// </summary>
    private TimeSpan m_loadedTimePlayed;

    //##############################################################################################################
    //# MONOBEHAVIOUR SECTION
    //##############################################################################################################

    private void Awake()
    {
        // Only the first instance registers itself and gets a listener list; any later one only
        // logs.
        if (Instance == null)
        {
            Instance = this;
            m_fundListeners = new List<IPlayerDataFundsListener>();
        }
        else
        {
            Debug.Log("Only one instance of DataManager should exist!");
        }
    }

    //##############################################################################################################
    //# PUBLIC SECTION
    //##############################################################################################################

    public void AddPlayerDataFundsListener(IPlayerDataFundsListener listener)
    {
        // A listener added twice is kept once, so it gets one UpdateFunds per change.
        if (!m_fundListeners.Contains(listener))
        {
            m_fundListeners.Add(listener);
        }
    }

    /// <summary>
    /// value is added, so a negative value spends: coins 500 with value -120 leaves 380. Nothing is
    /// saved here; SavePlayerData is a separate call.
    /// </summary>
    public void ModifyPlayerDataFunds(int value, DataType type)
    {
        switch (type)
        {
            case DataType.COINS:
                {
                    PlayerData.coins += value;
                    break;
                }

            case DataType.FREEZE:
                {
                    PlayerData.freezeItems += value;
                    break;
                }

            case DataType.TELEPORT:
                {
                    PlayerData.teleportItems += value;
                    break;
                }

            case DataType.LIGHTNING:
                {
                    PlayerData.lightningItems += value;
                    break;
                }

            case DataType.FORTUNA:
                {
                    PlayerData.fortunaCoins += value;
                    break;
                }

            case DataType.SUPER_FORTUNA:
                {
                    PlayerData.superFortunaCoins += value;
                    break;
                }

            // An unknown type changes nothing, but listeners are still notified below.
            default:
                {
                    break;
                }
        }

        ForceUpdateFundListeners();
    }

    public void ForceUpdateFundListeners()
    {
        // The count is read once, so a listener added during an UpdateFunds call is not called in
        // this round.
        var count = m_fundListeners.Count;
        for (int i = 0; i < count; i++)
        {
            m_fundListeners[i].UpdateFunds();
        }
    }

    //##############################################################################################################
    //# SAVE - PRIVATE SECTION
    //##############################################################################################################

    public void SavePlayerData()
    {
        if (!m_saving)
        {
            // In the editor the flag is cleared again at the end of SaveToLocal.
            m_saving = true;
            SaveToLocal();
            if (!Application.isEditor)
            {
                // On device m_saving is cleared when the cloud write answers, success or error.
                SaveToCloud();
            }
        }
    }

    private void SaveToLocal()
    {
        try
        {
            var path = GetFilePath(GameConstants.FILE_NAME_PLAYER_DATA);
            // Pretty-printed JSON for the file; the cloud copy made in SaveToCloud is compact.
            string json = JsonUtility.ToJson(PlayerData, true);
            File.WriteAllText(path, json);
        }
        catch (Exception e)
        {
            // A failed local write is only logged and reported to Crashlytics; on device the cloud
            // write still follows.
            Debug.Log("Could not save player data: " + e);
            Crashlytics.RecordCustomException("Local Save Failed", e.ToString(), e.StackTrace);
        }

        if (Application.isEditor)
        {
            m_saving = false;
        }
    }

    private void SaveToCloud()
    {
        m_playerDataAsBytes = Encoding.UTF8.GetBytes(JsonUtility.ToJson(PlayerData));
        WriteSavedGame(m_savedGame, m_playerDataAsBytes);
    }

    private string GetFilePath(string fileName)
    {
        if (Application.isEditor)
        {
            // Editor data lives on the desktop; device data lives under persistentDataPath.
            return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop), fileName);
        }
        else
        {
            return Path.Combine(Application.persistentDataPath, fileName);
        }
    }

    //##############################################################################################################
    //# LOAD - PRIVATE SECTION
    //##############################################################################################################

    public void LoadPlayerData()
    {
        if (Application.isEditor)
        {
            // The editor load is synchronous, so ReadingDataSuccessful fires before this method
            // returns.
            LoadFromLocal();
            ReadingDataSuccessful();
        }
        else
        {
            // Marks the open as a load, so OpenSavedGameCallback reads the save instead of writing
            // it.
            m_initializing = true;
            OpenSavedGame();
        }
    }

    private void LoadFromLocal()
    {
        var path = GetFilePath(GameConstants.FILE_NAME_PLAYER_DATA);
        try
        {
            var fileContent = File.ReadAllText(path);
            PlayerData = JsonUtility.FromJson<PlayerData>(fileContent);
        }
        catch (Exception e)
        {
            // A missing file starts a new player and writes it out at once through SavePlayerData;
            // on device that also writes to the cloud.
            if (e is FileNotFoundException || e is IsolatedStorageException)
            {
                Debug.LogWarning("Cannot load game data, creating new player data object...");
                PlayerData = new PlayerData();
                SavePlayerData();
            }
            else
            {
                Debug.Log("AB: could not load player data because: " + e);
                Crashlytics.RecordCustomException("Local Load Failed", e.ToString(), e.StackTrace);
                // Unreadable data starts over as a new player rather than leaving none.
                PlayerData = new PlayerData();
            }
        }
    }

    public void OpenAndDeleteSave()
    {
        // Uses the same save name and conflict function as a load; the deletion happens in
        // DeleteSave once the open answers.
        GameServices.SavedGames.OpenWithManualConflictResolution("My_Saved_Game", true, MyConflictResolutionFunction, DeleteSave);
    }

    private void DeleteSave(SavedGame save, string error)
    {
        if (string.IsNullOrEmpty(error))
        {
            GameServices.SavedGames.DeleteSavedGame(save);
            DeleteSuccessful();
        }
        else
        {
            Debug.Log("AB: could not open save to delete | error: " + error);
        }
    }

    private void OpenSavedGame()
    {
        GameServices.SavedGames.OpenWithManualConflictResolution("My_Saved_Game", true, MyConflictResolutionFunction, OpenSavedGameCallback);
    }

    /// <summary>
    /// Keeps the copy with more total play time, and a tie goes to the remote copy: base 2h against
    /// remote 1h30 keeps and reads base. The winner is also stored in m_savedGame and read at once.
    /// </summary>
    private SavedGameConflictResolutionStrategy MyConflictResolutionFunction(SavedGame baseGame, byte[] baseData, SavedGame remoteGame, byte[] remoteData)
    {
        if (baseGame.TotalTimePlayed > remoteGame.TotalTimePlayed)
        {
            m_savedGame = baseGame;
            ReadSavedGame(baseGame);
            return SavedGameConflictResolutionStrategy.UseBase;
        }
        else
        {
            m_savedGame = remoteGame;
            ReadSavedGame(remoteGame);
            return SavedGameConflictResolutionStrategy.UseRemote;
        }
    }

    private void OpenSavedGameCallback(SavedGame savedGame, string error)
    {
        if (string.IsNullOrEmpty(error))
        {
            m_savedGame = savedGame;

            // When not initializing, this open was started by WriteSavedGame, so the pending bytes
            // are written now.
            if (!m_initializing)
            {
                WriteSavedGame(m_savedGame, m_playerDataAsBytes);
            }
            else
            {
                // This total is the base that WriteSavedGame adds session time to.
                m_loadedTimePlayed = m_savedGame.TotalTimePlayed;
                // Invoked directly, so it needs a subscriber before a device load.
                OpeningSaveSuccessful();
                ReadSavedGame(m_savedGame);
            }
        }
        else
        {
            Debug.Log("AB: could not open save game with error: " + error);
            // A load goes on from the local file; a reopen for a write ends that save.
            if (m_initializing)
            {
                m_initializing = false;
                LoadFromLocal();
                ReadingDataSuccessful();
            }
            else
            {
                m_saving = false;
            }
        }
    }

    private void WriteSavedGame(SavedGame savedGame, byte[] data)
    {
        // A closed save, or none after a failed open, is reopened first, and the write is then
        // done from OpenSavedGameCallback.
        if (savedGame != null && savedGame.IsOpen)
        {
            SavedGameInfoUpdate.Builder builder = new SavedGameInfoUpdate.Builder();
            // Play time is the loaded save's total plus Time.time since app start, which is what
            // the conflict function compares.
            builder = builder.WithUpdatedPlayedTime(m_loadedTimePlayed + TimeSpan.FromSeconds(Time.time));
            SavedGameInfoUpdate updatedMetadata = builder.Build();

            GameServices.SavedGames.WriteSavedGameData(savedGame, data, updatedMetadata, (updatedSavedGame, error) =>
            {
                if (string.IsNullOrEmpty(error))
                {
                    // True here only when ReadSavedGame found an empty save and wrote fresh data;
                    // that write ends the load.
                    if (m_initializing)
                    {
                        m_initializing = false;
                        ReadingDataSuccessful();
                    }

                    m_saving = false;
                }
                else
                {
                    Debug.Log("AB: Writing saved game data failed with error: " + error);
                    // A failed first write still ends the load, with the fresh data already set.
                    if (m_initializing)
                    {
                        m_initializing = false;
                        ReadingDataSuccessful();
                    }
                    m_saving = false;
                }
            });
        }
        else
        {
            OpenSavedGame();
        }
    }

    private void ReadSavedGame(SavedGame savedGame)
    {
        // A closed save is not read, and no callback fires.
        if (savedGame.IsOpen)
        {
            GameServices.SavedGames.ReadSavedGameData(savedGame, (game, data, error) =>
            {
                if (string.IsNullOrEmpty(error))
                {
                    // Non-empty bytes are parsed; an empty save gets a new PlayerData, which is
                    // written back to the cloud.
                    if (data.Length > 0)
                    {
                        string dataString = System.Text.Encoding.UTF8.GetString(data);
                        StartCoroutine(ParsePlayerData(dataString));
                    }
                    else
                    {
                        PlayerData = new PlayerData();
                        WriteSavedGame(m_savedGame, System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(PlayerData)));
                    }
                }
                else
                {
                    Debug.Log("AB: Reading saved game data failed with error: " + error);
                    // As with unreadable cloud data, the load goes on from the local file.
                    m_initializing = false;
                    LoadFromLocal();
                    ReadingDataSuccessful();
                }
            });
        }
    }

    /// <summary>
    /// Runs as a coroutine that waits one frame after parsing before firing ReadingDataSuccessful.
    /// m_initializing clears only after the subscribers have run.
    /// </summary>
    private IEnumerator ParsePlayerData(string data)
    {
        try
        {
            PlayerData = JsonUtility.FromJson<PlayerData>(data);
        }
        catch (Exception e)
        {
            Debug.LogWarning("Data from Cloud is corrupted and could not be loaded! Trying to load from local. Failed with error: " + e);
            Crashlytics.RecordCustomException("Cloud Data Could not be parsed!", e.ToString(), e.StackTrace);
            // If the local file fails too, LoadFromLocal leaves a new PlayerData.
            LoadFromLocal();
        }
        yield return null;
        ReadingDataSuccessful();
        m_initializing = false;
    }
}
