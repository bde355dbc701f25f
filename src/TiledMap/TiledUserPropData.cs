/*
 * What Lua gives for one user prop (a building or an army on the map), and the item size and type
 * of tiles and props. A size is the side of the square of tiles the item covers.
 */
namespace TiledMap
{
    public enum eTiledItemSize
    {
        eSize_1X1 = 1,
        eSize_2X2 = 2,
        eSize_3X3 = 3,
    }

    public enum eTiledItemType
    {
        eTile_Props,
    }

    public class TiledUserPropData
    {
        public ulong m_nID;
        public int m_nType;
        public int m_xIndex;
        public int m_zIndex;
        public int m_nResID;
        public eTiledItemSize m_eTiledItemSize;
        public bool m_hasView;
        public int m_nKingdomIndex;
        public int m_level;
        public int m_nFiring;
        public bool m_isBindName;
        public bool m_isDamage;
        public int m_csvId;
    }
}
