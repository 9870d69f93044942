/*
 * Counts the resource files CacheManager reports missing for the preview version want_pv, shows
 * their total size, and downloads them into the cache when the player starts. The panel moves
 * between Ready, Loading and Done: SetState stores the state and redraws, and OnClick gives the
 * two buttons a different meaning in each state. Pause rebuilds the loader from the current
 * resource version, so pausing drops the running loader through Skip and the next Start works from
 * a freshly computed list. OnUpdate polls the loader every frame while loading and switches to
 * Done once it reports IsDone.
 */
using System.Collections.Generic;
using resource;
using mygui2;
using UnityEngine;

internal class PVLoadPanel : MyPanel2
{
    /// <summary>
    /// Multiplier, not divisor: a count of 3145728 times this gives 3.00, shown as "3.00M".
    /// </summary>
    private const float SIZE_OF_MB = 1f / (1024 * 1024);

    private State _state = State.Ready;
    private CacheLoader _loader;

    // Setting
    public int want_pv = 0;
    /// <summary>
    /// When false, the Ready state passes no text for the left button, so only the start button is
    /// offered before loading.
    /// </summary>
    public bool cancelable = false; // 是否能取消

    public PVLoadPanel()
        : base("pv_load_panel", false, 3000)
    {
        _hide_when_leave_scene = false;

        _show_mode = ShowMode.ModalWindow;
        _depth = 8000;
    }

    /// <summary>
    /// Pause is used here because it also builds _loader; UpdateUI reads sizes from it, so drawing
    /// without it would hit a null loader.
    /// </summary>
    protected override void OnShow()
    {
        // Head title
        SetText("title", Lang.GetString("pv_title"));

        // 初始展示 ready 状态
        Pause();
    }

    public override bool OnPressBack()
    {
        return true;
    }

    /// <summary>
    /// Ready: left closes and right starts. Loading: left pauses. Done: left closes. The right
    /// button does nothing outside Ready.
    /// </summary>
    protected override void OnClick(string id)
    {
        if (_state == State.Ready)
        {
            if (id == "btn_left")
                Close();
            else if (id == "btn_right")
                Start();
        }
        else if (_state == State.Loading)
        {
            if (id == "btn_left")
                Pause();
        }
        else if (_state == State.Done)
        {
            if (id == "btn_left")
                Close();
        }
    }

    protected override void OnUpdate()
    {
        if (_state == State.Loading)
        {
            // Once done, SetState redraws one last time with the Done layout; until then the
            // progress bar is refreshed every frame.
            if (_loader.IsDone)
                SetState(State.Done);
            else
                UpdateUI();
        }
    }

    private void UpdateUI()
    {
        if (_state == State.Ready)
        {
            UpdateUI_Desc("pv_desc1", true);
            UpdateUI_Progress(false);

            if (cancelable)
                UpdateUI_Buttons("pv_btn_cancel", "pv_btn_start");
            else
                UpdateUI_Buttons(null, "pv_btn_start");
        }
        else if (_state == State.Loading)
        {
            UpdateUI_Desc("pv_desc2", true);
            UpdateUI_Progress(true);
            UpdateUI_Buttons("pv_btn_pause", null);
        }
        else if (_state == State.Done)
        {
            UpdateUI_Desc("pv_desc3", false);
            UpdateUI_Progress(false);
            UpdateUI_Buttons("btn_ok", null);
        }
    }

    private void UpdateUI_Desc(string lang_id, bool append_size)
    {
        if (append_size)
        {
            // GetTotal is read again on each redraw, so the size shown always matches the current
            // loader.
            float size = _loader.GetTotal() * SIZE_OF_MB;
            string sz_size = string.Format("{0:f2}M", size);
            SetText("desc", Lang.GetString(lang_id, sz_size));
        }
        else
        {
            SetText("desc", Lang.GetString(lang_id));
        }
    }

    /// <summary>
    /// The bar object is hidden outside Loading, so its width and text are only computed while a
    /// download runs.
    /// </summary>
    private void UpdateUI_Progress(bool is_show)
    {
        GameObject go_prog = FindChild("prog_bar", false, true);
        go_prog.SetActive(is_show);
        if (is_show)
        {
            float loaded = _loader.GetLoaded() * SIZE_OF_MB;
            float total = _loader.GetTotal() * SIZE_OF_MB;
            float rate = MathUtils.GetRate(loaded, total);

            GameObject go_bar = go_prog.FindChild("bar", false, true);
            // The bar width follows the rate through its x scale, where 1 means full.
            go_bar.transform.localScale = new UnityEngine.Vector3(rate, 1, 1);
            // The percent is rounded up, so a rate of 0.2501 shows 26%, never 25%.
            string rate_txt = string.Format("{0:f2}/{1:f2}MB ({2}%)", loaded, total, UnityEngine.Mathf.CeilToInt(rate * 100));
            go_prog.SetText("text", rate_txt);
        }
    }

    private void UpdateUI_Buttons(string lang_id1, string lang_id2)
    {
        string text1 = null, text2 = null;
        // A null id leaves that button's text null.
        if (lang_id1 != null)
            text1 = Lang.GetString(lang_id1);
        if (lang_id2 != null)
            text2 = Lang.GetString(lang_id2);

        SetTextAndActive("btn_left", text1);
        SetTextAndActive("btn_right", text2);
    }

    private void SetState(State state)
    {
        _state = state;
        UpdateUI();
    }

    private void InitLoader()
    {
        // Any previous loader is skipped first so two loaders never run at once.
        ClearLoader();
        ServerInfoProxy server_proxy = BaseMM.base_loader.model.server_proxy;
        string res_ver = server_proxy != null ? server_proxy.res_ver : null;
        uint res_ver_gid = FileListUtils.ParseVer(res_ver);
        List<FileInfo> losts = CacheManager.GetLostedFiles(res_ver_gid, want_pv, false);
        _loader = new CacheLoader();
        _loader.Init(losts);
    }
    private void ClearLoader()
    {
        if (_loader != null)
        {
            _loader.Skip();
            _loader = null;
        }
    }

    private void Start()
    {
        // The preview version is recorded before the download begins.
        BaseApp.PreviewVersion = want_pv;

        // Load2Cache is handed to Task.Run and not awaited; OnUpdate detects completion through
        // IsDone.
        Task.Run(_loader.Load2Cache());
        SetState(State.Loading);
    }
    /// <summary>
    /// Pausing throws away the current loader and recomputes the missing files, so a later Start
    /// begins with a new CacheLoader.
    /// </summary>
    private void Pause()
    {
        InitLoader();
        SetState(State.Ready);
    }
    private void Close()
    {
        // The loader is skipped before hiding so no download continues after the panel closes.
        ClearLoader();
        PlayHide();
    }

    private enum State
    {
        Ready,
        Loading,
        Done
    }
}
