/*
 * Turns the embedded level scripts into trimmed lines, then into fields, numbers and points, and
 * keeps the player's progress in an isolated-storage save file. Script text goes through ReadFile,
 * then AnalyzeParagraph, then the Parse lists. Each save change reads the whole file through
 * ReadSave, which decrypts every line, edits the lines in memory and writes them all back through
 * WriteSave. CreateSaveFile has to have run before any read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using Microsoft.Xna.Framework;

namespace DarkStarsAnd
{
    // Reads the embedded level scripts and keeps the save file, one encrypted line a setting:
    // 1 level locks, 2 soul scores, 3 maw scores, 4 brains killed (12 entries each), 5 Pacifism unlocked,
    // 6 sound, 7 adventure list, 8 story, 9 first-run notice.
    static class ScriptParser
    {
        private const string saveFileName = "dsSave.sav";
        private const string saveKey = "SAVE_FILE_KEY_PLACEHOLDER"; // the key that NewLevelSelectState decrypts with
        /// <summary>
        /// The number of entries in each per-level list of the save: locks, soul scores, maw scores
        /// and brains.
        /// </summary>
        private const int levelCount = 12;

        #region Scripts
        public static List<string> ReadFile(string name)
        {
            List<string> lines = new List<string>();
            using (Stream stream = typeof(ScriptParser).Assembly.GetManifestResourceStream(name))
            using (StreamReader reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Blank and whitespace-only lines are dropped, so callers' indices count only
                    // lines with content.
                    if (line.Trim().Length > 0)
                    {
                        lines.Add(line.Trim());
                    }
                }
            }
            return lines;
        }

        public static List<string> AnalyzeParagraph(string text, char separator)
        {
            List<string> fields = new List<string>();
            // Split keeps empty fields, so each field stays at its position: ";pinkball;1" gives
            // three fields, the first of them empty.
            foreach (string field in text.Split(separator))
            {
                fields.Add(field.Trim());
            }
            return fields;
        }

        public static List<int> ParseToIntList(string text)
        {
            List<int> list = new List<int>();
            // Runs of spaces are skipped, so "1  0 0" gives [1, 0, 0]; a token that is not a
            // number throws FormatException.
            foreach (string entry in text.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                list.Add(int.Parse(entry, CultureInfo.InvariantCulture));
            }
            return list;
        }

        public static List<float> ParseToFloatList(string text)
        {
            List<float> list = new List<float>();
            foreach (string entry in text.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                list.Add(float.Parse(entry, CultureInfo.InvariantCulture));
            }
            return list;
        }

        public static List<Vector2> ParseToVectorList(string text)
        {
            List<Vector2> list = new List<Vector2>();
            foreach (string entry in text.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                // Each entry is an x,y pair, so "12,10" gives (12, 10); the invariant culture
                // keeps '.' as the decimal mark, leaving the comma only to split x from y.
                string[] xy = entry.Split(',');
                list.Add(new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)));
            }
            return list;
        }
        #endregion

        #region Save file
        public static void CreateSaveFile()
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (store.FileExists(saveFileName))
            {
                // An existing save is kept, so progress survives a restart of the game.
                return;
            }
            // Example: "1 0 0 ... 0" with twelve entries, so only the first level starts unlocked.
            string levels = "1" + string.Concat(Enumerable.Repeat(" 0", levelCount - 1));
            string zeros = string.Join(" ", Enumerable.Repeat("0", levelCount));
            // Nine lines, in the order of the settings listed above the class.
            WriteSave(new List<string>() { levels, zeros, zeros, zeros, "0", "on", "0", "off", "on" });
        }

        public static void ResetSaveFile()
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (store.FileExists(saveFileName))
            {
                // Every read then fails until CreateSaveFile runs again, because ReadSave opens
                // the file with FileMode.Open.
                store.DeleteFile(saveFileName);
            }
        }

        // n counts from 1
        public static string RetrieveLine(int n)
        {
            // Reads and decrypts the whole file to return one line; RetrieveLine(4) returns the
            // brain list.
            return ReadSave()[n - 1];
        }

        public static void ReplaceLine(int n, string text)
        {
            List<string> lines = ReadSave();
            lines[n - 1] = text;
            // Writes back every line, not only the changed one.
            WriteSave(lines);
        }

        // levelIndex counts from 0: keeps the level's best soul score and its maw score, unlocks the next level
        public static void SaveToFile(int levelIndex, int soulScore, int mawScore)
        {
            List<string> lines = ReadSave();
            List<int> locks = ParseToIntList(lines[0]);
            List<int> soulScores = ParseToIntList(lines[1]);
            List<int> mawScores = ParseToIntList(lines[2]);
            // The last level, index 11, has no next level to unlock.
            if (levelIndex + 1 < locks.Count)
            {
                locks[levelIndex + 1] = 1;
            }
            // The soul score keeps the best: a stored 200 and a new 150 leave 200. The maw score
            // is overwritten whatever its value.
            soulScores[levelIndex] = Math.Max(soulScores[levelIndex], soulScore);
            mawScores[levelIndex] = mawScore;
            lines[0] = string.Join(" ", locks);
            lines[1] = string.Join(" ", soulScores);
            lines[2] = string.Join(" ", mawScores);
            WriteSave(lines);
        }

        // a level holds one brain: killing it again on a replay counts it once
        public static void IncrementBrainCount(int levelIndex)
        {
            List<string> lines = ReadSave();
            List<int> brains = ParseToIntList(lines[3]);
            brains[levelIndex] = 1;
            lines[3] = string.Join(" ", brains);
            WriteSave(lines);
        }

        private static List<string> ReadSave()
        {
            List<string> lines = new List<string>();
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(saveFileName, FileMode.Open, store))
            using (StreamReader reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Each line is decrypted on its own, so the file must hold one encrypted line
                    // per setting, as WriteSave writes it.
                    lines.Add(Encryption.Decrypt(line, saveKey));
                }
            }
            return lines;
        }

        private static void WriteSave(List<string> lines)
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            // FileMode.Create replaces the whole file, so callers pass the full list of lines.
            using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(saveFileName, FileMode.Create, store))
            using (StreamWriter writer = new StreamWriter(stream))
            {
                foreach (string line in lines)
                {
                    writer.WriteLine(Encryption.Encrypt(line, saveKey));
                }
            }
        }
        #endregion
    }
}
