/*
 * Scene ID constants for the create-role, select-role and new-role scenes.
 */
using UnityEngine;

/// <summary>
/// 资源定义
/// </summary>
public static class BaseResDefs
{
	/// <summary>
	/// 角色相关场景 ID
	/// </summary>
	public const int CREATE_ROLE_SCENE_ID = 10020;
	public const int SELECT_ROLE_SCENE_ID = 10010;
	public const int NEW_ROLE_SCENE_ID = 10021;

}
