/*
 * Module base for data holders that fills a field named control with the registered module of that
 * field's type.
 */
using System.Reflection;

public abstract class Model : ModuleBase {
	public Model() : base() {
		var info = GetType().GetField("control", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
		if (info == null) return;

		var obj = ModuleMap[info.FieldType];
		info.SetValue(this, obj);
	}
}
