/*
 * Picks interface click sounds from the control that was pressed, and plays panel open and close
 * sounds when a click caused them, using App.UpdateCount as a frame counter. Init must run to hook
 * the panel show and hide events. A click of type 0 only records its frame, so a panel event in
 * that same frame plays 50010, and PlaySound lets through at most one sound per frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using mygui2;

public static class UISoundHelper
{
    static int CurrentFC
    {
        get
        {
            return App.UpdateCount;
        }
    }
    public static void Init()
    {
        MyPanel2.OnStartShowEvent += OnStartShow;
        MyPanel2.OnStartHideEvent += OnStartHide;
        MyPanel2.OnStartPlayHideEvent += OnStartHide;
    }

    static int _last_click_fc;
    static int _last_play_fc;
    /// <summary>
    /// Type 1 plays 50010 at once, and any other nonzero type plays 50017.
    /// </summary>
    public static void OnClickStart(UIBehaviour bhv)
    {
        int type = GetButtonSoundType(bhv);
        switch (type)
        {
            case 0:
                _last_click_fc = CurrentFC;
                break;
            case 1:
                PlaySound(SoundDefs.ID_BUTTON_1);
                break;
            default:
                PlaySound(SoundDefs.ID_BUTTON_3);
                break;
        }
    }
    /// <summary>
    /// Skipped when a sound already played this frame; otherwise it plays 50017 only if the control
    /// is null or no longer active.
    /// </summary>
    public static void OnClickEnd(UIBehaviour bhv)
    {
        if (_last_play_fc == CurrentFC)
        {
            return;
        }
        if(bhv==null||!bhv.IsActive())
        {
            PlaySound(SoundDefs.ID_BUTTON_3);
        }
    }
    public static void OnChange(UIBehaviour bhv)
    {
        if(bhv is Toggle || bhv is ToggleGroup)
        {
            PlaySound(SoundDefs.ID_BUTTON_3);
        }
    }

    private static void OnStartShow(MyPanel2 p)
    {
        if (_last_click_fc == CurrentFC)
        {
            PlaySound(SoundDefs.ID_BUTTON_1);
        }
    }

    private static void OnStartHide(MyPanel2 p)
    {
        if (_last_click_fc == CurrentFC)
        {
            PlaySound(SoundDefs.ID_BUTTON_1);
        }
    }

    /// <summary>
    /// Limits sounds to one per frame; if a Toggle change and OnClickEnd fire in the same frame,
    /// only the first sound plays.
    /// </summary>
    static void PlaySound(int sound_id)
    {
        if (_last_play_fc == CurrentFC) return;
        _last_play_fc = CurrentFC;
        SoundManager.PlayUISound(sound_id);
    }

    /// <summary>
    /// Resolves in order: fixed names, then the sound entry in the DataBehaviour's string data (0
    /// if absent), then the Button's sprite id, and 0 for anything else. A DataBehaviour decides
    /// the type even when its value is 0.
    /// </summary>
    static int GetButtonSoundType(UIBehaviour bhv)
    {
        string name = bhv.name;
        switch (name)
        {
            case "btn_enter":
            case "btn_start":
            case "btn_back":
                return 1;
            case "btn_left":
            case "btn_right":
                return 2;
        }
        DataBehaviour info = bhv.GetComponent<DataBehaviour>();
        if(info!=null)
		{
            Dictionary<string, string> dict = mygui_ext.GetStrDataDict (info);
			return StringDictUtils.GetInt(dict, "sound",0);
		}
        Button btn=bhv as Button;
        if(btn!=null)
        {
            string sprite_id = mygui_ext.GetSpriteId(btn);
            return GetButtonSoundType(sprite_id);
        }

		return 0;
    }

    static int GetButtonSoundType(string sprite_id)
    {
        // Only sprite ids that start with common/ and appear in this list give type 1; null, empty
        // and all other ids give 0.
        if (string.IsNullOrEmpty(sprite_id)) return 0;
        if(sprite_id.StartsWith("common/"))
        {
            switch(sprite_id)
            {
                case "common/btn_01_di":
                case "common/btn_fenxiang":
                case "common/btn_gd":                case "common/btn_gou2":                case "common/btn_guanbi_b":                case "common/btn_hs_rongliang":                case "common/btn_invite":                case "common/btn_jia":                case "common/btn_jia10":                case "common/btn_jian":                case "common/btn_jian10":                case "common/btn_mi_bq":                case "common/btn_mi_ganb":                case "common/btn_mi_gx":                case "common/btn_mi_jh":                case "common/btn_mi_sj":                case "common/btn_mi_sz":                case "common/btn_mi_wh":                case "common/btn_mini":                case "common/btn_mini_g":                case "common/btn_mini_s":                case "common/btn_on":                case "common/btn_suo2":                case "common/btn_tic":                case "common/btn_use":                case "common/btn_xiangxi":                case "common/btn_xm":                case "common/btn_zjm_ganbi":                case "common/gang_fdj":                case "common/img_hs_tianjia":
                    return 1;
            }
        }
        return 0;
    }
}
