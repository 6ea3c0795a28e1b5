using UnityEngine;

namespace Anima2D
{
	/// <summary>
	/// Draws a SpriteMesh through the renderer on its object; the sorting layer is the renderer's.
	/// </summary>
	public class SpriteMeshInstance : MonoBehaviour{
		Renderer m_CachedRenderer;

		Renderer cachedRenderer{
			get{
				if(!m_CachedRenderer){
					m_CachedRenderer = GetComponent<Renderer>();
				}
				return m_CachedRenderer;
			}
		}

		public string sortingLayerName{
			get{ return cachedRenderer ? cachedRenderer.sortingLayerName : "Default"; }
			set{ if(cachedRenderer){ cachedRenderer.sortingLayerName = value; } }
		}
	}
}
