/*
 * Marks a character model whose face renderer must use a given shader; AnimatBundle sets that
 * shader on the renderer's material when it builds the model.
 */
using UnityEngine;

namespace resource
{
	public class FaceConfig : MonoBehaviour
	{
		public Renderer target;
		public string sdr_name;
	}
}
