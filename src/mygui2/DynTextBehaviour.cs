/*
 * Refreshes a Text from a callback on a timer: Update calls the handler at most once per time_wait
 * seconds. The first call comes on the first Update after Init, since the next time starts at
 * zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace mygui2 {
	[RequireComponent(typeof(Text))]
	public class DynTextBehaviour : MonoBehaviour {
		Text _text;
		GetDynTextHandler _handler;
		object _data;
		float _time_wait;
		float _time_next;

		public void Init(GetDynTextHandler handler, object data, float time_wait) {
			_text = GetComponent<Text>();
			_handler = handler;
			_data = data;
			_time_wait = time_wait;
			_time_next = 0;
		}

		void Update() {
			if (Time.time >= _time_next) {
				_time_next = Time.time + _time_wait;
				_text.text = _handler(_text, _data);
			}
		}
	}
}
