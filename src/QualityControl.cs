/*
 * Applies graphics quality settings at startup and whenever the player changes them.
 * SetDefaultQuality forces Unity's quality level to 1, then restores the saved preset or the
 * device default. It also sets texture quality and fog, reloads configs, decides whether logging
 * is on, checks the OpenGL version outside the editor, and halves download concurrency on
 * low-memory devices. SetQualityLevel clamps the preset to 1..3, maps it to a model cap and
 * feature switches in BaseConfig, and saves it under "quality_level".
 */
using UnityEngine;

public class QualityControl : Control
{
    const string KEY_QUALITY_LEVEL = "quality_level";

    int _quality_level;

    public void SetDefaultQuality()
    {
        Log.LogInfo("SetDefaultQuality");

        Config config = App.config;
        BaseConfig base_config = BaseApp.config;
        // Unity's own level is always held at 1; any other value is logged as an error and reset.
        if (QualitySettings.GetQualityLevel() != 1)
        {
            Log.LogError("当前质量级别不正确!");
            QualitySettings.SetQualityLevel(1);
        }

        int def_level = QualityUtils.GetDefaultQualityLevel();
        // The saved preset wins; the device default is used only when nothing was saved.
        int level = MyPlayerPrefs.GetInt(KEY_QUALITY_LEVEL, def_level);
        SetQualityLevel(level, false);

        config.tex_quality = QualityUtils.GetDefaultTextureQuality();
        if (!QualityUtils.SupportFog)
        {
            base_config.use_fog = false;
        }

        Log.LogInfo("SetDefaultQuality, def_level:{0}, quality_level:{1}, tex_quality2:{2}, use_fog:{3}",
            def_level,
            QualityLevel,
            config.tex_quality,
            base_config.use_fog);

        config.SetAllTraceOff();
        config.LoadConfig();
        base_config.LoadConfig();
        Log.Enable = GetDefaultLogEnable();
        if (!Application.isEditor)
        {
            string version = resource.ShaderManager.GetOpenGLVersion();
            // Plain string comparison, so a version string sorting before "3.0" (e.g. "2.1") is
            // logged as too old.
            if (string.Compare(version, "3.0") < 0)
            {
                Log.LogError("OpenGL version old! current:{0}", version);
            }
        }
        bool is_low_mem = QualityUtils.IsLowMem;
        // Low-memory devices allow 5 concurrent remote and local loads instead of 10.
        resource.DownloadManager.maxLoadingRemote = is_low_mem ? 5 : 10;
        resource.DownloadManager.maxLoadingLocal = is_low_mem ? 5 : 10;
    }

    public bool GetDefaultLogEnable()
    {
        // Logging is on in the editor, off while the profiler is enabled, and otherwise on only
        // when has_open_gmt is set.
        if (Application.isEditor)
            return true;
        if (UnityEngine.Profiler.enabled)
            return false;
        if (BaseApp.config.has_open_gmt)
            return true;
        return false;
    }

    public int QualityLevel
    {
        get { return _quality_level; }
    }

    public void SetQualityLevel(int value, bool show_msg)
    {
        // E.g. 5 clamps to 3: 20 models and every feature on. Level 2 gives 15 models with scene
        // things and shadows but no extra effects. Level 1 gives 10 models with all of these off.
        int level = Mathf.Clamp(value, 1, 3);
        BaseConfig base_config = BaseApp.config;
        base_config.max_3d_model = level >= 3 ? 20 : level >= 2 ? 15 : 10;
        base_config.show_scene_things = level >= 2;
        base_config.show_shadow = level >= 2;
        base_config.show_other_attack = level >= 3;
        base_config.show_ex_effect = level >= 3;
        base_config.show_other_attack = level >= 3;

        _quality_level = level;
        MyPlayerPrefs.SetInt(KEY_QUALITY_LEVEL, _quality_level);

        if (show_msg)
        {
            BaseMM.notice.ShowTip(Lang.GetString("setting_set_quality"));
        }
    }

    public void AddQualityLevel(int offset, bool show_msg)
    {
        // Relative step from the current preset; the clamp keeps the result in range, so 3 plus 1
        // stays 3.
        SetQualityLevel(_quality_level + offset, show_msg);
    }
}
