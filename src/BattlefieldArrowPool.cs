/*
 * Size of the battlefield's arrow pool: the arrows in flight at once, shared by the archer troops.
 */
public class BattlefieldArrowPool
{
    public static int MaxArrowCount = 200;
}
