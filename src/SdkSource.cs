/// <summary>
/// Sdk服务器来源定义。请确保此文件和服务端的SdkSource.cs是完全一致的!请谨慎修改或添加设备
/// </summary>
public enum SdkSource
{
    /// <summary>
    /// Invalid (-1), all (0) and Raw (1) lie below every channel ID; the channel IDs begin at 200.
    /// </summary>
    Invalid = -1,
    all = 0,
    Raw = 1,
    /// <summary>
    /// The 2xx block runs from 200 to 225, and 213 is not assigned.
    /// </summary>
    FL_KY = 200,
    FL_HMIOS = 201,
    FL_I4 = 202,
    FL_PP = 203,
    FL_TBT = 204,
    FL_XY = 205,
    FL_AS = 206,
    FL_LE8 = 207,
    FL_XXIOS = 208,
    FL_QMIOS = 209,
    FL_JB = 210,
    FL_IToolsIOS = 211,
    FL_X7SY = 212,

    FL_ASPersonal = 214,
    FL_TTIOS = 215,
    FL_Taozi = 216,
    FL_AS2 = 217,
    FL_JianGuoIOS = 218,
    FL_YXFanIOS = 219,
    HRG_CN_JB = 220,
    HRG_CN_APP = 221,
    HRG_HMIOS = 222,
    HRG_XXIOS = 223,
    HRG_X7IOS = 224,
    HRG_CN_APP_MJ = 225,

    /// <summary>
    /// HRG_iOS stands apart at 298, just under the bound of the block.
    /// </summary>
    HRG_iOS = 298,

    /// <summary>
    /// FL_iOS_Max is a boundary value, not a channel: it divides the 2xx block from the 3xx block,
    /// which starts at 301.
    /// </summary>
    FL_iOS_Max = 299,

    /// <summary>
    /// The 3xx block runs from 301 to 391; 354, 356, 357, 359 and 389 are not assigned.
    /// </summary>
    FL_360 = 301,
    FL_Yingyongbao = 302,
    FL_Baidu = 303,
    FL_Mi = 304,
    FL_Oppo = 305,
    FL_Vivo = 306,
    FL_Downjoy = 307,
    FL_Meizu = 308,
    FL_Huawei = 309,
    FL_Lenovo = 310,
    FL_PapaYXT = 311,
    FL_Anzhi = 312,
    FL_4399 = 313,
    FL_Yiwan = 314,
    FL_Youku = 315,
    FL_Gionee = 316,
    FL_DianHun = 317,
    FL_Linyou = 318,
    FL_Wandoujia = 319,
    FL_Coolpad = 320,
    FL_Ouwan = 321,
    FL_TT = 322,
    FL_HmAndroid = 323,
    FL_Liebao = 324,
    FL_PPS = 325,
    FL_Yingyonghui = 326,
    FL_PPTV = 327,
    FL_37Wan = 328,
    FL_Gfan = 329,
    FL_Muzhiwan = 330,
    FL_Letv = 331,
    FL_Penyouwan = 332,
    FL_Sougou = 333,
    FL_Kaopu = 334,
    FL_Baofeng = 335,
    FL_QuanminAndroid = 336,
    FL_Chongchong = 337,
    FL_FlAndroid = 338,
    FL_Guanghu = 339,
    FL_Zhuoyi = 340,
    FL_Kugou = 341,
    FL_8868 = 342,
    FL_Moyouyou = 343,
    FL_Shunwan = 344,
    FL_YY = 345,
    FL_Zhengyou = 346,
    FL_XXAndroid = 347,
    FL_Sina = 348,
    FL_HTC = 349,
    FL_Paojiao = 350,
    FL_Jiucheng = 351,
    FL_ItoolsAndroid = 352,
    FL_Yeshen = 353,

    FL_Douyu = 355,

    FL_Samsung = 358,
    FL_QMDianYou = 360,
    FL_UC = 361,
    FL_Liulian = 362,
    FL_Ju360 = 363,
    FL_HZYaowang = 364,
    FL_Yueyou = 365, //乐游
    FL_BlueStacks = 366,
    FL_BlueStacksSimulator = 367,
    FL_Nubia = 368, //努比亚
    FL_X7Android = 369,
    FL_Taptap = 370,
    FL_WeChat = 371,
    FL_Talkweb = 372, //Talkweb.net
    FL_Zhiyou = 373, //知游
    FL_Mingjiangji = 374, //名将记
    FL_Huxiaolongyin = 375, //虎啸龙吟
    FL_Hanfeng = 376, //汉风
    FL_AiDou = 377, //爱斗
    FL_Jianguo = 378, //简果
    FL_JRTT = 379, //今日头条
    FL_LY3D = 380, //乐游3D
    FL_YXFan = 381, //游戏粉
    FL_Yaowang = 382,//药网

    /// <summary>
    /// The HRG entries from 383 to 391 close the 3xx block.
    /// </summary>
    HRG_Downjoy = 383, //华人购-当当
    HRG_360 = 384, //华人购-360
    HRG_XXAndroid = 385, //华人购-XX
    HRG_BuyQuantity = 386, //华人购-买量
    HRG_HRGPay = 387, //华人购支付
    HRG_X7Android = 388, //华人购-X7
    HRG_Leyou = 390, //华人购-乐游
    HRG_Vivo = 391, //华人购-VivoSDK

    /// <summary>
    /// FL_Android_Max is 392, one past HRG_Vivo at 391, and FL_Max is one past that at 393.
    /// </summary>
    FL_Android_Max = 392,
    FL_Max = 393,

    /// <summary>
    /// Each block from 500 up follows one pattern: base for Android, base + 1 for iOS, base + 2 for
    /// MAX, so the 700 block holds 700, 701 and 702.
    /// </summary>
    HRG_SM_Android = 500,
    HRG_SM_iOS = 501,
    HRG_SM_MAX = 502,

    ///手盟国际繁体
    HRG_HMT_Android = 600,
    HRG_HMT_iOS = 601,
    HRG_HMT_MAX = 602,
    ///手盟国际版 2015.3.10
    HRG_SM_EN_Android = 700,
    HRG_SM_EN_iOS = 701,
    HRG_SM_EN_MAX = 702,

    ///手盟国际版 泰国
    HRG_TH_Android = 800,
    HRG_TH_iOS = 801,
    HRG_TH_MAX = 802,

    ///新迹 2015.10.26
    HRG_Xinji_Android = 900,
    HRG_Xinji_iOS = 901,

}
