/// <summary>
/// How a skill value is applied: none, constant or percent.
/// </summary>
public enum SkillModifier
{ 
    None,    
    Constant,
    Percent
}
