/// <summary>
/// Represents quest argument types.
/// </summary>
public enum QuestArgument {

    /// <summary>
    /// RedPlanet.
    /// </summary>
    RedPlanet,

    /// <summary>
    /// YellowPlanet.
    /// </summary>
    YellowPlanet,

    /// <summary>
    /// GreenPlanet.
    /// </summary>
    GreenPlanet,

    /// <summary>
    /// BluePlanet.
    /// </summary>
    BluePlanet,

    /// <summary>
    /// SquareBall.
    /// </summary>
    SquareBall,

    /// <summary>
    /// CrossBall.
    /// </summary>
    CrossBall,

    /// <summary>
    /// SameColorBall.
    /// </summary>
    SameColorBall,

    /// <summary>
    /// Barrier.
    /// </summary>
    Barrier,

    /// <summary>
    /// Order.
    /// </summary>
    Order,

    /// <summary>
    /// GreatTiming.
    /// </summary>
    GreatTiming,

    /// <summary>
    /// Combos.
    /// </summary>
    Combos,

}

/// <summary>
/// Represents quest occasion types.
/// </summary>
public enum QuestOccasion {

    /// <summary>
    /// Generation.
    /// </summary>
    Generation,

    /// <summary>
    /// Elimination.
    /// </summary>
    Elimination,

    /// <summary>
    /// Calculation.
    /// </summary>
    Calculation,

}

/// <summary>
/// Represents quest types.
/// </summary>
public enum QuestType {

    /// <summary>
    /// Simultaneity. 
    /// </summary>
    Simultaneity,

    /// <summary>
    /// Turn.
    /// </summary>
    Turn,

    /// <summary>
    /// Round.
    /// </summary>
    Round,

}
