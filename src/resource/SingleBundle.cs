/*
 * Loads a single asset whose config string is its only download; building returns that download's
 * main object directly, without instantiating it.
 */
using UnityEngine;

namespace resource
{
	public class SingleBundle : BaseBundle {
		public DownloadItem item;

		public SingleBundle(string config, bool is_fastest) : base(config, is_fastest, false)
		{
		}

		protected override bool CollectAllItems()
		{
			item = AddDownload(_config);
			return true;
		}

		protected override Object OnBuild()
		{
			Object res = item.MainObj;
			return res;
		}

	}
}
