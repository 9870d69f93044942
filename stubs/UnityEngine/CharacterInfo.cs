/*
 * Stand-in for the engine's CharacterInfo (old generation, with `width` as the advance): the
 * metrics of one glyph of a font.
 */

namespace UnityEngine
{
    public struct CharacterInfo
    {
        /// <summary>The character.</summary>
        public int index;

        /// <summary>Horizontal advance in pixels.</summary>
        public float width;
    }
}
