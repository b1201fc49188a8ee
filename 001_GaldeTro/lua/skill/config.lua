-- Skill lists the C# reads: the extra piles whose cards may be used (SkillManager) and the skills a
-- hero's skill window leaves out (Window): huashen cannot take zuoci's own skills.
UseCardExtraSkill = {}
OutCardExtraSkill = {}
HuaShenBan = { "huashen", "xinsheng" }
