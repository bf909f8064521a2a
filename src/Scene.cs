/// <summary>
/// Scenes of the game, numbered from zero in declaration order.
/// </summary>
public enum Scene
{
    Splash,
    Main,
    Battle,
    Score,
    Pause,
    Gacha,
    Team,
    Ranking,
    Shop,
    Settings
}
