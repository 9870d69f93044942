/*
 * Keeps the skill effect configs, looked up by name, and precomputes hit timing for each
 * SkillConfig. Init must run before the lookups: it keeps only the SkillEffectObject entries among
 * the loaded objects and derives three tables from each config's frame list, the hit times, the
 * last hit time and the last wound type. The getters fall back to defaults for a null or unknown
 * config: 0.5 for the last hit time, null for the hit times and WoundType.Body for the wound type.
 * InitTest gathers every distinct attacker and hit effect name across all stored configs.
 */
using System;
using System.Collections.Generic;
using BuildDefine;

/// <summary>
/// 技能相关的特效编辑器
/// </summary>
public static class SkillConfigManager
{
    /// <summary>
    /// Keyed by asset name; a later config with the same name replaces the earlier one.
    /// </summary>
    static private Dictionary<string, SkillEffectObject> m_map = new Dictionary<string, SkillEffectObject>();

    /// <summary>
    /// These three tables are keyed by the SkillConfig object itself, so lookups need the same
    /// instance that Init stored.
    /// </summary>
    static private Dictionary<SkillConfig, float> m_die_time = new Dictionary<SkillConfig, float>();
    static private Dictionary<SkillConfig, List<float>> m_hit_times = new Dictionary<SkillConfig, List<float>>();
    static private Dictionary<SkillConfig, WoundType> m_wound_type = new Dictionary<SkillConfig, WoundType>();

    static public Dictionary<string, SkillEffectObject> AllConfigs { get { return m_map; } }
    static public SkillConfig GetSkillConfig(string name)
    {
        // An unknown name returns null, and the error is logged only when the name is not empty.
        if (name != null && m_map.ContainsKey(name))
        {
            return m_map[name].obj;
        }
        else
        {
            if (string.IsNullOrEmpty(name) == false)
            {
                Log.LogError("找不到技能配置文件:" + name + "，找王明");
            }
            return null;
        }
    }
    static public float GetLastHitTime(SkillConfig config)
    {
        if (config != null && m_die_time.ContainsKey(config))
            return m_die_time[config];
        else
            return 0.5f;
    }
    static public List<float> GetHitTimes(SkillConfig config)
    {
        // Returns null for an unknown config, so callers must check before iterating.
        if (config != null && m_hit_times.ContainsKey(config))
            return m_hit_times[config];
        else
            return null;
    }
    static public WoundType GetLastHitType(SkillConfig config)
    {
        if (config != null && m_wound_type.ContainsKey(config))
            return m_wound_type[config];
        else
            return WoundType.Body;
    }

    // 初始化配置
    static public void Init(UnityEngine.Object[] configs)
    {
        if (configs == null)
            return;
        foreach (UnityEngine.Object obj in configs)
        {
            SkillEffectObject sfo = obj as SkillEffectObject;
            if (sfo != null)
            {
                // The last hit time starts as the whole skill time. Each frame with showHitAnim
                // overwrites it and the wound type, and adds its time to the list, so the last
                // such frame wins. Frames at 0.2 (hit), 0.4 (no hit) and 0.6 (hit) with a skill
                // time of 1.0 give hit times [0.2, 0.6] and a last hit of 0.6. With no hit frames
                // the last hit stays 1.0 and the list is empty.
                m_map[sfo.name] = sfo;

                // 设置死亡时间、受击类型
                float die_time = sfo.obj.time;
                WoundType wound_type = WoundType.Body;
                List<float> hit_times = new List<float>();
                if (sfo.obj.skill_phrase.partical_list != null)
                {
                    foreach (SkillFrameInfo info in sfo.obj.skill_phrase.partical_list)
                    {
                        if (info.showHitAnim)
                        {
                            die_time = info.time;
                            wound_type = info.WoundType;
                            hit_times.Add(info.time);
                        }
                    }
                }
                m_die_time[sfo.obj] = die_time;
                m_wound_type[sfo.obj] = wound_type;
                m_hit_times[sfo.obj] = hit_times;
            }
        }
    }

    // 暂时用于打印检测
    static public List<string> InitTest()
    {
        // Names are kept in the order they first appear; Contains is a linear scan that removes
        // duplicates.
        List<string> eft_list = new List<string>();
        foreach (KeyValuePair<string, SkillEffectObject> kv in m_map)
        {
            SkillConfig config = kv.Value.obj;
            SkillPhrase sp = config.skill_phrase;
            if (sp.partical_list == null)
                continue;
            foreach (SkillFrameInfo info in sp.partical_list)
            {
                if (string.IsNullOrEmpty(info.attackerEffect) == false)
                {
                    if (!eft_list.Contains(info.attackerEffect))
                    {
                        eft_list.Add(info.attackerEffect);
                    }
                }
                if (string.IsNullOrEmpty(info.hitEffect) == false)
                {
                    if (!eft_list.Contains(info.hitEffect))
                    {
                        eft_list.Add(info.hitEffect);
                    }
                }
            }
        }

        return eft_list;
    }
}
