/*
 * Looks up a value at a row by straight-line interpolation between the two keys around it. It
 * holds the first key's value before that key, the last one's after the last key, and returns 0
 * with no keys.
 */
using System.Collections.Generic;
using OpenTK;

namespace MuffinSpace
{
    public class SyncTrack
    {
        // Keys as (row, value), in the order of their rows.
        public List<Vector2> keys = new List<Vector2>();

        public float GetValue(float row)
        {
            if (keys.Count == 0)
            {
                return 0.0f;
            }
            if (row <= keys[0].X)
            {
                return keys[0].Y;
            }
            for (int i = 1; i < keys.Count; i++)
            {
                if (row < keys[i].X)
                {
                    Vector2 previous = keys[i - 1];
                    // Keys (0, 0) and (10, 20) at row 2.5 give 0 + 20 × 2.5 / 10 = 5.
                    return previous.Y + (keys[i].Y - previous.Y) * (row - previous.X) / (keys[i].X - previous.X);
                }
            }
            return keys[keys.Count - 1].Y;
        }
    }
}
