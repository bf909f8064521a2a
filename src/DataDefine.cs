/// <summary>
/// State enums for battle, mask, block, character, enemy and disco level; none has explicit values,
/// so each first member is zero and the default.
/// </summary>
public enum BattleState
{
    In,
    Out,
    CountDown
}

public enum MaskState
{
    open,
    close
}

public enum BlockState
{
    Idle,
    Appear,        
    Disappear,
    Input,
    Special,
    Tempo,
}

public enum CharacterState
{ 
    Idle,
    Attack,
    Focus
}

public enum EnemyState
{ 
    Idle,
    Enter,
    Wound,
    Attack,
    Die,
    Anger,
    Emoji
}

public enum DiscoState
{
    DiscoLV1,
    DiscoLV2,
    DiscoLV3,
    DiscoLV4
}
