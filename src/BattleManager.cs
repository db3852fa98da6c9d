using System.Collections;
using UnityEngine;

/// <summary>
/// Runs a battle between the player and the enemy of the player's room. The player acts first;
/// each side's turn starts with its battle turn (cooldowns and statuses), and a side that was
/// stunned when its turn began skips it. The battle ends when a side dies or leaves the room.
/// </summary>
public class BattleManager : MonoBehaviour, ISerializable
{
    [SerializeField] private BattleUI battleUI;

    public Enemy enemy;
    /// <summary>
    /// The player may use one item per battle, and so may the enemy.
    /// </summary>
    public bool isItemUsed;
    private bool isEnemyItemUsed;

    private Player player;
    private bool isBattleActive;
    private bool controlsActive;
    private BattleData data = new BattleData();

    public bool IsBattleActive { get { return isBattleActive; } }

    /// <summary>
    /// Characters that are not hostile (the shopkeeper) and dead enemies are not fought.
    /// </summary>
    public void StartBattle(Player player, Character enemy)
    {
        if (!enemy.IsHostile || enemy.IsDead)
            return;

        StopAllCoroutines();
        this.player = player;
        this.enemy = (Enemy)enemy;
        isBattleActive = true;

        player.characterVisuals.ToggleVisuals(true);
        enemy.characterVisuals.ToggleVisuals(true);
        player.LocationRoom.ToggleActionBar(false);
        player.characterVisuals.UpdateHealthBar();
        enemy.characterVisuals.UpdateHealthBar();
        enemy.characterVisuals.SetTarget(player.Target);

        UIManager.Instance.ClearConsole(ConsoleType.Battle);
        // At the end of the frame, so a game continued in an enemy's room opens on the battle, not the level.
        GameManager.Instance.DelayFunction(() => UIManager.Instance.SetScreen(ScreenType.Battle));
        ToggleControls(true);
    }

    public void ToggleControls(bool active)
    {
        controlsActive = active;
        battleUI.ToggleControls(active);
    }

    public void PerformPlayerAction(SkillType type)
    {
        if (!isBattleActive || !controlsActive)
            return;

        ActiveSkill skill = player.GetActiveSkill(type);
        string errorMessage;
        if (skill == null)
            return;

        if (!skill.TryExecute(player, enemy, out errorMessage))
        {
            player.characterVisuals.ShowMessage(errorMessage);
            return;
        }

        ToggleControls(false);
        player.PerformSkill(type, enemy);
        StartCoroutine(PlayTurns(skill.info.TotalTime));
    }

    /// <summary>
    /// The enemy's turn, then the start of the player's; a stunned player's turn passes straight to
    /// the enemy again.
    /// </summary>
    private IEnumerator PlayTurns(float delay)
    {
        bool isPlayerStunned;
        do
        {
            yield return new WaitForSeconds(delay);
            if (TryEndBattle())
                yield break;

            bool isEnemyStunned = enemy.HasStatus(StatusType.Stunned);
            enemy.OnBattleTurn(out delay);
            yield return new WaitForSeconds(delay);
            if (TryEndBattle())
                yield break;

            delay = isEnemyStunned ? 0 : PerformEnemyAction();
            yield return new WaitForSeconds(delay);
            if (TryEndBattle())
                yield break;

            isPlayerStunned = player.HasStatus(StatusType.Stunned);
            player.OnBattleTurn(out delay);
        } while (isPlayerStunned);

        yield return new WaitForSeconds(delay);
        if (!TryEndBattle())
            ToggleControls(true);
    }

    /// <summary>
    /// Returns the seconds the enemy's action takes.
    /// </summary>
    private float PerformEnemyAction()
    {
        Card card;
        SkillType action = enemy.DecideAction(player, isEnemyItemUsed, out card);

        if (card != null)
        {
            isEnemyItemUsed = true;
            Spawner.ConsumableAction((ConsumableCardInfo)card.cardInfo, enemy);
            enemy.characterVisuals.ShowItem(card);
            enemy.inventory.RemoveCard(card);
            return 1.2f;
        }

        ActiveSkill skill = enemy.GetActiveSkill(action);
        if (skill == null)
            return 0;

        enemy.PerformSkill(action, player);
        return skill.info.TotalTime;
    }

    private bool TryEndBattle()
    {
        if (!player.IsDead && !enemy.IsDead && enemy.LocationRoom == player.LocationRoom)
            return false;

        isBattleActive = false;
        isItemUsed = false;
        isEnemyItemUsed = false;

        // A dead player is left to the game over.
        if (!player.IsDead)
        {
            player.characterVisuals.ToggleVisuals(false);
            enemy.characterVisuals.ToggleVisuals(false);
            player.LocationRoom.ToggleActionBar(true);
            UIManager.Instance.SetScreen(ScreenType.GameLevel);
        }

        enemy = null;
        return true;
    }

    public IData GetState()
    {
        return data;
    }

    /// <summary>
    /// A battle is not resumed from data: it starts again when the player is placed in the enemy's
    /// room. Only the used items carry over.
    /// </summary>
    public void SetState(IData _data)
    {
        data = (BattleData)_data;

        StopAllCoroutines();
        isBattleActive = false;
        enemy = null;
        isItemUsed = data.isItemUsed;
        isEnemyItemUsed = data.isEnemyItemUsed;
    }

    public void CreateSnapshot()
    {
        data = new BattleData();
        data.isItemUsed = isItemUsed;
        data.isEnemyItemUsed = isEnemyItemUsed;
    }
}
