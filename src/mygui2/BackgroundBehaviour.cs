/*
 * Makes a panel background clickable: Init adds a Button with no visual transition, and only Click
 * events are forwarded to the owning panel. Init must run before any click, as the handler uses
 * the stored panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace mygui2 {
	public class BackgroundBehaviour : UIBehaviour, IUIEventListener {
		MyPanel2 _panel;

		public void Init(MyPanel2 p) {
			_panel = p;

			// add click component
			var btn_click = gameObject.AddComponent<Button>();
			btn_click.transition = Selectable.Transition.None;
		}

		public void HandleEvent(UIBehaviour sender, string type, UIEventData eventData) {
			switch(type) {
			case "Click": {
				_panel.HandleEvent(sender, type, eventData);
				break;
			}
			}
		}
	}
}
