/*
 * Collects log lines indented by call depth relative to where Reset ran, and Dump writes them out
 * through Log.LogInfo. AddLog called from the method that called Reset gets no indent, and each
 * deeper call adds one "|  ". Nothing is recorded unless Reset enabled it.
 */
using UnityEngine;
using System.Text;
using System.Diagnostics;

public class Trace
{
    bool _enable;
    StringBuilder _sb;
    int _start_count;

    public void Reset( bool bEnable )
    {
        _enable = bEnable;
        if( _enable )
        {
            _sb = new StringBuilder();

            // clear
            StackTrace trace = new StackTrace();
            _start_count = trace.FrameCount;
        }
    }

    public void AddLog( string fmt, params object[] args )
    {
        if( !_enable )
            return;

        StackTrace trace = new StackTrace();
        int tab = trace.FrameCount - _start_count;

        for( int i = 0; i < tab; ++i )
            _sb.Append( "|  " );

        _sb.AppendFormat( fmt, args );
        _sb.AppendLine();
    }

    public void Dump()
    {
        if( !_enable )
            return;

        string str = _sb.ToString();
        Log.LogInfo( str );
    }
}
