using UnityEngine;

/// <summary>
/// Command codes 1 to 11 are shared with the native side, so renumbering one means changing it
/// there too. Being const, they are also compiled into every caller. The flag values are strings,
/// so a JSON flag is tested against "1" or "0", not as a bool. The static fields are process-wide
/// runtime state. Unity does not serialize statics, so each launch starts from these defaults until
/// code assigns them. No instance of this component is needed to read any member.
/// </summary>
public class Const : MonoBehaviour
{
    /// <summary>
    /// 初始化新闻界面
    /// </summary>
    public const int NATIVE_CMD_INIT = 1;
    /// <summary>
    /// 初始化广告界面
    /// </summary>
    public const int NATIVE_CMD_INIT_AD = 2;
    /// <summary>
    /// 隐藏界面遮挡
    /// </summary>
    public const int NATIVE_CMD_HIDE_COVER = 3;
    /// <summary>
    /// 震动
    /// </summary>
    public const int NATIVE_CMD_VIBRATE = 4;
    /// <summary>
    /// 展示更多游戏
    /// </summary>
    public const int NATIVE_CMD_SHOW_MORE = 5;
    /// <summary>
    /// 展示视频 
    /// </summary>
    public const int CMD_SHOW_VIEDO = 6;
    /// <summary>
    /// 展示插屏
    /// </summary>
    public const int CMD_SHOW_INTERSTITIAL = 7;
    /// <summary>
    /// 关闭视频
    /// </summary>
    public const int CMD_CLOSE_VIEDO = 8;
    /// <summary>
    /// 关闭插屏
    /// </summary>
    public const int CMD_CLOSE_INTERSTITIAL = 9;
    /// <summary>
    /// 显示横幅
    /// </summary>
    public const int CMD_SHOW_BANNER = 10;
    /// <summary>
    /// 关闭横幅
    /// </summary>
    public const int CMD_HIDE_BANNER = 11;
    /// <summary>
    /// Json FLAG
    /// </summary>
    public const string FLAG = "flag";
    /// <summary>
    /// Flag True
    /// </summary>
    public const string FLAG_TRUE = "1";
    /// <summary>
    /// Flag Fales
    /// </summary>
    public const string FLAG_FALSE = "0";
    /// <summary>
    /// 游戏ID
    /// </summary>
    public const int GAME_ID = 1043;
    /// <summary>
    /// 平台ID
    /// </summary>
    public const int PLAT_ID = 1117;
    /// <summary>
    /// 版本号
    /// </summary>
    public const int VERSION_CODE = 1100;
    /// <summary>
    /// 接口地址
    /// </summary>
    public const string SERVER_URL="https://api.example/s/SwitchingState.aspx";
    /// <summary>
    /// 广告显示标记
    /// </summary>
    public static bool adShow=false;
    /// <summary>
    /// 持久Banner
    /// </summary>
    public static bool permanent_banner =false;
    /// <summary>
    /// 强制闯关
    /// </summary>
    public static bool inference_status =false;
    /// <summary>
    /// 下拉新闻可以点击
    /// </summary>
    public static bool little_native_ad =false;
    /// <summary>
    /// 宝箱 开关
    /// </summary>
    public static bool box_status = false;
    /// <summary>
    /// 广告轮询总开关
    /// </summary>
    public static bool table_screen =false;
    /// <summary>
    /// 广告轮询百分比
    /// </summary>
    public static int table_screen_rate =50;
    /// <summary>
    /// 插屏概率
    /// </summary>
    public static int interstitialRate =0;
    /// <summary>
    /// 刘海高度
    /// </summary>
    public static int notchHeight = 0;
    /// <summary>
    /// 强制退出
    /// </summary>
    public static bool forceToExit = false;
    /// <summary>
    /// Mix包排除
    /// </summary>
    public static bool excludeForce = true;
    /// <summary>
    /// 自动视频
    /// </summary>
    public static bool autoVedio = false;
}
