/*
 * Camera depths, where a higher value renders later and so draws on top.
 */
using UnityEngine;

/// <summary>
/// camera深度
/// </summary>
public enum CameraDepth
{
    Overlay = 10,       // 场景之上的通用界面
    UGUI = 100,         // UGUI
    CustomRoom = 200,   // 自定义游戏房间内的界面
}
