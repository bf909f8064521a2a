/// <summary>
/// Applies the current team's skill to a value: SetTeam builds the model and must run before Apply
/// or IsSkill, and Apply returns a Percent share of the value only for the matching skill, else 0.
/// </summary>
public class SkillManager : Manager<SkillManager>
{
   
    private SkillModel model;

    public override void Reset()
    {
        model = null;
    }
    
    public void SetTeam(uint team)
    {
        model = new SkillModel(team);
    }

    public float Apply(Skill skill, float value)
    {
        if (skill != model.Skill)
        {
            return 0.0f;
        }

        return ApplyModifier(value);
    }

    public bool IsSkill(Skill skill)
    {
        return skill == model.Skill;
    }

    private float ApplyModifier(float value)
    {
        switch(model.Modifier)
        {      
            case SkillModifier.Percent:
                return CalculatePercent(value);
        }

        return 0.0f;
    }

    private float CalculatePercent(float value)
    {
        if(model.Modifier == SkillModifier.Percent)
        {
            // For example a Value of 20 on 50 gives 10.
            return model.Value*0.01f*value;
        }

        return 0.0f;
    }
}
