/*
 * Hands out one shared screen capture through reference-counted handles: a handle adds one
 * reference the first time its Texture is read and drops it once on Release, so repeated reads or
 * releases count only once. A capture is taken when the count rises from zero or the type changes.
 */
using UnityEngine;

public class Screenshot {
	ScreenshotType _type;
	State _state = State.None;

	enum State {
		None,
		Used,
		Released,
	}

	public Screenshot(ScreenshotType type) {
		_type = type;
	}

	public void Release () {
		if (_state == State.Used) {
			_state = State.Released;
			DecRef();
		}
	}

	public RenderTexture Texture {
		get {
			if (_state == State.None) {
				_state = State.Used;
				AddRef(_type);
			}
			return _rt;
		}
	}

	static RenderTexture _rt;
	static ScreenshotType _cap_type;
	static int _ref_count;

	static void AddRef(ScreenshotType type) {
		// A different type re-captures into the same shared texture, so earlier handles then see
		// the new image.
		if (_ref_count == 0 || _cap_type != type) {
			_cap_type = type;
			CaptureScreen();
		}

		++_ref_count;
	}

	static void DecRef() {
		--_ref_count;
		if (_ref_count == 0) Destroy();
	}

	static void CaptureScreen() {
		if (_rt == null) {
			_rt = RenderTextureUtils.Create("Screenshot", Screen.width, Screen.height, useMipMap:false, scale:0.75f);
		}

		var cam = CameraUtils.main;
		if (_cap_type == ScreenshotType.SceneOrUI && mygui2.UIManager.HideScene) cam = mygui2.UIManager.RootCamera;
		if (cam != null) {
			CameraUtils.CaptureScreenshot(_rt, cam);
		}
	}

	static void Destroy() {
		Object.Destroy(_rt);
		_rt = null;
	}
}
