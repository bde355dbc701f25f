/// <summary>防沉迷: while its start-game prompt is up (_startGame), Escape closes it.</summary>
public static class NeurosismSystem
{
    public static bool _startGame;

    public static void Escape()
    {
        _startGame = false;
    }
}
