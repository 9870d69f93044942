/*
 * Holds game and debug switches as public fields on a MonoBehaviour, stored under the key
 * "config2" through MyPlayerPrefs. LoadConfig fills the fields from stored data and then forces a
 * fixed set of combat and debug switches back to set values, so whatever was saved for those is
 * ignored. SaveConfig writes every field back, including the forced ones.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseConfig : MonoBehaviour
{
    public GameObject test_go;

    // 是否使用雾效
    public bool use_fog = true;
    // 切换场景需要淡入淡出
    public bool use_crossfade = true;
    // 主角异步创建时背景变暗
    public bool main_role_fight_back = false;
    // 绘制场景
    public bool draw_scenario = true;

    // 启用 List 的飞入飞出动画
    // 特别酷，在一些专属界面打开时非常有用，可以加上这个动画：List.SetDelayFlyIn
    // 问题：List1 需要继续飞出，飞出过程中 List2 赋值，没有处理
    // 加后接口了：List2.SetDelayFlyIn(is_after_list_fly_out=true)
    // UI编辑器支持
    public bool list_fly_anim = true;

    // 暂停逻辑tick
    public bool pause_logic = false;
    // 暂停渲染场景
    public bool pause_object = false;
    // auto hide ui
    public bool auto_hide_ui = false;

    // 已打开过GM工具
    public bool has_open_gmt = false;

    /// <summary>
    /// LoadConfig resets both of these to true.
    /// </summary>
    public bool show_fight_partical = true;
    public bool show_fight_effect = true;


    // can fight
    public bool can_fight = true;

    // 攻击拒退效果
    public bool fight_jitui = true;

    // stop monster ai
    public bool stop_monster_ai = false;

    // 作弊攻击
    public bool fight_fix_harm = false;

    // show number
    public bool show_fight_text = true;

    // 跟踪引导执行过程
    public bool trace_guide = false;
    // 跟踪自动做过程
    public bool trace_autoplay = false;
    // 跟踪 Protobuf 解析过程
    public bool trace_protobuf = false;
    // 跟踪布局
    public bool trace_layout = false;
    // 跟踪小地图
    public bool trace_small_map = false;

    // 待机测试
    public bool send_reprot_in_editor = false;

    // 语音开关
    public bool voice_autoplay_world = false;
    /// <summary>
    /// The voice and chat filter switches from here down are not reset by LoadConfig, so they keep
    /// their saved values.
    /// </summary>
    public bool voice_autoplay_gang = true;
    public bool voice_autoplay_team = false;
    public bool voice_autoplay_near = false;
    public bool voice_autoplay_pkall = false;
    public bool not_chat_world_show_gang = false;
    public bool not_chat_world_show_team = false;
    public bool not_chat_world_show_scene = false;
    public bool not_chat_world_show_world = false;//屏蔽世界消息
    public bool not_chat_world_show_pigeon = false;//屏蔽信鸽
    public bool not_chat_kill_show_system = false;//屏蔽击杀系统公告
    public bool not_chat_gang_show_system = false;//屏蔽帮派系统公告
    public bool show_fps = false;
    public bool show_mouse_pos = false;
    public bool show_other_appear = true;
    public bool show_other_attack = true;
    public bool show_alliance = true;
    public bool music_enable = true;
    public bool sound_enable = true;
    public bool show_shadow = true;
    public bool show_ex_effect = true;
    public bool show_scene_things = true;
    public bool show_move_bar = true;
    /// <summary>
    /// The settings from here down are also kept as saved.
    /// </summary>
    public int max_3d_model = 30; // 30,50,70
    public int move_bar_type = 0; // 0,1,2


    /// <summary>
    /// 读取配置文件
    /// </summary>
    public void LoadConfig()
    {
        // 这个位置建议放访问数据库版本
        Log.LogGameState("BaseConfig.LoadConfig");

        // The overrides below must follow this call; placed before it, the saved values would win.
        MyPlayerPrefs.LoadObject("config2", this);

        // Forced to false, so the true initializer only holds until LoadConfig runs.
        list_fly_anim = false;

        // Pause flags always start off after a load.
        pause_logic = false;
        pause_object = false;

        show_fight_partical = true;
        show_fight_effect = true;

        auto_hide_ui = false;
        // Combat and cheat switches return to their normal play values on every load.
        can_fight = true;
        stop_monster_ai = false;
        fight_fix_harm = false;

        show_fight_text = true;

        fight_jitui = true;
    }

    // 将当前设置保存到配置文件中
    public void SaveConfig()
    {
        Log.LogGameState("BaseConfig.SaveConfig");

        // Saves the whole object, so the forced values above are written as well.
        MyPlayerPrefs.SaveObject("config2", this, null);
    }
}
