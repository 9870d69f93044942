/*
 * Picks default quality settings from device memory, CPU count and screen size, and turns off fog
 * on some iPad models. Results are computed on first read and cached in nullable fields.
 */
using UnityEngine;
using resource;

public static class QualityUtils
{
	private static bool? _is_low_mem    = null;
	private static bool? _support_fog   = null;

	public static bool IsLowMem 
	{
		get 
		{
			if( _is_low_mem == null )
			{
				int hi_sys_mem, hi_gra_mem;
				// Unity reports memory in MB. Android needs 1300 MB of system memory and other
				// platforms need 800 MB, with 100 MB of graphics memory on both.
				if (BaseApp.IsAndroid)
				{
					hi_sys_mem = 1300;
					hi_gra_mem = 100;
				} else
				{
					hi_sys_mem = 800;
					hi_gra_mem = 100;
				}
				_is_low_mem = ( !IsHighMem(hi_sys_mem, hi_gra_mem) );

				// In the editor, a config field can force low-memory mode on, but it can never
				// switch it off.
				if (Application.isEditor)
				{
					if (ReflectionUtils2.GetFieldValue<bool>(App.config, "_is_low_mem", false))
					{
						_is_low_mem = true;
					}
				}
			}
			return _is_low_mem.Value;
		}
	}

	static bool IsHighMem(int hi_sys_mem, int hi_gra_mem)
	{
		var sys  = SystemInfo.systemMemorySize;
		var gra  = SystemInfo.graphicsMemorySize;
		var yes = (sys >= hi_sys_mem && gra >= hi_gra_mem);
		return yes;
	}

	public static bool SupportFog 
	{
		get 
		{
			if( _support_fog == null )
			{
				_support_fog = true;

				// This is a prefix match, so every model name starting with "iPad2" loses fog.
				if( StringUtils.StartsWith(SystemInfo.deviceModel,"iPad2") )
				{
					_support_fog = false;
				}
			}
			return _support_fog.Value;
		}
	}

	public static int GetDefaultQualityLevel()
	{
		// A low-memory device always gets 1. Otherwise the level depends on core count: 4 or more
		// cores give 3, 2 or 3 cores give 2, and fewer give 1.
		if (IsLowMem)
		{
			return 1;
		}
		else
		{
			if (SystemInfo.processorCount >= 4)
			{
				return 3;
			}
			else if (SystemInfo.processorCount >= 2)
			{
				return 2;
			}
			return 1;
		}
	}

	public static int GetDefaultTextureQuality()
	{
		if (UnityEngine.Application.isEditor)
		{
			return 1;
		}

		// getdef_tq : get default texture quality
		var getdef_tq = 2;

		// Uses the longer side, so portrait and landscape count the same. For example, 1136x640 on
		// a device that is not low-memory gives 1, while 960x640 keeps 2.
		var hi_rr = Mathf.Max(Screen.width, Screen.height);

		// 1000x640 or 1136x640 或更高的分辨率, 就降一级材质质量
		if( hi_rr >= 1000 )
		{
			if (IsLowMem)
			{
				// A low-memory device stays at 2, unless this channel is on Android and the device
				// still has at least 800 MB of system memory.
				var use_low_mem_to_124x144512m      = (BuilderConfig.ly_name == "tw_kl" && BaseApp.IsAndroid);
				if (use_low_mem_to_124x144512m)
				{
					if (IsHighMem(800, 100))
					{
						getdef_tq = 1;
					}
				}
			}
			else
			{
				getdef_tq = 1;
			}
		}
		return getdef_tq;
	}

	/// <summary>
	/// Sets the bias on every downloaded Texture2D that has mipmaps, and logs the name, size and
	/// mipmap count of each one.
	/// </summary>
	public static void DebugSetMipmapBias(float mipmap_bias)
	{
		var sb = new System.Text.StringBuilder();
		sb.AppendFormat("DebugSetMipmapBias, mipmap_bias:{0}\n", mipmap_bias);
		var all_res = DownloadManager.DebugGetAllDownloads();
		foreach(var item in all_res)
		{
			var tex2d = item.LoadedMainObj as Texture2D;
			if (tex2d != null && tex2d.mipmapCount > 0)
			{
				sb.AppendFormat("  tex:{0}, size:{1}x{2}, mipmapCount:{3}\n", tex2d.name, tex2d.width, tex2d.height, tex2d.mipmapCount);
				tex2d.mipMapBias = mipmap_bias;
			}
		}
		Log.LogInfo(sb.ToString());
	}

}
