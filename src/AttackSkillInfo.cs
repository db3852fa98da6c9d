/*
 * Active skill asset that adds a sound for critical hits.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Attack skill data")]
public class AttackSkillInfo : ActiveSkillInfo
{
	public SoundEntity critSound;
}
