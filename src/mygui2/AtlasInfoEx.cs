/*
 * Wraps a packed sprite atlas from a downloaded item: Load reads the layout from the info asset
 * and the tex_N textures, then unloads the asset bundle and keeps only a weak reference to the
 * item. Sprites are cut from those textures on first request and cached by name, and Unload
 * destroys every cached sprite. IsValid and IsValidItem let callers check whether the item behind
 * the atlas is still alive and is the expected one.
 */
using System.Collections.Generic;
using resource;
using UnityEngine;

namespace mygui2 {
	class AtlasInfoEx {
		static Vector2 s_pivot = new Vector2(0.5f, 0.5f);
		/// <summary>
		/// Pixels per unit; atlases whose path contains -q2 use half, 50, so a 100-pixel-wide
		/// sprite spans two units instead of one.
		/// </summary>
		static float s_ppu = 100f;

		string _name;
		bool _is_q2;
		AtlasInfo _info;
		Texture2D[] _texs;
		System.WeakReference _item_ref;
		Dictionary<string, Sprite> _sprites;

		public bool IsValid {
			get {
				return _item_ref.IsAlive;
			}
		}

		public bool IsValidItem(DownloadItem item) {
			return _item_ref.Target == item;
		}

		public void CollectResUse(ResUseInfo info) {
			foreach(var tex in _texs) {
				info.AddObj(tex);
			}
		}

		public void Load(string name, DownloadItem item) {
			var info_ta = item.LoadObj("info") as TextAsset;
			var mem = new System.IO.MemoryStream(info_ta.bytes, writable:false);
			var br = new System.IO.BinaryReader(mem);

			_name = name;
			_is_q2 = item.RelPathname.Contains("-q2");
			_info = new AtlasInfo();
			_info.Read(br);
			_texs = new Texture2D[_info.NumTex];
			for (int i = 0; i < _texs.Length; ++i) {
				var tex = _texs[i] = item.LoadObj("tex_" + i) as Texture2D;
				Assert.AssertTrue(tex, null);
			}
			_item_ref = new System.WeakReference(item);
			_sprites = new Dictionary<string, Sprite>();
			// After this the item is held weakly, so IsValid becomes false once nothing else keeps
			// the item alive.
			item.UnloadAssetbundle();
		}

		public void Unload() {
			_info = null;
			_texs = null;
			_item_ref = null;

			foreach(var sprite in _sprites.Values) {
				Object.Destroy(sprite);
			}
			_sprites = null;
		}

		public Sprite GetSprite(string name) {
			Sprite ret;
			if (!_sprites.TryGetValue(name, out ret)) {
				ret = CreateSprite(_info, name, _texs, is_q2:_is_q2);
				if (ret != null) {
					ret.name = name;
					ret.hideFlags = HideFlags.DontSaveInEditor;
				} else {
					Log.LogError("GetSprite, cant find sprite:{0} in atlas:{1}, cur ui:{2}", name, _name, UIBundle2.CurrentBundleConfig);
				}
				// A null result is cached as well, so a missing sprite logs its error only once
				// per name.
				_sprites.Add(name, ret);
			}
			return ret;
		}

		public bool HasSprite(string name) {
			return _info.Get(name) != null;
		}

		public string[] GetAllSpriteNames() {
			return _info.GetAllNames();
		}

		public string Dump() {
			return _info.Dump();
		}

		static Sprite CreateSprite(AtlasInfo info, string name, Texture2D[] texs, bool is_q2) {
			var sprite_info = info.Get(name);
			if (sprite_info != null) {
				if (sprite_info.tex_idx >= texs.Length) {
					Log.LogError("CreateSprite, name:{0}, tex_idx:{1}, tex_count:{2}, info:{3}", name, sprite_info.tex_idx, texs.Length, info.Dump());
					return null;
				}

				var tex = texs[sprite_info.tex_idx];

				try {
					float ppu = is_q2 ? (s_ppu / 2) : s_ppu;
					// Every sprite is centred, with no extrusion, a full-rectangle mesh and the
					// border stored for its region.
					var ret = Sprite.Create(tex, sprite_info.rect, s_pivot, ppu, extrude:0, meshType:SpriteMeshType.FullRect, border:sprite_info.border);
					return ret;
				} catch (System.Exception e) {
					Log.LogError("CreateSprite failed, info:{0}, err:{1}", info, e.Message);
				}
			}
			return null;
		}
	}
}
