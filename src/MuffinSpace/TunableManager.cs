/*
 * Reads name = value lines from tunables.txt into strings and parses a value on each request,
 * using the invariant culture for numbers. A missing name, or a value that fails to parse, is
 * logged as a critical error. The caller then gets the type's default, such as 0, false, null or a
 * zero vector. ReloadValues must run before any lookup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using OpenTK;

namespace MuffinSpace
{
    public class TunableManager
    {
        private Dictionary<string, string> values = new Dictionary<string, string>();

        public void ReloadValues()
        {
            values.Clear();
            foreach (string line in File.ReadAllLines(AssetManager.GetDataPath("tunables.txt")))
            {
                int separator = line.IndexOf('=');
                // Lines with no '=', or that start with it, are skipped. The value keeps any
                // further '=', and a name listed twice keeps its last value.
                if (separator > 0)
                {
                    values[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                }
            }
        }

        public string GetString(string name)
        {
            return Get(name, text => text);
        }

        public int GetInt(string name)
        {
            return Get(name, text => int.Parse(text, CultureInfo.InvariantCulture));
        }

        public float GetFloat(string name)
        {
            return Get(name, ParseFloat);
        }

        public bool GetBool(string name)
        {
            return Get(name, bool.Parse);
        }

        public Vector2 GetVec2(string name)
        {
            return Get(name, text => { float[] f = ParseFloats(text, 2); return new Vector2(f[0], f[1]); });
        }

        public Vector3 GetVec3(string name)
        {
            return Get(name, text => { float[] f = ParseFloats(text, 3); return new Vector3(f[0], f[1], f[2]); });
        }

        public static float ParseFloat(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        private static float[] ParseFloats(string text, int count)
        {
            // Runs of spaces count as one, so "80  80" reads as two numbers. A wrong count throws
            // FormatException, which Get turns into a bad-value log.
            float[] numbers = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(ParseFloat).ToArray();
            if (numbers.Length != count)
            {
                throw new FormatException();
            }
            return numbers;
        }

        private T Get<T>(string name, Func<string, T> parse)
        {
            string text;
            if (!values.TryGetValue(name, out text))
            {
                Logger.LogError(Logger.ErrorState.CRITICAL_PROGRAM_ERROR, "Missing tunable " + name);
                return default(T);
            }
            // Only a FormatException becomes a log and a default here. An empty value, as in "name
            // =", fails this way for every parser but GetString.
            try
            {
                return parse(text);
            }
            catch (FormatException)
            {
                Logger.LogError(Logger.ErrorState.CRITICAL_PROGRAM_ERROR, "Bad value of tunable " + name + ": " + text);
                return default(T);
            }
        }
    }
}
