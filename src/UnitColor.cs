/// <summary>
/// Four unit colors, Red through Blue, with values 0 to 3.
/// </summary>
public enum UnitColor {
    Red,
    Yellow,
    Green,
    Blue,
}
