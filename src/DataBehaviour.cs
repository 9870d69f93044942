/*
 * String data a view attaches to a UI object (ini lines such as "sound=1").
 */
using UnityEngine;

public class DataBehaviour : MonoBehaviour
{
    public string str_data;
}
