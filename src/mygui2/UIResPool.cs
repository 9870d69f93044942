/*
 * Keeps the shared UI resources (sprite atlases, textures, fonts and language strings) in static
 * tables and resolves string ids to them for widgets through a lazily created singleton. Download
 * callbacks fill the tables via AddAtlas, AddTexture, AddLang and AddFont. ReloadResource then
 * walks a widget tree and lets every IResourceOwner pull its resources back through this instance.
 * The same instance also turns chat-face numbers into sprite ids, frame counts and animation
 * frames, reading frame counts from the sprite names in the "chatface" atlas.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace mygui2
{
    //注：只持有资源的引用
    public class UIResPool : IResourceLoader, IRichTextManager, IArtTextManager
    {
        static UIResPool _instance;
        /// <summary>
        /// Keys are the lower-cased base names given by AddTexture, so TextureFromId ids must
        /// already be lower case to match.
        /// </summary>
        static WeakDictionary<string, Texture> _texs = new WeakDictionary<string, Texture>();
        /// <summary>
        /// Keyed by lower-cased atlas name; read only through GetAtlasInfo, which evicts entries
        /// that have stopped being valid.
        /// </summary>
        static Dictionary<string, AtlasInfoEx> _atlas = new Dictionary<string, AtlasInfoEx>();
        /// <summary>
        /// Stays null until the first AddLang call, which adopts that dictionary itself rather than
        /// a copy.
        /// </summary>
        static Dictionary<string, string> _langs = null;
        static Dictionary<string, Font> _fonts = new Dictionary<string, Font>();
        static Font _def_font = null;
        public static bool NeedResizeArabic = false;
        /// <summary>
        /// Per-face frame counts, built in one pass over the chatface atlas on first use.
        /// </summary>
        private Dictionary<int, int> _anim_lens_info = null;
        /// <summary>
        /// Per-face cache of GetCharNum results, including 0 for faces whose first sprite is
        /// missing, so a miss is never looked up again.
        /// </summary>
        private Dictionary<int, int> _anim_nums_info = null;

        /// <summary>
        /// Files every held texture, atlas and font under three fixed entries of the map:
        /// "UIResPool.texs", "UIResPool.atlas" and "UIResPool.font".
        /// </summary>
        public static void CollectResUse(resource.ResUseMap map)
        {
            {
                var info = map.GetOrCreate("UIResPool.texs");
                foreach (var tex in _texs.GetAllValues())
                    info.AddObj(tex);
            }

            {
                var info = map.GetOrCreate("UIResPool.atlas");
                foreach (var p in _atlas.Values)
                    p.CollectResUse(info);
            }

            {
                var info = map.GetOrCreate("UIResPool.font");
                foreach (var font in _fonts.Values)
                    info.AddObj(font);
            }
        }

        public static void DumpAtlas(string name)
        {
            var atlas = GetAtlasInfo(name);
            if(atlas == null)
                Log.LogError("DumpAtlas, cant find:{0}", name);
            else
                Log.LogInfo("DumpAtlas, name:{0}, info:{1}", name, atlas.Dump());
        }

        public static void AddAtlas(resource.DownloadItem item)
        {
            if (item.HasError) return;
            var id = item.BaseName.ToLower();
            // Going through GetAtlasInfo means an invalidated entry is dropped first, so a fresh
            // load replaces it instead of being reported as a duplicate.
            var info = GetAtlasInfo(id);
            if(info != null)
            {
                if(!info.IsValidItem(item))
                    Log.LogError("AddAtlas, item 重复加载, item2:{0}", item);
            }
            else
            {
                info = new AtlasInfoEx();
                info.Load(id, item);
                _atlas[id] = info;
            }
        }

        /// <summary>
        /// Returns null both for unknown names and for entries that are no longer valid; an invalid
        /// entry is unloaded and removed so the next AddAtlas can load it again.
        /// </summary>
        static AtlasInfoEx GetAtlasInfo(string atlas_name)
        {
            AtlasInfoEx info;
            if(_atlas.TryGetValue(atlas_name, out info))
            {
                if(!info.IsValid)
                {
                    _atlas.Remove(atlas_name);
                    info.Unload();
                    info = null;
                }
            }
            return info;
        }

        public static void AddTexture(resource.DownloadItem item)
        {
            if (item.HasError) return;
            try
            {
                var id = item.BaseName.ToLower();
                _texs.Add(id, item.MainObj as Texture2D);
            }
            catch (Exception)
            {
                Log.LogError("[REPORT]AddTexture, exception! item:{0}", item);
            }
        }

        /// <summary>
        /// Later dictionaries are merged into the first one, and on a repeated key the newer value
        /// wins.
        /// </summary>
        public static void AddLang(Dictionary<string, string> dict)
        {
            if (_langs == null)
                _langs = dict;
            else
            {
                foreach (var p in dict)
                    _langs[p.Key] = p.Value;
            }
        }

        public static void AddFont(string id, Font font)
        {
            // The font is registered with Text before it is stored, so Text already knows it by
            // the time any widget is given it.
            Text.RegisterFont(font);
            _fonts[id] = font;
        }

        public static void SetDefaultFont(Font font)
        {
            Text.RegisterFont(font);
            _def_font = font;
        }

        public static UIResPool instance
        {
            get
            {
                if (_instance == null) _instance = new UIResPool();
                return _instance;
            }
        }
        private UIResPool() { }

        public bool HasSprite(string atlas_name, string sprite_name)
        {
            var info = GetAtlasInfo(atlas_name);
            return info != null && info.HasSprite(sprite_name);
        }

        /// <summary>
        /// Adds the id when there is one, and the current UI bundle config and the component's
        /// hierarchy path when a component is given, so the log points at the widget that asked.
        /// </summary>
        void OnLoadFailed(string msg, Component comp, string id)
        {
            if (id != null)
                msg = string.Format("{0}, id:{1}", msg, id);
            if (comp != null)
                msg = string.Format("{0}, ui:{1}, path:{2}", msg, resource.UIBundle2.CurrentBundleConfig, comp.gameObject.GetPath());
            Log.LogError(msg);
        }

        /// <summary>
        /// Ids must have the form "atlas/sprite" with exactly one slash, e.g. "common/icon-007"
        /// splits into atlas "common" and sprite "icon-007", while "a/b/c" is rejected with a log.
        /// </summary>
        public Sprite SpriteFromId(Component comp, string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            string[] arr = id.Split('/');
            if(arr.Length!=2)
            {
                Log.LogError("SpriteFromId, 格式错误, id:{0}", id);
                return null;
            }
            var atlas_name = arr[0];
            var sprite_name = arr[1];

            var info = GetAtlasInfo(atlas_name);
            if (info==null)
            {
                OnLoadFailed("SpriteFromId, 图集不存在!", comp, id);
                return null;
            }

            var ret = info.GetSprite(sprite_name);
            // A missing atlas is logged through OnLoadFailed, but a missing sprite inside an
            // existing atlas returns null without a log.
            if (ret == null)
            {
                return null;
            }

            return ret;
        }

        public Texture TextureFromId(Component comp, string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            var ret = _texs.Get(id);
            if (ret == null)
                OnLoadFailed("TextureFromId, 贴图不存在", comp, id);
            return ret;
        }

        /// <summary>
        /// No error is logged here: a null or unknown id quietly falls back to the default font,
        /// which may itself be null until SetDefaultFont runs.
        /// </summary>
        public Font FontFromId(Component comp, string id)
        {
            Font ret;
            if (id == null || !_fonts.TryGetValue(id, out ret))
                ret = _def_font;
            return ret;
        }

        public string LangFromId(Component comp, string id)
        {
            // "__clear" is the one id that maps to null.
            if (id== "__clear") return null;
            string ret;
            if (_langs == null || !_langs.TryGetValue(id, out ret))
            {
                // An unknown id shows up in the UI as "{id}", so missing keys are visible on
                // screen as well as in the log.
                ret = "{" + id + "}";
                OnLoadFailed("LangFromId, 语言包不存在", comp, id);
            }
            return ret;
        }

        /// <summary>
        /// Shared scratch list for both reload methods, cleared after each pass, so these methods
        /// must not be re-entered while a pass is running.
        /// </summary>
        static List<Component> s_comp_list = new List<Component>();
        public void ReloadResource(GameObject go)
        {
            go.GetComponentsInChildren(true, s_comp_list);
            foreach (var comp in s_comp_list)
            {
                // Applies to every Text found while the Arabic flag is set, e.g. size 18 becomes
                // 22 and is then raised to the floor of 24, and 26 becomes 30.
                if(NeedResizeArabic && comp is Text)
                {
                    var txt = comp as Text;
                    // m_SizeId is a non-public Text field, so it is reached through reflection,
                    // and the size changes are applied only when the field exists.
                    FieldInfo fi = typeof(Text).GetField("m_SizeId", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (fi != null)
                    {
                        fi.SetValue(txt, TextSizeId.Default);
                        txt.fontSize = txt.fontSize + 4;
                        txt.resizeTextMaxSize = txt.resizeTextMaxSize + 4;

                        if (txt.fontSize < 24) txt.fontSize = 24;
                        if (txt.resizeTextMaxSize < 24) txt.resizeTextMaxSize = 24;
                    }
                }
                var res = comp as IResourceOwner;
                if(res!=null)
                {
                    res.LoadResource(instance);
                }
            }
            // The flag is one-shot, so the size bump is applied by the first reload after it is
            // set and not again.
            NeedResizeArabic = false;
            s_comp_list.Clear();
        }

        /// <summary>
        /// Gives every Text under go, inactive ones included, the default font, whatever font id
        /// the widget had asked for.
        /// </summary>
        public void ReloadFonts(GameObject go)
        {
            go.GetComponentsInChildren(true, s_comp_list);
            foreach (var comp in s_comp_list)
            {
                var txt = comp as Text;
                if (txt != null)
                {
                    txt.font = _def_font;
                }
            }
            s_comp_list.Clear();
        }

        static StringListBuilder _builder = new StringListBuilder(32);

        /// <summary>
        /// Counts how many character widths a face sprite takes by rounding its aspect ratio, e.g.
        /// a 96x32 first frame gives 3.
        /// </summary>
        public int GetCharNum(int face_id)
        {
            int num;
            if (_anim_nums_info == null) _anim_nums_info = new Dictionary<int, int>();
            if(! _anim_nums_info.TryGetValue(face_id, out num))
            {
                var id = GetSpriteId(face_id, 0);
                var sp = SpriteFromId(null, id);
                if (sp == null)
                {
                    num = 0;
                }
                else
                {
                    var scale = sp.rect.width / sp.rect.height;
                    num = Mathf.RoundToInt(scale);
                }
                _anim_nums_info.Add(face_id, num);
            }
            return num;
        }

        /// <summary>
        /// Animated faces advance 5 frames per second and loop, e.g. 1.3 s after time_start with 4
        /// frames gives (int)6.5 = 6, and 6 % 4 = frame 2.
        /// </summary>
        public Sprite GetSprite(int face_id, float time_start)
        {
            int fid = 0;
            if (HasAnim(face_id))
            {
                var len = GetAnimLen(face_id);
                // A face with no frames in the chatface atlas yields no sprite, and returning here
                // also keeps the modulo below from dividing by zero.
                if (len == 0) return null;
                fid = (int)((Time.time - time_start) * 5) % len;
            }
            var spname = GetSpriteId(face_id, fid);
            var sp = SpriteFromId(null, spname);
            return sp;
        }

        private string GetSpriteId(int face_id, int fid)
        {
            if (HasAnim(face_id))
            {
                // Animated faces are named by three-digit face number and two-digit frame, e.g.
                // face 7 frame 2 gives "chatface/chatface-007_02"; other faces become single icons
                // in the common atlas.
                return string.Format("chatface/chatface-{0:d3}_{1:d2}", face_id, fid);
            }
            else
            {
                return string.Format("common/icon-{0:d3}", face_id);
            }
        }

        public Sprite GetUnderLineSprite(bool has_anim)
        {
            if (has_anim)
            {
                return SpriteFromId(null, "chatface/white");
            }else
            {
                return SpriteFromId(null, "common/white");
            }
        }

        /// <summary>
        /// Face ids up to and including 500 are animated and read from the chatface atlas; larger
        /// ids are static icons.
        /// </summary>
        public bool HasAnim(int face_id)
        {
            return face_id <= 500;
        }

        private int GetAnimLen(int face_id)
        {
            // The table is built once, and only when the chatface atlas exists; until then every
            // call logs and returns 0.
            if (_anim_lens_info == null)
            {
                var info = GetAtlasInfo("chatface");
                if (info == null)
                {
                    Log.LogError("GetAnimLen cant find atlas: chatface!");
                    return 0;
                }
                _anim_lens_info = new Dictionary<int, int>();
                var names = info.GetAllSpriteNames();
                Array.Sort(names);
                int fidlast = -1;
                // Walking the sorted names backwards meets each face's highest frame first, so the
                // first hit per face gives its length, e.g. chatface-007_00 to chatface-007_03
                // gives face 7 four frames.
                for (int i = names.Length - 1; i >= 0; i--)
                {
                    var name = names[i];
                    // Only names exactly as long as "chatface-007_03" are parsed; characters 9 to
                    // 11 hold the face number and 13 to 14 the frame index.
                    if (name.Length != 15) continue;
                    var fid = int.Parse(name.Substring(9, 3));
                    if (fid != fidlast)
                    {
                        var len = int.Parse(name.Substring(13, 2)) + 1;
                        _anim_lens_info.Add(fid, len);
                        fidlast = fid;
                    }
                }
            }
            int ret = 0;
            _anim_lens_info.TryGetValue(face_id, out ret);
            return ret;
        }

        /// <summary>
        /// Returns null when the common atlas is absent; the shared static builder is reset first,
        /// so only one list is built at a time.
        /// </summary>
        public List<Sprite> GetSpriteList(string fmt, string text)
        {
            var info = GetAtlasInfo("common");
            if (info == null) return null;

            _builder.Reset();
            _builder.AppendCharList(fmt, text);
            return _builder.ConvertAll(ToSprite);

            // Every id produced by the builder is resolved in the common atlas, and a missing one
            // is logged but still returned as a null entry.
            Sprite ToSprite(string id)
            {
                var sp = info.GetSprite(id);
                if (sp == null) Log.LogError("GetSpriteList, sprite not found, id:{0}", id);
                return sp;
            }
        }
    }
}
