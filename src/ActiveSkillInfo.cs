/*
 * Asset data for a performed skill: evasion and weapon-accuracy flags, timing, success and fail
 * sounds, and console message keys built from the upper-cased id.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Active skill data")]
public class ActiveSkillInfo : SkillInfo
{
	public bool isAffectedByEvasion;
	public bool isAffectedByWeaponAccuracy;
	
	[SerializeField] protected float performTime;
	[SerializeField] protected float waitTime;

	public SoundEntity successSound;
	public SoundEntity failSound;
	
	public float PerformTime { get { return performTime; } }
	/// <summary>
	/// Subclasses may override this sum; for example, 0.5 plus 1.5 gives 2.
	/// </summary>
	public virtual float TotalTime { get { return performTime + waitTime; } }

	public override bool IsSkillActive { get { return true; } }
	
	public string SkillSuccessLanguageKey { get { return "CONSOLE_MESSAGE_SUCCESS_" + id.ToUpper(); } }
	public string SkillFailLanguageKey { get { return "CONSOLE_MESSAGE_FAIL_" + id.ToUpper(); } }
}
