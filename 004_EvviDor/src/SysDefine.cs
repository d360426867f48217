using UnityEngine;

public struct SysDefine
{
    /// <summary>
    /// UIPanel配置表路径
    /// </summary>
    public const string SYS_PATH_UIPANEL_CONFIG = "UI/Uiew/UIPanelConfig";
    //UIRoot下4个固定子节点名
    public const string SYS_NODE_NORMAL = "Normal";
    public const string SYS_NODE_FIXED = "Fixed";
    public const string SYS_NODE_POPUP = "PopUp";
    public const string SYS_NODE_HANDLER = "Handlers";
    //遮罩条实际的Color的RGB和Alpha都是就是以下设置，直接在预设上设置时screenShot截图显示不正确
    //常亮状态的Rgb和Alpha设置
    public const float SYS_UIMASK_LUCENCY_COLOR_RGB = 255f / 255f;
    public const float SYS_UIMASK_LUCENCY_COLOR_RGB_A = 0f;

    //半透明状态下的Rgb和Alpha设置
    public const float SYS_UIMASK_TRANSLUCENCY_COLOR_RGB = 220f / 255f;
    public const float SYS_UIMASK_TRANSLUCENCY_COLOR_RGB_A = 50f / 255f;

    //非常亮状态下的Rgb和Alpha设置
    public const float SYS_UIMASK_IMPENETRABLE_COLOR_RGB = 50f / 255f;
    public const float SYS_UIMASK_IMPENETRABLE_COLOR_RGB_A = 200f / 255f;
    public const string SYS_GONAME_MASK = "Mask";
    public static readonly string SYS_TOKEN_PATH =
#if UNITY_ANDROID
		"jar:file://" + 
#endif
        Application.dataPath + "!/assets/";
}
