/*
 * Loads the prefab for a UILogic in the background while its object is enabled and hands the built
 * object to the logic once. Bind stores the resource and starts loading if already enabled;
 * disabling stops the task and tells the logic, and re-enabling restarts loading if nothing is
 * loaded. Unload returns the built object to UIBundle2, and Unbind also detaches the logic,
 * allowing another Bind.
 */
using System;
using System.Collections;
using UnityEngine;
using resource;

namespace mygui2 {
	class UILogicLoader : MonoBehaviour {
		UILogic _logic;
		string _res_id;
		bool _add_canvas;
		bool _is_loaded;
		UIBundle2 _bundle;
		GameObject _go;
		bool _enabled;
		Task _task;

		void OnEnable() {
			_enabled = true;
			if (_logic != null && !_is_loaded) {
				StartLoad();
			}
		}

		void OnDisable() {
			_enabled = false;
			StopLoad();
			if (_logic != null) {
				_logic.OnLoader_Hide();
			}
		}

		void OnLoad(UIBundle2 bundle, GameObject go) {
			if (_is_loaded) return;
			// A null build leaves the loader unloaded, so a later enable tries again.
			if (go == null) return;

			_is_loaded = true;
			_bundle = bundle;
			_go = go;
		
			_logic.OnLoader_Load(go);
		}

		public void Bind(UILogic logic, string res_id, bool add_canvas) {
			if (_logic != null) throw new Exception("already bind!");
			_logic = logic;
			_res_id = res_id;
			_add_canvas = add_canvas;

			if (_enabled) {
				StartLoad();
			}
		}

		public void Unbind() {
			StopLoad();
			Unload();
			
			_logic = null;
			_res_id = null;
			_add_canvas = false;
		}

		public void Unload () {
			StopLoad();

			if (_is_loaded) {
				_is_loaded = false;
				UIBundle2.Unload(_go);
				
				_bundle = null;
				_go = null;
			}
		}

		void StartLoad() {
			if (_task == null) _task = new Task(true);
			_task.Start(_LoadDepends());
		}

		void StopLoad() {
			if (_task != null) {
				_task.Stop();
			}
		}

		IEnumerator _LoadDepends () {
			// For example, a res_id of Panels/Bag.prefab gives the bundle name ui_bag.
			var res_name = "ui_" + System.IO.Path.GetFileNameWithoutExtension(_res_id).ToLower();
			
			var bundle = BundleManager.GetBundle<UIBundle2>(res_name, is_high_pri:true);
			yield return null;
			while (!bundle.IsDone) {
				yield return null;
			}
			
			// The build is deferred for as long as FrameTime reports a timeout.
			while (FrameTime.IsFrameTimeout) {
				yield return null;
			}
			
			var go = bundle.Build() as GameObject;
			OnLoad(bundle, go);
		}
	}
}
