/*
 * Destroys its game object LifeTime seconds after Start. LifeTime is read only once, in Start, so
 * it must be set before Start runs.
 */
using UnityEngine;

namespace ZENTETRA
{
	public class AutoDestroy : MonoBehaviour
    {
		public float LifeTime;

		private void Start()
        {
			StartCoroutine(DestroyAfterTime(LifeTime));
        }

		private System.Collections.IEnumerator DestroyAfterTime(float time)
        {
			yield return new WaitForSeconds(time);
			Destroy(gameObject);
        }
	}
}
