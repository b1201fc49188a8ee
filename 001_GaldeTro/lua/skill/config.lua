-- Skill lists the C# reads: the extra piles whose cards may be used (SkillManager) and the skills a
-- hero's skill window leaves out (Window).
UseCardExtraSkill = {}
OutCardExtraSkill = {}
HuaShenBan = {}
