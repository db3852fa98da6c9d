/*
 * Represents one cell of the level grid: it holds at most one character, the items placed in its
 * floor, wall, decoration and whole-room slot holders, and the connections to neighbouring rooms.
 * When a level is built, GenerateInterior fills the room: it rolls an enemy or a shopkeeper and
 * then fills each item layer in turn. During play, PlayerEnter, PlayerExit, EnemyEnter and the
 * turn handlers keep visibility, battle, statuses and the unknown-room animation in step with who
 * is inside. The light level is the number of light items placed here, and it decides grayscale
 * and the darkness overlay. CreateSnapshot copies the live state into the RoomData object, and
 * SetState rebuilds the room from one.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using System.Collections.Generic;

public class Room : MonoBehaviour, ISerializable
{
#region Save/Load Methods

	/// <summary>
	/// Returns the shared data object, which holds only what the last CreateSnapshot wrote, plus
	/// the flip chosen in Awake.
	/// </summary>
	public IData GetState()
	{
		return data;
	}

	public void SetState(IData _data)
	{
		// Restores the room from saved data: sprite and flip first, then the character, then the
		// items, and finally the connection sprites and grayscale, because those depend on the
		// light that the items give.
		data = (RoomData)_data;
		this.location = data.location;
		IsVisible = data.isVisible;
		spriteNum = data.spriteNum;
		if (spriteVariations != null && spriteVariations.Length > 0)
		{
			// spriteNum indexes spriteVariations, so a saved index only shows the same background
			// if the variations array is unchanged.
			backgroundRenderer.sprite = spriteVariations[spriteNum];
		}
		backgroundRenderer.flipX = data.isInverted;

		// Any existing character and items are destroyed before the saved ones are built, so
		// restoring twice does not duplicate objects, and the light they gave goes with them.
		if (roomCharacter != null)
		{
			Destroy(roomCharacter.gameObject);
		}
		if (data.character != null)
		{
			// The character is rebuilt from its saved prefab name and parented to the holder on
			// its saved side before its own state is applied.
			this.roomCharacter = Instantiate(PrefabManager.Instance.GetPrefab(data.character.prefabName)).GetComponent<Character>();
			roomCharacter.transform.SetParent(data.character.roomOrientation == Direction.Left ? leftCharacterHolder.transform : rightCharacterHolder.transform, false);
			this.roomCharacter.SetState(data.character);
		}

		if (itemLocations.Count > 0)
		{
			foreach (ItemLocation itemLocation in itemLocations)
			{
				Destroy(itemLocation.item.gameObject);
			}
			itemLocations.Clear();
			// InstantiateItem below raises lightLevel once for each light item, so without this
			// reset a room with one lamp restored twice would count a light level of 2.
			lightLevel = 0;
		}

		foreach (ItemData itemData in data.items)
		{
			// The prefab's holder type picks the slot array, and orderInLayer is the saved slot
			// index, so each item returns to the same holder.
			Item item = PrefabManager.Instance.GetPrefab(itemData.prefabName).GetComponent<Item>();

			if (item.itemHolder == ItemHolderType.Decoration)
			{
				item = InstantiateItem(item, decorationsHolders, itemData.orderInLayer);
			}
			else if (item.itemHolder == ItemHolderType.Wall)
			{
				item = InstantiateItem(item, wallHolders, itemData.orderInLayer);
			}
			else if (item.itemHolder == ItemHolderType.Floor)
			{
				item = InstantiateItem(item, floorHolders, itemData.orderInLayer);
			}
			else if (item.itemHolder == ItemHolderType.EntireRoom)
			{
				item = InstantiateItem(item, entireRoomHolders, itemData.orderInLayer);
			}
			
			// The saved item state is applied after placement, so a lootable item restored as
			// empty stays empty even though InstantiateItem built it full.
			item.SetState(itemData);
		}

		foreach (RoomConnection connection in roomConnections)
		{
			connection.UpdateSprite();
		}

		// Rooms with no light item are grayed out. Unknown rooms are left alone, because
		// ToggleGrayscale returns early for them.
		ToggleGrayscale(!IsLighten);
	}

	/// <summary>
	/// Call this before GetState. Each item and the character refresh their own data first, so the
	/// states collected below are current.
	/// </summary>
	public void CreateSnapshot()
	{
		data.location = location;
		data.isVisible = IsVisible;
		data.spriteNum = spriteNum;

		if (roomCharacter == null)
		{
			data.character = null;
		}
		else
		{
			roomCharacter.CreateSnapshot();
			data.character = (CharacterData)roomCharacter.GetState();
		}
		
		foreach (ItemLocation itemLocation in itemLocations)
		{
			itemLocation.item.CreateSnapshot();
		}

		// Items are rewritten from the ones in the room, so an item taken out and another put in
		// are saved even when the count stays the same.
		data.items.Clear();
		foreach (ItemLocation itemLocation in itemLocations)
		{
			ItemData itemData = (ItemData)itemLocation.item.GetState();
			// The slot index is stored with each item so that SetState can put it back in the same
			// holder.
			itemData.orderInLayer = itemLocation.layerIndex;
			data.items.Add(itemData);
		}
	}

#endregion

	//Reference Variables
	[SerializeField]
	private RoomType type;
	public RoomType Type{ get{ return type; } }

	public Cell location;

	/// <summary>
	/// Per-level chance in percent, compared with a 0–99 roll in GenerateEnemy.
	/// </summary>
	public FloatLevelProperties enemyProbability;

	[SerializeField]
	private bool isInvertable;

	[SerializeField]
	SpriteRenderer holderRenderer;
	[SerializeField]
	SpriteRenderer backgroundRenderer;
	[SerializeField]
	SpriteRenderer foregroundRenderer;
	[SerializeField]
	SpriteRenderer placeholderRenderer;

	[SerializeField]
	BoxCollider2D boxCollider;

	/// <summary>
	/// Index into spriteVariations. Awake rolls it at random, and SetState overwrites it from the
	/// save.
	/// </summary>
	[SerializeField]
	int spriteNum;
	[SerializeField]
	Sprite[] spriteVariations;

	/// <summary>
	/// Slot arrays for each item layer. A slot index in ItemLocation is a position in one of these
	/// arrays.
	/// </summary>
	[SerializeField]
	GameObject[] floorHolders;
	[SerializeField]
	GameObject[] wallHolders;
	[SerializeField]
	GameObject[] decorationsHolders;
	[SerializeField]
	GameObject[] entireRoomHolders;

	/// <summary>
	/// A character sits in the left or the right holder, matching its RoomOrientation.
	/// </summary>
	[SerializeField]
	GameObject leftCharacterHolder;
	[SerializeField]
	GameObject rightCharacterHolder;

	[SerializeField]
	Animator animator;

	[SerializeField]
	AudioSource audioSource;

	[SerializeField]
	SoundEntity revealSound;

	private RoomActionsBar roomActionBar;

	/// <summary>
	/// One entry per level, filled by CalculateStats. Entry 0 belongs to level 1.
	/// </summary>
	[SerializeField]
	private List<RoomStat> stats;

	/// <summary>
	/// The save object, kept across the room's life and rewritten in place by CreateSnapshot.
	/// </summary>
	protected RoomData data = new RoomData();

	public RoomStat GetStat(int levelNumber)
	{
		// Level numbers start at 1, so level 3 reads stats[2].
		return stats[levelNumber - 1];
	}

	/// <summary>
	/// Pairs a placed item with the index of the slot it occupies in its layer's holder array.
	/// </summary>
	private class ItemLocation
	{
		public Item item;
		public int layerIndex;

		public ItemLocation(Item item, int layerIndex)
		{
			this.item = item;
			this.layerIndex = layerIndex;
		}
	}
	/// <summary>
	/// Every placed item, in placement order. Free slots, blocking, grayscale and saving are all
	/// worked out from this list.
	/// </summary>
	private List<ItemLocation> itemLocations = new List<ItemLocation>();

	/// <summary>
	/// Filled through AdjustConnection, which also adds each connection only once.
	/// </summary>
	[HideInInspector]
	public List<RoomConnection> roomConnections = new List<RoomConnection>();

	/// <summary>
	/// Builds the expected contents of this room type for every level, using every item prefab. The
	/// expected count of an item is minNum + (maxNum − minNum) × probability / 100, so min 1, max 3
	/// and probability 50 give 2.
	/// </summary>
	public void CalculateStats()
	{
		stats = new List<RoomStat>();
		for (int levelNumber = 0; levelNumber < GameManager.Instance.MaxLevel; levelNumber++)
		{
			RoomStat currentStat;
			currentStat = new RoomStat();
			currentStat.lootNumber = new StrFloatDictionary();
			currentStat.lootCategoryNumber = new StrFloatDictionary();
			foreach (Item item in PrefabManager.Instance.itemPrefabs)
			{
				if (item.IsFood)
				{
					ItemProbability probability = item.RoomProbability(type, levelNumber + 1);
					// Food, light and loot values all reuse this expected count. Light items add
					// to lightLevel the same way food adds to foodAmount.
					currentStat.foodAmount += (probability.minNum + (probability.maxNum - probability.minNum) * (probability.probability / 100.0f));
				}
				if (item.IsLootable)
				{
					LootItem lootItem = (LootItem)item;
					LootStat lootStat = lootItem.GetStat(levelNumber + 1);
					ItemProbability probability = item.RoomProbability(type, levelNumber + 1);
					foreach (StrFloat iterator in lootStat.lootItemsNumber.values)
					{
						// The expected loot is scaled by the chance that the container is not
						// empty. With an expected count of 2, a value of 1.5 and ZeroLootChance
						// 20, this gives 2 × 1.5 × 0.8 = 2.4. It is rounded to three decimals, and
						// only positive results are added.
						float val = (float)System.Math.Round((probability.minNum + (probability.maxNum - probability.minNum) * (probability.probability / 100.0f)) * (iterator.value * (100.0f - lootItem.ZeroLootChance(levelNumber + 1)) * 0.01f), 3, System.MidpointRounding.AwayFromZero);
						if (val > 0)
						{
							currentStat.lootNumber.AddToKey(iterator.key, val);
						}
					}
					foreach (StrFloat iterator in lootStat.lootCategoryNumber.values)
					{
						float val = (float)System.Math.Round((probability.minNum + (probability.maxNum - probability.minNum) * (probability.probability / 100.0f)) * (iterator.value * (100.0f - lootItem.ZeroLootChance(levelNumber + 1)) * 0.01f), 3, System.MidpointRounding.AwayFromZero);
						if (val > 0)
						{
							currentStat.lootCategoryNumber.AddToKey(iterator.key, val);
						}
					}
					currentStat.lootValue += (probability.minNum + (probability.maxNum - probability.minNum) * (probability.probability / 100.0f)) * lootItem.GetStat(levelNumber + 1).lootValue * ((100.0f - lootItem.ZeroLootChance(levelNumber + 1)) * 0.01f);
					currentStat.goldAmount += (probability.minNum + (probability.maxNum - probability.minNum) * (probability.probability / 100.0f)) * lootItem.GetStat(levelNumber + 1).goldValue * ((100.0f - lootItem.ZeroLootChance(levelNumber + 1)) * 0.01f);
				}
				if (item.IsLight)
				{
					ItemProbability probability = item.RoomProbability(type, levelNumber + 1);
					currentStat.lightLevel += (probability.minNum + (probability.maxNum - probability.minNum) * (probability.probability / 100.0f));
				}
			}
			// Total value is the expected gold plus the expected loot value.
			currentStat.totalValue = currentStat.goldAmount + currentStat.lootValue;
			stats.Add(currentStat);
		}
	}

	//Dynamical Variables

	public bool HasHoleAbove()
	{
		// True only for a one-way, unlocked, non-block connection whose end is the cell directly
		// above this one.
		RoomConnection roomConnection = GetConnection(location + new Cell(0, 1));
		if (roomConnection != null && !roomConnection.IsBilateral && !roomConnection.IsLocked && !roomConnection.IsBlock)
		{
			return true;
		}
		return false;
	}

	public int FreeSlots(ItemHolderType holderType)
	{
		// Counts the slots of that layer minus the items whose holder type matches. Any type other
		// than Wall or Floor is measured against the decoration slots.
		int result = holderType == ItemHolderType.Wall ? wallHolders.Length : holderType == ItemHolderType.Floor ? floorHolders.Length : decorationsHolders.Length;
		foreach (ItemLocation itemLocation in itemLocations)
		{
			if (itemLocation.item.itemHolder == holderType)
			{
				result--;
			}
		}
		return result;
	}

	public void RemoveItem(Item item)
	{
		// Only the bookkeeping entry is removed. The item's GameObject is left in place, so the
		// caller handles it.
		int index = 0;
		foreach (ItemLocation itemLocation in itemLocations)
		{
			if (itemLocation.item == item)
			{
				break;
			}
			index++;
		}
		itemLocations.RemoveAt(index);
	}

	public Character RoomCharacter { get{ return roomCharacter; } }
	private Character roomCharacter;
	/// <summary>
	/// Set by PlayerEnter and cleared by PlayerExit. HasPlayer, the action bar and statuses all
	/// read it.
	/// </summary>
	private Player roomPlayer;

	public bool HasCharacter { get{ return roomCharacter != null; } }

	public bool HasEnemy { get{ return HasCharacter && roomCharacter.IsHostile; } }

	public bool HasPlayer { get{ return roomPlayer != null; } }

	private bool isVisible;
	public bool IsVisible
	{
		get { return isVisible; }
		// Showing a room also activates its GameObject and its connections. Each visible,
		// non-placeholder room widens the level camera bounds with its cell.
		set
		{
			isVisible = value;
			gameObject.SetActive(value);
			foreach (RoomConnection connection in roomConnections)
			{
				connection.IsVisible = value;
			}
			if (isVisible && !IsPlaceholder)
			{
				UIManager.Instance.levelCamera.AddBound(location);
			}
		}
	}
	private bool isPlaceholder;
	public bool IsPlaceholder
	{
		get { return isPlaceholder; }
		set
		{
			isPlaceholder = value;
            // Placeholders take no clicks through the collider, and rooms that are not
            // placeholders do.
            boxCollider.enabled = !isPlaceholder;
		}
	}

	private bool isAnimationActive;

	// Event Methods

	private void OnClick()
	{
		// The action is queued through InputController rather than run at once. An unknown room is
		// selected when the player has Discoverer or a connection from the player's room reaches
		// it, counting one-way links. Any other room is a move target when no battle runs and
		// moves are allowed.
		InputController.Instance.RegisterOnClickAction(() =>
		{
			UIManager.Instance.ToggleMining(false);
			if (type == RoomType.Unknown && !IsPlaceholder && (GameManager.Instance.ActivePlayer.HasSkill(SkillType.Discoverer) || IsConnected(GameManager.Instance.ActivePlayer.LocationRoom, false, false, true)))
			{
				GameManager.Instance.SelectRoom(this);
			}
			else if (!GameManager.Instance.IsInBattle && UIManager.MoveAllowed)
			{
				GameManager.Instance.ActivePlayer.TryMove(this);
			}
		}, null);
	}

	void Awake()
	{
		// The overlay darkens with less light: lightLevel 0 gives alpha 60/255, 1 gives 30/255,
		// and 2 or more gives 0.
		placeholderRenderer.color = new Color(0.0f, 0.0f, 0.0f, (float)(2 - Mathf.Clamp(lightLevel, 0, 2)) * 30.0f / 255.0f);
		if (spriteVariations != null && spriteVariations.Length > 1)
		{
			// A random background is only picked when there is more than one variation to pick
			// from.
			spriteNum = UnityEngine.Random.Range(0, spriteVariations.Length);
			backgroundRenderer.sprite = spriteVariations[spriteNum];
		}
		// A 50% flip is stored in data so that SetState can restore the same mirroring.
		if (isInvertable && UnityEngine.Random.Range(0, 2) == 0)
		{
			data.isInverted = true;
			backgroundRenderer.flipX = true;
		}
	}

	void Start()
	{
		// If a neighbour holds the player, this room's unknown animation is switched on, and the
		// check below is skipped.
		foreach (Room connected in GetConnectedRooms(true))
		{
			if (connected.HasPlayer)
			{
				ToggleUnknownAnimation(true);
				return;
			}
		}
		// With no player next door, an unknown room animates only if the player has Discoverer or
		// the room is a placeholder.
		if (Type == RoomType.Unknown)
		{
			ToggleUnknownAnimation(GameManager.Instance.ActivePlayer.HasSkill(SkillType.Discoverer) || IsPlaceholder);
		}
	}

	// Useful Methods

	private bool IsPlayerCanMoveHere()
	{
		// The player can move here if a neighbour holds the player and the connection between them
		// is two-way or starts at that neighbour.
		List<Room> connectedRooms = GetConnectedRooms(true);
		foreach (Room room in connectedRooms)
		{
			if (room.HasPlayer)
			{
				if (room.GetConnection(location).IsBilateral || room.GetConnection(location).FromLocation == room.location)
				{
					return true;
				}
			}
		}
		return false;
	}

	private void ToggleGrayscale(bool isOn)
	{
		// Unknown rooms never change material.
		if (type == RoomType.Unknown)
		{
			return;
		}
		
		// The background, the optional foreground, every item and both characters switch together,
		// so the room reads as one lit or dark scene.
		backgroundRenderer.material = isOn ? GameManager.Instance.grayscaleMaterial : GameManager.Instance.colorfulMaterial;
		if (foregroundRenderer != null)
		{
			foregroundRenderer.material = isOn ? GameManager.Instance.grayscaleMaterial : GameManager.Instance.colorfulMaterial;
		}
		foreach (ItemLocation itemLocation in itemLocations)
		{
			itemLocation.item.ToggleGrayscale(isOn);
		}
		if (roomPlayer != null)
		{
			roomPlayer.characterVisuals.ToggleGrayscale(isOn);
		}
		if (roomCharacter != null)
		{
			roomCharacter.characterVisuals.ToggleGrayscale(isOn);
		}
	}

	public bool IsConnected(Room targetRoom, bool includeLocked = false, bool includeBlocks = false, bool includeOneDirectional = false)
	{
		return IsConnected(targetRoom.location, includeLocked, includeBlocks, includeOneDirectional);
	}

	/// <summary>
	/// Locked and block connections are skipped unless asked for. A connection from this room to
	/// the target always counts. The reverse direction counts when it is bilateral, a block, or
	/// one-way links are included.
	/// </summary>
	public bool IsConnected(Cell targetCell, bool includeLocked = false, bool includeBlocks = false, bool includeOneDirectional = false)
	{
		foreach (RoomConnection connection in roomConnections)
		{
			if (connection.IsLocked && !includeLocked || connection.IsBlock && !includeBlocks)
			{
				continue;
			}
			if (connection.FromLocation == location && connection.ToLocation == targetCell ||
				(connection.IsBilateral || connection.IsBlock || includeOneDirectional) && connection.FromLocation == targetCell && connection.ToLocation == location)
			{
				return true;
			}
		}
		return false;
	}

	public List<Room> GetConnectedRooms(bool includeOneDirectional = false, bool includeLocked = false, bool includeBlocks = false)
	{
		List<Room> result = new List<Room>();
		foreach (RoomConnection connection in roomConnections)
		{
			if (connection.IsLocked && !includeLocked || connection.IsBlock && !includeBlocks)
			{
				continue;
			}
			// When this room is the connection's start, the other end is ToRoom. Otherwise this
			// room is the destination, and FromRoom is only reachable under the same reverse rules
			// as IsConnected.
			if (connection.FromRoom == this)
			{
				result.Add(connection.ToRoom);
			}
			else if (connection.IsBilateral || connection.IsBlock || includeOneDirectional)
			{
				result.Add(connection.FromRoom);
			}
		}
		return result;
	}

	public void UpdateUI()
	{
		if (roomActionBar != null && roomPlayer != null)
		{
			roomActionBar.UpdateData(roomPlayer, this);
		}
	}

	/// <summary>
	/// The bar can only be shown while a player is inside. Asking to show it in an empty room hides
	/// it.
	/// </summary>
	public void ToggleActionBar(bool active)
	{
		if (roomActionBar != null)
		{
			if (roomPlayer != null && active)
			{
				roomActionBar.UpdateData(roomPlayer, this);
			}
			roomActionBar.Toggle(roomPlayer != null && active);
		}
	}

	/// <summary>
	/// Entry order matters: grayscale and items react first, then the action bar appears and vision
	/// spreads, then any character triggers a battle, and only then is the player seated and its
	/// statuses set.
	/// </summary>
	public void PlayerEnter(Player player)
	{
		player.characterVisuals.ToggleGrayscale(!IsLighten);
		roomPlayer = player;
		// The collider is off while the player is inside, so clicks on the occupied room are not
		// taken. PlayerExit turns it back on.
		boxCollider.enabled = false;
		foreach (ItemLocation itemLocation in itemLocations)
		{
			itemLocation.item.PlayerEnter(player);
		}

		// The action bar is created on the first entry and reused on later entries.
		if (roomActionBar == null)
		{
			roomActionBar = Instantiate(PrefabManager.Instance.roomActionsPrefab, transform).GetComponent<RoomActionsBar>();
			roomActionBar.UpdateData(player, this);
		}
		else
		{
			roomActionBar.gameObject.SetActive(true);
			roomActionBar.UpdateData(player, this);
		}

		UnlockVisionAround();
		
		if (roomCharacter != null)
		{
			// Both characters would sit on the same side, so one must move. Entering vertically
			// puts the player opposite the character. If the character's side is the direction
			// leading back to the previous room, the character is moved to the side opposite the
			// player.
			if (roomCharacter.RoomOrientation == player.RoomOrientation)
			{
				Direction enterDirection = (player.PreviousRoom.location - player.LocationRoom.location).ToDirection();
				if (Utility.IsDirectionVertical(enterDirection))
				{
					player.RoomOrientation = Utility.InvertDirection(roomCharacter.RoomOrientation);
				}
				if (roomCharacter.RoomOrientation == (player.PreviousRoom.location - player.LocationRoom.location).ToDirection())
				{
					roomCharacter.RoomOrientation = Utility.InvertDirection(player.RoomOrientation);
					roomCharacter.transform.SetParent(
						roomCharacter.RoomOrientation == Direction.Left ? leftCharacterHolder.transform : rightCharacterHolder.transform, 
						false
					);
				}
			}
			// Any character present starts a battle, whatever its hostility.
			GameManager.Instance.StartBattle(roomCharacter);
		}

		player.transform.SetParent(player.RoomOrientation == Direction.Left ? leftCharacterHolder.transform : rightCharacterHolder.transform, false);

		// Unknown neighbours, one-way links included, start their animation to show they can be
		// explored.
		foreach (Room connected in GetConnectedRooms(true))
		{
			if (connected.Type == RoomType.Unknown)
			{
				connected.ToggleUnknownAnimation(true);
			}
		}

		UpdateStatuses();
	}

	public void UpdateStatuses()
	{
		// In a dark room each occupant without NightVision gets BadVision and one with it has
		// BadVision removed. In a lit room both lose BadVision.
		if (!IsLighten)
		{
			if (roomPlayer != null && !roomPlayer.HasSkill(SkillType.NightVision))
			{
				roomPlayer.AddStatus(StatusType.BadVision);
			}
			else if (roomPlayer != null)
			{
				roomPlayer.RemoveStatus(StatusType.BadVision);
			}

			if (roomCharacter != null && !roomCharacter.HasSkill(SkillType.NightVision))
			{
				roomCharacter.AddStatus(StatusType.BadVision);
			}
			else if (roomCharacter != null)
			{
				roomCharacter.RemoveStatus(StatusType.BadVision);
			}
		}
		else
		{
			if (roomPlayer != null)
			{
				roomPlayer.RemoveStatus(StatusType.BadVision);
			}
			if (roomCharacter != null)
			{
				roomCharacter.RemoveStatus(StatusType.BadVision);
			}
		}
	}

	public void PlayerExit()
	{
		if (roomActionBar != null)
		{
			roomActionBar.gameObject.SetActive(false);
		}
		
		// Items are told before roomPlayer is cleared, because they receive it as the argument.
		foreach (ItemLocation itemLocation in itemLocations)
		{
			itemLocation.item.PlayerExit(roomPlayer);
		}
		roomPlayer = null;
		boxCollider.enabled = true;
		
		foreach (Room connected in GetConnectedRooms(true))
		{
			if (connected.Type == RoomType.Unknown)
			{
				// Once the player leaves, unknown neighbours keep animating only if the player has
				// Discoverer.
				connected.ToggleUnknownAnimation(GameManager.Instance.ActivePlayer.HasSkill(SkillType.Discoverer));
			}
		}
	}

	public void ToggleUnknownAnimation(bool value)
	{
		animator.enabled = value;
		isAnimationActive = value;
	}

	public void RevealAnimation()
	{
		// The animator is enabled here because ToggleUnknownAnimation may have disabled it, and
		// the reveal trigger would not play otherwise.
		animator.enabled = true;
		SoundManager.PlayOneShot(audioSource, revealSound);
		animator.SetTrigger("reveal");
	}

	public void EnemyEnter(Enemy enemy)
	{
		// The entering enemy is grayed to match the room's light before it is seated.
		enemy.characterVisuals.ToggleGrayscale(!IsLighten);
		roomCharacter = enemy;
		foreach (ItemLocation itemLocation in itemLocations)
		{
			itemLocation.item.EnemyEnter(enemy);
		}

		enemy.transform.SetParent(enemy.RoomOrientation == Direction.Left ? leftCharacterHolder.transform : rightCharacterHolder.transform, false);
		
		// A chapel kills any enemy that enters, at once, and reports its name and experience
		// reward.
		if (type == RoomType.Chapel)
		{
			roomCharacter.Die();
			SoundManager.Play(GameManager.Instance.holyPowerSound);
			UIManager.Instance.WriteConsole(ConsoleType.Level, new ConsoleMessage("CONSOLE_MESSAGE_ENEMY_IS_KILLED_BY_CHAPEL", new string[] {LanguageManager.Instance.GetTextValue(roomCharacter.NameLanguageKey), ((Enemy)roomCharacter).ExperienceReward.ToString()}));
		}
	}

	public void EnemyExit()
	{
		roomCharacter = null;
	}

	public void InitLever(RoomConnection connection, bool isLocked = true)
	{
		// Binds the first lever item that is not yet bound. A room with none logs an error and
		// binds nothing.
		foreach (ItemLocation itemLocation in itemLocations)
		{
			LeverItem leverItem = itemLocation.item.GetComponent<LeverItem>();
			if (leverItem != null && !leverItem.IsBinded)
			{
				leverItem.Init(connection, isLocked);
				return;
			}
		}
		Debug.LogError("Failed to init lever!");
	}

	public void SwitchCharacters()
	{
		// Swaps the sides of the room's character and the active player. A character must be
		// present.
		if (roomCharacter.RoomOrientation == Direction.Left)
		{
			roomCharacter.RoomOrientation = Direction.Right;
			roomCharacter.transform.SetParent(rightCharacterHolder.transform, false);
			GameManager.Instance.ActivePlayer.RoomOrientation = Direction.Left;
			GameManager.Instance.ActivePlayer.transform.SetParent(leftCharacterHolder.transform, false);
		}
		else
		{
			roomCharacter.RoomOrientation = Direction.Left;
			roomCharacter.transform.SetParent(leftCharacterHolder.transform, false);
			GameManager.Instance.ActivePlayer.RoomOrientation = Direction.Right;
			GameManager.Instance.ActivePlayer.transform.SetParent(rightCharacterHolder.transform, false);
		}
	}

	public RoomConnection GetConnection(Cell to)
	{
		foreach (RoomConnection connection in roomConnections)
		{
			// Returns the first connection that has either end at the given cell, or null when
			// there is none.
			if (connection.ToLocation == to || connection.FromLocation == to)
			{
				return connection;
			}
		}
		return null;
	}

	public void AdjustConnection(Room neighbourRoom)
	{
		if (neighbourRoom == null)
		{
			return;
		}

		RoomConnection connection = neighbourRoom.GetConnection(location);
		// Nothing is done when the neighbour has no connection to this cell or both of its ends
		// are already filled.
		if (connection == null || (connection.FromRoom != null && connection.ToRoom != null))
		{
			return;
		}
		
		if (connection.ToLocation == location)
		{
			connection.ToRoom = this;
		}
		else if (connection.FromLocation == location)
		{
			connection.FromRoom = this;
		}

		// The contains check keeps a connection from being listed twice when both neighbours
		// adjust it.
		if (!roomConnections.Contains(connection))
		{
			roomConnections.Add(connection);
		}
	}

	public void UnlockVisionAround(bool tryIterateVision = true)
	{
		// This room and each neighbour, one-way links included, become visible. With DeepVision,
		// each neighbour instead runs this method with false, which reveals the neighbours one
		// step further and stops there.
		IsVisible = true;
		List<Room> connectedRooms = GetConnectedRooms(true);
		foreach (Room room in connectedRooms)
		{
			if (tryIterateVision && GameManager.Instance.ActivePlayer.HasSkill(SkillType.DeepVision))
			{
				room.UnlockVisionAround(false);
			}
			else
			{
				room.ToggleUnknownAnimation(true);
				room.IsVisible = true;
			}
		}
	}
	
	/// <summary>
	/// Counts the light items placed here. IsLighten is true for any value above zero.
	/// </summary>
	private int lightLevel;
	private void LightUp()
	{
		lightLevel++;
		// Each light item recomputes the overlay alpha and removes grayscale, even when the room
		// was already lit.
		placeholderRenderer.color = new Color(0.0f, 0.0f, 0.0f, (float)(2 - Mathf.Clamp(lightLevel, 0, 2)) * 30.0f / 255.0f);
		ToggleGrayscale(false);
	}
	public bool IsLighten { get { return lightLevel > 0; } }

	private Character SpawnEnemy(Enemy newEnemy, bool showSpawn = false)
	{
		// The prefab name is written into the new enemy's state so that a save can rebuild it
		// through PrefabManager.GetPrefab.
		roomCharacter = Instantiate(newEnemy.gameObject).GetComponent<Enemy>();
		if (showSpawn)
		{
			roomCharacter.characterVisuals.ShowSpawn();
		}
		((EnemyData)roomCharacter.GetState()).prefabName = newEnemy.name;
		// The side is a coin flip, and Init receives the same side that is used for parenting.
		Direction spawnOrientation = UnityEngine.Random.Range(0, 2) == 0 ? Direction.Left : Direction.Right;

		roomCharacter.Init(this, spawnOrientation, true);
		roomCharacter.transform.SetParent(spawnOrientation == Direction.Left ? leftCharacterHolder.transform : rightCharacterHolder.transform, false);
		return roomCharacter;
	}

	private void SpawnShopkeeper(int levelNumber)
	{
		roomCharacter = Instantiate(PrefabManager.Instance.shopKeeperPrefab.gameObject).GetComponent<Shopkeeper>();
		((ShopkeeperData)roomCharacter.GetState()).prefabName = PrefabManager.Instance.shopKeeperPrefab.name;
		Direction spawnOrientation = UnityEngine.Random.Range(0, 2) == 0 ? Direction.Left : Direction.Right;

		((Shopkeeper)roomCharacter).Init(this, spawnOrientation, levelNumber, true);
		roomCharacter.transform.SetParent(spawnOrientation == Direction.Left ? leftCharacterHolder.transform : rightCharacterHolder.transform, false);
	}

	public System.Action GetOnTurnAction()
	{
		// Only prisons and chapels act each turn. Other room types return null.
		if (type == RoomType.Prison)
		{
			return OnPrisonTurn;
		}
		if (type == RoomType.Chapel)
		{
			return OnChapelTurn;
		}
		return null;
	}

	private void OnPrisonTurn()
	{
		// A prison with no character, away from the player, spawns an enemy on 20 of the 100
		// possible rolls, unless any of its connections touches a chapel.
		if (roomCharacter == null && GameManager.Instance.ActivePlayer.LocationRoom != this && UnityEngine.Random.Range(0, 100) < 20.0f)
		{
			foreach (RoomConnection connection in roomConnections)
			{
				if (connection.FromRoom.type == RoomType.Chapel || (connection.ToRoom != null && connection.ToRoom.type == RoomType.Chapel))
				{
					return;
				}
			}

			GenerateEnemy(GameManager.Instance.CurrentLevel.Number, true);
		}
	}

	private void OnChapelTurn()
	{
		// Each open connection is checked: the far end is ToRoom when that is not this chapel,
		// otherwise FromRoom. A living enemy in a visible room there is killed.
		foreach (RoomConnection connection in roomConnections)
		{
			if (connection.IsLocked || connection.IsBlock)
			{
				continue;
			}
			if (connection.ToRoom != this && connection.ToRoom.HasEnemy && !connection.ToRoom.roomCharacter.IsDead && connection.ToRoom.IsVisible)
			{
				connection.ToRoom.roomCharacter.Die();
				SoundManager.Play(GameManager.Instance.holyPowerSound);
				UIManager.Instance.WriteConsole(ConsoleType.Level, new ConsoleMessage("CONSOLE_MESSAGE_ENEMY_IS_KILLED_BY_CHAPEL", new string[] {LanguageManager.Instance.GetTextValue(connection.ToRoom.roomCharacter.NameLanguageKey), ((Enemy)connection.ToRoom.roomCharacter).ExperienceReward.ToString()}));
			}
			else if (connection.FromRoom.HasEnemy && !connection.FromRoom.roomCharacter.IsDead && connection.FromRoom.IsVisible)
			{
				connection.FromRoom.roomCharacter.Die();
				SoundManager.Play(GameManager.Instance.holyPowerSound);
				UIManager.Instance.WriteConsole(ConsoleType.Level, new ConsoleMessage("CONSOLE_MESSAGE_ENEMY_IS_KILLED_BY_CHAPEL", new string[] {LanguageManager.Instance.GetTextValue(connection.FromRoom.roomCharacter.NameLanguageKey), ((Enemy)connection.FromRoom.roomCharacter).ExperienceReward.ToString()}));
			}
		}
	}

	public void GenerateInterior(int levelNumber, Item[] specialItems = null, bool generateEnemy = true, bool generateItems = true, bool isStartRoom = false, bool isExitRoom = false)
	{
		bool hasEnemy = false;
		// Unknown rooms get no enemy. A shop also gets a shopkeeper whenever generateEnemy is set.
		if (type != RoomType.Unknown && generateEnemy)
		{
			hasEnemy = GenerateEnemy(levelNumber);
		}
		if (type == RoomType.Shop && generateEnemy)
		{
			SpawnShopkeeper(levelNumber);
		}

		List<Item> excludedItems = new List<Item>();
		// Layers are filled from whole-room to floor to wall to decoration, so wall and decoration
		// slots can see the blocking items already placed, and each layer's exclusions keep
		// excluded items out of the layers after it.
		excludedItems.AddRange(GenerateLayer(levelNumber, PrefabManager.Instance.itemPrefabs, excludedItems, ItemHolderType.EntireRoom, entireRoomHolders, hasEnemy, specialItems, generateItems, isStartRoom, isExitRoom));
		excludedItems.AddRange(GenerateLayer(levelNumber, PrefabManager.Instance.itemPrefabs, excludedItems, ItemHolderType.Floor, floorHolders, hasEnemy, specialItems, generateItems, isStartRoom, isExitRoom));
		excludedItems.AddRange(GenerateLayer(levelNumber, PrefabManager.Instance.itemPrefabs, excludedItems, ItemHolderType.Wall, wallHolders, hasEnemy, specialItems, generateItems, isStartRoom, isExitRoom));
		excludedItems.AddRange(GenerateLayer(levelNumber, PrefabManager.Instance.itemPrefabs, excludedItems, ItemHolderType.Decoration, decorationsHolders, hasEnemy, specialItems, generateItems, isStartRoom, isExitRoom));

		// A generated room starts hidden until vision reaches it.
		IsVisible = false;
		ToggleGrayscale(!IsLighten);
	}

	/// <summary>
	/// Fills one layer's slots. Blocked slots are removed first, then the guaranteed items are
	/// placed, then weighted random items fill what is left. Returns the items that the placed ones
	/// exclude.
	/// </summary>
	private List<Item> GenerateLayer(int levelNumber, List<Item> allItems, List<Item> excludedItems, ItemHolderType holderType, GameObject[] slotHolders, bool hasEnemy, Item[] specialItems = null, bool generateItems = true, bool isStartRoom = false, bool isExitRoom = false)
	{
		// Get all items with spawn ability
		List<Item> itemsByLayer = new List<Item>();
		foreach (Item item in allItems)
		{
			// Items flagged onlyInSafeRoom are skipped when a hostile character is present, and
			// start or exit flags skip items that may not spawn there.
			if (item.itemHolder == holderType && (!HasEnemy || !item.onlyInSafeRoom) && !excludedItems.Contains(item) && (!isStartRoom || !item.noSpawnInStartRoom) && (!isExitRoom || !item.noSpawnInExitRoom))
			{
				itemsByLayer.Add(item);
			}
		}

		List<Item> newExcludedItems = new List<Item>();
		
		List<int> layerSlotIndices = new List<int>();
		for (int i = 0; i < slotHolders.Length; i++)
		{
			layerSlotIndices.Add(i);
		}

		// Find intersections between layers
		if (holderType == ItemHolderType.Wall)
		{
			foreach (ItemLocation itemLocation in itemLocations)
			{
				if (itemLocation.item.isBlockingWall && itemLocation.item.itemHolder == ItemHolderType.Floor)
				{
					// A floor item at slot i of F floor slots blocks wall slots from (int)(i/F·W)
					// up to (int)((i+1)/F·W). With F=4 and W=2, slot 1 blocks wall slot 0.
					int minLeftSideIndex = (int)((float)itemLocation.layerIndex / (float)floorHolders.Length * slotHolders.Length);
					int minRightSideIndex = (int)((float)(itemLocation.layerIndex + 1) / (float)floorHolders.Length * slotHolders.Length);
					// When the range is empty, it is widened to one slot, so every blocking item
					// covers at least one slot. With F=4, W=2 and i=0, the range 0..0 becomes slot
					// 0.
					if (minLeftSideIndex == minRightSideIndex) minRightSideIndex++;
					for (int i = minLeftSideIndex; i < minRightSideIndex; i++)
					{
						layerSlotIndices.Remove(i);
					}
				}
			}
		}
		if (holderType == ItemHolderType.Decoration)
		{
			foreach (ItemLocation itemLocation in itemLocations)
			{
				if (itemLocation.item.isBlockingDecoration && itemLocation.item.itemHolder != ItemHolderType.Decoration)
				{
					int minLeftSideIndex = (int)((float)itemLocation.layerIndex / (float)(itemLocation.item.itemHolder == ItemHolderType.Wall ? wallHolders.Length : floorHolders.Length) * slotHolders.Length);
					int minRightSideIndex = (int)((float)(itemLocation.layerIndex + 1) / (float)(itemLocation.item.itemHolder == ItemHolderType.Wall ? wallHolders.Length : floorHolders.Length) * slotHolders.Length);
					if (minLeftSideIndex == minRightSideIndex) minRightSideIndex++;
					for (int i = minLeftSideIndex; i < minRightSideIndex; i++)
					{
						layerSlotIndices.Remove(i);
					}
				}
			}
		}

		int emptySlots = layerSlotIndices.Count;
		// Generate items with sure count:
		Dictionary<Item, int> toSpawnItems = new Dictionary<Item, int>();
		if (specialItems != null)
		{
			foreach (Item item in specialItems)
			{
				if (item.itemHolder == holderType && (!HasEnemy || !item.onlyInSafeRoom))
				{
					if (toSpawnItems.ContainsKey(item))
						toSpawnItems[item]++;
					else
						toSpawnItems.Add(item, 1);
					// Each special item takes a slot even before any slot is chosen.
					emptySlots--;
				}
			}
		}

		ItemProbability probability;
		if (generateItems)
		{
			foreach (Item item in itemsByLayer)
			{
				Item spawnedItem = item.GetComponent<Item>();
				probability = spawnedItem.RoomProbability(type, levelNumber);
				int itemMinCount = probability.minNum;
				// Items that can never appear are skipped. An item with minNum 0 but a chance of
				// extra copies stays for the random phase.
				if (itemMinCount <= 0 && (probability.maxNum <= 0 || probability.probability <= 0))
				{
					continue;
				}
				if (toSpawnItems.ContainsKey(spawnedItem))
					toSpawnItems[spawnedItem] += itemMinCount;
				else
					toSpawnItems.Add(spawnedItem, itemMinCount);

				emptySlots -= itemMinCount;
			}
		}
		// If the guaranteed items do not fit, nothing is placed in this layer at all.
		if (emptySlots < 0)
		{
			Debug.LogError("Not enough floor slots to place minNum items");
			return newExcludedItems;
		}

		// Select random slots and spawn items sure count
		foreach (KeyValuePair<Item, int> iterator in toSpawnItems)
		{
			for (int i = 0; i < iterator.Value; i++)
			{
				// Slots are drawn at random from the free list and removed, so two items never
				// share a slot.
				int spawnSlot = layerSlotIndices[UnityEngine.Random.Range(0, layerSlotIndices.Count)];
				layerSlotIndices.Remove(spawnSlot);
				newExcludedItems.AddRange(iterator.Key.excludedItems);
				SpawnItem(iterator.Key, slotHolders, spawnSlot, levelNumber);
			}
		}
		
		// With generateItems off, only special items are placed.
		if (!generateItems)
		{
			return newExcludedItems;
		}
		

		// Generate items with random count
		if (emptySlots > 0)
		{
			toSpawnItems.Clear();

			Dictionary<Item, int> priorityItems = new Dictionary<Item, int>();
			foreach (Item item in itemsByLayer)
			{
				// The random phase may add up to maxNum − minNum more copies of each item.
				int itemMaxCount = item.RoomProbability(type, levelNumber).maxNum - item.RoomProbability(type, levelNumber).minNum;
				if (itemMaxCount > 0 && item.RoomProbability(type, levelNumber).probability > 0)
				{
					// Active and light items go into a priority pool that is drawn from until it
					// is empty, before ordinary items are drawn.
					if (item.IsActive || item.IsLight)
					{
						if (priorityItems.ContainsKey(item))
							priorityItems[item] += itemMaxCount;
						else
							priorityItems.Add(item, itemMaxCount);
					}
					else
					{
						if (toSpawnItems.ContainsKey(item))
							toSpawnItems[item] += itemMaxCount;
						else
							toSpawnItems.Add(item, itemMaxCount);
					}
				}
			}

			while (emptySlots > 0 && (toSpawnItems.Count > 0 || priorityItems.Count > 0))
			{
				int probabilitySum = 0;
				Dictionary<Item, int> spawnPool = priorityItems.Count>0 ? priorityItems : toSpawnItems;
				foreach (KeyValuePair<Item, int> iterator in spawnPool)
				{
					probabilitySum += iterator.Key.RoomProbability(type, levelNumber).probability;
				}

				// The roll walks the pool, subtracting each weight. With weights A 30 and B 70 and
				// a roll of 45, A is passed (45 − 30 = 15) and B is picked.
				int roll = UnityEngine.Random.Range(0, probabilitySum);

				foreach (KeyValuePair<Item, int> iterator in spawnPool)
				{
					if (roll < iterator.Key.RoomProbability(type, levelNumber).probability)
					{
						// The picked item spawns only if a second roll from 0 to 99 is below its
						// probability. Otherwise the slot stays free.
						roll = UnityEngine.Random.Range(0, 100);
						if (roll < iterator.Key.RoomProbability(type, levelNumber).probability)
						{
							int spawnSlot = layerSlotIndices[UnityEngine.Random.Range(0, layerSlotIndices.Count)];
							layerSlotIndices.Remove(spawnSlot);
							newExcludedItems.AddRange(iterator.Key.excludedItems);
							SpawnItem(iterator.Key, slotHolders, spawnSlot, levelNumber);
							emptySlots--;
						}
						
						// One remaining copy is used up whether or not it spawned, so the loop
						// ends once the slots are full or both pools are empty.
						if (iterator.Value == 1)
						{
							spawnPool.Remove(iterator.Key);
						}
						else
						{
							spawnPool[iterator.Key]--;
						}
						break;
					}

					roll -= iterator.Key.RoomProbability(type, levelNumber).probability;
				}
			}
		}

		return newExcludedItems;
    }

	public bool PlaceItem(Item item)
	{
		// Wall and Floor pick their own slots. Any other holder type uses the decoration slots.
		GameObject[] slotHolders = item.itemHolder == ItemHolderType.Wall ? wallHolders : item.itemHolder == ItemHolderType.Floor ? floorHolders : decorationsHolders;
		List<int> layerSlotIndices = new List<int>();
		for (int i = 0; i < slotHolders.Length; i++)
		{
			layerSlotIndices.Add(i);
		}
		// A slot is free when no item of the same holder type records it.
		foreach (ItemLocation itemLocation in itemLocations)
		{
			if (itemLocation.item.itemHolder == item.itemHolder)
			{
				layerSlotIndices.Remove(itemLocation.layerIndex);
			}
		}
		if (layerSlotIndices.Count == 0)
		{
			return false;
		}
		int spawnSlot = layerSlotIndices[UnityEngine.Random.Range(0, layerSlotIndices.Count)];
		Item addedItem = InstantiateItem(item, slotHolders, spawnSlot);
		// An item added while the player is inside gets the same entry notice that PlayerEnter
		// gives existing items.
		if (HasPlayer)
		{
			addedItem.PlayerEnter(roomPlayer);
		}
		return true;
	}

	private Item SpawnItem(Item item, GameObject[] holders, int slotNumber, int levelNumber)
	{
		if (item.IsLootable)
		{
			// Loot spawns empty when its chance is below 100 and the roll misses. ZeroLootChance
			// 25 gives a chance of 75, so a roll of 80 leaves the container empty.
			int lootSpawnChance = 100 - (int)((LootItem)item).ZeroLootChance(levelNumber);
			return InstantiateItem(item, holders, slotNumber, lootSpawnChance < 100 && !(UnityEngine.Random.Range(0, 100) < lootSpawnChance));
		}
		else
		{
			return InstantiateItem(item, holders, slotNumber);
		}
	}

	private Item InstantiateItem(Item item, GameObject[] holders, int slotNumber, bool spawnEmpty = false)
	{
		Item newItem = Instantiate(item.gameObject).GetComponent<Item>();
		if (newItem.IsLootable && spawnEmpty)
		{
			((LootItem)newItem).EmptyItem();
		}
		// Turn-based items subscribe to the level turn event here.
		if (newItem.IsTurnBased)
		{
			GameManager.Instance.onLevelTurnWasMade += newItem.OnLevelTurn;
		}
		((ItemData)newItem.GetState()).prefabName = item.name;
		// Light comes from the prefab's flag, and each light item raises lightLevel by one.
		if (item.IsLight)
		{
			LightUp();
		}
		// Only items placed through this method are tracked, so saving, free slots and grayscale
		// all see them.
		itemLocations.Add(new ItemLocation(newItem, slotNumber));
		newItem.transform.SetParent(holders[slotNumber].transform, false);
		return newItem;
	}

	private bool GenerateEnemy(int levelNumber, bool showSpawn = false)
	{
		// First, the room's per-level chance decides whether any enemy appears at all.
		if (UnityEngine.Random.Range(0, 100) >= enemyProbability.GetProperty(levelNumber))
		{
			return false;
		}

		List<Enemy> allEnemies = PrefabManager.Instance.GetEnemyPrefabs(levelNumber);
		float max = 0.0f;
		foreach (Enemy iterator in allEnemies)
		{
			max += iterator.levelProbabilityModifiers.GetProperty(levelNumber);
		}

		// Enemies are then chosen by their per-level weights with a float roll from 0 to the
		// weight sum, walked down like the item pool. Returns false if no enemy is chosen.
		float roll = UnityEngine.Random.Range(0.0f, max);
		foreach(Enemy iterator in allEnemies)
		{
			if (roll <= iterator.levelProbabilityModifiers.GetProperty(levelNumber))
			{
				SpawnEnemy(iterator, showSpawn);
				return true;
			}
			roll -= iterator.levelProbabilityModifiers.GetProperty(levelNumber);
		}
		return false;
	}
}
