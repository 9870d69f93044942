/*
 * Carries the far and near light-map textures of one light-map slot on a GameObject, which
 * LightmapEntry.SetData turns into a LightmapData.
 */
using UnityEngine;

namespace resource
{
    public class LightmapDataBehaviour : MonoBehaviour
    {
        public Texture2D far;
        public Texture2D near;
    }
}
