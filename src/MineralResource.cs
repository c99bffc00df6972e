/*
 * A minable deposit. It starts full at MaxCount and registers its hit and final-hit clips on the
 * legacy Animation component under the names "Attack" and "FinalAttack".
 */
using UnityEngine;

namespace ZENTETRA
{
	public class MineralResource : MonoBehaviour
    {
		public int MaxCount;
		public int Count;
		public MineralResourceType Type;
		public AudioClip AttackSound;
		public AnimationClip AttackAnimation;
		public AnimationClip FinalAttackAnimation;

		private void Start()
        {
			Count = MaxCount;
			GetComponent<Animation>().AddClip(AttackAnimation, "Attack");
			GetComponent<Animation>().AddClip(FinalAttackAnimation, "FinalAttack");
		}
	}
}
