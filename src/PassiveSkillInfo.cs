/*
 * Asset type for passive skills; it adds nothing to SkillInfo.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Passive skill data")]
public class PassiveSkillInfo : SkillInfo
{
}
