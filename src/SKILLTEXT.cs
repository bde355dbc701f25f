/// <summary>
/// 对兵将进行攻击时 可出现主角技进行攻击的表现， 主角技从MainCityProperty获取
/// </summary>
public enum SKILLTEXT
{
    /// <summary>
    /// ST_NONE at 0 means no skill text, and the skill entries run without gaps from 1 to 15.
    /// </summary>
    ST_NONE = 0,
    ST_QIANGHUA = 1, //强化
    ST_RUOHUA = 2,     //弱化
    ST_HUIFU = 3,     //恢复
    ST_HUOJI = 4,     //火计
    ST_LUOLEI = 5,     //滚石擂木
    ST_HAOLING = 6,     //号令
    ST_QIANGHUA_SUPER = 7,     //连续攻击
    ST_DUJI = 8,     //毒疾
    ST_JUYAN = 9,     //炬焰
    ST_FENGZHEN = 10,     //锋阵
    ST_XUANBING = 11,     //玄冰
    ST_BINGJIANG = 12,    //冰疆
    ST_YUANJUNJI = 13,    //远程箭
    ST_TIANBIAN = 14,    //天变
    ST_QIBING = 15,     //齐兵
    /// <summary>
    /// ST_COUNT is 16, which equals the number of members above it, ST_NONE included.
    /// </summary>
    ST_COUNT = 16,

}
