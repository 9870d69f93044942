/*
 * The material variants an AnimatBundle builds for a character: low, high and see-through.
 */
namespace resource
{
	public enum MaterialQuality
	{
		Low,
		High,
		Alpha,
	}
}
