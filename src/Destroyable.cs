/*
 * Exposes destroying its own game object as a public method that takes no parameters.
 */
using UnityEngine;

namespace ZENTETRA
{
    public class Destroyable : MonoBehaviour
    {
    	public void DestroyGameObject()
        {
            Destroy(gameObject);
        }
    }
}
