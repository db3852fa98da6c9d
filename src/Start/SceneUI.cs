/*
 * Builds the scene's UI in code, in three passes: the shared prefabs, then the popups, then the
 * screens. Screen and Popup create each one as an inactive child of the canvas, and Btn, Tgl and
 * Key wire it to the methods its buttons call. Fill finishes each component by giving every
 * still-empty serialized widget field a new child named after the field, so any field wired by
 * hand must be set before Fill runs. The mini card prefabs and the empty-slot sprites sit in
 * static fields that Inventory reads, so Build creates them before any inventory. At the end,
 * Build registers the screens with the UI manager, stacks the popups above the screens, and puts a
 * click-catching background under the covering ones.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// The UI the scene would hold: every screen and popup under the canvas with its serialized
/// fields, the buttons wired to what they call, and the UI prefabs. Buttons are named as the game
/// shows them; the fields no one sets by hand are filled with plain widgets by Fill.
/// </summary>
public static class SceneUI
{
    /// <summary>
    /// The row tile prefab that Inventory hands to every panel. It is null until Build creates it.
    /// </summary>
    static GameObject miniCard;
    /// <summary>
    /// The column tile prefab, which differs from miniCard only by its title text.
    /// </summary>
    static GameObject columnMiniCard;
    /// <summary>
    /// One sprite per EquipmentType name, in the order Enum.GetNames returns them, which is the
    /// enum's value order. Each sprite is named "Empty " plus the type name.
    /// </summary>
    static Sprite[] emptySlotSprites;

    public static void Build()
    {
        GameManager gameManager = GameStart.GameManager;
        UIManager uiManager = GameStart.UIManager;
        PrefabManager prefabManager = GameStart.PrefabManager;

        // Prefabs
        emptySlotSprites = Array.ConvertAll(Enum.GetNames(typeof(EquipmentType)), name => new Sprite("Empty " + name));
        miniCard = MiniCard("MiniCard", false);
        columnMiniCard = MiniCard("ColumnMiniCard", true);
        // The row prefab lives under the prefabs holder rather than the canvas, with its colours
        // already set by Row.
        prefabManager.uiRowPrefab = Row(Scene.Prefabs.transform).gameObject;
        prefabManager.statusPicPrefab = Fill(Scene.Prefab<StatusUI>("Status")).gameObject;
        prefabManager.statsPopupPrefab = Fill(Popup<BattleStatsPopup>("BattleStats", false, Scene.Prefabs.transform)).gameObject;
        prefabManager.battleItemPrefab = Fill(Popup<BattleItemPopup>("BattleItem", false, Scene.Prefabs.transform)).gameObject;

        // The three target toggles share one ToggleGroup, so choosing head, body or legs switches
        // off the other two. None of them binds a label field.
        SelectTargetPopup targetPopup = Popup<SelectTargetPopup>("SelectTarget", false, Scene.Prefabs.transform);
        ToggleGroup targets = targetPopup.gameObject.AddComponent<ToggleGroup>();
        Tgl(targetPopup, "HEAD", targetPopup.OnSelectHead, null, "headToggle").group = targets;
        Tgl(targetPopup, "BODY", targetPopup.OnSelectTorso, null, "bodyToggle").group = targets;
        Tgl(targetPopup, "LEGS", targetPopup.OnSelectLegs, null, "legsToggle").group = targets;
        prefabManager.targetPopupPrefab = targetPopup.gameObject;

        VisualsText visualsText = Scene.Prefab<VisualsText>("VisualsText");
        visualsText.gameObject.AddComponent<MeshRenderer>();
        // The mesh renderer is added before the TextMesh that the prefab's text field points to.
        Scene.Set(visualsText, "text", visualsText.gameObject.AddComponent<TextMesh>());
        prefabManager.visualsTextPrefab = visualsText.gameObject;

        UIConnection connection = Scene.Prefab<UIConnection>("Connection");
        UILine[] lines = new UILine[3];
        // Three line children, each 4 wide, each pointing to its own transform and a new Image.
        // The connection keeps them in creation order.
        for (int i = 0; i < lines.Length; i++)
        {
            lines[i] = Scene.Add<UILine>("Line", connection.transform);
            Scene.Set(lines[i], "rectTransform", lines[i].transform);
            Scene.Set(lines[i], "imageRenderer", lines[i].gameObject.AddComponent<Image>());
            Scene.Set(lines[i], "width", 4);
        }
        Scene.Set(connection, "lines", lines);
        prefabManager.connectionPrefab = connection.gameObject;

        RoomActionsBar actionsBar = Scene.Prefab<RoomActionsBar>("RoomActions");
        List<UIMiniCard> actionCards = new List<UIMiniCard>();
        for (int i = 1; i <= 4; i++)
        {
            // Each of the four bar tiles is a copy of the row tile prefab. The button inside it,
            // named "CARD" by MiniCard, is renamed ROOM_CARD1 to ROOM_CARD4. The true argument
            // finds it even while it is inactive.
            UIMiniCard card = UnityEngine.Object.Instantiate(miniCard, actionsBar.transform).GetComponent<UIMiniCard>();
            card.GetComponentInChildren<Button>(true).name = "ROOM_CARD" + i;
            actionCards.Add(card);
        }
        Scene.Set(actionsBar, "uiCards", actionCards);
        prefabManager.roomActionsPrefab = actionsBar.gameObject;

        RoomBarUI roomBar = Scene.Prefab<RoomBarUI>("RoomBar");
        // The chance and the card count are read on the bar's button.
        Transform barButton = Btn(roomBar, "ROOM_BAR", roomBar.OnClick, "roomLabelText", "button").transform;
        GameObject cardsQuantity = Scene.Object("cardsQuantityObject", barButton);
        Scene.Set(roomBar, "cardsQuantityObject", cardsQuantity);
        Scene.Set(roomBar, "cardsQuantityText", Scene.Add<Text>("cardsQuantityText", cardsQuantity.transform));
        Scene.Set(roomBar, "probabilityText", Scene.Add<Text>("probabilityText", barButton));
        Scene.Set(roomBar, "selectedSprite", new Sprite("Selected bar"));
        // Fill runs after the hand-set fields, so it only creates what is still missing.
        prefabManager.roomBarPrefab = Fill(roomBar).gameObject;

        // The spawner's card prefab is a full card view from CardView, made under the prefabs
        // holder.
        Scene.Set(GameStart.Spawner, "cardPrefab", CardView("Card", Scene.Prefabs.transform).gameObject);
        // Both mining marks are world prefabs with a sprite and a collider, not canvas widgets.
        Scene.Set(uiManager, "mineRoomPrefab", Mark<UIMineRoom>("MINE_ROOM"));
        Scene.Set(uiManager, "cancelMinePrefab", Mark<UICancelMine>("CANCEL_MINE"));

        // Popups
        SettingsPopup settings = Popup<SettingsPopup>("Settings", true);
        // Each settings toggle stores its label and its toggle in the named fields, and calls the
        // popup's own switch method with the new value.
        Tgl(settings, "SOUND", settings.OnSwitchSound, "soundText", "soundToggle");
        Tgl(settings, "MUSIC", settings.OnSwitchMusic, "musicText", "musicToggle");
        Tgl(settings, "CAMERA_FOLLOWS", settings.OnSwitchCameraMode, "cameraFollowsText", "cameraFollowsToggle");
        Tgl(settings, "ITEMS_GLOWING", settings.OnSwitchGlowMode, "itemGlowingText", "itemGlowingToggle");
        GameObject showFpsLine = Scene.Object("showFpsLine", settings.transform);
        Scene.Set(settings, "showFpsLine", showFpsLine);
        // The FPS toggle sits inside its own line object, so the popup can show or hide the whole
        // line through the showFpsLine field.
        Tgl(settings, "SHOW_FPS", settings.OnSwitchShowFps, "showFpsText", "showFpsToggle", showFpsLine.transform);
        Tgl(settings, "BLUR", settings.OnSwitchBlur, "blurText", "blurToggle");
        Btn(settings, "SWITCH_SCREEN", settings.OnSwitchScreen, "switchScreenText", "switchScreenButton");
        Scene.Set(settings, "audioMixer", new UnityEngine.Audio.AudioMixer("Mixer"));
        // Fill comes before Close, so the CLOSE button is added after the field widgets and is not
        // bound to any field.
        Close(Fill(settings));
        // The mixer starts as the stored settings say, not only once the popup is opened.
        settings.OnSwitchSound(Settings.SoundEnabled);
        settings.OnSwitchMusic(Settings.MusicEnabled);

        GameMenuPopup gameMenu = Popup<GameMenuPopup>("GameMenu", true);
        // Continue hides the game menu, and Options opens the settings popup built above, which is
        // why settings is created first.
        Btn(gameMenu, "CONTINUE", () => gameMenu.Hide(), "continueButtonText");
        Btn(gameMenu, "OPTIONS", () => settings.Show(), "settingsButtonText");
        Btn(gameMenu, "SAVE_AND_QUIT", gameMenu.SaveAndQuit, "saveAndQuitButtonText");
        Fill(gameMenu);

        InventoryPopup inventory = Popup<InventoryPopup>("Inventory", true);
        // A single click handler serves both inventory panels, so a card selected in either panel
        // shows in the same card view and actions.
        InventoryClickHandler inventoryActions = Handler(inventory.transform, InventoryActionType.Inventory);
        UIInventory equipment = Inventory(inventory, "playerEquipmentInventory", inventoryActions);
        Scene.Set(equipment, "showEquippedItems", true);
        // The equipment slots have no empty-inventory, money or count lines of their own.
        foreach (string line in new[] { "emptyInventoryText", "moneyText", "itemsNumberText" })
        {
            // Inventory has already filled these three text fields. The objects are destroyed and
            // the fields cleared, so the equipment panel never points at a destroyed text.
            UnityEngine.Object.DestroyImmediate(Scene.Get<Text>(equipment, line).gameObject);
            Scene.Set(equipment, line, null);
        }
        UIInventory cards = Inventory(inventory, "playerInventory", inventoryActions);
        // Pairing makes each panel list the other as its paired inventory.
        Pair(equipment, cards);
        // Only the card panel is filtered. ALL passes -1, and the other buttons pass the CardType
        // value of consumables, equipment or room cards.
        Btn(inventory, "ALL", () => cards.UpdateInventory(-1), "filterAllText");
        Btn(inventory, "ITEMS", () => cards.UpdateInventory((int)CardType.Consumable), "filterItemsText");
        Btn(inventory, "EQUIP", () => cards.UpdateInventory((int)CardType.Equipment), "filterEquipText");
        Btn(inventory, "CARDS", () => cards.UpdateInventory((int)CardType.Room), "filterCardsText");
        Close(Fill(inventory));

        // The stats popup needs no wiring of its own, only the filled fields and a close button.
        PlayerStatsPopup stats = Close(Fill(Popup<PlayerStatsPopup>("PlayerStats", true)));

        SkillsPopup skills = Popup<SkillsPopup>("Skills", true);
        // The learn button is bound to learnButton, and its label to learnButtonText.
        Button learn = Btn(skills, "LEARN", skills.LearnSkill, "learnButtonText", "learnButton");
        // The caption sits on the learn button and hides with it.
        Scene.Set(skills, "learnButtonCaptionText", Scene.Add<Text>("learnButtonCaptionText", learn.transform));
        // Deselect binds neither its button nor its label to a field.
        Btn(skills, "DESELECT", skills.DeselectSkill);
        GameObject properties = Scene.Object("skillPropertiesHolder", skills.transform);
        Scene.Set(skills, "skillPropertiesHolder", properties);
        // Three property texts and three level rows go into one holder, so the holder's field can
        // show or hide them together.
        Scene.Set(skills, "skillPropertiesText", new[] { Scene.Add<Text>("Property", properties.transform), Scene.Add<Text>("Property", properties.transform), Scene.Add<Text>("Property", properties.transform) });
        Scene.Set(skills, "levelRows", new[] { Row(properties.transform), Row(properties.transform), Row(properties.transform) });
        // The tree's buttons hang under a "Tree" child of the popup. SkillTree returns them in row
        // order.
        Scene.Set(skills, "uiSkills", SkillTree(Scene.Object("Tree", skills.transform).transform));
        Scene.Set(gameManager, "skillsPopup", skills);
        Close(Fill(skills));

        TutorialPopup tutorial = Popup<TutorialPopup>("Tutorial", false);
        // The tutorial's only button moves to the next slide through the tutorial manager, not the
        // popup.
        Btn(tutorial, "SKIP", GameStart.TutorialManager.OnSlideButton, "buttonText");
        Scene.Set(GameStart.TutorialManager, "tutorialPopup", Fill(tutorial));
        // Each slide lists the event that shows it, its language key, whether it has no exit, and
        // the event that completes it with the count needed. For example, the roulette slide
        // appears on moving between rooms and needs two roulette rolls.
        Scene.Set(GameStart.TutorialManager, "slides", new List<TutorialSlide>
        {
            Slide(TutorialEvent.MoveBetweenRooms, "TUTORIAL_ROULETTE", false, TutorialEvent.RouletteRoll, 2),
            Slide(TutorialEvent.LootItem, "TUTORIAL_LOOT", true, TutorialEvent.None),
            Slide(TutorialEvent.ItemEquipped, "TUTORIAL_EQUIPPED", false, TutorialEvent.CharacterInfoOpened),
            Slide(TutorialEvent.None, "TUTORIAL_STATS", true, TutorialEvent.None),
            Slide(TutorialEvent.EarnedSP, "TUTORIAL_SKILLS", false, TutorialEvent.SkillsTreeOpened),
            Slide(TutorialEvent.SwitchBattleTarget, "TUTORIAL_BATTLE_TARGET", true, TutorialEvent.None),
            Slide(TutorialEvent.ProceedToNextLevel, "TUTORIAL_NEXT_FLOOR", true, TutorialEvent.None),
        });

        ModalDialog dialog = Popup<ModalDialog>("Dialog", false);
        // The close button is stored as cancelButton and has no label field.
        Btn(dialog, "CLOSE", () => dialog.Hide(), null, "cancelButton");
        GameObject questionHolder = Scene.Object("questionHolder", dialog.transform);
        Scene.Set(dialog, "questionHolder", questionHolder);
        Scene.Set(dialog, "questionImage", Scene.Add<Image>("questionImage", questionHolder.transform));
        Scene.Set(dialog, "question", Scene.Add<Text>("question", questionHolder.transform));
        GameObject contentHolder = Scene.Object("contentHolder", dialog.transform);
        Scene.Set(dialog, "contentHolder", contentHolder);
        Scene.Set(dialog, "contentGrid", contentHolder.AddComponent<GridLayoutGroup>());
        // Four answer buttons with no listener, stored as button1 to button4 with labels
        // button1Text to button4Text.
        for (int i = 1; i <= 4; i++)
        {
            Btn(dialog, "BUTTON" + i, null, "button" + i + "Text", "button" + i);
        }
        Scene.Set(uiManager, "modalDialog", Fill(dialog));

        // Screens
        MainMenuUI menu = Screen<MainMenuUI>("MainMenu", null, false);
        Scene.Set(menu, "backgroundMusic", GameStart.Sound("Menu music", SoundType.Music, true));
        // The main menu's background uses the first floor built by SceneFloors, so that must exist
        // before this line.
        Scene.Set(menu, "backgroundLevelInfo", SceneFloors.Floors[0]);
        Btn(menu, "CONTINUE", menu.ContinueGame, "continueButtonText", "continueButton");
        Btn(menu, "PLAY", menu.StartGame, "playButtonText");
        Btn(menu, "DAILY_CHALLENGE", menu.DailyChallenge, "dailyChallengeButtonText");
        Btn(menu, "OPTIONS", () => settings.Show(), "optionsButtonText");
        // The credits button has no label field. Its text comes from the CREDITS language key
        // through Key.
        Key(Btn(menu, "CREDITS", menu.Credits), "CREDITS");
        Btn(menu, "EXIT", menu.ExitGame, "exitButtonText");
        Fill(menu);

        GameUI game = Screen<GameUI>("Game", null, false);
        Scene.Set(game, "playerStatsPopup", stats);
        Scene.Set(game, "inventoryPopup", inventory);
        Scene.Set(game, "gameMenuPopup", gameMenu);
        // Health, hunger and XP bars are filled images, each stored in the field of the same name.
        foreach (string bar in new[] { "healthImage", "hungerImage", "xpBarImage" })
        {
            Image image = Scene.Add<Image>(bar, game.transform);
            image.type = Image.Type.Filled;
            Scene.Set(game, bar, image);
        }
        // Each of these is a value text placed under a caption whose text comes from the named
        // language key.
        Captioned(game, "floorText", "FLOOR", game.transform);
        Captioned(game, "turnText", "TURN", game.transform);
        Captioned(game, "playerLevelText", "LEVEL", game.transform);
        GameObject freePoints = Scene.Object("freePoints", game.transform);
        Scene.Set(game, "freePoints", freePoints);
        // The free-points caption sits inside freePoints, so hiding that object also hides the
        // caption and its value.
        Captioned(game, "freePointsText", "LABEL_POINTS", freePoints.transform);
        // The mine button is stored as a game object, and clicking it calls the UI manager's
        // toggle.
        Scene.Set(game, "mineButton", Key(Btn(game, "MINE", uiManager.ToggleMining), "MINE").gameObject);
        Key(Btn(game, "WAIT", gameManager.Wait), "WAIT");
        Key(Btn(game, "INVENTORY", () => inventory.Show()), "INVENTORY");
        Key(Btn(game, "SKILLS", () => skills.Show()), "SKILLS");
        Key(Btn(game, "STATS", () => stats.Show()), "STATS");
        Key(Btn(game, "MENU", () => gameMenu.Show()), "MENU");
        // Level messages go to a console text on the game screen. The battle screen has its own
        // console.
        Scene.Set(uiManager, "levelConsoleText", Scene.Add<Text>("Console", game.transform));
        Fill(game);

        RouletteUI roulette = Screen<RouletteUI>("Roulette", null, false);
        Btn(roulette, "BACK", roulette.Back, "backButtonText", "rouletteBackButton");
        // The rolled-room popup is a child of the roulette screen, not the canvas, so it shows
        // only within that screen.
        RoomRolledPopup rolled = Popup<RoomRolledPopup>("RoomRolled", false, roulette.transform);
        Btn(rolled, "HIDE", roulette.HideRolledRoom);
        Scene.Set(roulette, "roomRolledPopup", Fill(rolled));
        RoomDescriptionUI description = Scene.Add<RoomDescriptionUI>("RoomDescription", roulette.transform);
        GameObject cardHolder = Scene.Object("cardHolder", description.transform);
        Scene.Set(description, "cardHolder", cardHolder);
        // The use-card button sits inside cardHolder and stores its label as cardText.
        Btn(description, "USE_CARD", description.UseCard, "cardText", "useCardButton", cardHolder.transform);
        roulette.roomDescriptionUI = Fill(description);
        // Wheel also registers the wheel with the game manager, so the special-roll toggle can
        // call it once it exists.
        Roulette wheel = Wheel(roulette);
        // Every change of the toggle calls OnSpecialRoll, whatever the new value.
        Tgl(roulette, "SPECIAL_ROLL", isOn => wheel.OnSpecialRoll(), "specialRollText", "specialRollToggle");
        Fill(roulette);

        BattleUI battle = Screen<BattleUI>("Battle", null, false);
        // Eight skill buttons with no listener. Their texts are each button's Label child, which
        // Btn created.
        Button[] skillButtons = new Button[8];
        for (int i = 0; i < skillButtons.Length; i++)
        {
            skillButtons[i] = Btn(battle, "SKILL" + (i + 1), null);
        }
        Scene.Set(battle, "skillButtons", skillButtons);
        Scene.Set(battle, "skillButtonTexts", Array.ConvertAll(skillButtons, button => button.GetComponentInChildren<Text>(true)));
        // The battle panel has its own click handler and is filtered to consumables marked for
        // battle.
        UIInventory battleItems = Inventory(battle, "battleInventory", Handler(battle.transform, InventoryActionType.Battle));
        Scene.Set(battleItems, "filterEnabled", true);
        Scene.Set(battleItems, "filter", new InventoryFilter(CardType.Consumable) { forBattle = true });
        Scene.Set(uiManager, "battleConsoleText", Scene.Add<Text>("Console", battle.transform));
        Scene.Set(GameStart.BattleManager, "battleUI", Fill(battle));

        // The end screen falls back to the game screen and is drawn blurred, as are the shop,
        // credits, daily challenge and ad screens.
        EndLevelUI endLevel = Screen<EndLevelUI>("EndLevel", game, true);
        Btn(endLevel, "BACK", endLevel.Back, "backButtonText");
        Btn(endLevel, "PROCEED", endLevel.Proceed, "proceedButtonText");
        InventoryClickHandler endLevelActions = Handler(endLevel.transform, InventoryActionType.EndScreen);
        // Neither end-screen panel stacks items. The backpack panel is limited and filtered to
        // backpack consumables.
        UIInventory endInventory = Inventory(endLevel, "playerInventory", endLevelActions, false);
        UIInventory backpack = Inventory(endLevel, "backpackInventory", endLevelActions, false);
        Scene.Set(backpack, "isLimited", true);
        Scene.Set(backpack, "filterEnabled", true);
        Scene.Set(backpack, "filter", new InventoryFilter(CardType.Consumable) { backpack = true });
        Pair(endInventory, backpack);
        Fill(endLevel);

        ShopUI shop = Screen<ShopUI>("Shop", game, true);
        Btn(shop, "BACK", shop.Back, "backButtonText");
        InventoryClickHandler shopActions = Handler(shop.transform, InventoryActionType.Shop);
        // All three shop panels share one click handler. The player's panel and the shop's panel
        // show in a column, using the column tile prefab.
        UIInventory playerGoods = Inventory(shop, "playerInventoryUI", shopActions);
        UIInventory shopGoods = Inventory(shop, "shopInventoryUI", shopActions);
        UIInventory bestOffer = Inventory(shop, "highlightInventoryUI", shopActions);
        Scene.Set(playerGoods, "showInColumn", true);
        Scene.Set(shopGoods, "showInColumn", true);
        // The shop's panel and the highlight panel both count as shop stock, and the highlight
        // panel is filtered to highlighted consumables.
        shopGoods.isShop = bestOffer.isShop = true;
        Scene.Set(bestOffer, "filterEnabled", true);
        Scene.Set(bestOffer, "filter", new InventoryFilter(CardType.Consumable) { highlight = true });
        // Pairing the three panels gives each of them the other two.
        Pair(playerGoods, shopGoods, bestOffer);
        Fill(shop);

        CreditsUI credits = Screen<CreditsUI>("Credits", menu, true);
        // The credits body text comes entirely from the CREDITS_TEXT language key.
        Key(Scene.Add<Text>("Credits", credits.transform), "CREDITS_TEXT");
        Key(Btn(credits, "BACK", credits.Quit), "BACK");

        DailyChallengeUI daily = Screen<DailyChallengeUI>("DailyChallenge", menu, true);
        // The login view is a child of the daily challenge screen. Its captions and labels are
        // stored on the screen, while its inputs and buttons are stored on the login view.
        LoginUI login = Scene.Add<LoginUI>("Login", daily.transform);
        Scene.Set(daily, "loginUI", login);
        GameObject tabs = Scene.Object("tabsHolder", login.transform);
        GameObject pages = Scene.Object("contentHolder", login.transform);
        Scene.Set(login, "tabsHolder", tabs);
        Scene.Set(login, "contentHolder", pages);
        GameObject loginPage = Scene.Object("LoginPage", pages.transform);
        GameObject signupPage = Scene.Object("SignupPage", pages.transform);
        // Each tab's toggle shows its own page. The tabs share one group, so only one is on at a
        // time.
        Toggle loginTab = Tab(daily, "LOGIN_TAB", "loginText", tabs.transform, loginPage);
        Toggle signupTab = Tab(daily, "SIGNUP_TAB", "signupText", tabs.transform, signupPage);
        loginTab.group = signupTab.group = tabs.AddComponent<ToggleGroup>();
        // The login tab starts on, and the signup page starts hidden, so the two agree before
        // either toggle fires.
        loginTab.isOn = true;
        signupPage.SetActive(false);
        InputBox(login, "LOGIN_NICKNAME", "loginNicknameInput", daily, "nicknameText", loginPage.transform);
        InputBox(login, "LOGIN_PASSWORD", "loginPasswordInput", daily, "passwordText", loginPage.transform);
        Scene.Set(login, "loginButton", Btn(daily, "LOGIN", login.OnLoginSubmit, "loginButtonText", null, loginPage.transform));
        InputBox(login, "SIGNUP_NICKNAME", "signupNicknameInput", daily, "nickname2Text", signupPage.transform);
        InputBox(login, "SIGNUP_PASSWORD", "signupPasswordInput", daily, "password2Text", signupPage.transform);
        InputBox(login, "SIGNUP_PASSWORD_VERIFY", "signupPasswordVerifyInput", daily, "password2VerifyText", signupPage.transform);
        Scene.Set(login, "signupButton", Btn(daily, "SIGNUP", login.OnSignUpSubmit, "signupButtonText", null, signupPage.transform));
        // The start button is a child of the login view itself, outside both pages, so switching
        // tabs does not hide it.
        Scene.Set(login, "startButton", Btn(daily, "START", login.StartDailyChallenge, "startButtonText", null, login.transform));
        Fill(login);
        // Each leaderboard table has ten rows and a caption text, and is stored on the screen
        // under the field name given.
        Table(daily, "dailyLeaderboardUI", "dailyLeaderboardText");
        Table(daily, "globarlLeaderboardUI", "globalLeaderboardText");
        Btn(daily, "BACK", daily.Back, "backButtonText");
        Fill(daily);

        // The ad screen falls back to the end screen it interrupts.
        AdScreen ad = Screen<AdScreen>("Ad", endLevel, true);
        Btn(ad, "BACK", ad.Back, "backButtonText");
        // Proceeding after the wait starts the count of play time without ads anew.
        Btn(ad, "PROCEED", () => { gameManager.ResetWaitingTime(); endLevel.NextLevel(); }, "proceedButtonText", "proceedButton");
        // The video player reports back through the callback. Only a finished video counts as
        // played, and any other result leaves the game manager untouched.
        Btn(ad, "WATCH_VIDEO", () => Advertisement.Show(new ShowOptions { resultCallback = result =>
        {
            if (result == ShowResult.Finished)
                gameManager.OnAdPlayed();
        } }), "watchVideoButtonText", "adsButton");
        // The purchase component is attached to the remove-ads button and bound to the full_game
        // product. A completed purchase sets the full version and restarts the wait count.
        IAPButton purchase = Btn(ad, "REMOVE_ADS", ad.Purchase, "removeAdsButtonText").gameObject.AddComponent<IAPButton>();
        purchase.productId = "full_game";
        purchase.onPurchaseComplete.AddListener(product =>
        {
            gameManager.IsFullVersion = true;
            gameManager.ResetWaitingTime();
        });
        Fill(ad);

        // The order of this list is the order in which the UI manager receives the screens.
        Scene.Set(uiManager, "screens", new List<UIScreen> { menu, game, roulette, battle, endLevel, shop, credits, daily, ad });
        // Popups lie over the screens, the dialog over everything.
        foreach (UIPopup popup in new UIPopup[] { inventory, stats, skills, gameMenu, settings, tutorial, dialog })
        {
            // Moving each popup to the last sibling in turn leaves them stacked in list order, so
            // the dialog ends up topmost.
            popup.transform.SetAsLastSibling();
        }
        // The screens over the level and the modal popups lie on a full-screen panel that takes the clicks.
        foreach (Component cover in new Component[] { menu, roulette, endLevel, shop, credits, daily, ad, inventory, stats, skills, gameMenu, settings, dialog })
        {
            // The background stretches over the whole parent with anchors from 0 to 1. As the
            // first sibling, it is drawn beneath everything else in its screen or popup.
            RectTransform background = Scene.Add<Image>("Background", cover.transform).rectTransform;
            background.anchorMin = Vector2.zero;
            background.anchorMax = Vector2.one;
            background.SetAsFirstSibling();
        }
    }

    #region Fill
    /// <summary>
    /// Fills each serialized or public field that is still null and holds a UI widget (or a game
    /// object, transform, text mesh, card tag) with a new child object named after the field. A
    /// field for the component's own canvas group gets that one.
    /// </summary>
    public static T Fill<T>(T component, string skippedField = null) where T : Component
    {
        // The walk climbs from the component's own type and stops at MonoBehaviour, so only fields
        // declared by game classes are visited. DeclaredOnly makes sure each class's private
        // fields are read once, at their own level.
        for (Type type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                Type fieldType = field.FieldType;
                // Fields that are neither public nor marked SerializeField are skipped, as are the
                // named skipped field and any field already holding an object. This is what keeps
                // fields set by hand from being overwritten.
                if (!(field.IsPublic || field.IsDefined(typeof(SerializeField), false)) || field.Name == skippedField || field.GetValue(component) as UnityEngine.Object != null)
                    continue;
                if (fieldType == typeof(GameObject))
                    field.SetValue(component, Scene.Object(field.Name, component.transform));
                else if (fieldType == typeof(Transform) || fieldType == typeof(RectTransform))
                    field.SetValue(component, Scene.Object(field.Name, component.transform).transform);
                else if (fieldType == typeof(CanvasGroup) && component.GetComponent<CanvasGroup>() != null)
                    field.SetValue(component, component.GetComponent<CanvasGroup>());
                else if (!fieldType.IsAbstract && !fieldType.IsArray && fieldType.Namespace == "UnityEngine.UI" || fieldType == typeof(CanvasGroup) || fieldType == typeof(TextMesh) || fieldType == typeof(CardTag))
                {
                    // Buttons and toggles get a Label text child, and text meshes get a renderer.
                    // A card tag is filled recursively so its own fields get widgets too.
                    Component widget = Scene.Object(field.Name, component.transform).AddComponent(fieldType);
                    if (widget is Button || widget is Toggle)
                        Scene.Add<Text>("Label", widget.transform);
                    else if (widget is TextMesh)
                        widget.gameObject.AddComponent<MeshRenderer>();
                    else if (widget is CardTag)
                        Fill(widget);
                    field.SetValue(component, widget);
                }
            }
        }
        return component;
    }
    #endregion

    #region Widgets
    /// <summary>
    /// A button with a text label; the label and the button go to the owner's fields when named.
    /// </summary>
    static Button Btn(Component owner, string name, UnityAction action, string labelField = null, string buttonField = null, Transform parent = null)
    {
        // Without a parent, the button is placed under the owner. A null action leaves the button
        // with no listener.
        Button button = Scene.Add<Button>(name, parent != null ? parent : owner.transform);
        Text label = Scene.Add<Text>("Label", button.transform);
        if (action != null)
            button.onClick.AddListener(action);
        if (labelField != null)
            Scene.Set(owner, labelField, label);
        if (buttonField != null)
            Scene.Set(owner, buttonField, button);
        return button;
    }

    static Toggle Tgl(Component owner, string name, UnityAction<bool> action, string labelField, string toggleField, Transform parent = null)
    {
        Toggle toggle = Scene.Add<Toggle>(name, parent != null ? parent : owner.transform);
        Text label = Scene.Add<Text>("Label", toggle.transform);
        // Unlike Btn, the action is always added and the toggle field is always set. Only the
        // label field is optional.
        toggle.onValueChanged.AddListener(action);
        if (labelField != null)
            Scene.Set(owner, labelField, label);
        Scene.Set(owner, toggleField, toggle);
        return toggle;
    }

    /// <summary>
    /// A tab of the daily challenge login: its toggle shows its page.
    /// </summary>
    static Toggle Tab(Component owner, string name, string labelField, Transform parent, GameObject page)
    {
        // The returned toggle is the one found on the tab's own object.
        UITab tab = Scene.Add<UITab>(name, parent);
        Scene.Set(tab, "content", page);
        Scene.Set(owner, labelField, Scene.Add<Text>("Label", tab.transform));
        return tab.GetComponent<Toggle>();
    }

    static void InputBox(Component owner, string name, string field, Component captionOwner, string captionField, Transform parent)
    {
        // The caption is stored on captionOwner and added before the input, and the input is
        // stored on owner. This splits captions onto the screen and inputs onto the login view.
        Scene.Set(captionOwner, captionField, Scene.Add<Text>(name + "_CAPTION", parent));
        Scene.Set(owner, field, Scene.Add<InputField>(name, parent));
    }

    /// <summary>
    /// A text that the language file fills (on the button's label when given a button).
    /// </summary>
    static T Key<T>(T widget, string key) where T : Component
    {
        // Takes the first Text on the widget or its children, inactive ones included. For a
        // button, that is its Label; for a bare Text, it is the Text itself.
        widget.GetComponentInChildren<Text>(true).gameObject.AddComponent<LocalizedText>().localizedKey = key;
        return widget;
    }

    /// <summary>
    /// A value text under a caption from the language file.
    /// </summary>
    static void Captioned(Component owner, string field, string key, Transform parent)
    {
        // The caption's text comes from the key, and the value text stored in the owner's field is
        // a child of the caption.
        Text caption = Key(Scene.Add<Text>(key, parent), key);
        Scene.Set(owner, field, Scene.Add<Text>(field, caption.transform));
    }

    static T Screen<T>(string name, UIScreen fallbackScreen, bool isBlurred) where T : UIScreen
    {
        // Every screen starts inactive under the canvas and takes the canvas group from its own
        // object.
        T screen = Scene.Add<T>(name, GameStart.Canvas);
        screen.gameObject.SetActive(false);
        Scene.Set(screen, "canvasGroup", screen.GetComponent<CanvasGroup>());
        Scene.Set(screen, "fallbackScreen", fallbackScreen);
        Scene.Set(screen, "isBlurred", isBlurred);
        return screen;
    }

    static T Popup<T>(string name, bool allowHide, Transform parent = null) where T : UIPopup
    {
        // Popups default to the canvas. A parent is passed only for prefabs and for popups nested
        // in a screen.
        T popup = Scene.Add<T>(name, parent != null ? parent : GameStart.Canvas);
        popup.gameObject.SetActive(false);
        Scene.Set(popup, "canvasGroup", popup.GetComponent<CanvasGroup>());
        Scene.Set(popup, "allowHide", allowHide);
        return popup;
    }

    static T Close<T>(T popup) where T : UIPopup
    {
        // The lambda captures the popup itself, so each close button hides only its own popup.
        Btn(popup, "CLOSE", () => popup.Hide());
        return popup;
    }

    static UIRow Row(Transform parent)
    {
        // The row is filled before its colours are set: white for neutral, green for positive and
        // red for negative.
        UIRow row = Fill(Scene.Add<UIRow>("Row", parent));
        Scene.Set(row, "neutralColor", Color.white);
        Scene.Set(row, "positiveColor", Color.green);
        Scene.Set(row, "negativeColor", Color.red);
        return row;
    }

    static void Table(DailyChallengeUI daily, string field, string captionField)
    {
        UITable table = Scene.Add<UITable>(field, daily.transform);
        Scene.Set(daily, captionField, Scene.Add<Text>(captionField, table.transform));
        // Each table always has exactly ten rows, made by Row.
        UIRow[] rows = new UIRow[10];
        for (int i = 0; i < rows.Length; i++)
        {
            rows[i] = Row(table.transform);
        }
        Scene.Set(table, "rows", rows);
        Scene.Set(daily, field, table);
    }

    /// <summary>
    /// A world mark for mining, clicked through the input controller.
    /// </summary>
    static GameObject Mark<T>(string name) where T : Component
    {
        T mark = Scene.Prefab<T>(name);
        mark.gameObject.AddComponent<SpriteRenderer>();
        mark.gameObject.AddComponent<BoxCollider2D>();
        return mark.gameObject;
    }

    static TutorialSlide Slide(TutorialEvent showEvent, string key, bool hasNoExit, TutorialEvent actionEvent, int actionsNumber = 1)
    {
        // A slide completes after one action unless actionsNumber says otherwise. The roulette
        // slide passes 2.
        TutorialSlide slide = new TutorialSlide();
        Scene.Set(slide, "showEvent", showEvent);
        Scene.Set(slide, "textLanguageKey", key);
        Scene.Set(slide, "hasNoExit", hasNoExit);
        Scene.Set(slide, "actionEvent", actionEvent);
        Scene.Set(slide, "actionsNumberToComplete", actionsNumber);
        return slide;
    }
    #endregion

    #region Cards and inventories
    /// <summary>
    /// A card tile: the clickable card with its picture (and its title in a column), then the
    /// quantity, price and durability.
    /// </summary>
    static GameObject MiniCard(string name, bool inColumn)
    {
        // The tile's whole face is one button that calls the tile's OnClick. The picture is a
        // child of that button.
        UIMiniCard card = Scene.Prefab<UIMiniCard>(name);
        Button button = Scene.Add<Button>("CARD", card.transform);
        button.onClick.AddListener(card.OnClick);
        Scene.Set(card, "button", button);
        Scene.Set(card, "cardImage", Scene.Add<Image>("cardImage", button.transform));
        // Only the column tile has a title; the other shows its picture alone.
        if (inColumn)
            Scene.Set(card, "cardText", Scene.Add<Text>("cardText", button.transform));
        Scene.Set(card, "selectColor", Color.yellow);
        Scene.Set(card, "isSelectable", true);
        // Skipping cardText stops Fill from giving the row tile a title. The column tile already
        // has its title set, so the skip changes nothing there.
        return Fill(card, "cardText").gameObject;
    }

    /// <summary>
    /// The big card view: title, picture, description and tags.
    /// </summary>
    static UICard CardView(string name, Transform parent)
    {
        // Fill runs first because additionalTagLine is one of the objects it creates, and the tags
        // are placed under it.
        UICard card = Fill(Scene.Add<UICard>(name, parent));
        Transform tagLine = Scene.Get<GameObject>(card, "additionalTagLine").transform;
        CardTag[] tags = new CardTag[4];
        for (int i = 0; i < tags.Length; i++)
        {
            // Four tags, each filled so that its own widget fields exist.
            tags[i] = Fill(Scene.Add<CardTag>("Tag", tagLine));
        }
        Scene.Set(card, "additionalTags", tags);
        // Nine tag colours, in a fixed order that is set here.
        Scene.Set(card, "tagsColors", new[] { Color.red, Color.yellow, Color.blue, new Color(1, 0.5f, 0), new Color(1, 0, 1), Color.green, Color.white, new Color(0, 1, 1), Color.black });
        return card;
    }

    static InventoryClickHandler Handler(Transform parent, InventoryActionType actionType)
    {
        InventoryClickHandler handler = Scene.Add<InventoryClickHandler>("CardActions", parent);
        Scene.Set(handler, "actionType", actionType);
        // A battle click uses the card at once, with no card view or buttons.
        if (actionType == InventoryActionType.Battle)
            return handler;
        // Every non-battle handler gets its own card view and four action buttons, stored as
        // button1 to button4 with labels button1Text to button4Text.
        Scene.Set(handler, "uiCard", CardView("Card", handler.transform));
        for (int i = 1; i <= 4; i++)
        {
            Btn(handler, "ACTION" + i, null, "button" + i + "Text", "button" + i);
        }
        // The end screen's card actions never show or hide an empty-selection line, so they have none.
        return Fill(handler, actionType == InventoryActionType.EndScreen ? "noCardSelectedText" : null);
    }

    static UIInventory Inventory(Component owner, string field, InventoryClickHandler handler, bool stackItems = true)
    {
        // The panel is created under its owner and stored in the owner's field before Fill. Both
        // tile prefabs and the slot sprites must already exist at this point.
        UIInventory inventory = Scene.Add<UIInventory>(field, owner.transform);
        Scene.Set(inventory, "miniCardPrefab", miniCard);
        Scene.Set(inventory, "columnMiniCardPrefab", columnMiniCard);
        Scene.Set(inventory, "itemsBackgroundColor", new Color(0.2f, 0.2f, 0.2f));
        Scene.Set(inventory, "inventoryClickHandler", handler);
        Scene.Set(inventory, "stackItems", stackItems);
        Scene.Set(inventory, "emptySlotSprites", emptySlotSprites);
        // A serialized filter is never null in the engine: it holds the default values until set.
        Scene.Set(inventory, "filter", new InventoryFilter(CardType.Room));
        // Starts with no paired panels. Pair later replaces the array for panels that share a
        // selection.
        inventory.pairedInventories = new UIInventory[0];
        Scene.Set(owner, field, inventory);
        return Fill(inventory);
    }

    /// <summary>
    /// Panels that share one selection.
    /// </summary>
    static void Pair(params UIInventory[] inventories)
    {
        foreach (UIInventory inventory in inventories)
        {
            // Each panel receives all the others, compared by reference. For panels A, B and C, A
            // gets B and C; a single panel gets an empty array.
            inventory.pairedInventories = Array.FindAll(inventories, other => other != inventory);
        }
    }
    #endregion

    #region Skills and roulette
    /// <summary>
    /// A skill button for each skill the player can learn, children after their parent skill.
    /// </summary>
    static UISkill[] SkillTree(Transform parent)
    {
        // Each row holds a skill and its parent skill, and None marks a root. A parent must appear
        // in an earlier row, because the lookup below only sees buttons already made.
        SkillType[,] tree =
        {
            { SkillType.Retreat, SkillType.None }, { SkillType.Switch, SkillType.Retreat },
            { SkillType.Punch, SkillType.None }, { SkillType.Roar, SkillType.Punch }, { SkillType.Bleed, SkillType.Punch },
            { SkillType.Strong, SkillType.None }, { SkillType.Assassin, SkillType.Strong }, { SkillType.Undead, SkillType.Strong },
            { SkillType.Fast, SkillType.None }, { SkillType.Dodger, SkillType.Fast }, { SkillType.Lightweight, SkillType.None },
            { SkillType.NightVision, SkillType.None }, { SkillType.DeepVision, SkillType.NightVision }, { SkillType.Discoverer, SkillType.NightVision },
            { SkillType.Fortune, SkillType.None }, { SkillType.Trader, SkillType.Fortune }, { SkillType.SecondChance, SkillType.Fortune },
            { SkillType.Mine, SkillType.None },
        };
        // There are 18 rows, so 18 buttons. Button i sits at x = i × 120, which puts Mine, the
        // last row, at 2040.
        UISkill[] skills = new UISkill[tree.GetLength(0)];
        for (int i = 0; i < skills.Length; i++)
        {
            // The button's name and its language key both use the skill's uppercased type name.
            Button button = Key(Btn(parent, "SKILL_" + tree[i, 0].ToString().ToUpper(), null), "SKILL_NAME_" + tree[i, 0].ToString().ToUpper());
            button.transform.localPosition = new Vector3(i * 120, 0);
            UISkill skill = skills[i] = button.gameObject.AddComponent<UISkill>();
            button.onClick.AddListener(skill.Select);
            Scene.Set(skill, "skillType", tree[i, 0]);
            // Searches the skills made so far. Switch, for example, finds Retreat at index 0. The
            // None check makes sure every root row, Lightweight included, gets a null parent.
            skill.parentSkill = Array.Find(skills, other => other != null && other.SkillType == tree[i, 1] && tree[i, 1] != SkillType.None);
            Scene.Set(skill, "buttonRenderer", button.gameObject.AddComponent<Image>());
            // Three level images per skill, plus the colours used for its normal, grayscale and
            // deselected states.
            Scene.Set(skill, "levelRenderers", new[] { Scene.Add<Image>("Level", button.transform), Scene.Add<Image>("Level", button.transform), Scene.Add<Image>("Level", button.transform) });
            Scene.Set(skill, "buttonColor", new Color(0.9f, 0.7f, 0.3f));
            Scene.Set(skill, "lightGrayscaleColor", new Color(0.7f, 0.7f, 0.7f));
            Scene.Set(skill, "darkGrayscaleColor", new Color(0.3f, 0.3f, 0.3f));
            Scene.Set(skill, "lineDeselectColor", new Color(0.4f, 0.4f, 0.4f));
            // The points image, border and text go inside one holder, so the holder's field can
            // hide them together.
            GameObject points = Scene.Object("pointsHolder", button.transform);
            Scene.Set(skill, "pointsHolder", points);
            Scene.Set(skill, "pointsImage", Scene.Add<Image>("pointsImage", points.transform));
            Scene.Set(skill, "pointsBorder", Scene.Add<Image>("pointsBorder", points.transform));
            Scene.Set(skill, "pointsText", Scene.Add<Text>("pointsText", points.transform));
            Fill(skill);
        }
        return skills;
    }

    /// <summary>
    /// The roulette wheel: a world object clicked through the input controller, with its sectors,
    /// the look of each room type and the bars holder on the screen.
    /// </summary>
    static Roulette Wheel(RouletteUI rouletteUI)
    {
        // The wheel is a child of the roulette screen with a collider for clicks. Its screen and
        // its game object are cross-linked, and the game manager is given the wheel.
        Roulette wheel = Scene.Add<Roulette>("WHEEL", rouletteUI.transform);
        wheel.gameObject.AddComponent<BoxCollider2D>();
        Scene.Set(wheel, "rouletteUI", rouletteUI);
        Scene.Set(rouletteUI, "rouletteObject", wheel.gameObject);
        GameStart.GameManager.roulette = wheel;
        List<Sector> sectors = new List<Sector>();
        // A pool of eight sectors. Each is filled and then deactivated, so all of them start
        // hidden.
        for (int i = 0; i < 8; i++)
        {
            Sector sector = Scene.Add<Sector>("Sector", wheel.transform);
            GameObject caption = Scene.Object("caption", sector.transform);
            Scene.Set(sector, "caption", caption);
            Scene.Set(sector, "captionImage", Scene.Add<Image>("captionImage", caption.transform));
            Scene.Set(sector, "captionText", Scene.Add<Text>("captionText", caption.transform));
            sectors.Add(Fill(sector));
            sector.gameObject.SetActive(false);
        }
        Scene.Set(wheel, "sectorsPool", sectors);
        List<Roulette.SectorInfo> sectorVisuals = new List<Roulette.SectorInfo>();
        // One look per room type, from Corridor through Arsenal in value order. The hue is the
        // type's value divided by 12, with saturation 0.6 and value 0.8, and the sprite is named
        // after the type.
        for (RoomType type = RoomType.Corridor; type <= RoomType.Arsenal; type++)
        {
            sectorVisuals.Add(new Roulette.SectorInfo { type = type, color = Color.HSVToRGB((float)type / 12, 0.6f, 0.8f), image = new Sprite(type.ToString()) });
        }
        Scene.Set(wheel, "sectorVisuals", sectorVisuals.ToArray());
        // The block object holds the block text mesh, which gets a renderer so it can be drawn.
        GameObject block = Scene.Object("rouletteBlockGO", wheel.transform);
        Scene.Set(wheel, "rouletteBlockGO", block);
        TextMesh blockText = Scene.Add<TextMesh>("rouletteBlockText", block.transform);
        blockText.gameObject.AddComponent<MeshRenderer>();
        Scene.Set(wheel, "rouletteBlockText", blockText);
        Scene.Set(wheel, "backgroundRoomHolder", Scene.Object("backgroundRoomHolder", wheel.transform).transform);
        // The room bars holder is a child of the roulette screen, not the wheel.
        Scene.Set(wheel, "roomBarsHolder", Scene.Object("RoomBars", rouletteUI.transform).transform);
        Scene.Set(wheel, "rollSound", GameStart.Sound("Roll", SoundType.SFX, true));
        Scene.Set(wheel, "rollStopSound", GameStart.Sound("Roll stop", SoundType.SFX));
        return wheel;
    }
    #endregion
}
