/// <summary>
/// Timing grades, from Perfect at zero down to Miss at three.
/// </summary>
public enum TEMPO
{
    Perfect,
    Great,
    Good,
    Miss
}
