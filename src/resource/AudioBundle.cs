/*
 * Serves one downloaded sound clip, with the config naming the single download item; resource
 * names follow the pattern "ac_" plus the numeric id.
 */
using UnityEngine;

namespace resource
{
    public class AudioBundle : resource.BaseBundle
    {
        public AudioBundle(string config, bool is_fastest)
            : base(config, is_fastest,  false)
        {

        }

        private resource.DownloadItem item = null;

        public string GetRelPathname()
        {
            // Valid only after CollectAllItems has set item.
            return item.RelPathname;
        }

        protected override bool CollectAllItems()
        {
            item = AddDownload(_config);

            return true;
        }

        protected override Object OnBuild()
        {
            Object obj = item.MainObj;
            return obj;
        }

        public AudioClip Clip
        {
            get
            {
                // Each access reads the item's main object again and yields null if it is not an
                // AudioClip.
                return OnBuild() as AudioClip;
            }
        }

        public static string GetResName(int id)
        {
            // For id 12 this returns "ac_12".
            return "ac_" + id;
        }

    }
}
