/*
 * Serializable player snapshot: room cell, health, hunger, experience and level, skill points, the
 * roll counter and first rolled room, the chosen target, turns awake, learned skills, statuses and
 * inventory.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PlayerData : CharacterData
{
    public Cell currentRoomLocation;
    public float health;
    public float hunger;
    public float experience;
    public int level;
    public int skillPoints;
    public float specialRolls;
    public RoomType firstRolledRoom;
    public TargetType target;
    public int turnsAwake;
    public List<LearnedSkill> learnedSkills = new List<LearnedSkill>();
    public List<StatusData> statuses = new List<StatusData>();
    public InventoryData inventory;
}
