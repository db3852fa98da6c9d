/*
 * Plays whole games through GameTest's text commands and checks both the screens returned and the
 * live game state after battles, skills, resting, waiting, statuses and levelling. Most tests
 * start in FightNextTo, which sets the player prefab's skills, presses PLAY, rebuilds the first
 * room next to the start as a corridor, spawns an enemy there and clicks that room to begin the
 * battle. Fields are overwritten by name through Scene.Set, so accuracy, evasion and damage can
 * force hits and misses. Player is looked up afresh on every use, because restarting or trying
 * again replaces the active player. Success chances are edited on Spawner's shared skill info
 * before the fight.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CharacterTests : GameTest
{
    /// <summary>
    /// Indexes into PrefabManager.Instance.enemyPrefabs; the names and numbers asserted below, such
    /// as the Bandit's 30 health, depend on which prefabs sit at these positions.
    /// </summary>
    const int Bandit = 0, Cultist = 2;

    /// <summary>
    /// A getter, not a stored value, so after a restart or Try again it gives the new player, which
    /// is what Assert.NotSame relies on.
    /// </summary>
    static Player Player { get { return GameManager.Instance.ActivePlayer; } }

    /// <summary>
    /// Writes a field by name through Scene.Set; the tests use it for accuracy, evasion, damage,
    /// defence, maxHealth and the crit fields.
    /// </summary>
    static void Set(object target, string field, float value)
    {
        Scene.Set(target, field, value);
    }

    /// <summary>
    /// Edits only skillLevels[0] of the info Spawner keeps for the skill; the tests pass 100 where
    /// the skill must succeed and call this before the fight starts.
    /// </summary>
    static void SetChance(SkillType skill, float chance)
    {
        Spawner.Instance.GetActiveSkillInfo(skill).skillLevels[0].successChance = chance;
    }

    /// <summary>
    /// Starts a new game with the player knowing Attack, Retreat and the given skills, places the enemy
    /// in a corridor next to the start room with the room's own spawn method and walks in.
    /// </summary>
    Enemy FightNextTo(int enemyIndex, params SkillType[] skills)
    {
        // Attack and Retreat are always present so the battle screen shows them; extra skills are
        // added at level 1, and one named twice would be added twice.
        List<LearnedSkill> learned = new List<LearnedSkill> { new LearnedSkill(SkillType.Attack, 1), new LearnedSkill(SkillType.Retreat, 1) };
        foreach (SkillType skill in skills)
            learned.Add(new LearnedSkill(skill, 1));
        // The list goes onto the player prefab rather than a live player, which is why it is set
        // before PLAY.
        Scene.Set(PrefabManager.Instance.playerPrefab, "learnedSkills", learned);
        Do("click PLAY");
        // The first room connected to the start room becomes a corridor, giving every fight a
        // known room type right next to the player; the returned room is where the enemy is
        // spawned.
        Room next = GameManager.Instance.CurrentLevel.ReplaceRoom(RoomType.Corridor, Player.LocationRoom.GetConnectedRooms()[0], null, true, false, false);
        // SpawnEnemy is not public, so it is found and invoked by reflection with the prefab and
        // false; if the method were renamed, GetMethod would return null and Invoke would throw.
        Enemy enemy = (Enemy)typeof(Room).GetMethod("SpawnEnemy", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(next, new object[] { PrefabManager.Instance.enemyPrefabs[enemyIndex], false });

        // The enemy never lands a blow and the player never misses, unless a test says otherwise.
        Set(enemy, "accuracy", 0f);
        Set(Player, "accuracy", 1000f);
        Set(enemy, "evasion", 0f);
        // The fields above are set before this click, so the opening exchange of the battle
        // already uses them.
        Click(enemy.LocationRoom.gameObject);
        return enemy;
    }

    [Fact]
    public void FightWonByClickingTheEnemyGivesGoldAndExperienceAndReturnsToTheLevel()
    {
        Enemy bandit = FightNextTo(Bandit);
        // Damage 100 makes a single hit enough for the Bandit's 30 health shown on the battle
        // screen.
        Set(Player, "damage", 100f);
        string battle = Do("look");
        Assert.Contains("Bandit: 30 / 30", battle);
        Assert.Contains("[button] Attack \"Attack\"", battle);

        // The kill comes from clicking the enemy object itself, not the Attack button.
        Click(bandit.gameObject);
        string level = Do("wait 3");

        Assert.Contains("Bandit is defeated. +10 XP, +", level);
        Assert.Contains("[button] WAIT", level);
        Assert.DoesNotContain("[button] Attack", level);
        // The gold drop varies, so only the 8 to 12 range is checked, while the experience matches
        // the fixed 10 XP in the message.
        Assert.InRange(Player.inventory.Money, 8, 12);
        Assert.Equal(10f, Player.Experience);
    }

    [Fact]
    public void AnEnemyPaysItsGoldOnceThoughHitAgainOrSavedWhileItDies()
    {
        Enemy bandit = FightNextTo(Bandit);
        // Two hits on their way land together, the first one killing.
        bandit.TakeDamage(100, 0.1f);
        // The extra 5 damage reaches a Bandit already dealt a killing blow, so any second payout
        // would have to come from this hit.
        bandit.TakeDamage(5, 0.1f);
        Do("wait 0.5");
        int gold = Player.inventory.Money;
        // Two payouts would give at least 8 + 8 = 16, outside this range, so it proves a single
        // one.
        Assert.InRange(gold, 8, 12);

        // Quitting, restarting and continuing checks the saved game too: the gold must equal what
        // was read before the quit, with no second drop on loading.
        Do("quit");
        Restart();
        Do("click CONTINUE");
        string screen = Do("wait 3");

        Assert.Equal(gold, Player.inventory.Money);
        Assert.Equal(10f, Player.Experience);
        Assert.Contains("[button] WAIT", screen);
    }

    [Fact]
    public void ARunQuitInBattleContinuesOnTheBattleScreen()
    {
        FightNextTo(Bandit);
        Do("quit");
        Restart();

        // No wait follows the click, so the battle must be on screen straight from CONTINUE.
        string screen = Do("click CONTINUE");

        Assert.True(GameManager.Instance.IsInBattle);
        Assert.Contains("[button] Attack \"Attack\"", screen);
        Assert.Contains("Bandit: 30 / 30", screen);
    }

    [Fact]
    public void FightLostShowsGameOverWithScoreAndTryAgainStartsANewGame()
    {
        Enemy cultist = FightNextTo(Cultist);
        // The Cultist is made certain to hit for 100 and the player certain to miss and be hit, so
        // the first exchange kills the player.
        Set(cultist, "accuracy", 1000f);
        Set(cultist, "damage", 100f);
        Set(Player, "accuracy", 0f);
        Set(Player, "evasion", 0f);
        // Kept so the test can show that Try again builds a new Player object rather than reviving
        // this one.
        Player dead = Player;

        Do("click Attack");
        string over = Do("wait 3");

        Assert.Matches(@"You died\. \| Score: \d+", over);
        Assert.Contains("[button] BUTTON1 \"Try again\"", over);
        Assert.Contains("[button] BUTTON2 \"Quit\"", over);

        // BUTTON1 is Try again; the new game must land on the level screen alive and at full
        // health.
        string again = Do("click BUTTON1");
        Assert.Contains("[button] WAIT", again);
        Assert.NotSame(dead, Player);
        Assert.False(Player.IsDead);
        Assert.Equal(Player.MaxHealth, Player.Health);
    }

    [Fact]
    public void ChoosingABodyPartShowsItsDamageAndAccuracyAtOnce()
    {
        Enemy bandit = FightNextTo(Bandit);
        Set(Player, "accuracy", 80f);
        // HEAD is chosen first so LEGS is a real change of target, and the updated numbers must
        // appear at once, without any wait.
        Do("click HEAD");

        string screen = Do("click LEGS");

        int defence = (int)bandit.Defence;
        // The expected text is rebuilt from the player's own MinDamage, MaxDamage and GetStat
        // against the Bandit's defence cast to int; the "0.##" format prints 80 as 80 and 72.456
        // as 72.46.
        Assert.Contains("Damage:\n  " + Player.MinDamage(defence, true) + " - " + Player.MaxDamage(defence, true) + "\n  * Accuracy:\n  "
            + Player.GetStat(StatType.Accuracy, true, true, true, true).ToString("0.##") + "%", screen);
    }

    [Fact]
    public void RetreatLeavesTheBattleForThePreviousRoom()
    {
        // Retreat is made certain to succeed, so the refusal below can only come from the missing
        // way back.
        SetChance(SkillType.Retreat, 100);
        FightNextTo(Bandit);
        // The room the player walked in from, which a successful retreat must return to.
        Room start = Player.PreviousRoom;

        // Over a one-way way in there is nowhere to retreat to.
        start.GetConnection(Player.LocationRoom.location).IsBilateral = false;
        Assert.Contains("There is no room to retreat to.", Do("click Retreat"));
        Assert.True(GameManager.Instance.IsInBattle);

        // With the connection two-way again, the same click must leave the battle for the start
        // room.
        start.GetConnection(Player.LocationRoom.location).IsBilateral = true;
        string screen = Do("click Retreat");

        Assert.Same(start, Player.LocationRoom);
        Assert.Contains("[button] WAIT", screen);
        Assert.False(GameManager.Instance.IsInBattle);
    }

    [Fact]
    public void SwitchSwapsTheSidesOfPlayerAndEnemy()
    {
        SetChance(SkillType.Switch, 100);
        Enemy bandit = FightNextTo(Bandit, SkillType.Switch);
        // Both sides are read before the click so they can be compared crosswise afterwards.
        Direction playerSide = Player.RoomOrientation, banditSide = bandit.RoomOrientation;

        string screen = Do("click Switch");

        Assert.Contains("Hero swaps places with Bandit.", screen);
        Assert.Equal(banditSide, Player.RoomOrientation);
        Assert.Equal(playerSide, bandit.RoomOrientation);
    }

    [Fact]
    public void PunchStunsTheEnemyWhichSkipsItsTurn()
    {
        SetChance(SkillType.Punch, 100);
        Enemy bandit = FightNextTo(Bandit, SkillType.Punch);

        string screen = Do("click Punch");

        Assert.Contains("Hero punches Bandit.", screen);
        Assert.DoesNotContain("Bandit misses", screen);
        Assert.DoesNotContain("Bandit fails", screen);
        // The stun is already gone, and the Attack button with no "(disabled)" before the line
        // break shows the player's turn has come back.
        Assert.False(bandit.HasStatus(StatusType.Stunned));
        Assert.Contains("[button] Attack \"Attack\"\n", screen);
    }

    [Fact]
    public void RoarPushesTheEnemyIntoTheRoomBehindIt()
    {
        SetChance(SkillType.Roar, 100);
        Enemy bandit = FightNextTo(Bandit, SkillType.Roar);
        // One step from the enemy's room in the direction the enemy faces; the assert below
        // confirms it starts unknown.
        Cell behindCell = bandit.LocationRoom.location + bandit.RoomOrientation.DirectionToCell();
        Room enemyRoom = bandit.LocationRoom;
        Assert.Equal(RoomType.Unknown, GameManager.Instance.CurrentLevel.GetRoom(behindCell).Type);

        // At level 1 an unknown room behind the enemy refuses the roar.
        string refused = Do("click Roar");
        Assert.Contains("The room behind the enemy is unknown.", refused);
        Assert.Same(enemyRoom, bandit.LocationRoom);

        // Once the cell is a known corridor, the second roar pushes the Bandit into it and the
        // battle ends.
        Room behind = GameManager.Instance.CurrentLevel.ReplaceRoom(RoomType.Corridor, behindCell, null, true, false, false);
        string screen = Do("click Roar");

        Assert.Same(behind, bandit.LocationRoom);
        Assert.Contains("[button] WAIT", screen);
        Assert.False(GameManager.Instance.IsInBattle);
    }

    [Fact]
    public void BodyPartTogglesChooseThePlayersTarget()
    {
        FightNextTo(Bandit);

        Do("click HEAD");
        Assert.Equal(TargetType.Head, Player.Target);
        Do("click LEGS");
        Assert.Equal(TargetType.Legs, Player.Target);
        string screen = Do("click BODY");
        Assert.Equal(TargetType.Body, Player.Target);
        // Only the last choice is on, so the body part toggles act as one group.
        Assert.Contains("[toggle] BODY: on", screen);
        Assert.Contains("[toggle] HEAD: off", screen);
    }

    [Fact]
    public void SkillIsLearnedWithPointsAndRefusedWithout()
    {
        Do("click PLAY");
        Do("click SKILLS");
        string refused = Do("click SKILL_PUNCH");
        // With no skill points the LEARN button is disabled with its refusal text; CLOSE shuts the
        // popup before a point is given.
        Assert.Contains("[button] LEARN \"Learn / Not enough points\" (disabled)", refused);
        Do("click CLOSE");

        // One point is enough and is spent by learning, leaving 0.
        Player.SkillPoints = 1;
        Do("click SKILLS");
        Do("click SKILL_PUNCH");
        string learned = Do("click LEARN");

        Assert.Contains("You learned punch, level 1.", learned);
        Assert.Equal(0, Player.SkillPoints);
        Assert.NotNull(Player.GetActiveSkill(SkillType.Punch));
    }

    [Fact]
    public void StatsPopupShowsThePlayersStatsAndStatuses()
    {
        Do("click PLAY");
        Player.AddStatus(StatusType.Bleeding);

        string screen = Do("click STATS");

        // The numbers of a fresh hero: 50 health, damage 4 to 7, full hunger and 20 XP to the next
        // level; Bleeding shows 5, the number of turns it lasts in the bleeding test below.
        Assert.Contains("Max health:\n  50 / 50", screen);
        Assert.Contains("Damage:\n  4 - 7", screen);
        Assert.Contains("Hunger:\n  100 / 100", screen);
        Assert.Contains("Experience:\n  0 / 20", screen);
        Assert.Contains("Bleeding (5)", screen);
    }

    GameObject BedInPlayersRoom()
    {
        Do("click PLAY");
        Player.LocationRoom.PlaceItem(Prefab("bed"));
        // The bed prefab is placed in the current room, and its BedItem is found under that room
        // to get the object to click.
        return Player.LocationRoom.GetComponentInChildren<BedItem>().gameObject;
    }

    [Fact]
    public void RestAndHealInABedHealsForHunger()
    {
        GameObject bed = BedInPlayersRoom();
        Player.Health = 10;

        Assert.Contains("Rest here?", Click(bed));
        Do("click BUTTON1");

        Assert.Equal(50f, Player.Health);
        // 100 - 20 - 10 - 0.5 = 69.5; the 0.5 is the same amount one WAIT turn costs in the
        // waiting test.
        Assert.Equal(100f - 20 - 10 - 0.5f, Player.Hunger);
    }

    [Fact]
    public void BedRefusesAHungryPlayerAndRestClearsTiredness()
    {
        GameObject bed = BedInPlayersRoom();
        // At hunger 30 the bed refuses, and BUTTON1 dismisses that message before hunger is
        // restored.
        Player.Hunger = 30;
        Assert.Contains("You are too hungry to sleep.", Click(bed));
        Do("click BUTTON1");

        Player.Hunger = 100;
        Player.AddStatus(StatusType.Tired);
        Assert.Contains("[button] BUTTON1 \"Rest\"", Click(bed));
        Do("click BUTTON1");

        Assert.False(Player.HasStatus(StatusType.Tired));
    }

    [Fact]
    public void WaitingMakesATurnAndCostsHunger()
    {
        Do("click PLAY");

        string screen = Do("click WAIT");

        Assert.Contains("You wait.", screen);
        // The turn counter reads 2 after a single wait.
        Assert.Contains("Turn\n  2", screen);
        Assert.Equal(99.5f, Player.Hunger);
    }

    [Fact]
    public void AttackAlwaysMissesAnEnemyWithFullEvasion()
    {
        Enemy bandit = FightNextTo(Bandit);
        // Evasion 100 replaces the 0 set by FightNextTo, so every attack misses and the Bandit
        // keeps its 30 health.
        Set(bandit, "evasion", 100f);

        string screen = Do("click Attack");

        Assert.Contains("Hero misses Bandit.", screen);
        Assert.Contains("Miss", screen);
        Assert.Equal(30f, bandit.Health);
    }

    [Fact]
    public void CriticalHitMultipliesTheDamageLeftAfterDefence()
    {
        Enemy bandit = FightNextTo(Bandit);
        // maxHealth is raised first so health can be set to 1000, keeping the Bandit alive through
        // a tenfold hit.
        Set(bandit, "maxHealth", 1000f);
        bandit.Health = 1000;
        Set(bandit, "defence", 5f);
        Set(Player, "damage", 10f);
        Set(Player, "critChance", 100f);
        Set(Player, "critMultiplier", 10f);

        Do("click Attack");

        // 8..12 damage less 5 defence, times 10.
        Assert.InRange(1000 - bandit.Health, 30, 70);
        // A roll of 9 gives (9 - 5) * 10 = 40, a multiple of 10; multiplying before the defence
        // would give 9 * 10 - 5 = 85, outside the range.
        Assert.Equal(0, (1000 - bandit.Health) % 10);
    }

    [Fact]
    public void SkillOnCooldownIsRefusedAndCountsDownEachTurn()
    {
        FightNextTo(Bandit, SkillType.Punch);
        // Zero damage keeps the Bandit alive through the Attack turns that count the cooldown
        // down.
        Set(Player, "damage", 0f);

        Assert.Contains("[button] Punch \"Punch (2)\" (disabled)", Do("click Punch"));
        // The game is called directly because the button is disabled, to reach its refusal
        // message.
        GameManager.Instance.TryPerformAction(SkillType.Punch);
        Assert.Contains("The skill is not ready yet.", Do("look"));

        // Each Attack turn takes one off the cooldown: 2, then 1, then ready with no count and no
        // "(disabled)".
        Assert.Contains("[button] Punch \"Punch (1)\" (disabled)", Do("click Attack"));
        Assert.Contains("[button] Punch \"Punch\"\n", Do("click Attack"));
    }

    [Fact]
    public void BleedingHurtsEachTurnUntilItExpiresAndStarvingCostsHealth()
    {
        Do("click PLAY");
        Player.AddStatus(StatusType.Bleeding);

        Do("click WAIT");
        // Bleeding costs 2 a turn: 50 - 2 = 48 after one wait, and 48 - 4 * 2 = 40 after four
        // more, when it has run out.
        Assert.Equal(48f, Player.Health);
        for (int i = 0; i < 4; i++)
            Do("click WAIT");
        Assert.Equal(40f, Player.Health);
        Assert.False(Player.HasStatus(StatusType.Bleeding));

        Player.Hunger = 0;
        Do("click WAIT");
        // At zero hunger a turn costs 1 health: 40 goes to 39.
        Assert.Equal(39f, Player.Health);
    }

    [Fact]
    public void AStunnedPlayerLosesATurnToTheEnemy()
    {
        FightNextTo(Cultist);
        Player.AddStatus(StatusType.Stunned);

        // The stunned player's Attack click passes, so the Cultist acts twice before the turn
        // returns, missing both times with the zero accuracy FightNextTo gave it.
        Do("click Attack");
        string screen = Do("wait 1.5");

        Assert.Matches("Cultist misses Hero.*Cultist misses Hero", screen);
        Assert.Contains("[button] Attack \"Attack\"\n", screen);
        Assert.False(Player.HasStatus(StatusType.Stunned));
    }

    [Fact]
    public void ExperienceRaisesLevelsThatGiveSkillPoints()
    {
        Do("click PLAY");

        Player.Experience = 50;
        string screen = Do("look");

        Assert.Equal(3, Player.Level);
        Assert.Equal(2, Player.SkillPoints);
        Assert.Equal(70f, Player.MaxHealth);
        Assert.Contains("You reached level 3!", screen);
        Assert.Contains("Level\n  3", screen);
    }

    [Fact]
    public void WoundedHealerEnemyDrinksItsPotionOncePerBattle()
    {
        Enemy cultist = FightNextTo(Cultist);
        cultist.inventory.AddCard(Spawner.Instance.GetCardInfo(ConsumableType.HealingPotion));
        // Player accuracy 0 means no blow lands, so the potion alone changes the Cultist's health.
        Set(Player, "accuracy", 0f);
        cultist.Health = 5;

        Do("click Attack");
        Assert.Contains("Cultist used Healing potion.", Do("wait 1"));
        // The potion heals 12.5, taking health from 5 to 17.5.
        Assert.Equal(5 + 12.5f, cultist.Health);

        cultist.Health = 5;
        Do("click Attack");
        // Wounded to 5 again, the Cultist drinks nothing more this battle, and exactly one card
        // stays in its inventory.
        Assert.Equal(5f, cultist.Health);
        Assert.Single(cultist.inventory.GetCards());
    }
}
