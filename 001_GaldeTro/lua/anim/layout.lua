-- The seats around the table: for each layout of SystemGame.CreateLayout, the position of each
-- other seat, in seat order onward from mine (mine is at the bottom right of the screen).

-- 2v2 (4 players): right, top, left.
VS2v2_24 = { { 760, 60 }, { 0, 330 }, { -760, 60 } }
VS2v2_13 = { { 760, 60 }, { 0, 330 }, { -760, 60 } }

-- DouDiZhu (3 players), whether I am the landlord or a farmer: right, left.
DouDiZhu_Zhu = { { 700, 200 }, { -700, 200 } }
DouDiZhu_Fan1 = { { 700, 200 }, { -700, 200 } }
DouDiZhu_Fan2 = { { 700, 200 }, { -700, 200 } }

-- Identity with 5 players: right, top right, top left, left.
Idt5 = { { 760, 60 }, { 380, 330 }, { -380, 330 }, { -760, 60 } }

-- The challenge: one opponent at the top.
TiaoZhan = { { 0, 330 } }

-- 2 to 8 players: the others go round from the right, over the top, to the left.
Nm2 = { { 0, 330 } }
Nm3 = { { 700, 200 }, { -700, 200 } }
Nm4 = VS2v2_24
Nm5 = Idt5
Nm6 = { { 760, 60 }, { 560, 330 }, { 0, 330 }, { -560, 330 }, { -760, 60 } }
Nm7 = { { 760, 0 }, { 760, 260 }, { 280, 330 }, { -280, 330 }, { -760, 260 }, { -760, 0 } }
Nm8 = { { 760, 0 }, { 760, 260 }, { 420, 330 }, { 0, 330 }, { -420, 330 }, { -760, 260 }, { -760, 0 } }
