/*
 * Declares a marker attribute for views, and a record holding an on-screen flag's id, type,
 * parameter and placement.
 */
using UnityEngine;

namespace mygui2
{
	//继承该类的view类UIManager在关闭界面时不会ClearView
	public class UIDontClear : System.Attribute
	{
	}

    public class FlagInfo
    {
        public string id;
        public string go_name;
        public FlagType type;
        public object param;
        public bool click_hide;
        public Vector2 offset;
    }
}
