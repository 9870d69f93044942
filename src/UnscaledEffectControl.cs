/*
 * Keeps child particle systems moving while the game is paused by advancing each emitting system
 * with unscaled frame time. The list, inactive children included, is gathered once.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnscaledEffectControl : MonoBehaviour {
	List<ParticleSystem> _ps_list;

	void LateUpdate() {
		if (Time.timeScale != 0) return;

		if (_ps_list == null) {
			_ps_list = new List<ParticleSystem>();
			gameObject.GetComponentsInChildren(true, _ps_list);
		}

		var dt = Time.unscaledDeltaTime;
		foreach(var p in _ps_list) {
			if (p != null && p.enableEmission) {
				p.Simulate(dt, false, false);
			}
		}
	}
}
