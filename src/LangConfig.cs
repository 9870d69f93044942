/*
 * Lists the languages the game knows as id and title pairs, built once in the static constructor.
 * GetValidLangs can narrow that list to the ids the loaded model supports, while GetLang and
 * GetCurrentLang look up one entry by id, the latter with BuilderConfig.lang_id.
 */
using System;
using System.Collections.Generic;

// 注意不再是文件 Lang|unicode 中的语言顺序
// 这个顺序对应于unicode的编号顺序
// 记得每次增加语言后更新s_lang_list
public class LangInfo
{
    public string lang_id;      // cn/tw/en/ja/ko
    public string title;        // 简体中文/繁體中文/English/日本語
};
public static class LangConfig
{
    #region 显示样式 val = 7

    /// <summary>
    /// The order of this list is the order of the adds in the static constructor, and unfiltered
    /// calls hand out this same list.
    /// </summary>
    private static readonly List<LangInfo> s_lang_list;


    public static List<LangInfo> GetValidLangs(bool check_support)
    {
        List<LangInfo> langs = s_lang_list;

        if (check_support)
        {
            string[] arr = MM.game_loader.model.supported_langs;
            // A null array means no filtering, so the full list is returned; an empty array yields
            // an empty list.
            if (arr != null)
            {
                // Copies before RemoveAll so the shared list stays intact. For example, supported
                // ids {"en","ja"} leave English and 日本語 in that order.
                langs = new List<LangInfo>(langs);
                langs.RemoveAll(x => Array.IndexOf(arr, x.lang_id) < 0);
            }
        }

        return langs;
    }

    // 默认检测可用性
    public static List<LangInfo> GetValidLangs()
    {
        // The parameterless overload always filters.
        return GetValidLangs(true);
    }

    public static LangInfo GetCurrentLang()
    {
        return GetLang(BuilderConfig.lang_id);
    }

    public static LangInfo GetLang(string lang_id)
    {
        // Exact, case-sensitive match; List.Find returns null when no id matches.
        return s_lang_list.Find(x => x.lang_id == lang_id);
    }

    static LangConfig()
    {
        List<LangInfo> lang_list = new List<LangInfo>();

        lang_list.Add(new LangInfo { lang_id = "cn", title = "简体中文" });
        lang_list.Add(new LangInfo { lang_id = "de", title = "Deutsch" });
        lang_list.Add(new LangInfo { lang_id = "en", title = "English" });
        lang_list.Add(new LangInfo { lang_id = "es", title = "Español" });
        lang_list.Add(new LangInfo { lang_id = "fr", title = "Français" });
        lang_list.Add(new LangInfo { lang_id = "id", title = "Indonesia" });
        lang_list.Add(new LangInfo { lang_id = "it", title = "Italiano" });
        lang_list.Add(new LangInfo { lang_id = "ja", title = "日本語" });
        lang_list.Add(new LangInfo { lang_id = "ko", title = "한국어" });
        lang_list.Add(new LangInfo { lang_id = "nl", title = "De Nederlandse" });
        lang_list.Add(new LangInfo { lang_id = "pl", title = "Polski" });
        lang_list.Add(new LangInfo { lang_id = "pt", title = "Português" });
        lang_list.Add(new LangInfo { lang_id = "ru", title = "Pусский" });
        lang_list.Add(new LangInfo { lang_id = "th", title = "ภาษาไทย" });
        lang_list.Add(new LangInfo { lang_id = "vi", title = "Tiếng Việt" });
        lang_list.Add(new LangInfo { lang_id = "tr", title = "Türkçe" });
        lang_list.Add(new LangInfo { lang_id = "tw", title = "繁體中文" });
        lang_list.Add(new LangInfo { lang_id = "ar", title = "Arabic" });
        // These ids share the "cn" title, so titles alone do not tell the entries apart.
        lang_list.Add(new LangInfo { lang_id = "cn1", title = "简体中文" });
        lang_list.Add(new LangInfo { lang_id = "cn2", title = "简体中文" });
        lang_list.Add(new LangInfo { lang_id = "cn3", title = "简体中文" });

        s_lang_list = lang_list;
    }
    #endregion
}
