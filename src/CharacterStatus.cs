using UnityEngine;

/// <summary>
/// A status on one character. Its effect by type: bleeding hurts its owner on every tick, stun is
/// shown on the owner (the battle skips a stunned side's turn), and every status changes stats
/// through the modifiers of its info.
/// </summary>
public class CharacterStatus
{
    public StatusInfo info;

    private StatusData data = new StatusData();

    public int CurrentDuration { get; private set; }

    public bool IsDecayed { get { return !info.isPermanent && CurrentDuration <= 0; } }

    public CharacterStatus(StatusInfo info, int duration, Character owner)
    {
        this.info = info;
        ReSpawn(duration, owner);
    }

    public void ReSpawn(Character owner)
    {
        ReSpawn(info.duration, owner);
    }

    public void ReSpawn(int duration, Character owner)
    {
        CurrentDuration = duration;

        if (info.type == StatusType.Stunned)
            owner.characterVisuals.ShowStun();
    }

    public void OnBattleTurn(Character owner, out bool terminate)
    {
        Tick(owner, out terminate);
    }

    public void OnLevelTurn(Character owner, out bool terminate)
    {
        Tick(owner, out terminate);
    }

    private void Tick(Character owner, out bool terminate)
    {
        if (info.damagePerTurn > 0)
        {
            SoundManager.PlayOneShot(owner.audioSource, owner.bleedSound);
            owner.TakeDamage(info.damagePerTurn, 0);
        }

        if (!info.isPermanent)
            CurrentDuration--;

        terminate = IsDecayed;

        if (terminate && info.type == StatusType.Stunned)
            owner.characterVisuals.ShowIdle();
    }

    public IData GetState()
    {
        return data;
    }

    public void CreateSnapshot()
    {
        data.type = info.type;
        data.currentDuration = CurrentDuration;
    }
}
