/*
 * Spawns resource prefabs as children of this object, each at a uniformly random point inside the
 * rectangle between the two corner points, at z 0.
 */
using UnityEngine;

namespace ZENTETRA
{
	public class MineralResourcesSpawner : MonoBehaviour
    {
        [SerializeField]
        private GameObject mineralResource;
        [SerializeField]
        private Vector2 leftBottomSpawnAreaPoint;
        [SerializeField]
        private Vector2 rightUpSpawnAreaPoint;

        public void Spawn(int count)
        {
			// A count of zero or less spawns nothing.
			for (int i = 0; i < count; i++)
			{
				GameObject spawnedResource = Instantiate(mineralResource, transform);
				spawnedResource.transform.position = new Vector3(Random.Range(leftBottomSpawnAreaPoint.x, rightUpSpawnAreaPoint.x), Random.Range(leftBottomSpawnAreaPoint.y, rightUpSpawnAreaPoint.y), 0.0f);
			}
		}
	}
}
