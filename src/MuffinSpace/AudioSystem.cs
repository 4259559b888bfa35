/*
 * Wraps an OpenAL context and loads WAV files into playable sources. Open must run before
 * LoadAudioFile or the play calls, since their AL calls need a current context. Close disposes the
 * context and may be called more than once.
 */
using System.IO;
using OpenTK.Audio;
using OpenTK.Audio.OpenAL;

namespace MuffinSpace
{
    public class AudioSystem
    {
        private AudioContext context;

        public void Open()
        {
            context = new AudioContext();
        }

        public void Close()
        {
            if (context != null)
            {
                context.Dispose();
                context = null;
            }
        }

        // Reads a PCM WAV file: 8 or 16 bits, mono or stereo.
        public Audio LoadAudioFile(string file)
        {
            using (var reader = new BinaryReader(File.OpenRead(AssetManager.GetDataPath(file))))
            {
                // Skips the RIFF header: the "RIFF" id, the file size and the "WAVE" id.
                reader.ReadBytes(12);
                int channels = 0;
                int sampleRate = 0;
                int bits = 0;
                // Reads chunk by chunk until the data chunk; the fmt chunk must come before it for
                // channels and bits to be set.
                while (true)
                {
                    string chunk = new string(reader.ReadChars(4));
                    int size = reader.ReadInt32();
                    if (chunk == "fmt ")
                    {
                        reader.ReadInt16();
                        channels = reader.ReadInt16();
                        sampleRate = reader.ReadInt32();
                        // Skips byte rate and block align; the 16 bytes read so far are the base
                        // fmt layout, and any extension is skipped next.
                        reader.ReadBytes(6);
                        bits = reader.ReadInt16();
                        reader.ReadBytes(size - 16);
                    }
                    else if (chunk == "data")
                    {
                        byte[] samples = reader.ReadBytes(size);
                        // Channels 1 with 8 bits gives Mono8; any other channel count is treated
                        // as stereo, and any bit depth other than 8 as 16.
                        ALFormat format = channels == 1 ?
                            (bits == 8 ? ALFormat.Mono8 : ALFormat.Mono16) :
                            (bits == 8 ? ALFormat.Stereo8 : ALFormat.Stereo16);
                        // Every call makes a new buffer and source.
                        var audio = new Audio() { buffer = AL.GenBuffer(), source = AL.GenSource() };
                        AL.BufferData(audio.buffer, format, samples, samples.Length, sampleRate);
                        AL.Source(audio.source, ALSourcei.Buffer, audio.buffer);
                        return audio;
                    }
                    else
                    {
                        reader.ReadBytes(size);
                    }
                }
            }
        }

        public void PlayAudio(Audio audio)
        {
            AL.SourcePlay(audio.source);
        }

        public void StopAudio(Audio audio)
        {
            AL.SourceStop(audio.source);
        }
    }
}
