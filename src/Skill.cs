/// <summary>
/// Skills, with None at zero, which is the default for unset values.
/// </summary>
public enum Skill
{
    None,
    Barrier ,
    Lightening,
    Defend,
    AbsoluteDefend,
    Recover,
    Energy,
    Attack,
    Treasure,
    Extension
}
