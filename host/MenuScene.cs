// The mainmenu scene: the menu's singletons (made once, they outlive scene loads), the menu
// coordinator with one view per state, the alert, and the leaderboard's cell prefab. Art is left
// blank: images have no sprites.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static class MenuScene
{
	public const string CellPrefabPath = "Prefabs/UILeaderboardTableItem";
	const float CellHeight = 60f;

	public static void Build()
	{
		BuildSingletons();
		Resources.Register(CellPrefabPath, Engine.BuildAsset(BuildCell));

		GameObject canvas = UI("UIMenuCoordinator", null, typeof(Canvas), typeof(GraphicRaycaster), typeof(AudioSource), typeof(MusicFader));
		canvas.GetComponent<AudioSource>().playOnAwake = false;
		UIMenuCoordinator coordinator = canvas.AddComponent<UIMenuCoordinator>();

		GameObject info;
		UIMenuRegisterController register;
		List<UIMenuStateView> views = new List<UIMenuStateView>
		{
			View(UIMenuCoordinator.StateNames.Titlescreen, Title(canvas)),
			View(UIMenuCoordinator.StateNames.LandingPage, Landing(canvas)),
			View(UIMenuCoordinator.StateNames.Login, Login(canvas, coordinator)),
			View(UIMenuCoordinator.StateNames.Register, Register(canvas, coordinator, out register)),
			View(UIMenuCoordinator.StateNames.MainMenu, MainMenu(canvas, coordinator)),
			View(UIMenuCoordinator.StateNames.UserProfile, Profile(canvas)),
			View(UIMenuCoordinator.StateNames.Leaderboard, Leaderboard(canvas)),
			View(UIMenuCoordinator.StateNames.InfoScreen, info = InfoScreen(canvas, register)),
			View(UIMenuCoordinator.StateNames.ResetPassword, ResetPassword(canvas, coordinator)),
			View(UIMenuCoordinator.StateNames.QRCode, QRCode(canvas, coordinator)),
		};
		register.Set("infoScreen", info.GetComponent<UIMenuInfoScreenController>());
		coordinator.Set("uiViews", views.ToArray());
		coordinator.Set("uiAlertController", Alert(canvas)).Set("uiMenuRegisterController", register)
			.Set("uiMenuLoginController", canvas.GetComponentInChildren<UIMenuLoginController>())
			.Set("uiMenuResetPassword", canvas.GetComponentInChildren<UIMenuResetPasswordController>())
			.Set("uiMenuQRCodeController", canvas.GetComponentInChildren<UIMenuQRCodeController>());
	}

	static UIMenuStateView View(UIMenuCoordinator.StateNames state, GameObject root)
	{
		return new UIMenuStateView { name = state, rootViewObject = root };
	}

	/// <summary>The singletons the scripts find by name; made by the first load only, as they are kept across loads.</summary>
	static void BuildSingletons()
	{
		if (GameObject.Find("Default AppManager") == null)
			Node("Default AppManager", null, typeof(AppManager)).GetComponent<AppManager>().Set("startingMenuState", UIMenuCoordinator.StateNames.Titlescreen);
		if (GameObject.Find("Default UserProfilesCoordinator") == null)
			Node("Default UserProfilesCoordinator", null, typeof(UserProfilesCoordinator));
		if (NativeToolkitManager.Instance == null)
			Object.DontDestroyOnLoad(Node("NativeToolkitManager", null, typeof(NativeToolkitManager)));
	}

	/// <summary>The achievements' singleton, a prefab its first user loads (SingletonUtility), so that
	/// it is there for whichever scene asks first.</summary>
	public static GameObject BuildAchievements()
	{
		GameObject achievements = Node("Default AchievementController", null, typeof(AchievementController));
		Achievement<PointsAchievement>(achievements, 1).Set("pointsNeeded", 50000);
		Achievement<PointsAchievement>(achievements, 2).Set("pointsNeeded", 250000);
		Achievement<MultiplierAchievement>(achievements, 3).Set("multiplierNeeded", 20);
		Achievement<MultiplierAchievement>(achievements, 4).Set("multiplierNeeded", 50);
		Achievement<FlyingAchievement>(achievements, 5).Set("consecutivePerfectsNeeded", 3);
		Achievement<RepairAchievement>(achievements, 6);
		Achievement<AchievementBehaviour>(achievements, 7);
		return achievements;
	}

	/// <summary>An achievement with its id and the name of its row in the table.</summary>
	public static Achievement AchievementOf(int id)
	{
		return new Achievement { ID = (Achievement.Type)id, Name = "achievement_" + id + "_name", Percent = 0 };
	}

	static T Achievement<T>(GameObject parent, int id) where T : AchievementBehaviour
	{
		T behaviour = Node(typeof(T).Name + id, parent, typeof(T)).GetComponent<T>();
		behaviour.Achievement = AchievementOf(id);
		return behaviour;
	}

	static GameObject Title(GameObject canvas)
	{
		GameObject view = UI("UITitlescreen", canvas);
		UIMenuTitlescreenController controller = view.AddComponent<UIMenuTitlescreenController>();
		Label(view, "Title", "title_game");
		Button(view, "StartButton", "title_tap_to_start", controller, "StartButtonWasPressed");
		return view;
	}

	static GameObject Landing(GameObject canvas)
	{
		GameObject view = UI("UILandingPage", canvas);
		UIMenuLandingPageController controller = view.AddComponent<UIMenuLandingPageController>();
		Label(view, "Title", "title_game");
		Button(view, "LoginButton", "landing_login", controller, "LoginButtonWasPressed");
		Button(view, "RegisterButton", "landing_register", controller, "RegisterButtonWasPressed");
		Button(view, "GuestButton", "landing_guest", controller, "GuestButtonWasPressed");
		GameObject extra = UI("ExtraContent", view);
		Button(extra, "UnlockButton", "landing_unlock_extras", controller, "UnlockButtonWasPressed");
		controller.Set("uiExtraContentRoot", extra);
		return view;
	}

	static GameObject Login(GameObject canvas, UIMenuCoordinator coordinator)
	{
		GameObject view = UI("UILogin", canvas);
		UIMenuLoginController controller = view.AddComponent<UIMenuLoginController>();
		Text title = Label(view, "PanelTitle", "login_title");
		GameObject mail = UI("LoginWithMail", view);
		InputField email = Field(mail, "EmailField", "login_email", controller, "EmailOnValueChanged", null, InputField.ContentType.EmailAddress);
		InputField password = Field(mail, "PasswordField", "login_password", controller, "PasswordOnValueChanged", null, InputField.ContentType.Password);
		Button login = Button(mail, "LoginButton", "login_button", controller, "LoginButtonWasPressed");
		Button forgot = Button(mail, "ForgotPasswordButton", "login_forgot_password", controller, "ForgotPasswordButtonWasPressed");
		Image separator = UI("Separator", view, typeof(Image)).GetComponent<Image>();
		GameObject registerRoot = UI("RegisterRoot", view);
		Label(registerRoot, "NoAccount", "login_no_account");
		Button register = Button(registerRoot, "RegisterButton", "login_register", controller, "RegisterButtonWasPressed");
		GameObject facebookRoot = UI("LoginWithFacebook", view);
		facebookRoot.SetActive(false);
		Button(view, "BackButton", "button_back", controller, "BackButtonWasPressed");
		controller.Set("emailInputField", email).Set("passwordInputField", password).Set("loginButton", login)
			.Set("panelTitleLabel", title).Set("separatorImage", separator)
			.Set("forgotLineEN", Line(forgot, "LineEN")).Set("forgotLineIT", Line(forgot, "LineIT"))
			.Set("registerLineEN", Line(register, "LineEN")).Set("registerLineIT", Line(register, "LineIT"))
			.Set("loginWithMailRoot", mail.transform).Set("registerRoot", registerRoot.transform).Set("loginwithFBRoot", facebookRoot.transform);
		return view;
	}

	// an underline under a text button
	static Image Line(Button button, string name)
	{
		return UI(name, button.gameObject, typeof(Image)).GetComponent<Image>();
	}

	static GameObject Register(GameObject canvas, UIMenuCoordinator coordinator, out UIMenuRegisterController controller)
	{
		GameObject view = UI("UIRegister", canvas);
		controller = view.AddComponent<UIMenuRegisterController>();
		Label(view, "Title", "register_title");
		InputField email = Field(view, "EmailField", "register_email", controller, "EmailFieldOnValueChanged", null, InputField.ContentType.EmailAddress);
		InputField nickname = Field(view, "NicknameField", "register_nickname", controller, "NicknameFieldOnValueChanged", null);
		InputField password = Field(view, "PasswordField", "register_password", controller, "PasswordFieldOnValueChanged", null, InputField.ContentType.Password);
		foreach (InputField field in new[] { email, nickname, password })
			field.onEndEdit.AddPersistentListener(controller, "InputFieldDidEndEdit", field);
		Button(view, "LegalNotesButton", "register_legal_notes", controller, "LegalNotesButtonPressed");
		Button(view, "PrivacyInfoButton", "register_privacy_info", controller, "InfoButtonPressed");
		Toggle conditions = Toggle(view, "ConditionsToggle", "register_conditions", controller, "ConditionsToggleOnValueChanged");
		Label(view, "Consent", "register_consent");
		ToggleGroup group = UI("ConsentGroup", view, typeof(ToggleGroup)).GetComponent<ToggleGroup>();
		Toggle agreed = Toggle(group.gameObject, "AgreeToggle", "register_agree", controller, "AgreementToggleOnValueChanged", group);
		Toggle disagreed = Toggle(group.gameObject, "DisagreeToggle", "register_disagree", null, null, group);
		disagreed.onValueChanged.AddPersistentListener(controller, "AgreementToggleOnValueChanged", false);
		Button register = Button(view, "RegisterButton", "register_button", controller, "RegisterButtonWasPressed");
		Button(view, "BackButton", "button_back", controller, "BackButtonWasPressed");
		controller.Set("conditionToggle", conditions).Set("agreedToggle", agreed).Set("disagreedToggle", disagreed)
			.Set("emailInputField", email).Set("nicknameInputField", nickname).Set("passwordInputField", password)
			.Set("registerButton", register).Set("ghostButtonsIT", new GameObject[0]).Set("ghostButtonEN", new GameObject[0]);
		return view;
	}

	static GameObject MainMenu(GameObject canvas, UIMenuCoordinator coordinator)
	{
		GameObject view = UI("UIMainMenu", canvas);
		UIMainMenuViewController controller = view.AddComponent<UIMainMenuViewController>();
		Text name = Label(view, "NameLabel", null);
		Text rank = Label(view, "RankLabel", null);
		Label(view, "HighScoreTitle", "menu_high_score");
		Text highScore = Label(view, "HighScoreLabel", null);
		GameObject locked = UI("PlayLocked", view), unlocked = UI("PlayUnlocked", view);
		Button(locked, "PlayButton", "menu_play", coordinator, "StartGame", (int)AppManager.GameModes.Survival);
		Button(unlocked, "SurvivalButton", "menu_play_survival", coordinator, "StartGame", (int)AppManager.GameModes.Survival);
		Button(unlocked, "ShooterButton", "menu_play_shooter", coordinator, "StartGame", (int)AppManager.GameModes.Shooter);
		Button(view, "ProfileButton", "menu_profile", controller, "OnProfileButtonPressed");
		Button(view, "LeaderboardButton", "menu_leaderboard", controller, "OnLeaderboardsButtonPressed");
		Button(view, "HomepageButton", "menu_homepage", controller, "OnWebButtonPressed");
		GameObject extra = UI("ExtraContent", view);
		Button(extra, "UnlockButton", "menu_unlock_extras", controller, "UnlockButtonWasPressed");
		controller.Set("nameLabel", name).Set("rankLabel", rank).Set("highScoreLabelValue", highScore)
			.Set("uiExtraContentRoot", extra).Set("uiPLayLockedRoot", locked).Set("uiPlayUnlockedRoot", unlocked);
		return view;
	}

	static GameObject Profile(GameObject canvas)
	{
		GameObject view = UI("UIProfile", canvas);
		UIMenuProfileViewController controller = view.AddComponent<UIMenuProfileViewController>();
		Label(view, "Title", "profile_title");
		Text name = Label(view, "NameLabel", null);
		Label(view, "HighScoreTitle", "profile_high_score");
		Text highScore = Label(view, "HighScoreLabel", null);
		Label(view, "XPTitle", "profile_xp");
		Text xp = Label(view, "XPLabel", null);
		Label(view, "RankTitle", "profile_rank");
		Text rank = Label(view, "RankLabel", null);
		Image fill = UI("RankProgressBar", view, typeof(Image)).GetComponent<Image>();
		fill.type = Image.Type.Filled;
		Text fillValue = Label(view, "RankProgressLabel", null);
		Text ranks = Label(view, "RanksUnlockedLabel", null);
		List<Text> thresholds = new List<Text>();
		for (int i = 1; i < UserProfile.RankTresholds.Length; i++) thresholds.Add(Label(view, "RankThreshold" + i, null));
		UIMenuCoordinator coordinator = canvas.GetComponent<UIMenuCoordinator>();
		Button(view, "HomeButton", "button_home", controller, "OnHomeButtonPressed");
		Button(view, "LogoutButton", "profile_logout", controller, "OnLogoutButtonPressed");
		controller.Set("nameLabel", name).Set("highScoreLabel", highScore).Set("xpLabel", xp).Set("rankLabel", rank)
			.Set("fillBar", fill).Set("fillBarValueLabel", fillValue).Set("rankListUnlockedLabel", ranks).Set("rankTresholdLabels", thresholds);
		return view;
	}

	static GameObject Leaderboard(GameObject canvas)
	{
		GameObject view = UI("UILeaderboard", canvas);
		UILeaderboardTableViewController controller = view.AddComponent<UILeaderboardTableViewController>();
		Label(view, "Title", "leaderboard_title");
		Text nickname = Label(view, "NicknameLabel", null);
		Text highScore = Label(view, "HighScoreLabel", null);
		GameObject modeButton = Button(view, "ModeButton", null, controller, "OnTopButtonPressed").gameObject;
		Image modeImage = modeButton.GetComponent<Image>();
		Text modeText = Label(modeButton, "ModeLabel", null);

		GameObject message = UI("Message", view, typeof(CanvasGroup));
		Image icon = UI("MessageIcon", message, typeof(Image), typeof(UITweenRotation)).GetComponent<Image>();
		Spinner(icon.GetComponent<UITweenRotation>());
		UILocalize messageLabel = Label(message, "MessageLabel", null).gameObject.AddComponent<UILocalize>();

		GameObject table = UI("TableView", view, typeof(CanvasGroup), typeof(ScrollRect));
		((RectTransform)table.transform).sizeDelta = new Vector2(600, CellHeight * 10);
		GameObject content = UI("Content", table);
		((RectTransform)content.transform).sizeDelta = new Vector2(600, 0);
		content.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1f);
		table.GetComponent<ScrollRect>().content = (RectTransform)content.transform;
		UITableView tableView = table.AddComponent<UITableView>();
		tableView.onCellVisibilityChanged = new UITableView.CellVisibilityChangeEvent();

		Text unlocked = Label(view, "AchievementsLabel", null);
		List<UIAchievementItem> items = new List<UIAchievementItem>();
		Material greyscale = new Material { name = "Greyscale" };	// the material asset every icon is given
		for (int id = 1; id <= 7; id++)
		{
			GameObject item = UI("Achievement" + id, view);
			UIAchievementItem achievementItem = item.AddComponent<UIAchievementItem>();
			Image itemIcon = UI("Icon", item, typeof(Image)).GetComponent<Image>();
			itemIcon.material = greyscale;
			Button(item, "AchievementButton" + id, "achievement_" + id + "_name", controller, "OnAchievementSelected", achievementItem);
			GameObject infoGroup = UI("Info", item, typeof(CanvasGroup));
			Label(infoGroup, "Description", "achievement_" + id + "_description");
			achievementItem.Set("achievement", AchievementOf(id)).Set("iconImage", itemIcon).Set("infoGroup", infoGroup.GetComponent<CanvasGroup>());
			items.Add(achievementItem);
		}
		Button(view, "HomeButton", "button_home", controller, "OnHomeButtonPressed");
		controller.Set("tableView", tableView).Set("messageGroup", message.GetComponent<CanvasGroup>()).Set("messageIcon", icon)
			.Set("messageLabel", messageLabel).Set("nicknameLabel", nickname).Set("highscoreLabel", highScore)
			.Set("leaderboardModeImage", modeImage).Set("leaderboardModeText", modeText).Set("leaderboardModeButton", modeButton)
			.Set("visibleAchievements", items).Set("unlockedACLabel", unlocked);
		return view;
	}

	// a progress icon that turns while it is enabled
	static void Spinner(UITweenRotation tween)
	{
		tween.from = Vector3.zero;
		tween.to = new Vector3(0, 0, -360);
		tween.enabled = false;
	}

	static GameObject BuildCell()
	{
		GameObject cell = UI("UILeaderboardTableItem", null, typeof(LayoutElement));
		((RectTransform)cell.transform).sizeDelta = new Vector2(600, CellHeight);
		UILeaderboardTableViewCell controller = cell.AddComponent<UILeaderboardTableViewCell>();
		controller.Set("positionLabel", Label(cell, "Position", null)).Set("usernameLabel", Label(cell, "Username", null))
			.Set("highscoreLabel", Label(cell, "Score", null)).Set("defaultColor", Color.white).Set("currentUserColor", Color.yellow);
		return cell;
	}

	static GameObject InfoScreen(GameObject canvas, UIMenuRegisterController register)
	{
		GameObject view = UI("UIInfoScreen", canvas);
		UIMenuInfoScreenController controller = view.AddComponent<UIMenuInfoScreenController>();
		UILocalize title = Label(view, "TitleLabel", null).gameObject.AddComponent<UILocalize>();
		GameObject scroll = UI("Scroll", view, typeof(ScrollRect));
		GameObject content = UI("Content", scroll);
		scroll.GetComponent<ScrollRect>().content = (RectTransform)content.transform;
		UILocalize message = Label(content, "MessageLabel", null).gameObject.AddComponent<UILocalize>();
		Button(view, "BackButton", "info_back", controller, "BackButtonWasPressed");
		controller.Set("titleLocalize", title).Set("messageLocalize", message).Set("scroll", scroll.GetComponent<ScrollRect>()).Set("register", register);
		return view;
	}

	static GameObject ResetPassword(GameObject canvas, UIMenuCoordinator coordinator)
	{
		GameObject view = UI("UIResetPassword", canvas);
		UIMenuResetPasswordController controller = view.AddComponent<UIMenuResetPasswordController>();
		Label(view, "Title", "reset_title");
		InputField mail = Field(view, "MailField", "reset_email", controller, "UpdateView", null, InputField.ContentType.EmailAddress);
		InputField password = Field(view, "NewPasswordField", "reset_new_password", controller, "UpdateView", null, InputField.ContentType.Password);
		Button reset = Button(view, "ResetButton", "reset_button", controller, "ResetButtonWasPressed");
		Button(view, "BackButton", "button_back", controller, "BackButtonWasPressed");
		controller.Set("mailInputField", mail).Set("newPasswordInputField", password).Set("resetButton", reset);
		return view;
	}

	static GameObject QRCode(GameObject canvas, UIMenuCoordinator coordinator)
	{
		GameObject view = UI("UIQRCode", canvas, typeof(AudioSource));
		view.GetComponent<AudioSource>().playOnAwake = false;
		UIMenuQRCodeController controller = view.AddComponent<UIMenuQRCodeController>();
		UILocalize title = Label(view, "TitleLabel", null).gameObject.AddComponent<UILocalize>();
		UILocalize text = Label(view, "TextLabel", null).gameObject.AddComponent<UILocalize>();
		GameObject tutorial = UI("Tutorial", view, typeof(CanvasGroup));
		CanvasGroup[] steps = new CanvasGroup[4];
		for (int i = 0; i < steps.Length; i++)
		{
			steps[i] = UI("Step" + (i + 1), tutorial, typeof(CanvasGroup), typeof(Image)).GetComponent<CanvasGroup>();
			Label(steps[i].gameObject, "Caption", "qrcode_info" + (i + 1));
		}
		GameObject success = UI("Success", view, typeof(CanvasGroup), typeof(Image));
		Button action = Button(view, "ActionButton", null, controller, "ButtonPressed");
		UILocalize actionLabel = Label(action.gameObject, "ActionButtonLabel", null).gameObject.AddComponent<UILocalize>();
		GameObject back = Button(view, "BackButton", "qrcode_back", controller, "BackButtonPressed").gameObject;
		controller.Set("backButton", back).Set("titleLocalize", title).Set("textLocalize", text).Set("buttonLocalize", actionLabel)
			.Set("tutorialImages", steps).Set("tutorial", tutorial.GetComponent<CanvasGroup>()).Set("success", success.GetComponent<CanvasGroup>())
			.Set("unlockEffect", view.GetComponent<AudioSource>());
		return view;
	}

	static UIAlertController Alert(GameObject canvas)
	{
		GameObject alert = UI("UIAlert", canvas);
		UIAlertController controller = alert.AddComponent<UIAlertController>();
		UITweenAlpha fade = alert.GetComponent<UITweenAlpha>();
		fade.duration = 0.3f;
		fade.onFinished.AddPersistentListener(controller, "TweenAnimationDidFinished");
		Image icon = UI("Icon", alert, typeof(Image), typeof(UITweenRotation)).GetComponent<Image>();
		Spinner(icon.GetComponent<UITweenRotation>());
		UILocalize title = Label(alert, "AlertTitle", null).gameObject.AddComponent<UILocalize>();
		UILocalize message = Label(alert, "AlertMessage", null).gameObject.AddComponent<UILocalize>();
		UILocalize button = ButtonLabel(Button(alert, "AlertButton", null, controller, "ButtonWasPressed"));
		UILocalize one = ButtonLabel(Button(alert, "AlertButtonOne", null, controller, "ButtonWasPressed"));
		UILocalize two = ButtonLabel(Button(alert, "AlertButtonTwo", null, controller, "ButtonTwoWasPressed"));
		controller.Set("titleLocalize", title).Set("messageLocalize", message).Set("buttonLocalize", button)
			.Set("buttonOneLocalize", one).Set("buttonTwoLocalize", two).Set("iconImage", icon)
			.Set("cancelButton", button.transform.parent.GetComponent<Button>());
		return controller;
	}

	// a button's label, localized by the key the script sets
	static UILocalize ButtonLabel(Button button)
	{
		return Label(button.gameObject, button.name + "Label", null).gameObject.AddComponent<UILocalize>();
	}
}
