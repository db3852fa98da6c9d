/*
 * Implements a one-shot spike trap. A player or enemy entering triggers ActivateTrap after a short
 * delay. The trap then rolls against the target's evasion and either applies Bleeding with hit
 * feedback or shows a miss. Either way it is marked used, so later entries do nothing. The used
 * flag is saved through CreateSnapshot and restored in SetState, which also shows the used sprite
 * with the animator disabled.
 */
using UnityEngine;

public class SpikesItem : Item
{
    private const float DELAY = 0.2f;

    [SerializeField]
    private Sprite usedSprite = default;
    [SerializeField]
    private Animator animator = default;
    [SerializeField]
    private SoundEntity hitSound = default;
    [SerializeField]
    private SoundEntity missSound = default;
    [SerializeField]
    private SoundEntity executeSound = default;

    private bool isUsed;

    public override void SetState(IData _data)
    {
        base.SetState(_data);

        // Only the used state changes visuals; an unused trap keeps its current animator and
        // sprites.
        isUsed = ((ItemData)_data).isUsed;
        if (isUsed)
        {
            animator.enabled = false;
            foreach (var spriteRenderer in spriteRenderers)
            {
                spriteRenderer.sprite = usedSprite;
            }
        }
    }

    public override void CreateSnapshot()
    {
        base.CreateSnapshot();

        data.isUsed = isUsed;
    }

    public override void PlayerEnter(Player player)
    {
        base.PlayerEnter(player);

        // isUsed is checked when the delayed call runs, not at entry time.
        GameManager.Instance.DelayFunction(() =>
        {
            ActivateTrap(player);
        }, 0.1f);
    }

    public override void EnemyEnter(Enemy enemy)
    {
        base.EnemyEnter(enemy);

        GameManager.Instance.DelayFunction(() =>
        {
            ActivateTrap(enemy);
        }, 0.1f);
    }

    private void ActivateTrap(Character target)
    {
        if (isUsed)
        {
            return;
        }

        GameManager.Instance.DelayFunction(() =>
        {
            SoundManager.PlayOneShot(target.audioSource, executeSound);
        });

        // Random.Range with ints returns 0 to 99, so Evasion 30 gives a 70% hit chance. Targets
        // with the Undead skill always take the miss branch.
        if (Random.Range(0, 100) >= target.Evasion
            && !target.HasSkill(SkillType.Undead))
        {
            if (target.IsPlayer)
            {
                UIManager.Instance.WriteConsole(ConsoleType.Level,
                    new ConsoleMessage("CONSOLE_MESSAGE_HIT_BY_TRAP", null, MessageType.Negative), DELAY);
            }

            target.characterVisuals.ShowTakeDamage();

            GameManager.Instance.DelayFunction(() =>
            {
                SoundManager.PlayOneShot(target.audioSource, hitSound);
            }, DELAY);

            target.characterVisuals.ShowMessage(SmartLocalization.LanguageManager.Instance.GetTextValue(Spawner.Instance.GetStatus(StatusType.Bleeding).NameLanguageKey), !target.IsPlayer, DELAY);

            GameManager.Instance.DelayFunction(() =>
            {
                target.AddStatus(StatusType.Bleeding);
            }, DELAY);
        }
        else
        {
            if (target.IsPlayer)
            {
                UIManager.Instance.WriteConsole(ConsoleType.Level,
                        new ConsoleMessage("CONSOLE_MESSAGE_EVADED_TRAP", null, MessageType.Positive), DELAY);
            }

            GameManager.Instance.DelayFunction(() =>
            {
                SoundManager.PlayOneShot(target.audioSource, missSound);
            }, DELAY);

            target.characterVisuals.ShowMiss(0);
        }

        // Set on both branches, so the trap fires once whether it hits or misses.
        isUsed = true;
        animator.SetTrigger("use");
    }
}
