/// <summary>
/// Music clips to play, with Unknown set to zero, which is the default value.
/// </summary>
public enum AudioMusicClip
{
    Unknown = 0,
    Home,
    Battle,
}
