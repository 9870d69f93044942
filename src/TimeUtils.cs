/*
 * Keeps a client clock anchored at Init from DateTime.Now plus Unity real time, and turns it into
 * server time with an offset measured by SetServerTime. UpdateFrame caches that frame's client and
 * server milliseconds, which GetServerTimeMs and GetGameTimeMs read. So Init must run first,
 * SetServerTime must run before server values mean anything, and UpdateFrame must run each frame.
 * DateTimes built here are server wall-clock values, shifted by the server timezone in hours from
 * a 1970 base. It also formats durations and dates, checks the client clock rate against the
 * server's, limits how often keyed actions pass, and sets Unity's time scale.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public static class TimeUtils
{
    // 客户端->服务器时间差
    // 客户端时间(ticks) + _server_time_add_tick = 服务器时间
    // 客户端时间(ms) + _server_time_add_ms = 服务器时间
    public const long TicksPerMs = TimeSpan.TicksPerMillisecond;
    /// <summary>
    /// Round trip in milliseconds, measured by SetServerTime or set directly by SetDelay.
    /// </summary>
    public static long NetDelay;

    static long _start_tick;
    static float _start_time;
    /// <summary>
    /// Base for all stamps; GetServerTick and GetServerTimeSecByDateTime measure from it.
    /// </summary>
    static DateTime _server_base_time = new DateTime( 1970, 1, 1 );
    static long _frame_client_time_tick;
    static long _frame_client_time_ms;
    static long _frame_server_time_ms;
    public static bool UseLocalGameTime = false;   // 是否使用本地时间，而不是服务器时间
    static int _server_timezone;
    static long _server_time_add_ms;
    static long _server_time_add_tick;

    /// <summary>
    /// Pairs one DateTime.Now reading with Time.realtimeSinceStartup. Later client times add
    /// elapsed real time to this pair, so changing the device clock after Init does not move them.
    /// </summary>
    public static void Init()
    {
        _start_tick = DateTime.Now.Ticks;
        _start_time = Time.realtimeSinceStartup;
    }

    public static long GetClientTimeTicks()
    {
        float t = Time.realtimeSinceStartup - _start_time;
        // Elapsed time is cut to whole milliseconds: 1.2345 seconds becomes 1234 ms, or 12,340,000
        // ticks.
        long add_ticks = (int)( t * 1000 ) * TicksPerMs;
        return _start_tick + add_ticks;
    }

    public static long GetClientTimeMs()
    {
        return GetClientTimeTicks() / TicksPerMs;
    }

    public static int GetClientPassSec()
    {
        long now = GetClientTimeTicks();
        long pass = now - _start_tick;
        long pass_sec = pass / TicksPerMs / 1000;
        return ( int )( pass_sec );
    }

    /// <summary>
    /// Readers of server and game time see these cached values until the next call.
    /// </summary>
    public static void UpdateFrame()
    {
        _frame_client_time_tick = GetClientTimeTicks();
        _frame_client_time_ms = _frame_client_time_tick / TicksPerMs;
        _frame_server_time_ms = _frame_client_time_ms + _server_time_add_ms;
    }

    public static long GetServerTimeMs()
    {
        return _frame_server_time_ms;
    }

    public static int GetServerTimeSec()
    {
        return ( int )( _frame_server_time_ms / 1000 );
    }

    // 设置服务器时间
    public static void SetServerTime( long client_send_ms, long server_send_ms, int timezone )
    {
        // Example: the request is sent at client 1000 ms and the reply is read at 1200 ms with
        // server stamp 5000 ms. NetDelay is then 200, the server is assumed to be at 5100 now, and
        // the ms offset becomes 3900.
        long client_recv_ticks = GetClientTimeTicks();
        long client_recv_ms = client_recv_ticks / TicksPerMs;
        NetDelay = client_recv_ms - client_send_ms;

        long fmt_server_send_ms = server_send_ms + NetDelay / 2;

        long server_recv_ticks = GetServerTick( fmt_server_send_ms, timezone );

        _server_timezone = timezone;
        // The ms offset has no timezone in it. The tick offset includes the timezone shift, so
        // DateTimes built from client ticks show server wall-clock time.
        _server_time_add_ms = fmt_server_send_ms - client_recv_ms;
        _server_time_add_tick = server_recv_ticks - client_recv_ticks;
    }

    public static int get_server_timezone()
    {
        return _server_timezone;
    }

    // 设置延迟参数
    public static void SetDelay( int delay_ms )
    {
        NetDelay = delay_ms;
    }
    /// <summary>
    /// Milliseconds after the 1970 base plus timezone hours, returned as ticks; timezone 8 adds
    /// 28,800,000 ms.
    /// </summary>
    static long GetServerTick( long server_ms, int timezone )
    {
        long local_ms = server_ms + timezone * 3600 * 1000;
        long local_ticks = local_ms*TicksPerMs;
        return _server_base_time.Ticks + local_ticks;
    }

    public static long GetGameTimeMs()
    {
        // Local mode uses scaled Time.time, so in that mode game time follows Time.timeScale.
        return UseLocalGameTime ? ( long )( UnityEngine.Time.time * 1000 ) : _frame_server_time_ms;
    }

    public static int GetGameTimeSec()
    {
        return ( int )( GetGameTimeMs() / 1000 );
    }

    /// <summary>
    /// Moves the game clock by server_ms minus this frame's server time; a stamp 2000 ms ahead maps
    /// to game time now plus 2000.
    /// </summary>
    public static long ServerTime2GameTimeMs( long server_ms )
    {
        long diff = server_ms - GetServerTimeMs();
        return GetGameTimeMs() + diff;
    }

    public static float ServerTime2UnityTime( long server_ms )
    {
        long diff = server_ms - GetServerTimeMs();
        return ( Time.time + diff / 1000.0f );
    }

    // 获取具体到ms的服务器时间(根据本地时间推算, 读取出来的可能不准确)
    public static DateTime GetServerTimeAsDateTime()
    {
        // Uses live client ticks rather than the frame cache, so it can differ from
        // GetServerTimeMs within a frame.
        long tmp_ticks = GetClientTimeTicks() + _server_time_add_tick;
        return new DateTime( tmp_ticks );
    }

    public static DateTime GetServerTimeAsDateTime_AtMs( long server_ms )
    {
        long tmp_ticks = GetServerTick( server_ms, _server_timezone );
        return new DateTime( tmp_ticks );
    }

    public static DateTime GetServerTimeAsDateTime_AtSec( int server_sec )
    {
        // 1000L keeps the multiply in long; an int would overflow past about 2.1 million seconds.
        long server_ms = server_sec * 1000L;
        return GetServerTimeAsDateTime_AtMs( server_ms );
    }

    public static DateTime GetServerTimeAsDateTime_Offset( long offset_ms )
    {
        long tmp_ticks = GetClientTimeTicks() + _server_time_add_tick + offset_ms *TicksPerMs;
        return new DateTime( tmp_ticks );
    }

    public static int GetServerTimeSecByDateTime( DateTime dt )
    {
        long ticks = dt.Ticks;
        // Reverses GetServerTick at second precision by taking the timezone hours back out.
        long sec = ( ticks - _server_base_time.Ticks ) / TicksPerMs / 1000;
        sec = sec - ( _server_timezone * 3600 );
        return (int)sec;
    }

    public static DateTime GetTimeFromStamp( long stamp )
    {
        // The stamp is seconds after the 1970 base, and adding timezone hours gives server
        // wall-clock time; stamp 0 with timezone 8 is 1970-01-01 08:00.
        TimeSpan ts = new TimeSpan( _server_timezone, 0, 0 );
        var dt = _server_base_time.AddSeconds( stamp ) + ts;
        return dt;
    }

    // 检查速度
    static long _ts_last_send = 0;// 上次通知服务器的本地时间
    static long _ts_last_recv = 0;// 上次收到服务器的本地时间
    static long _ts_last_server = 0;// 上次收到服务器的服务器时间
    public static void ResetTimeSpeed()
    {
        long nil_val = 0;
        _ts_last_server = nil_val;
        _ts_last_recv = nil_val;
        _ts_last_send = nil_val;
    }

    /// <summary>
    /// Compares the client milliseconds from the last receive to this send with the server's
    /// elapsed time over the same step. A ratio above 1.01 logs a report and returns false; for
    /// example, a client gap of 1020 against a server gap of 1000 gives 1.02 and fails. The check
    /// always passes while no send time is recorded (the first call, or after ResetTimeSpeed), when
    /// the client gap is 10 ms or less, or when server time has not increased.
    /// </summary>
    public static bool CheckTimeSpeed( long time_send, long time_server )
    {
        bool check_success = true;

        long now_recv = GetClientTimeMs();

        long last_send = _ts_last_send;
        long last_recv = _ts_last_recv;

        long c_send = time_send;
        long c_recv = now_recv;
        float c_diff = c_send - last_recv;

        float s_diff = time_server - _ts_last_server;
        if( last_send != 0 && c_diff > 10 && s_diff > 0 )
        {
            float rate = c_diff / s_diff;

            if( rate > 1.01f )
            {
                check_success = false;
                Log.LogError("[REPORT]time speed error!  client_times:{0},{1},{2},{3}, server_times:{4},{5}, client_pass:{6}, server_pass:{7}, pass_rate:{8}"
                    , last_send, last_recv, c_send, c_recv
                    , _ts_last_server, time_server, c_diff, s_diff, rate );
            }
        }

        // 记录
        _ts_last_send = time_send;
        // Recorded on every call, pass or fail, so each check covers only the last step.
        _ts_last_recv = now_recv;
        _ts_last_server = time_server;
        return check_success;
    }
    
    public static long ToStampByTimeStr( string time_str )
    {
        // Joins today's server date with time_str, parses the result, and returns whole seconds
        // after the 1970 base; the timezone hours are not removed.
        return ( long )( DateTime.Parse(Format_Date(GetServerTimeAsDateTime()) + " " + time_str) - _server_base_time).TotalSeconds;
    }

    // string format
    public const string DATE_TIME_FORMAT = "yyyy-MM-dd HH:mm:ss";
    public static string ToDateTimeStr( this DateTime dt )
    {
        return dt.ToString( DATE_TIME_FORMAT );
    }

    public static string ToTimeStr( this DateTime dt )
    {
        return dt.ToString( "HH:mm:ss" );
    }
    
    // 兼容性：2014.12.12 23:58:17 -> DateTime
    public static DateTime Parse_DateTime( string str )
    {
        return DateTime.Parse( str );
    }

    public static string Format_Date( DateTime dt )
    {
        return string.Format( "{0:yyyy-MM-dd}", dt );
    }

    public static string Format_DateTime( DateTime dt )
    {
        return string.Format( "{0:yyyy-MM-dd HH:mm:ss}", dt );
    }

    public static string Format_MonthTime_ServerSec(int server_time_sec)
    {
        long target_time_ms = server_time_sec * 1000L;
        DateTime target_time = GetServerTimeAsDateTime_AtMs(target_time_ms);

        return string.Format("{0:MM-dd HH:mm:ss}", target_time);
    }

    public static string Format_DateTime_ServerSec( int server_time_sec )
    {
        long target_time_ms = server_time_sec * 1000L;
        DateTime target_time = GetServerTimeAsDateTime_AtMs( target_time_ms );
        return string.Format( "{0:yyyy-MM-dd HH:mm:ss}", target_time );
    }

    public static string Format_DateHour( DateTime dt )
    {
        return string.Format( "{0:HH:mm:ss}", dt );
    }

    /// <summary>
    /// Minutes and seconds without padding: 125 gives 2'5" and 45 gives 45"; negatives become 0.
    /// </summary>
    public static string Format_Time_Sec_XX( int sec )
    {
        if( sec < 0 )
            sec = 0;

        if( sec >= 60 )
        {
            return (sec / 60) + "'" + ( sec % 60 ) + "\"";
        }
        else
        {
            // 1 分钟内就用秒表示
            return sec + "\"";
        }
    }

    /// <summary>
    /// With hasHour, 3725 gives 01:02:05. Without it, minutes are not capped, so 3725 gives 62:05.
    /// </summary>
    public static string Format_Time_By_Seconds( int seconds, bool hasHour )
    {
        if( seconds < 0 )
            seconds = 0;

        if( hasHour )
        {
            int hour = seconds / 3600;
            seconds -= hour * 3600;
            int min = seconds / 60;
            seconds -= min * 60;
            return string.Format( "{0:D2}:{1:D2}:{2:D2}", hour, min, seconds );
        }
        else
        {
            int min = seconds / 60;
            seconds -= min * 60;
            return string.Format( "{0:D2}:{1:D2}", min, seconds );
        }
    }

    /// <summary>
    /// Adds the hour field only when at least one full hour remains: 3725 gives 01:02:05 and 125
    /// gives 02:05.
    /// </summary>
    public static string Format_Time_By_Seconds( int seconds )
    {
        if( seconds < 0 )
            seconds = 0;

        int hour = seconds / 3600;
        seconds -= hour * 3600;
        int min = seconds / 60;
        seconds -= min * 60;

        if( hour > 0 )
            return string.Format( "{0:D2}:{1:D2}:{2:D2}", hour, min, seconds );
        else
            return string.Format( "{0:D2}:{1:D2}", min, seconds );
    }

    /// <summary>
    /// Picks a Lang label key by comparing datetime with the current server time. It checks, in
    /// order: later within two days with a calendar-day gap of 1 or 2, earlier within two days with
    /// a gap of 1, then an exact match. Otherwise it compares year, month and day against the
    /// device clock DateTime.Now and passes the day, month or year as arguments. HH:mm is always
    /// appended after two spaces.
    /// </summary>
    public static string DateTimeToDisplayStr( DateTime datetime )
    {
        DateTime now = GetServerTimeAsDateTime();
        string str = "";
        if( datetime> now && (datetime-now).TotalDays<2 && (datetime.Date-now.Date).Days == 1 )
        {
            str = Lang.GetString( "datetime_006" );
        }
        else if (datetime > now && (datetime - now).TotalDays < 3 && (datetime.Date - now.Date).Days == 2 )
        {
            str = Lang.GetString( "datetime_007" );
        }
        else if( datetime < now && ( now - datetime ).TotalDays < 2 && ( now.Date - datetime.Date ).Days == 1 )
        {
            str = Lang.GetString( "datetime_002" );
        }
        else if( datetime.Day == now.Day && ( datetime - now ).TotalDays == 0 )
        {
            str = Lang.GetString( "datetime_001" );
        }
        else if( datetime.Year == DateTime.Now.Year )
        {
            if( datetime.Month == DateTime.Now.Month )
            {
                if( datetime.Day == DateTime.Now.Day )
                {
                    str = Lang.GetString( "datetime_001" );//今天
                }
                else
                {
                    str = Lang.GetString( "datetime_003" , datetime.Day );
                }
            }
            else
            {
                str = Lang.GetString( "datetime_004" , datetime.Month , datetime.Day );
            }
        }
        else
        {
            str = Lang.GetString( "datetime_005", datetime.Year , datetime.Month , datetime.Day );
        }

        str = str + "  " + string.Format( "{0:d2}:{1:d2}", datetime.Hour, datetime.Minute );
        return str;
    }

    // key必须是值相等的类型不可用结构类型(会产生gc)
    static Dictionary<object, int> _freq_last_times = new Dictionary<object, int>();

    // 判断频率
    public static bool CheckFreq( object key, int duration )
    {
        // 首次，直接判断频率
        int t = 0;
        // A key never seen counts as last passed at 0 ms, so it passes once Time.time in ms
        // reaches duration.
        bool ret = _freq_last_times.TryGetValue( key, out t );
        if( !ret )
            t = 0;

        int now = (int)(Time.time*1000);
        int offset = now - t;
        // Example: duration 3000, last pass 10000 and now 11200 give sub 1800, so the call fails
        // with a wait of 2 seconds. The stored time changes only on a pass.
        int sub = duration - offset;
        if( sub <= 0 )
        {
            // 更新时间
            _freq_last_times[key] = now;
            return true;
        }
        else
        {
            CheckFreq_LastWaitTimeSec = Mathf.CeilToInt(sub/1000.0f);
            return false;
        }
    }
    /// <summary>
    /// Written only when CheckFreq fails, so it keeps the last failure's value after later passes.
    /// </summary>
    public static int CheckFreq_LastWaitTimeSec;

    // time scale
    public static void ResumeTimeScale()
    {
        if( Time.timeScale != 1 )
        {
            Log.LogGameState( "ResumeTimeScale, scale:{0}", 1 );
            Time.timeScale = 1;
        }
    }

    public static void SetTimeScale( float scale )
    {
        if( Time.timeScale != scale )
        {
            Log.LogGameState( "SetTimeScale, scale:{0}", scale );
            Time.timeScale = scale;
        }
    }

    /// <summary>
    /// Turns the stamp into server wall-clock time and compares it against midnight of the current
    /// server date.
    /// </summary>
    public static bool isBeforeToday( long dtime)
    {
        DateTime ctime = TimeUtils.GetTimeFromStamp(dtime);
        DateTime now = TimeUtils.GetServerTimeAsDateTime();
        DateTime today = new DateTime(now.Year, now.Month, now.Day, 0, 0 ,0 , 0);
        return ctime < today;
    }

    /// <summary>
    /// True when both fall on the same calendar day, whatever the hour.
    /// </summary>
    public static bool isSameToday(long dtime)
    {
        DateTime ctime = TimeUtils.GetTimeFromStamp(dtime);
        DateTime now = TimeUtils.GetServerTimeAsDateTime();
        DateTime today = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, 0);
        DateTime ctoday = new DateTime(ctime.Year, ctime.Month, ctime.Day, 0, 0, 0, 0);
        return ctoday == today;
    }
}
