/// <summary>
/// Battle effects that can be triggered; None is the first member, so it is zero and the default
/// value.
/// </summary>
public enum BattleEffect {
    None,
    Danger,
    Score,
    GetLightening,
    Hit,
    HitText,
    Miss,
    Combo,
    Gather,
    HyperSpace,
    Disco,
    Lightening,
    Square,
    Cross,
    SameColor,
    Wound,
    Ending,
    Congratulations,
    Speedline,
    Barrier,
    ComboHint,
    DefeatBonus,
}
