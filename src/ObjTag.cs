/// <summary>
/// Holds fixed string names used to tag objects.
/// </summary>
public class ObjTag
{
	public const string CheckShader = "CheckShader";
	public const string ExportPrefab = "ExportPrefab";

    public const string Element = "Element";
    public const string Light = "Light";
}
