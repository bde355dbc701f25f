// The simplified wrap content: NGUI's endless list with one item per line (itemCount stays 1).
// Lua's InitNewWrapContent sets onInitializeItem and enables it; Start then lays the items out.
public class UINewWrapContent : UIWrapContent
{
    protected override void Start()
    {
        itemCount = 1;
        base.Start();
    }
}
