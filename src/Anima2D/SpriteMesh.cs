/*
 * Asset holding a sprite and its shared mesh, exposed through read-only properties.
 */
using UnityEngine;

namespace Anima2D
{
	public class SpriteMesh : ScriptableObject{
		public const int api_version = 4;

		[SerializeField]
		[HideInInspector]
		#pragma warning disable 0414
		int m_ApiVersion = 0;

		/// <summary>
		/// Lets assets saved with a field named "sprite" still load into m_Sprite.
		/// </summary>
		[SerializeField]
		[UnityEngine.Serialization.FormerlySerializedAs("sprite")]
		Sprite m_Sprite;

		[SerializeField]
		Mesh m_SharedMesh;

		public Sprite sprite{get{return m_Sprite;}}
		public Mesh sharedMesh{get{return m_SharedMesh;}}
	}
}
