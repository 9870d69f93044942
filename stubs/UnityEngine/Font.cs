/*
 * Stand-in for the engine's Font: a font with a glyph for every character, so each lookup
 * succeeds with a positive advance (half an em for ASCII, a full em otherwise).
 */

namespace UnityEngine
{
    public class Font : Object
    {
        /// <summary>Pixels per em of the glyph metrics.</summary>
        const int Em = 16;

        public Font() { }

        /// <summary>Every glyph is available already, so nothing has to be rendered into the font texture.</summary>
        public void RequestCharactersInTexture(string characters) { }

        public bool GetCharacterInfo(char ch, out CharacterInfo info)
        {
            info = new CharacterInfo { index = ch, width = ch < 128 ? Em / 2 : Em };
            return true;
        }
    }
}
