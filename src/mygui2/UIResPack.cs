/*
 * Resource pack for UI that, once everything has loaded, registers downloads under atlas/ as
 * atlases and under icons/ as textures in UIResPool; other items are left alone.
 */
using resource;

namespace mygui2 {
	public class UIResPack : ResPack {
		public UIResPack(bool is_fastest) : base(is_fastest) {
		}
		
		protected override void OnLoaded () {
			foreach(var item in _items) {
				var rel_path = item.RelPathname;
				if (rel_path.StartsWith("atlas/")) {
					UIResPool.AddAtlas(item);
				} else if (rel_path.StartsWith("icons/")) {
					UIResPool.AddTexture(item);
				}
			}
		}
	}
}
