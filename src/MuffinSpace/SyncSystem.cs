/*
 * Evaluates named key tracks at the current row of the song; the row comes from a stopwatch and
 * the tempo given to SetAudioProperties. Start or StartManual picks the mode: in file mode each
 * track is read once from prefix, name and .track, while tracks first asked for in manual mode
 * stay empty and the camera frame is seconds times the advance rate. Update starts the clock.
 * Until SetAudioProperties is called, bpm is 0 and every row is 0.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using OpenTK;

namespace MuffinSpace
{
    public class SyncSystem
    {
        private Dictionary<string, SyncTrack> tracks = new Dictionary<string, SyncTrack>();
        private Stopwatch clock = new Stopwatch();
        private bool manual;
        private string trackFilePrefix;
        private float bpm;
        private float lengthSeconds;
        private float rowsPerBeat;
        private float manualSceneAdvanceRate;

        public void Start(string prefix)
        {
            manual = false;
            trackFilePrefix = prefix;
            // Loads the camera track now, so a missing track file throws at Start.
            GetTrack("camera_frame");
        }

        public void StartManual()
        {
            manual = true;
        }

        public void SetAudioProperties(int beatsPerMinute, float songLengthSeconds, int rowsInBeat)
        {
            bpm = beatsPerMinute;
            lengthSeconds = songLengthSeconds;
            rowsPerBeat = rowsInBeat;
        }

        public void SetManualSceneAdvanceRate(float rate)
        {
            manualSceneAdvanceRate = rate;
        }

        // The clock starts at the first update.
        public void Update()
        {
            // Stopwatch.Start does nothing on a running stopwatch, so calling this every frame
            // keeps one continuous clock.
            clock.Start();
        }

        public bool IsSongOver()
        {
            return GetSeconds() > lengthSeconds;
        }

        public SyncTrack GetTrack(string name)
        {
            SyncTrack track;
            if (!tracks.TryGetValue(name, out track))
            {
                track = new SyncTrack();
                if (!manual)
                {
                    // Lines of exactly two space-separated numbers become keys, and any other line
                    // is skipped. Keys are not sorted here, so the file must list them in row
                    // order.
                    foreach (string line in File.ReadAllLines(AssetManager.GetDataPath(trackFilePrefix + name + ".track")))
                    {
                        string[] key = line.Split(' ');
                        if (key.Length == 2)
                        {
                            track.keys.Add(new Vector2(TunableManager.ParseFloat(key[0]), TunableManager.ParseFloat(key[1])));
                        }
                    }
                }
                tracks[name] = track;
            }
            return track;
        }

        public float GetTrackValue(SyncTrack track)
        {
            // The row is seconds times beats per second times rows per beat: at 120 bpm and 4 rows
            // a beat, 2.5 s gives 2.5 × 2 × 4 = 20.
            return track.GetValue(GetSeconds() * bpm / 60.0f * rowsPerBeat);
        }

        public float GetCameraFrame()
        {
            return manual ? GetSeconds() * manualSceneAdvanceRate : GetTrackValue(GetTrack("camera_frame"));
        }

        public static float DivideToPages(float pageSize, int page, float value)
        {
            // This is the value's place within its page, 0 at the page's start: page size 1, page
            // 6 and value 6.3 give 0.3.
            return (value - page * pageSize) / pageSize;
        }

        public void PrintEditorRowAmount()
        {
            Logger.LogInfo("The song takes " + lengthSeconds * bpm / 60.0f * rowsPerBeat + " rows");
        }

        private float GetSeconds()
        {
            return (float)clock.Elapsed.TotalSeconds;
        }
    }
}
