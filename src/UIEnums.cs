// Enums of the UI components.

public enum RGBA
{
    R,
    G,
    B,
    A,
    MAX_COLOR,
}

// CP_PageView: drag direction and page edge.
public enum EDir
{
    Normal,
    Left,
    Right,
    Up,
    Down,
}

// CP_PageView: auto-cycle (None stops it).
public enum ECycleMode
{
    None,
    Loop,
    PingPong,
}

public enum EDisplayMode
{
    Normal,
}

public enum EEdgeDragMode
{
    None,
    DragSpring,
}

// UISlideJudgment: slide direction (handed to Lua as int) and the axes it watches.
public enum EDirectionType
{
    DT_NONE,
    DT_LEFT,
    DT_RIGHT,
    DT_UP,
    DT_DOWN,
}

public enum EMovementType
{
    MT_BOTH,
    MT_HORIZONTAL,
    MT_VERTICAL,
}
