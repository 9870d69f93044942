/*
 * Base for game modules, which register themselves on construction in a global list kept in
 * creation order and a map keyed by concrete type, and expose empty lifecycle hooks.
 */
using System;
using System.Collections.Generic;

public abstract class ModuleBase {
	public static List<ModuleBase> ModuleList = new List<ModuleBase>();
	public static Dictionary<Type, ModuleBase> ModuleMap = new Dictionary<Type,ModuleBase>();

	public ModuleBase() {
		var type = GetType();
		if (ModuleMap.ContainsKey(type)) {
			Log.LogError("key exist! key:{0}", type);
		}

		ModuleList.Add(this);
		ModuleMap.Add(type, this);
	}

	public virtual void OnAppInit() {}

	public virtual void OnRestart() {}

	public virtual void OnPrepFirstEnterScene() {}

	public virtual void OnPostFirstEnterScene() {}

	public virtual void OnDayChange() {}

	public virtual void OnClearTmpData() {}
}
