/*
 * Pairs the OpenAL buffer and source ids made by AudioSystem.LoadAudioFile.
 */
namespace MuffinSpace
{
    public class Audio
    {
        public int buffer;
        public int source;
    }
}
