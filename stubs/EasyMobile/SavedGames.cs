// Stand-in for EasyMobile's GameServices.SavedGames: each saved game is a file in the data folder
// (Application.persistentDataPath/SavedGames/NAME.dat) with its played time beside it (NAME.time,
// seconds). Opening creates an empty save if there is none. There is only this one copy, so no
// conflict arises and the resolver is never called. Every callback runs before the call returns.
using System;
using System.Globalization;
using System.IO;

using UnityEngine;

namespace EasyMobile
{
    public enum SavedGameConflictResolutionStrategy
    {
        UseBase,
        UseRemote
    }

    public static partial class GameServices
    {
        public delegate SavedGameConflictResolutionStrategy SavedGameConflictResolver(SavedGame baseGame, byte[] baseData, SavedGame remoteGame, byte[] remoteData);

        public static class SavedGames
        {
            /// <summary>
            /// prefetchDataOnConflict is ignored, since a single local copy never gives a conflict
            /// whose data could be fetched.
            /// </summary>
            public static void OpenWithManualConflictResolution(string name, bool prefetchDataOnConflict, SavedGameConflictResolver resolverFunction, Action<SavedGame, string> completedCallback)
            {
                SavedGame savedGame = null;
                string error = null;
                try
                {
                    Directory.CreateDirectory(GetFolder());
                    if (!File.Exists(GetDataPath(name)))
                    {
                        File.WriteAllBytes(GetDataPath(name), new byte[0]);
                    }

                    TimeSpan timePlayed = TimeSpan.Zero;
                    if (File.Exists(GetTimePath(name)))
                    {
                        timePlayed = TimeSpan.FromSeconds(double.Parse(File.ReadAllText(GetTimePath(name)), CultureInfo.InvariantCulture));
                    }

                    savedGame = new SavedGame(name, timePlayed);
                }
                catch (Exception e)
                {
                    error = "Could not open saved game " + name + ": " + e.Message;
                }

                completedCallback(savedGame, error);
            }

            public static void ReadSavedGameData(SavedGame savedGame, Action<SavedGame, byte[], string> callback)
            {
                if (!savedGame.IsOpen)
                {
                    callback(savedGame, null, "The saved game " + savedGame.Name + " is not open.");
                    return;
                }

                byte[] data = null;
                string error = null;
                try
                {
                    data = File.ReadAllBytes(GetDataPath(savedGame.Name));
                }
                catch (Exception e)
                {
                    error = "Could not read saved game " + savedGame.Name + ": " + e.Message;
                }

                callback(savedGame, data, error);
            }

            public static void WriteSavedGameData(SavedGame savedGame, byte[] data, SavedGameInfoUpdate infoUpdate, Action<SavedGame, string> callback)
            {
                if (!savedGame.IsOpen)
                {
                    callback(savedGame, "The saved game " + savedGame.Name + " is not open.");
                    return;
                }

                string error = null;
                try
                {
                    File.WriteAllBytes(GetDataPath(savedGame.Name), data);
                    if (infoUpdate.IsPlayedTimeUpdated)
                    {
                        File.WriteAllText(GetTimePath(savedGame.Name), infoUpdate.UpdatedPlayedTime.TotalSeconds.ToString(CultureInfo.InvariantCulture));
                        savedGame.TotalTimePlayed = infoUpdate.UpdatedPlayedTime;
                    }
                }
                catch (Exception e)
                {
                    error = "Could not write saved game " + savedGame.Name + ": " + e.Message;
                }

                callback(savedGame, error);
            }

            public static void DeleteSavedGame(SavedGame savedGame)
            {
                File.Delete(GetDataPath(savedGame.Name));
                File.Delete(GetTimePath(savedGame.Name));
                savedGame.IsOpen = false;
            }

            private static string GetFolder()
            {
                return Path.Combine(Application.persistentDataPath, "SavedGames");
            }

            private static string GetDataPath(string name)
            {
                return Path.Combine(GetFolder(), name + ".dat");
            }

            private static string GetTimePath(string name)
            {
                return Path.Combine(GetFolder(), name + ".time");
            }
        }
    }

    public class SavedGame
    {
        internal SavedGame(string name, TimeSpan totalTimePlayed)
        {
            Name = name;
            TotalTimePlayed = totalTimePlayed;
            IsOpen = true;
        }

        public string Name { get; private set; }

        public bool IsOpen { get; internal set; }

        public TimeSpan TotalTimePlayed { get; internal set; }
    }

    public struct SavedGameInfoUpdate
    {
        private readonly bool m_isPlayedTimeUpdated;
        private readonly TimeSpan m_updatedPlayedTime;

        private SavedGameInfoUpdate(Builder builder)
        {
            m_isPlayedTimeUpdated = builder.m_isPlayedTimeUpdated;
            m_updatedPlayedTime = builder.m_updatedPlayedTime;
        }

        public bool IsPlayedTimeUpdated
        {
            get { return m_isPlayedTimeUpdated; }
        }

        public TimeSpan UpdatedPlayedTime
        {
            get { return m_updatedPlayedTime; }
        }

        public struct Builder
        {
            internal bool m_isPlayedTimeUpdated;
            internal TimeSpan m_updatedPlayedTime;

            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
            {
                m_isPlayedTimeUpdated = true;
                m_updatedPlayedTime = newPlayedTime;
                return this;
            }

            public SavedGameInfoUpdate Build()
            {
                return new SavedGameInfoUpdate(this);
            }
        }
    }
}
