/*
 * Runs an on-screen panel's lifecycle. Show records the panel in a shared static list, settles its
 * background and hide flags, and starts a coroutine. That coroutine creates the panel info, loads
 * the layout from Resources or from a bundle plus its dependencies, adds an optional backdrop,
 * binds and parents the layout, then plays an optional fade or slide. Hide undoes all of this and
 * fires a one-shot hide event, while PlayHide first plays the reverse effect and lets Hide run
 * when that effect task ends. Static helpers walk the shared list to report resources, dump loaded
 * items and close panels on scene change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using resource;
using UnityEngine;
using UnityEngine.UI;

namespace mygui2
{
    /// <summary>
    /// Abstract base for panels; subclasses set the protected fields (background, show mode,
    /// effects, click-to-hide rules) before calling Show, because Show and _Show read them only
    /// then.
    /// </summary>
    public abstract class MyPanel2 : UILogic, IPanel, IShow, IPanelEx
    {
        /// <summary>
        /// Dim colour for a solid backdrop when _background_color is unset: black at 0.68 alpha.
        /// </summary>
        private static Color DEF_SOLID_COLOR = new Color(0f, 0f, 0f, 0.68f);

        /// <summary>
        /// Screenshot tint when _background_color is unset; GetBackScreenColor blends it toward
        /// white by selfAlpha.
        /// </summary>
        private static Color DEF_SCREEN_SHOT_COLOR = Color.gray;

        /// <summary>
        /// Static, so it fires after any panel's show or hide effect finishes, not just one.
        /// </summary>
        public static Action OnEffectEndEvent;

        /// <summary>
        /// Seconds used by both the fade and the slide.
        /// </summary>
        private const float SHOW_EFFECT_DURATION = 0.2f;

        public static Action<MyPanel2> OnStartShowEvent;

        public static Action<MyPanel2> OnStartPlayHideEvent;

        public static Action<MyPanel2> OnStartHideEvent;

        /// <summary>
        /// Per instance; Hide invokes it once and then clears every subscriber, so handlers must be
        /// added again for each showing.
        /// </summary>
        public event Action OnHideEvent;

        public PanelInfo info => _info;

        public int depth
        {
            get
            {
                return _depth;
            }
            set
            {
                _depth = value;
            }
        }

        public int thickness => _thickness;

        public ShowMode showMode => _show_mode;

        public ShowEffect showEffect => _show_effect;

        public HideFlag hideFlag
        {
            get
            {
                return _hide_flag;
            }
            set
            {
                // UIManager.UpdateAlpha runs only when the flag actually changes.
                if (_hide_flag != value)
                {
                    _hide_flag = value;
                    UIManager.UpdateAlpha(_info);
                }
            }
        }

        public float hideAlpha
        {
            get
            {
                return _hide_alpha;
            }
            set
            {
                // Writes are ignored while no hide flag is set, so fading hideAlpha does nothing
                // on a panel that hides nothing.
                if (_hide_flag != HideFlag.None)
                {
                    if (_hide_alpha != value)
                    {
                        _hide_alpha = value;
                        UIManager.UpdateAlpha(_info);
                    }
                }
            }
        }

        public float selfAlpha
        {
            get
            {
                return _self_alpha;
            }
            set
            {
                if (_self_alpha != value)
                {
                    _self_alpha = value;
                    UIManager.UpdateAlpha(_info);
                    // Only a built screenshot backdrop is retinted; solid and texture backdrops
                    // keep their colour.
                    if (_background_mode == BackgroundMode.Screenshot && _back_img != null)
                    {
                        _back_img.color = GetBackScreenColor();
                    }
                }
            }
        }

        /// <summary>
        /// No-op until the backdrop exists; on a screenshot backdrop the next selfAlpha change
        /// overwrites this colour.
        /// </summary>
        public void SetBackColor(Color c)
        {
            if (_back_img != null)
            {
                _back_img.color = c;
            }
        }

        public bool mouseEnabled
        {
            get
            {
                return _mouse_enabled;
            }
            set
            {
                if (_mouse_enabled != value)
                {
                    _mouse_enabled = value;
                    // _info exists only from the start of _Show until Hide; before then the stored
                    // flag is applied when _Show creates the info.
                    if (_info != null)
                    {
                        _info.ray.enabled = value;
                    }
                }
            }
        }

        public bool ignore_hide_ui
        {
            get
            {
                return _ignore_hide_ui;
            }
            set
            {
                if (_ignore_hide_ui != value)
                {
                    _ignore_hide_ui = value;
                    UIManager.UpdateAlpha(_info);
                }
            }
        }

        /// <summary>
        /// A null res_name forces local mode, in which _Show creates an empty RectTransform object
        /// instead of loading a layout.
        /// </summary>
        protected MyPanel2(string res_name, bool use_local_res = false, int depth = 3000)
        {
            _res_name = res_name;
            _use_local_res = (use_local_res || res_name == null);
            _depth = depth;
            _thickness = 1;
            _mouse_enabled = true;
            _hide_when_leave_scene = true;
            _hide_when_click_outside = false;
            _hide_when_click_below = false;
            _ignore_hide_ui = false;
            _background_mode = BackgroundMode.None;
            _background_color = null;
            _background_res_id = "bg_normal";
            _show_mode = ShowMode.Normal;
            _show_effect = ShowEffect.None;
            _ss_type = ScreenshotType.Scene;
        }

        /// <summary>
        /// Local panels report no resource id; bundle panels report the raw res_name.
        /// </summary>
        protected override string GetSelfResId()
        {
            string result;
            if (_use_local_res)
            {
                result = null;
            }
            else
            {
                result = _res_name;
            }
            return result;
        }

        /// <summary>
        /// Unlike the depth setter, this also reorders the live panel through UIManager when it has
        /// panel info.
        /// </summary>
        protected void ChangeDepth(int value)
        {
            if (_depth != value)
            {
                _depth = value;
                if (_info != null)
                {
                    UIManager.UpdateOrder(_info);
                }
            }
        }

        public void Debug_OnClick(string id)
        {
            OnClick(id);
        }

        /// <summary>
        /// Returns false when no Selectable child has the given id; otherwise simulates a click on
        /// it.
        /// </summary>
        public bool Debug_Click(string id)
        {
            Selectable selectable = FindChild<Selectable>(id, true, false);
            if (selectable != null)
            {
                selectable.MakeClick();
                return true;
            }
            return false;
        }

        public bool hide_when_leave_scene
        {
            get
            {
                return _hide_when_leave_scene;
            }
            set
            {
                _hide_when_leave_scene = value;
            }
        }

        public static void CollectResUse(ResUseMap map)
        {
            foreach (MyPanel2 myPanel in _show_panel_list)
            {
                // Entries are keyed by class name, so a class named Shop gives "MyPanel(Shop)" and
                // two open panels of one class share one entry.
                string res_name = string.Format("MyPanel({0})", myPanel.GetType().Name);
                ResUseInfo resUseInfo = map.GetOrCreate(res_name);
                myPanel.CollectResUse(resUseInfo);
            }
        }

        private void CollectResUse(ResUseInfo info)
        {
            if (_bundle != null)
            {
                _bundle.CollectResUse(info);
            }
        }

        /// <summary>
        /// Stops the base logic's tasks and the panel's own show task, so a pending load or running
        /// effect is stopped before a new show or hide begins.
        /// </summary>
        private void StopTasks()
        {
            base.StopTasks();
            if (_task != null)
            {
                _task.Stop();
            }
        }

        public void Show()
        {
            // Showing an already shown panel tears it down fully and builds it again.
            if (_show)
            {
                Hide();
            }
            StopTasks();
            _show = true;
            _show_panel_list.Add(this);
            if (_is_debug)
            {
                Log.LogInfo("Panel.Show, res_name:{0}, time:{1}, frameCount:{2}", _res_name, Time.time, Time.frameCount);
            }
            if (_background_mode == BackgroundMode.Texture)
            {
                // A texture backdrop is switched to a screenshot backdrop before anything is
                // built.
                _background_mode = BackgroundMode.Screenshot;
            }
            // Alphas go straight to the fields, so UpdateAlpha is not called before the panel info
            // exists; hideAlpha starts at 1 only when a hide flag is set.
            _hide_alpha = 0f;
            _self_alpha = 1f;
            // Full-screen backdrop modes force both hide flags on.
            if (_background_mode == BackgroundMode.Texture || _background_mode == BackgroundMode.Screenshot)
            {
                _hide_flag = (HideFlag.HideGlobalUI | HideFlag.HideOtherPanel);
            }
            if (_hide_flag != HideFlag.None)
            {
                _hide_alpha = 1f;
            }
            if (_show_mode == ShowMode.Modal)
            {
                // Modal panels start with raycasts off and skip UIChain.InitMouseEnabled in _Show.
                _mouse_enabled = false;
            }
            if (OnStartShowEvent != null)
            {
                OnStartShowEvent(this);
            }
            if (_task == null)
            {
                // One task per panel, created on first show and reused by later shows.
                _task = new Task(true);
            }
            _task.Start(_Show());
        }

        /// <summary>
        /// Coroutine behind Show; each yield lets other frames run while the bundle loads, while
        /// DelayShow's time is pending, or while the frame budget is spent.
        /// </summary>
        private IEnumerator _Show()
        {
            int frameCount = Time.frameCount;
            string class_name = GetType().Name;
            // Lower-cased file name without extension, for example "UI/Shop.prefab" gives "shop"
            // and, on the bundle path, the bundle "ui_shop".
            string file_name = (_res_name != null) ? Path.GetFileNameWithoutExtension(_res_name).ToLower() : null;
            _info = UIManager.CreatePanelInfo(class_name, this);
            _info.ray.enabled = _mouse_enabled;
            // _ShowCleanup releases the panel info when this task ends before a layout was
            // assigned.
            Task.SetLeave(_ShowCleanup);
            GameObject go;
            if (_use_local_res)
            {
                if (_res_name == null)
                {
                    go = new GameObject(class_name, typeof(RectTransform));
                    go.SetActive(false);
                }
                else
                {
                    GameObject original = Resources.Load<GameObject>(_res_name);
                    // Marking the prefab inactive makes the instance start inactive, so it stays
                    // inactive through Bind1 and parenting until SetActive(true).
                    original.SetActive(false);
                    go = UnityEngine.Object.Instantiate(original) as GameObject;
                    go.name = file_name;
                    UIResPool.instance.ReloadFonts(go);
                }
            }
            else
            {
                string bundle_name = "ui_" + file_name;
                _bundle = BundleManager.GetBundle<UIBundle2>(bundle_name, true);
                _res_pack = new UIResPack(true);
                // Every attached logic adds its dependencies to the pack before the wait below.
                ForeachLogic(x => x.OnCollectDepends(_res_pack));
                while (!_bundle.IsDone || !_res_pack.IsDone)
                {
                    yield return null;
                }
                // _is_fastest skips both the DelayShow wait and the frame-budget wait.
                if (!_is_fastest)
                {
                    while (Time.time < _time_can_show)
                    {
                        yield return null;
                    }
                    while (FrameTime.IsFrameTimeout)
                    {
                        yield return null;
                    }
                }
                // Guarantees the build never happens in the same frame the coroutine started.
                if (frameCount == Time.frameCount)
                {
                    yield return null;
                }
                go = _bundle.Build() as GameObject;
                if (go == null)
                {
                    // A failed build ends the coroutine with _go still null, so the leave cleanup
                    // hides and drops the panel info.
                    yield break;
                }
                go.name = file_name;
            }
            if (_background_mode != BackgroundMode.None)
            {
                // Built before the layout is parented, so the backdrop is the earlier sibling
                // under _info.rt and is drawn beneath the layout.
                InitBackground();
            }
            _go = go;
            if (_mouse_enabled)
            {
                UIChain.InitMouseEnabled(_go, _show_mode);
            }
            // Binding happens before UIManager shows the panel and before the layout is activated.
            Bind1(_go);
            UIManager.ShowPanel(_info);
            _go.transform.SetParent(_info.rt, false);
            _go.SetActive(true);
            if (_show_effect != ShowEffect.None)
            {
                PlayShowEffect(true, _show_effect);
            }
        }

        private void _ShowCleanup()
        {
            // Acts only when a panel info exists but no layout was ever assigned, that is, when
            // the show stopped early.
            if (_go == null && _info != null)
            {
                UIManager.HidePanel(_info, true);
                _info = null;
            }
        }

        public void Hide()
        {
            // Does nothing unless shown, so calling it twice is harmless.
            if (_show)
            {
                if (OnStartHideEvent != null)
                {
                    OnStartHideEvent(this);
                }
                // Tasks stop first, so a still-running load cannot assign _go after teardown.
                StopTasks();
                _show = false;
                _show_panel_list.Remove(this);
                Unbind1();
                if (_go != null)
                {
                    // The built layout is handed back to UIBundle2.Unload on both the bundle and
                    // the local path.
                    UIBundle2.Unload(_go);
                    _go = null;
                }
                UIManager.HidePanel(_info, true);
                _info = null;
                _res_pack = null;
                _bundle = null;
                if (_back_screen != null)
                {
                    // The screenshot is released here because nothing else owns it.
                    _back_screen.Release();
                    _back_screen = null;
                }
                _back_img = null;
                if (OnHideEvent != null)
                {
                    // Cleared before the call, so a handler that shows the panel again may
                    // subscribe for that showing.
                    Action on_hide = OnHideEvent;
                    OnHideEvent = null;
                    on_hide();
                }
            }
        }

        public void Show(bool bShow)
        {
            if (bShow)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }

        /// <summary>
        /// The wait applies only to bundle panels without _is_fastest; at Time.time 10 with delay
        /// 0.5 the build waits until 10.5.
        /// </summary>
        public void DelayShow(float delay_time)
        {
            _time_can_show = Time.time + delay_time;
            Show();
        }

        public static void HideByLeaveScene()
        {
            // Copied to an array first because Hide removes entries from _show_panel_list, and
            // changing a List during foreach throws.
            MyPanel2[] panels = _show_panel_list.Where(x => x._hide_when_leave_scene).ToArray();
            foreach (MyPanel2 myPanel in panels)
            {
                myPanel.Hide();
            }
        }

        public static void DumpPanelRes(StringBuilder sb, string prefix)
        {
            // Writes the prefix, then each panel indented two spaces and its pack items and
            // bundles indented four.
            sb.AppendFormat("{0}Panels\n", prefix);
            foreach (MyPanel2 myPanel in _show_panel_list)
            {
                string name = string.Format("{0}({1})", myPanel.GetType(), myPanel._res_name);
                sb.AppendFormat("{0}  {1}\n", prefix, name);
                UIResPack resPack = myPanel._res_pack;
                if (resPack != null)
                {
                    foreach (DownloadItem item in resPack.AllItems)
                    {
                        sb.AppendFormat("{0}    {1}\n", prefix, item.RelPathname);
                    }
                    foreach (PrefabBundle bundle in resPack.AllBundles)
                    {
                        sb.AppendFormat("{0}    {1}\n", prefix, bundle.Config);
                    }
                }
            }
        }

        private void InitBackground()
        {
            GameObject go = UIManager.CreateEmptyGo("__background__");
            RectTransform rectTransform = go.transform as RectTransform;
            rectTransform.SetParent(_info.rt, false);
            // Z of 500 pushes the backdrop back along the panel's depth axis.
            rectTransform.localPosition = new Vector3(0f, 0f, 500f);
            BackgroundBehaviour backgroundBehaviour = go.AddComponent<BackgroundBehaviour>();
            backgroundBehaviour.Init(this);
            switch (_background_mode)
            {
                case BackgroundMode.SolidColor:
                {
                    Image image = go.AddComponent<Image>();
                    image.color = ((_background_color != null) ? _background_color.Value : DEF_SOLID_COLOR);
                    _back_img = image;
                    mygui_ext.AlignFullSize(rectTransform);
                    break;
                }
                case BackgroundMode.Texture:
                {
                    RawImage rawImage = go.AddComponent<RawImage>();
                    mygui_ext.SetRawImage(rawImage, _background_res_id);
                    _back_img = rawImage;
                    AspectRatioFitter aspectRatioFitter = go.AddComponent<AspectRatioFitter>();
                    aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
                    // Height drives width at a 2:1 ratio, so a 1080-unit-tall panel gets a
                    // 2160-unit-wide texture centred horizontally.
                    aspectRatioFitter.aspectRatio = 2f;
                    rectTransform.anchorMin = new Vector2(0.5f, 0f);
                    rectTransform.anchorMax = new Vector2(0.5f, 1f);
                    rectTransform.sizeDelta = Vector2.zero;
                    break;
                }
                case BackgroundMode.Screenshot:
                {
                    _back_screen = new Screenshot(_ss_type);
                    RawImage rawImage = go.AddComponent<RawImage>();
                    rawImage.texture = _back_screen.Texture;
                    rawImage.color = GetBackScreenColor();
                    rawImage.material = GraphicAssets.backgroundGraphicMaterial;
                    _back_img = rawImage;
                    mygui_ext.AlignFullSize(rectTransform);
                    // Full size plus 10 units past the bottom and top edges.
                    rectTransform.offsetMin = new Vector2(0f, -10f);
                    rectTransform.offsetMax = new Vector2(0f, 10f);
                    break;
                }
            }
        }

        private Color GetBackScreenColor()
        {
            Color a = (_background_color != null) ? _background_color.Value : DEF_SCREEN_SHOT_COLOR;
            // With the default gray (0.5,0.5,0.5,1) and selfAlpha 0.5 the tint is
            // (0.75,0.75,0.75,1); selfAlpha 0 gives plain white.
            return Color.Lerp(Color.white, a, _self_alpha);
        }

        public bool IsShow => _show;

        internal override GameObject BuildByName(string name)
        {
            return _bundle.BuildByName(name);
        }

        /// <summary>
        /// Tweens selfAlpha, hideAlpha or both from a1 to a2 over duration, writing through the
        /// setters so UIManager and the screenshot tint update each frame.
        /// </summary>
        public IEnumerator ChangeAlpha(float a1, float a2, float duration, bool use_real_time, bool set_self, bool set_hide)
        {
            float start_time = TweenUtils.GetTimeNow(use_real_time);
            while (true)
            {
                float rate = TweenUtils.GetRate(start_time, use_real_time, duration, null);
                // Mathf.Lerp clamps rate, so a rate over 1 still gives exactly a2.
                float alpha = Mathf.Lerp(a1, a2, rate);
                if (set_self)
                {
                    selfAlpha = alpha;
                }
                if (set_hide)
                {
                    hideAlpha = alpha;
                }
                // The final value is written before the loop exits, so the target alpha is always
                // reached.
                if (rate >= 1f)
                {
                    break;
                }
                yield return null;
            }
        }

        /// <summary>
        /// Always reports the back press as handled and hides, with effect if one is set.
        /// </summary>
        public virtual bool OnPressBack()
        {
            PlayHide();
            return true;
        }

        protected override bool ProcessDefaultClick(string id)
        {
            switch (id)
            {
                case "btn_back":
                case "btn_cancel":
                case "btn_close":
                    PlayHide();
                    return true;
                // Clicks outside the panel hide it only when _hide_when_click_outside is set;
                // otherwise they stay unhandled.
                case "__outside__":
                    if (_hide_when_click_outside)
                    {
                        PlayHide();
                        return true;
                    }
                    return false;
                default:
                    return false;
            }
        }

        public virtual void OnClickBelow(string btn_id)
        {
            if (_hide_when_click_below)
            {
                // One button id can be exempted, so a click on that button below the panel keeps
                // it open.
                if (btn_id == _hide_when_click_below_ignore_btn_id)
                {
                    return;
                }
                PlayHide();
            }
        }

        /// <summary>
        /// Hides at once without an effect; with one, Hide runs after the reverse effect.
        /// </summary>
        public void PlayHide()
        {
            if (OnStartPlayHideEvent != null)
            {
                OnStartPlayHideEvent(this);
            }
            if (_show_effect != ShowEffect.None)
            {
                PlayHide(_show_effect);
            }
            else
            {
                Hide();
            }
        }

        public void PlayHide(ShowEffect effect)
        {
            if (!_show)
            {
                return;
            }
            // Stops any running show effect, so the hide effect starts from the current alpha and
            // position.
            StopTasks();
            PlayShowEffect(false, effect);
        }

        private void PlayShowEffect(bool is_show, ShowEffect effect)
        {
            // Runs under the base class's named task rather than _task; StopTasks stops both.
            StartTask("_PlayShowEffect", _PlayShowEffect(is_show, effect));
        }

        private IEnumerator _PlayShowEffect(bool is_show, ShowEffect effect)
        {
            if (!_show)
            {
                yield break;
            }
            // Effect flags may combine; alpha and slide then run as parallel sub-tasks.
            if ((effect & ShowEffect.Alpha) != 0)
            {
                Task.RunSubTask(_ShowEffect_Alpha(is_show));
            }
            if ((effect & ShowEffect.Slide) != 0)
            {
                Task.RunSubTask(_ShowEffect_Slide(is_show));
            }
            if (!is_show)
            {
                // For a hide, Hide is registered as the task's leave action, so the panel is torn
                // down when the effect task ends.
                Task.SetLeave(Hide);
            }
            // OnEffectEndEvent fires only after every sub-task has finished.
            while (Task.IsSubTaskRuning())
            {
                yield return null;
            }
            if (OnEffectEndEvent != null)
            {
                OnEffectEndEvent();
            }
        }

        private IEnumerator _ShowEffect_Alpha(bool is_show)
        {
            if (is_show)
            {
                // Both alphas are tweened, so the backdrop tint and the hidden UI fade together
                // with the panel.
                yield return Task.Call(ChangeAlpha(0f, 1f, SHOW_EFFECT_DURATION, _effect_use_real_time, true, true));
            }
            else
            {
                yield return Task.Call(ChangeAlpha(1f, 0f, SHOW_EFFECT_DURATION, _effect_use_real_time, true, true));
            }
        }

        private IEnumerator _ShowEffect_Slide(bool is_show)
        {
            RectTransform rectTransform = _go.transform as RectTransform;
            Vector2 origin = rectTransform.anchoredPosition;
            // Integer division: a 1080-pixel screen gives 180 and a 1000-pixel screen gives 166,
            // measured downward from the layout's resting position.
            Vector2 offset = new Vector2(0f, Screen.height / 6);
            Vector2 hidden = origin - offset;
            if (is_show)
            {
                // Showing jumps to the lowered spot, then moves up to the origin; hiding moves
                // from the current spot down.
                rectTransform.anchoredPosition = hidden;
                yield return Task.Call(TweenUtils.MovePos(rectTransform, origin, SHOW_EFFECT_DURATION, _effect_use_real_time, null));
            }
            else
            {
                yield return Task.Call(TweenUtils.MovePos(rectTransform, hidden, SHOW_EFFECT_DURATION, _effect_use_real_time, null));
            }
        }

        /// <summary>
        /// Panels currently shown, in Show order; Show adds and Hide removes.
        /// </summary>
        private static List<MyPanel2> _show_panel_list = new List<MyPanel2>();

        private string _res_name;

        private bool _use_local_res;

        protected int _depth;

        protected int _thickness;

        protected bool _mouse_enabled;

        protected bool _hide_when_leave_scene;

        protected bool _hide_when_click_outside;

        protected bool _hide_when_click_below;

        protected bool _ignore_hide_ui;

        /// <summary>
        /// Button id that OnClickBelow ignores when deciding to hide.
        /// </summary>
        protected string _hide_when_click_below_ignore_btn_id;

        protected BackgroundMode _background_mode;

        protected Color? _background_color;

        protected string _background_res_id;

        protected ShowMode _show_mode;

        protected HideFlag _hide_flag;

        protected ShowEffect _show_effect;

        /// <summary>
        /// Passed to the tweens so effects can run on real time instead of scaled game time.
        /// </summary>
        protected bool _effect_use_real_time;

        /// <summary>
        /// Skips the DelayShow and frame-budget waits in _Show.
        /// </summary>
        protected bool _is_fastest;

        protected bool _is_debug;

        protected ScreenshotType _ss_type;

        private float _hide_alpha;

        private float _self_alpha;

        private bool _show;

        /// <summary>
        /// Earliest Time.time a bundle panel may build; set by DelayShow and kept for later shows.
        /// </summary>
        private float _time_can_show;

        private Task _task;

        private UIBundle2 _bundle;

        private UIResPack _res_pack;

        private Screenshot _back_screen;

        /// <summary>
        /// The backdrop graphic, or null when there is no backdrop or the panel is hidden.
        /// </summary>
        private Graphic _back_img;

        /// <summary>
        /// Panel info from UIManager; null while hidden.
        /// </summary>
        private PanelInfo _info;

        /// <summary>
        /// Built layout object; stays null until _Show finishes building, which _ShowCleanup relies
        /// on.
        /// </summary>
        private GameObject _go;
    }
}
