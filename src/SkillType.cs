/// <summary>
/// Three skills, in the same order as the descriptions with ids 1000 to 1002.
/// </summary>
public enum SkillType
{
    Kill,
    Stun,
    Slow
}
