/// <summary>
/// Achievement identifiers numbered from zero in declaration order with no explicit values.
/// Inserting or reordering a member changes the number of every member after it.
/// </summary>
public enum GameCenterAchievementMethod
{
    LandedonMoon,
    LandedonVenus, 
    LandedonMars,
    LandedonMercury,
    LandedonSun,
    LandedonJupiter,
    LandedonSaturn,
    LandedonUranus,
    LandedonNeptune,
    LandedonPluto,
    LandedonEarth,
    NuclearFusion, 
    FortuneCat,
    ElemenResistance,
    AbsoluteDefense,
    Extension,
    Workaholic,
    CallMeTheQueen,
    TreasureChest,
    Collected25Stars,
    Collected50Stars,
    Collected75Stars,
    Collected100Stars,
    RedLovers,
    YellowLovers,
    GreenLovers,
    BlueLovers,
    ComboMaster,
    ScoreMaster,
    FourinOne,
    Eightinone,
    ByeByeSameColor,
    AceBombDiffuser,
    MonsterKiller,
    IHaveaLotofFriends,
    ThankyouforPlaying

}
