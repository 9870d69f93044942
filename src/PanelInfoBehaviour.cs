/*
 * Marks a panel's root object and leads from it to the panel info.
 */
using UnityEngine;

public class PanelInfoBehaviour : MonoBehaviour
{
    public PanelInfo info;
}
