/*
 * Computes the current text of a Text for DynTextBehaviour, from the data it was given.
 */
using UnityEngine.UI;

namespace mygui2
{
    public delegate string GetDynTextHandler(Text text, object data);
}
