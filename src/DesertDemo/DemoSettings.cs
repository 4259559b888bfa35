/*
 * Plain settings for a demo run: audio, sync, display mode, resolution, update rate and title.
 */
using OpenTK;

public class DemoSettings
{
    public bool AudioEnabled;
    public bool SyncEnabled;
    public bool LightServer;
    public bool Fullscreen;
    public Vector2 Resolution;
    public int UpdatesPerSecond;
    public string WindowTitle;
    public string SyncFilePrefix;
}
