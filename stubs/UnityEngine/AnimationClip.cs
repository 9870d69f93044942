/*
 * Stand-in for the engine's AnimationClip: a named clip of a given length. A clip asset (`.anim`)
 * is a text file holding the clip's length in seconds.
 */
using System.Globalization;
using System.Text;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public AnimationClip() { }

        /// <summary>Seconds.</summary>
        public float length { get; private set; }

        /// <summary>Called by the asset loader with the `.anim` file's bytes.</summary>
        internal void LoadAssetData(byte[] data)
        {
            length = float.Parse(Encoding.UTF8.GetString(data).Trim(), CultureInfo.InvariantCulture);
        }
    }
}
