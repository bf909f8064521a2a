/// <summary>
/// Block kinds: the four colors take values 0 to 3, and the special kinds follow them.
/// </summary>
public enum BLOCK_DEFINE
{
	Red,
    Yellow,
    Green,
    Blue,
    SQUARE,
    CROSS,
    SAME_COLOR,
    BARRIER,
    
}
