/*
 * Plays one cached visual effect under its object: PlayEffect starts a coroutine that Update steps
 * by hand, taking an instance from SimpleEffect's cache or building it once its bundle is done,
 * then parenting and binding it. Starting another effect or freeing the item first returns the
 * current instance to the cache.
 */
using UnityEngine;
using System.Collections;

public class ItemEffect : MonoBehaviour, IItemCacheListener {
	IEnumerator _task;
	string _res_name;
	GameObject _go;

	void _Clear() {
		_task = null;
		if (_go != null) {
			SimpleEffect.AddToCache(_res_name, _go);
			_res_name = null;
			_go = null;
		}
	}

	public void OnFreeItem() {
		_Clear();
		DestroyImmediate(gameObject);
	}

	public void PlayEffect(string res_id) {
		_Clear();
		_task = _PlayEffect(res_id);
	}

	void Update() {
		// The coroutine advances only while this component updates and is dropped once MoveNext
		// reports it finished.
		if (_task == null || !_task.MoveNext()) _task = null;
	}

	IEnumerator _PlayEffect (string res_id) {
		var res_name = resource.PrefabBundle.GetResName(res_id);
		var go = SimpleEffect.GetFromCache(res_name);
		if (go == null) {
			var bundle = resource.BundleManager.GetBundle<resource.PrefabBundle>(res_name);
			while(!bundle.IsDone) {
				yield return null;
			}
			go = bundle.Build() as GameObject;
			if (go == null) {
				yield break;
			}
		}

		go.SetParent(gameObject);
		go.SetActive(true);

		var eft = go.GetOrCreateComponent<UIEffectBehaviour>();
		eft.Bind();

		_res_name = res_name;
		_go = go;
	}
}
