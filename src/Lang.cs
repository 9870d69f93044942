/*
 * Keeps localized strings in one static dictionary, filled from ini-style text split on '=', and
 * looks them up by id. A missing id, or a format failure in the form that takes arguments, is
 * logged and comes back as the id wrapped in braces, so gaps show on screen instead of throwing.
 */
using System.Collections.Generic;

public static class Lang {
    /// <summary>
    /// 加载本地化语言
    /// </summary>
    /// <param name="text"></param>
  public static void LoadString(string text) {
    // Nothing here clears _dict first, so each call adds to what earlier calls loaded.
    TextParser.ParseIni(text, _dict, '=', false);
  }

  /// <summary>
  /// 包含语言条目
  /// </summary>
  /// <param name="id"></param>
  /// <returns></returns>
  public static bool Contains(string id) {
    return _dict.ContainsKey(id);
  }

    /// <summary>
    /// 获取语言条目
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static string GetString(string id) {
    string str = null;
    if (_dict.TryGetValue(id, out str)) {
      return str;
    } else {
      Log.LogError("GetString, lost id:{0}", id);
      return "{" + id + "}";
    }
  }

  /// <summary>
  /// 获取语言条目,，支持参数
  /// </summary>
  /// <param name="id"></param>
  /// <returns></returns>
  public static string GetString(string id, params object[] args) {
    string str = null;
    if (_dict.TryGetValue(id, out str)) {
      try {
        return string.Format(str, args);
      } catch (System.Exception err) {
        // A format error, such as "{1}" with a single argument, is logged here and then falls
        // through to the missing-id log and the braced fallback as well.
        Log.LogError("GetString, id:{0}, str:{1}, err:{2}", id, str, err.Message);
      }
    }
    Log.LogError("GetString, lost id:{0}", id);
    return "{" + id + "}";
  }

  /// <summary>
  /// 查找指定前缀的所有条目
  /// </summary>
  /// <param name="prefix"></param>
  /// <returns></returns>
  public static List<string> FilterId(string prefix) {
    var ids = new List<string>();
    foreach (var kv in _dict) {
      if (kv.Key.StartsWith(prefix)) {
        ids.Add(kv.Key);
      }
    }
    return ids;
  }

  /// <summary>
  /// 获取首字母
  /// </summary>
  /// <param name="id"></param>
  /// <returns></returns>
  public static char FirstChar(string id) {
    var text = GetString(id);
    // A missing id returns '{', because that is the first character of the braced fallback.
    return !string.IsNullOrEmpty(text) ? text[0] : '\0';
  }

  /// <summary>
  /// 获取本地化语言中的数字表示
  /// </summary>
  /// <param name="n"></param>
  /// <returns></returns>
  public static string ChineseNum(int n) {
    // Only 0 through 9 map to one character, picked by its index in the string for the current
    // language; negatives and larger values return "?".
    if (n >= 0 && n <= 9) {
      string str = null;
      var lang = BuilderConfig.lang_id;
      if (lang == "cn") {
        str = "零一二三四五六七八九";
      } else if (lang == "tw") {
        str = "靈壹贰叁肆伍陆柒捌玖";
      } else {
        str = "0123456789";
      }
      return str.Substring(n, 1);
    }
    return "?";
  }

  static Dictionary<string, string> _dict = new Dictionary<string, string>();
}
