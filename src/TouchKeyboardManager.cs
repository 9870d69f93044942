/*
 * Opens the platform touch keyboard and forwards text changes to one callback; in the editor it
 * does nothing. Update must be polled every frame. It reports the text whenever it differs from
 * the last seen value, starting from the opening text, and drops the keyboard and callback once
 * the keyboard is no longer active.
 */
using UnityEngine;
using System;

public static class TouchKeyboardManager
{
    static TouchScreenKeyboard _kb;
    static Action<string> _callback;
    static string _text;

    public static void Open( string text, TouchScreenKeyboardType keyboardType, bool multiline, bool secure, string textPlaceholder, Action<string> callback )
    {
        if( Application.isEditor )
            return;
        _kb = TouchScreenKeyboard.Open( text, keyboardType, false, multiline, secure, false,textPlaceholder);
        _callback = callback;
        _text = text;
    }

    public static void Hide()
    {
        if( _kb != null )
        {
            _kb.active = false;
            Clear();
        }
    }

    static void Clear()
    {
        _kb = null;
        _callback = null;
        _text = null;
    }

    // should invoke in Update()
    public static void Update()
    {
        if( _kb == null )
            return;

        if( !_kb.active )
        {
            // The last edit made before the keyboard closed is still reported.
            if( _text != _kb.text )
                _callback( _kb.text );
            Clear();
            return;
        }

        if( _text != _kb.text )
        {
            _text = _kb.text;
            _callback( _text );
        }
    }
}
