/*
 * Builds a wheel of room sectors from percentage probabilities, spins it to a random result and
 * hands the rolled room to GameManager for unlocking. Public Generate takes the selected room,
 * boosts its share by luck and rescales the others, then private Generate fills sectorTypes and
 * sectorProbabilities, the room bars and the sector arcs. A click calls StartRoll, which picks a
 * room from those arrays and starts an iTween spin ending in FinishRollRoom. A click during a
 * normal spin jumps straight there through ForceEndRoll.
 */
using SmartLocalization; 
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Roulette : MonoBehaviour
{
	/// <summary>
	/// StartRoll writes this when a sector is picked and FinishRollRoom reads it; being static, it
	/// is shared by every Roulette instance.
	/// </summary>
	public static RoomType rolledRoom;
	[SerializeField] private RouletteUI rouletteUI;
	[SerializeField] private List<Sector> sectorsPool = new List<Sector>();
	[SerializeField] private SectorInfo[] sectorVisuals;
	[SerializeField] private Transform backgroundRoomHolder = null;
	/// <summary>
	/// These parallel arrays are filled in RoomType order: sector i covers sectorProbabilities[i]
	/// percent of the wheel for sectorTypes[i].
	/// </summary>
	RoomType[] sectorTypes;
	float[] sectorProbabilities;
	Room generatedBackgroundRoom = null;
	
	[SerializeField] private GameObject rouletteBlockGO;
	[SerializeField] private TextMesh rouletteBlockText;

	[SerializeField] private Transform roomBarsHolder;
	[SerializeField] private SoundEntity rollSound;
	[SerializeField] private SoundEntity rollStopSound;
	
	/// <summary>
	/// Linear search that returns null when no visual exists; sector setup reads .color and .image
	/// directly, so every room type on the wheel needs an entry.
	/// </summary>
	public SectorInfo GetSectorInfo(RoomType roomType)
	{
		foreach (var sectorVisual in sectorVisuals)
		{
			if (sectorVisual.type == roomType)
				return sectorVisual;
		}
		
		return null;
	}
	
	/// <summary>
	/// isRotating is true while the tween runs. isLocked is set from the start of a roll and makes
	/// Generate a no-op. isBlocked only stops a new roll from starting.
	/// </summary>
	private bool isRotating;
	private bool isLocked;
	private bool isBlocked;
	
	float cardsBonusLuck;
	
	const float ROTATION_SPEED_PER_SECOND = 150; // Degrees.

    [Serializable]
	public class SectorInfo
	{
		public RoomType type;
		public Color color;
		public Sprite image;
	}

    public float CardsBonusLuck
    {
        get { return cardsBonusLuck; }
        // Setting this also refreshes the luck display, so the reset to 0 in FinishRollRoom
        // updates the UI as well.
        set
        {
            cardsBonusLuck = value;
			rouletteUI.UpdateLuck(GameManager.Instance.ActivePlayer.Luck, ExtraLuck);
        }
    }

    public float ExtraLuck
    {
        get
        {
			// A special roll adds a flat 50, so 10 from cards gives 60.
			return rouletteUI.SpecialRoll ? CardsBonusLuck + 50 : CardsBonusLuck;
		}
    }

    void OnClick()
	{
        // Clicks over UI are ignored. During a spin a click skips to the result unless it is a
        // special roll; when idle, a click rolls only if the wheel is neither locked nor blocked.
        if (!UIManager.IsPointerOverUI)
        {
            if (isRotating)
            {
                if (!rouletteUI.SpecialRoll)
                {
                    ForceEndRoll();
                }
            }
            else if (!isLocked && !isBlocked)
            {
                TutorialManager.Instance.OnTutorialEvent(TutorialEvent.RouletteRoll);
                StartRoll();
            }
        }
	}
	
	private void Start()
	{
		rouletteBlockText.GetComponent<Renderer>().sortingLayerName = "Top";
	}
	
	private void OnEnable()
	{
		// Clears the lock left by the previous roll so Generate and clicks work again.
		isLocked = false;
        rouletteUI.UpdateLuck(GameManager.Instance.ActivePlayer.Luck, ExtraLuck);
    }

	void ToggleBlock(bool value)
	{
		isBlocked = value;
		rouletteBlockGO.SetActive(value);
		rouletteBlockText.text = LanguageManager.Instance.GetTextValue("SELECT_ROOM");
	}
	
	public void OnSpecialRoll()
	{
		rouletteUI.UpdateLuck(GameManager.Instance.ActivePlayer.Luck, ExtraLuck);
		Generate(RouletteUI.pickedRoomType);
	}
	
    void StartRoll()
	{
		foreach (var sector in sectorsPool)
			sector.HideCaption();
		
		SoundManager.Play(rollSound);
	
		this.isLocked = true;

		if (rouletteUI.SpecialRoll)
		{
			var activePlayer = GameManager.Instance.ActivePlayer;
			// A special roll spends one of the player's special rolls before spinning.
			activePlayer.SpecialRolls--;
			rouletteUI.UpdateLuck(activePlayer.Luck, ExtraLuck);
		}
		
		rouletteUI.ToggleControls(false);
		// An integer in 0..999 divided by 10 gives 0.0 to 99.9, which is matched against
		// cumulative percentages.
		float rnd = UnityEngine.Random.Range(0, 1000) / 10.0f;
		float p = 0;
		float randRot = 0f; 

		// Example with [50, 30, 20] and rnd 62.3: sector 0 fails and adds its full 180 degrees,
		// then sector 1 matches and randRot ends between 192 and 276. If rnd is not below the
		// total, no sector matches and rolledRoom keeps its previous value.
		for (int i = 0; i < sectorProbabilities.Length; i++)
		{
			p += sectorProbabilities[i];
			
			if (rnd < p)
			{
				rolledRoom = sectorTypes[i];
				
				// Using 0.4 to 3.2 of the 3.6 degrees per percent stops the wheel inside the
				// chosen arc, away from both edges.
				randRot += sectorProbabilities[i] * UnityEngine.Random.Range(0.4f, 3.2f);
				break;
			}
			randRot += sectorProbabilities[i] * 3.6f;
		}
		
		// Subtracts 45 degrees and wraps the result to non-negative, so 30 becomes 345.
		float rot = randRot - 45;
		if (rot < 0)
			rot += 360;
		// The two extra turns added below are whole circles, so this angle matches the tween's
		// final pose.
		targetRotation = transform.eulerAngles.z + rot;

		isRotating = true;
		
		// iTween calls FinishRollRoom on this object when the spin completes.
		iTween.RotateAdd(this.gameObject, iTween.Hash("z", rot + 360 * 2, "speed", ROTATION_SPEED_PER_SECOND, "easetype", iTween.EaseType.easeOutCubic, "oncompletetarget", this.gameObject, "oncomplete", "FinishRollRoom"));

		foreach (var sector in sectorsPool)
		{
			sector.ToggleHighlight(false);
		}
	}

	private float targetRotation;
	private RoomType selectedRoom;

	public void HighlightRolledRoom(Action callback = null)
	{
		StartCoroutine(rouletteUI.HighlightRolledRoom(callback));
	}

	public void FinishRollRoom()
	{
		SoundManager.Stop(rollSound);
	    
	    SoundManager.Play(rollStopSound);
		
		// The wheel stays locked; only the first SecondChance branch below unlocks it.
		isLocked = true;
		isRotating = false;
		CardsBonusLuck = 0;
		
		var firstRolledRoom = GameManager.Instance.ActivePlayer.FirstRolledRoom;
		
		// Because && binds before ||, the SecondChance path runs when the rolled room is neither
		// Prison nor the selected room, or whenever a first roll is stored.
		if (rolledRoom != RoomType.Prison && rolledRoom != selectedRoom || firstRolledRoom != RoomType.Unknown)
		{
			if (GameManager.Instance.ActivePlayer.HasSkill(SkillType.SecondChance))
			{
				// On a first miss, the result is stored and revealed, and after 1.2 seconds the
				// wheel is rebuilt from base probabilities and blocked. isLocked is cleared
				// immediately so that delayed Generate is not ignored.
				if (firstRolledRoom == RoomType.Unknown)
				{
					GameManager.Instance.ForceRevealRoom = true;
					
					GameManager.Instance.ActivePlayer.FirstRolledRoom = rolledRoom;
					HighlightRolledRoom();
					GameManager.Instance.DelayFunction(() =>
					{
						RouletteUI.pickedRoomType = RoomType.Unknown;
						GameManager.Instance.roulette.Generate(RoomType.Unknown);
						ToggleBlock(true);
					}, 1.2f);
					
					isLocked = false;
					rouletteUI.Init();
				}
				else if (firstRolledRoom == rolledRoom)
				{
					HighlightRolledRoom(() =>
					{
						GameManager.Instance.UnlockSelectedRoom(rolledRoom);
					});
				}
				else
				{
					// When the two rolls differ, a dialog lets the player pick either room.
					HighlightRolledRoom(() =>
					{
						GameManager.Instance.ForceRevealRoom = true;

						var modalDialogDetails = new ModalDialogDetails(LanguageManager.Instance.GetTextValue("MESSAGE_SELECT_ROLLED_ROOM"),
							new EventButtonDetails(LanguageManager.Instance.GetTextValue(firstRolledRoom.ToString().ToUpper()), delegate { GameManager.Instance.UnlockSelectedRoom(firstRolledRoom); }),
							new EventButtonDetails(LanguageManager.Instance.GetTextValue(rolledRoom.ToString().ToUpper()), delegate { GameManager.Instance.UnlockSelectedRoom(rolledRoom); }));

						UIManager.Instance.ShowDialog(modalDialogDetails);
					});
				}
			}
			else
			{
				// Without SecondChance, the rolled room is unlocked after highlighting.
				HighlightRolledRoom(() =>
				{
					GameManager.Instance.UnlockSelectedRoom(rolledRoom);
				});
			}
		}
		else
		{
			HighlightRolledRoom(() =>
			{
				GameManager.Instance.UnlockSelectedRoom(rolledRoom);
			});
		}
	}

	void ForceEndRoll()
	{
		// Snapping to targetRotation shows the same result the tween would have reached.
		iTween.Stop(this.gameObject);
		
		transform.rotation = Quaternion.identity;
		transform.Rotate(new Vector3(0, 0, targetRotation));
		
		FinishRollRoom();
	}

	void GenerateBackgroundRoom(RoomType roomType)
	{
		// If the same room type is already shown, it is kept instead of rebuilt.
		if (this.generatedBackgroundRoom != null && this.generatedBackgroundRoom.Type == roomType)
		{
			return;
		}

		if (this.generatedBackgroundRoom != null)
		{
			Destroy(this.generatedBackgroundRoom.gameObject);
		}
		
		this.generatedBackgroundRoom = Level.GeneratePlaceholderRoom(roomType, GameManager.Instance.CurrentLevel.Number, null, true, true);
		this.generatedBackgroundRoom.transform.SetParent(this.backgroundRoomHolder);

        // Landscape screens normalize a scale of 8 to 16:9, while portrait uses a fixed 12.25.
        this.backgroundRoomHolder.transform.localScale = 
	        (Screen.width > Screen.height ? 
		        new Vector3(UIManager.NormalizeCameraTo16x9Resolution(8f), UIManager.NormalizeCameraTo16x9Resolution(8f), 1) : 
		        new Vector3(12.25f, 12.25f, 1f));
        
		this.generatedBackgroundRoom.transform.localScale = Vector3.one;
		this.generatedBackgroundRoom.transform.localPosition = Vector3.zero;

	}

	public void Generate(RoomType selectedRoom)
	{
		// Ignored while a roll holds the lock, so a pending result's wheel is not rebuilt.
		if (isLocked)
			return;

		this.selectedRoom = selectedRoom;
		
		GenerateBackgroundRoom(selectedRoom);
		
		// With no selection, the wheel shows base probabilities with no deltas and stays blocked
		// until a room is chosen.
		if (selectedRoom == RoomType.Unknown)
		{
			Generate(GameManager.Instance.CurrentLevel.Description.baseRoomProbabilities, null);
			ToggleBlock(true);
		}
		else
		{
			List<RoomProbability> levelRoomProbabilities = GameManager.Instance.CurrentLevel.Description.baseRoomProbabilities;

            var isRolledRoomAppeared = false;
            foreach (var probability in levelRoomProbabilities)
            {
                if (probability.roomType == selectedRoom)
                {
                    isRolledRoomAppeared = true;
                    break;
                }
            }

            // A room the level never offers is treated like no selection. Only the parameter is
            // reset, so this.selectedRoom keeps the value stored above.
            if (!isRolledRoomAppeared)
            {
                selectedRoom = RoomType.Unknown;
                Generate(GameManager.Instance.CurrentLevel.Description.baseRoomProbabilities, null);
                ToggleBlock(true);
            }
            else
            {
                float totalLuck = GameManager.Instance.ActivePlayer.Luck + GameManager.Instance.roulette.ExtraLuck;

                float rolledRoomProbability = 0;
                float initialRolledRoomProbability = 0;

                foreach (var probability in levelRoomProbabilities)
                {
                    if (probability.roomType == selectedRoom)
                    {
                        initialRolledRoomProbability = probability.probability;
                        // Luck scales the share by (1 + luck/100), capped at 100, so base 20 with
                        // luck 50 gives 30.
                        rolledRoomProbability = Mathf.Min(100, probability.probability * (1 + totalLuck / 100));
                        break;
                    }
                }

                float otherRoomsProbability = 100 - rolledRoomProbability;

                var firstRolledRoomProbabilities = new List<RoomProbability>();

                foreach (var probability in levelRoomProbabilities)
                {
                    // The other rooms keep their relative weights within the remainder: 50 and 30
                    // with the selected room raised from 20 to 30 become 43.75 and 26.25.
                    if (probability.roomType != selectedRoom)
                        firstRolledRoomProbabilities.Add(new RoomProbability(probability.roomType, otherRoomsProbability * (probability.probability / (100 - initialRolledRoomProbability))));
                    else
                        firstRolledRoomProbabilities.Add(new RoomProbability(selectedRoom, rolledRoomProbability));
                }


                // The base list is passed so each sector can show how far its share moved.
                Generate(firstRolledRoomProbabilities, levelRoomProbabilities);
                ToggleBlock(false);
            }
        }
	}

	private void Generate(List<RoomProbability> roomProbabilities, List<RoomProbability> previousRoomProbabilities = null)
	{
		// Ignored during a spin; otherwise the wheel restarts from angle 0.
		if (isRotating)
			return;
		transform.rotation = Quaternion.identity;

		sectorTypes = new RoomType[roomProbabilities.Count];
		sectorProbabilities = new float[roomProbabilities.Count];

        // Counts every listed room plus each unlisted room type the player holds a card for; enum
        // values are scanned from 1, so value 0 never gets a bar.
        int mergeCardsCount = roomProbabilities.Count;
        
        int roomNamesCount = Enum.GetNames(typeof(RoomType)).Length;
        for (int i = 1; i < roomNamesCount; i++)
        {
            bool found = false;

            foreach (var probability in roomProbabilities)
            {
                if ((int)probability.roomType == i)
                {
                    found = true;
                    break;
                }
            }
            
            if(!found)
            {
                Card card = GameManager.Instance.ActivePlayer.inventory.GetCard((RoomType)i);
            
                if(card != null)
                    mergeCardsCount++;
            }
        }
        
        // This count equals the number of bars the loop below initializes through usedUI.
        Utility.NormalizeItemsPool(ref rouletteUI.roomBars, PrefabManager.Instance.roomBarPrefab, roomBarsHolder, mergeCardsCount);
        
        
        int filledInformation = 0;
        int usedUI = 0;
        // Walking enum values orders sectors and bars by RoomType value, whatever the list order.
        for (int j = 1; j < roomNamesCount; j++)
        {
            bool found = false;

            if(roomProbabilities.Count > 8)
                Debug.LogError("Too much rooms for roulette");
            
            foreach (var pair in roomProbabilities)
            {
                if ((int)pair.roomType == j)
                {
                    rouletteUI.roomBars[usedUI].Init(GetSectorInfo(pair.roomType), pair.probability, GameManager.Instance.ActivePlayer.inventory.GetCard(pair.roomType), rouletteUI.roomDescriptionUI);
                    
                    sectorTypes[filledInformation] = pair.roomType;
                    sectorProbabilities[filledInformation] = pair.probability;
                    filledInformation++;
                    usedUI++;
                    found = true;
                    break;
                }
            }

            // An unlisted room with a card gets a bar at 0 percent but no sector.
            if(!found)
            {
                Card card = GameManager.Instance.ActivePlayer.inventory.GetCard((RoomType) j);
            
                if(card != null)
                {
                    rouletteUI.roomBars[usedUI].Init(GetSectorInfo(((RoomType) j)), 0, card, rouletteUI.roomDescriptionUI);
                    usedUI++;
                }
            }
        }
        
		// Clears every sector first so arcs from a previous layout do not linger.
		Clear();
        
		
		float startAngle = 0;

        for (int ix = 0; ix < sectorTypes.Length; ix++)
        {            
            // At 3.6 degrees per percent, 100 percent is a full circle and 25 percent is 90
            // degrees.
            float anglesAmount = sectorProbabilities[ix] * 3.6f;            
            // Arcs of 0.1 degree or less are skipped, but startAngle still advances.
            if (anglesAmount > 0.1f)
            {
                if (previousRoomProbabilities == null)
                {
                    sectorsPool[ix].Init(anglesAmount, startAngle, GetSectorInfo(sectorTypes[ix]).color, GetSectorInfo(sectorTypes[ix]).image, 0);
                }
                else
                {	                    
                    // The last argument is the change from the previous share, such as 30 − 20 =
                    // 10; a type missing from the previous list leaves its sector cleared.
                    foreach (var pair in previousRoomProbabilities)
                    {
                        if (pair.roomType == sectorTypes[ix])
                        {
                            sectorsPool[ix].Init(anglesAmount, startAngle, GetSectorInfo(sectorTypes[ix]).color, GetSectorInfo(sectorTypes[ix]).image, sectorProbabilities[ix] - pair.probability);
                        }
                    }
                }                
            }
            
            startAngle += anglesAmount;
        }
    }
	

	private void Clear()
	{
		foreach (var sector in sectorsPool)
		{
			sector.Clear();
		}
	}
}
