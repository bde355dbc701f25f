/*
 * Battle enums the troop classes share. A side indexes arrays of three; the basic troop types are
 * 1 to 3 in the order of SanguoDef.MILITYPE_NAME.
 */
using System;

public enum ESIDE
{
    SIDE_RED = 1,
    SIDE_BLUE = 2,
}

public enum EMILITYPE
{
    MT_QIANG = 1,   // Spear
    MT_GONG = 2,    // Archer
    MT_QI = 3,      // Cavalry
}

// Skill type bits tested with SanguoDef.HasBit; the values come from the game data.
[Flags]
public enum ESkillTypeBit
{
}
