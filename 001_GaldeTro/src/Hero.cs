/// <summary>
/// Data record for a hero: stats, group, sex, skills, skins, per-mode tiers and a Next form link.
/// </summary>
public class Hero
{
    public short HP;
    public short MaxHP;
    public short DEF;
    public Group Group;
    public Sex Sex;
    public string[] Skill;
    public bool origin;
    public string[] AddSkill;
    public short Data;
    public short[] Skin;
    public Tier[] Tiers;
    public string Next;
}
