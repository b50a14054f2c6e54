/*
 * The constructor fills one inactive Root in a fixed order: config, app and ads handlers, UI, the
 * Game object with its gameplay components, then pools, players, selection, camera and sound.
 * Small static helpers create named children, colliders, bodies and animations. The UI helpers
 * record panels in Panels in creation order, which the launcher relies on (index 0 loading, 1
 * selection). References between components are wired here by direct assignment while Root is
 * still inactive.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The game's scene, built in code as the editor would hold it: one inactive root with every component
/// under it and the inspector values set, activated once by the host. Prefabs are inactive roots of their own.
/// Art is a blank placeholder: no meshes, blank textures.
/// </summary>
internal sealed class Scene
{
	public GameObject Root;
	public CoreConfig Config;
	public GameObject UiRoot;
	public GameObject MainCamera;
	/// <summary>
	/// Filled by panel() in build order: PanelLoad, PanelSelect, PanelOptions, PanelGameplay,
	/// PanelScore, PanelSaveMe.
	/// </summary>
	public readonly List<GameObject> Panels = new List<GameObject> ();

	public Scene ()
	{
		Root = new GameObject ("Scene");
		// Root is made inactive first, so every component below is in place before any of them
		// wakes on activation.
		Root.SetActive (false);

		Config = add<CoreConfig> (Root, "CoreConfig");
		child (Root, "AppEventHandler").AddComponent<AppEventHandler> ();
		child (Root, "AdsManager").AddComponent<AdsManager> ();
		buildUi ();
		GameObject game = child (Root, "Game");
		game.AddComponent<Core> ();
		game.AddComponent<Gameplay> ();
		game.AddComponent<Spawner> ();
		game.AddComponent<LaneManager> ();
		game.AddComponent<Tutorial> ();
		game.AddComponent<SelectionInput> ();
		game.AddComponent<PlayerInput> ();

		buildPools ();
		buildPlayers ();
		buildSelection ();
		buildCamera ();
		buildSound ();
	}

	//-- Game objects ------------------------------------------------

	private static GameObject child (GameObject parent, string name, bool active = true)
	{
		GameObject go = new GameObject (name);
		// Passing false keeps the child's default local transform under its parent.
		go.transform.SetParent (parent.transform, false);
		// With active false the child starts inactive, as the panels, the lock icons and the
		// indicators do.
		go.SetActive (active);
		return go;
	}

	private static T add<T> (GameObject parent, string name) where T : Component
	{
		return child (parent, name).AddComponent<T> ();
	}

	private static GameObject prefab (string name)
	{
		GameObject go = new GameObject (name);
		// Not parented to Root, so each prefab stays a separate inactive root.
		go.SetActive (false);
		return go;
	}

	private static BoxCollider box (GameObject go, Vector3 size, bool trigger)
	{
		BoxCollider box = go.AddComponent<BoxCollider> ();
		box.size = size;
		// The box is centred at half its height, so its bottom sits at the origin. A 1.5 m tall
		// box spans y 0 to 1.5.
		box.center = new Vector3 (0f, size.y / 2f, 0f);
		box.isTrigger = trigger;
		return box;
	}

	private static Rigidbody body (GameObject go, string layer)
	{
		// The layer is set by name. ShotTrigger compares colliders against the Player layer.
		go.layer = LayerMask.NameToLayer (layer);
		Rigidbody rb = go.AddComponent<Rigidbody> ();
		rb.mass = 1000f;
		rb.useGravity = false;
		// Y is frozen, rotation is locked and gravity is off, so bodies move only on the road
		// plane.
		rb.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
		box (go, new Vector3 (2f, 1.5f, 4.5f), false);
		return rb;
	}

	private static Animation animation (GameObject go, params string[] clips)
	{
		Animation anim = go.AddComponent<Animation> ();
		foreach (string clip in clips)
		{
			anim.AddClip (clip, clip == "Hit" ? 0.5f : 1f);
		}
		return anim;
	}

	private static Animator animator (GameObject go, params string[] states)
	{
		Animator anim = go.AddComponent<Animator> ();
		foreach (string state in states)
		{
			anim.AddState (state, state == "hit" ? 0.5f : 1f);
		}
		return anim;
	}

	private static void wheels<T> (GameObject model, Rigidbody rb) where T : MonoBehaviour
	{
		foreach (string name in new[] { "WheelFL", "WheelFR", "WheelBL", "WheelBR" })
		{
			T wheel = add<T> (model, name);
			// Characters of the name pick the corner. Index 5 (F or B) gives z +1.4 or −1.4, and
			// index 6 (L or R) gives x −0.8 or 0.8. WheelBL therefore goes to (−0.8, 0.3, −1.4).
			wheel.transform.localPosition = new Vector3 (name [6] == 'L' ? -0.8f : 0.8f, 0.3f, name [5] == 'F' ? 1.4f : -1.4f);
			if (wheel is WheelGameplay gameplay)
			{
				// Only gameplay wheels get the body. Selection wheels are built with null.
				gameplay.characterRigidbody = rb;
			}
		}
	}

	//-- Players -----------------------------------------------------

	private void buildPlayers ()
	{
		GameObject players = child (Root, "Players");
		// Three players: 0 is a vehicle with legacy animation, 1 a vehicle with Mecanim, 2 an
		// animal with legacy animation.
		Config.players = new List<CoreConfig.PlayerData> {
			player (players, 0, false, false),
			player (players, 1, false, true),
			player (players, 2, true, false)
		};
		// Four checkpoint times for each shot mode. Each shots-on entry is 10 s longer than its
		// shots-off entry.
		Config.checkpointTimes_ShotsOff = new List<float> { 30f, 20f, 20f, 15f };
		Config.checkpointTimes_ShotsOn = new List<float> { 40f, 30f, 30f, 25f };
	}

	private static CoreConfig.PlayerData player (GameObject parent, int index, bool animal, bool mecanim)
	{
		CoreConfig.PlayerData data = new CoreConfig.PlayerData ();
		// Players 0, 1 and 2 stand at x −4, 0 and 4.
		float x = 4f * (index - 1);
		// Far below the road, at the same heights as the land and air scenery in buildSelection.
		data.iniSelectionPositionLand = new Vector3 (x, -10000f, -16f);
		data.iniSelectionPositionAir = new Vector3 (x, -9990f, -16f);

		data.playerSelection = child (parent, "Selection" + index);
		GameObject shown = child (data.playerSelection, "Model");
		// Animals get no wheels, neither here nor in gameplay.
		if (!animal)
		{
			wheels<WheelSelection> (shown, null);
		}

		GameObject go = child (parent, "Player" + index);
		Rigidbody rb = body (go, "Player");
		if (animal)
		{
			go.AddComponent<PlayerAnimal> ();
		}
		else
		{
			go.AddComponent<PlayerVehicle> ();
		}
		GameObject model = child (go, "Model");
		if (mecanim)
		{
			// The Mecanim state list mirrors the legacy clip list, with lower-case initials.
			model.AddComponent<PlayerMecanimAnimation> ().anim = animator (model, "run", "slipSteam", "hit", "turbo", "timeOut", "dead");
		}
		else
		{
			model.AddComponent<PlayerLegacyAnimation> ().anim = animation (model, "Run", "SlipSteam", "Hit", "Turbo", "TimeOut", "Dead");
		}
		if (!animal)
		{
			wheels<WheelGameplay> (model, rb);
		}
		data.playerGameplay = go;
		return data;
	}

	//-- Pools -------------------------------------------------------

	private void buildPools ()
	{
		PoolManager pools = add<PoolManager> (Root, "PoolManager");
		// The amount counts per prefab, so the opponent pool gets 5 of each of its three prefabs,
		// 15 in all.
		pools.poolList = new List<PoolManager.PoolData> {
			pool (PoolObjType.Opponent, 5, opponent ("VehicleLegacy", false, false), opponent ("VehicleMecanim", false, true), opponent ("Animal", true, false)),
			pool (PoolObjType.Turbo, 4, item<TurboTrigger> ("Turbo", new Vector3 (1.5f, 1.5f, 1.5f))),
			pool (PoolObjType.Checkpoint, 2, item<CheckpointTrigger> ("Checkpoint", new Vector3 (20f, 4f, 1f))),
			pool (PoolObjType.Shot, 5, item<ShotTrigger> ("Shot", new Vector3 (1f, 0.5f, 1f)))
		};
	}

	private static PoolManager.PoolData pool (PoolObjType type, int amount, params GameObject[] prefabs)
	{
		PoolManager.PoolData data = new PoolManager.PoolData { type = type, prefabs = new List<PoolManager.PoolData.PrefabData> () };
		foreach (GameObject go in prefabs)
		{
			data.prefabs.Add (new PoolManager.PoolData.PrefabData { prefab = go, amount = amount });
		}
		return data;
	}

	private static GameObject item<T> (string name, Vector3 size) where T : MonoBehaviour
	{
		GameObject go = prefab (name);
		box (go, size, true);
		// Only turbo items get ItemKinematics, added before the trigger component.
		if (typeof (T) == typeof (TurboTrigger))
		{
			go.AddComponent<ItemKinematics> ();
		}
		go.AddComponent<T> ();
		return go;
	}

	private static GameObject opponent (string name, bool animal, bool mecanim)
	{
		GameObject go = prefab (name);
		body (go, "Opponent");
		if (animal)
		{
			go.AddComponent<OpponentAnimal> ();
		}
		else
		{
			go.AddComponent<OpponentVehicle> ();
		}
		GameObject model = child (go, "Model");
		// On the root: the opponent's hits name its root, and OpponentAnimation plays only its own.
		if (mecanim)
		{
			go.AddComponent<OpponentMecanimAnimation> ().anim = animator (model, "run", "hit");
		}
		else
		{
			go.AddComponent<OpponentLegacyAnimation> ().anim = animation (model, "Run", "Hit");
		}
		GameObject shot = child (go, "ShotParent");
		// Tagged Shot and placed 3 m behind the opponent's origin.
		shot.tag = "Shot";
		shot.transform.localPosition = new Vector3 (0f, 0f, -3f);

		GameObject slipstream = child (go, "ItemSlipsteam");
		// The slipstream marker sits 6 m behind, with a clip for each game direction, a material,
		// and the enabled and disabled colours set below.
		slipstream.transform.localPosition = new Vector3 (0f, 0f, -6f);
		animation (slipstream, "ItemSlipsteam_GameDirectionFW", "ItemSlipsteam_GameDirectionBW");
		slipstream.AddComponent<Renderer> ().sharedMaterial = new Material ();
		ItemSlipsteam item = slipstream.AddComponent<ItemSlipsteam> ();
		item.enabledColor = new Color (1f, 1f, 1f, 0.6f);
		item.disabledColor = new Color (1f, 0.2f, 0.2f, 0.3f);

		if (!animal)
		{
			// Indicators start inactive. The launcher's show reports them, by tag, only while they
			// are active.
			child (model, "IndicatorLeft", false).tag = "IndicatorLeft";
			child (model, "IndicatorRight", false).tag = "IndicatorRight";
		}
		return go;
	}

	//-- Selection, camera, sound ------------------------------------

	private void buildSelection ()
	{
		SelectionManager selection = add<SelectionManager> (Root, "SelectionManager");
		// Each scenery gets six blocks, returned through out into the SelectionManager lists.
		selection.selectionScenaryLand = scenery (selection.gameObject, "ScenaryLand", -10000f, out selection.selectionBlocksLand);
		selection.selectionScenaryAir = scenery (selection.gameObject, "ScenaryAir", -9990f, out selection.selectionBlocksAir);
	}

	private static GameObject scenery (GameObject parent, string name, float y, out List<GameObject> blocks)
	{
		GameObject go = child (parent, name);
		// The world height matches the players' selection positions.
		go.transform.position = new Vector3 (0f, y, 0f);
		blocks = new List<GameObject> ();
		for (int i = 0; i < 6; i++)
		{
			blocks.Add (child (go, "Block" + i));
		}
		return go;
	}

	private void buildCamera ()
	{
		MainCamera = child (Root, "Main Camera");
		// Camera.main finds a camera by this tag.
		MainCamera.tag = "MainCamera";
		MainCamera.AddComponent<Camera> ();

		// CameraSelection and CameraFollow both sit on this one camera object.
		CameraSelection selection = MainCamera.AddComponent<CameraSelection> ();
		selection.iniRotation = new Vector3 (20f, 0f, 0f);
		selection.iniPosFromPlayerLand = new Vector3 (0f, 6f, -20f);
		selection.posFromPlayerLand = new Vector3 (0f, 2f, -7f);
		selection.rotationLand = new Vector3 (10f, 0f, 0f);
		selection.iniPosFromPlayerAir = new Vector3 (0f, 10f, -24f);
		selection.posFromPlayerAir = new Vector3 (0f, 3f, -8f);
		selection.rotationAir = new Vector3 (15f, 0f, 0f);

		CameraFollow follow = MainCamera.AddComponent<CameraFollow> ();
		follow.distToPlayerIni = 10f;
		follow.distToPlayerDefault = 5f;
		follow.distToPlayerSpeedUp = 6f;
		follow.heightToPlayerDefault = 3f;
		follow.heightToPlayerSpeedUpLand = 3.5f;
		follow.heightToPlayerSpeedUpAir = 4f;
		follow.fovDefault = 60f;
		follow.fovSpeedUpLand = 70f;
		follow.fovSpeedUpAir = 72f;
		follow.rotationDefault = 10f;
		follow.rotationSpeedUp = 12f;
		follow.shakeHitMaxDisplacement = 0.3f;
		follow.shakeHitSpeed = 0.1f;
		follow.shakeHitDuration = 0.3f;
		follow.shakeTurboMaxDisplacement = 0.15f;
		follow.shakeTurboSpeed = 0.05f;
	}

	private void buildSound ()
	{
		SoundManager sound = add<SoundManager> (Root, "SoundManager");
		// Each public AudioSource field gets its own child named after the field. Each
		// AudioSource[] field gets three children, all with the field's name.
		foreach (FieldInfo field in typeof (SoundManager).GetFields ())
		{
			if (field.FieldType == typeof (AudioSource))
			{
				field.SetValue (sound, add<AudioSource> (sound.gameObject, field.Name));
			}
			else if (field.FieldType == typeof (AudioSource[]))
			{
				field.SetValue (sound, new[] { add<AudioSource> (sound.gameObject, field.Name), add<AudioSource> (sound.gameObject, field.Name), add<AudioSource> (sound.gameObject, field.Name) });
			}
		}
		// idle is one of the fields filled by the loop, so its volume and category can be set only
		// after it.
		sound.idle.volume = 0.8f;
		SoundVolumeCategory category = sound.idle.gameObject.AddComponent<SoundVolumeCategory> ();
		category.volumeVehicle = 0.8f;
		category.volumeAnimal = 0.5f;
	}

	//-- UI ----------------------------------------------------------

	private GameObject panel (string name)
	{
		// Panels start inactive and are recorded in Panels.
		GameObject go = child (UiRoot, name, false);
		go.AddComponent<UIPanel> ();
		Panels.Add (go);
		return go;
	}

	private static GameObject sprite (GameObject parent, string name, bool active = true)
	{
		GameObject go = child (parent, name, active);
		go.AddComponent<UISprite> ();
		return go;
	}

	private static GameObject button<T> (GameObject parent, string name) where T : MonoBehaviour
	{
		GameObject go = sprite (parent, name);
		go.AddComponent<T> ();
		return go;
	}

	private static GameObject label<T> (GameObject parent, string name) where T : MonoBehaviour
	{
		GameObject go = child (parent, name);
		go.AddComponent<UILabel> ();
		go.AddComponent<T> ();
		return go;
	}

	private static GameObject raceLabel (GameObject panel, string name, UIRaceLabel.Value value, bool active = true)
	{
		GameObject group = child (panel, "Group" + name, active);
		// Each race label sits in its own Group child, which UIManager holds. The value field
		// picks what UIRaceLabel shows.
		label<UIRaceLabel> (group, name).GetComponent<UIRaceLabel> ().value = value;
		return group;
	}

	private static T tween<T> (GameObject go) where T : UITweener
	{
		// Returns the tweener of that type already on the object instead of adding a second one.
		return go.GetComponent<T> () ?? go.AddComponent<T> ();
	}

	private void buildUi ()
	{
		UiRoot = child (Root, "UI Root");
		UIManager ui = UiRoot.AddComponent<UIManager> ();

		ui.panelLoad = panel ("PanelLoad");
		ui.panelSelect = panel ("PanelSelect");
		ui.panelOptions = panel ("PanelOptions");
		ui.panelGameplay = panel ("PanelGameplay");
		ui.panelScore = panel ("PanelScore");
		ui.panelSaveMe = panel ("PanelSaveMe");

		// LoadingBar is a nested UIPanel anchored from 40 to 1240 px, which show prints as a 1200
		// px bar.
		UIPanel bar = child (ui.panelLoad, "LoadingBar").AddComponent<UIPanel> ();
		bar.leftAnchor.absolute = 40;
		bar.rightAnchor.absolute = 1240;
		bar.gameObject.AddComponent<UILoadingBarPanel> ();

		GameObject select = ui.panelSelect;
		label<UIHighscore> (select, "Highscore");
		button<UIPlay> (select, "Play");
		ui.bttOptions = button<UIOpenOptions> (select, "Options");
		ui.bttCrossPromotion = button<UICrossPromotion> (select, "CrossPromotion");
		ui.bttGift = sprite (select, "Gift");
		ui.bttFacebook = sprite (select, "Facebook");
		ui.bttTwitter = sprite (select, "Twitter");
		ui.bttGoogle = sprite (select, "Google");
		// GiftGoogle is a child of the Google sprite, so it is active only while that sprite is.
		ui.iconGiftGoogle = sprite (ui.bttGoogle, "GiftGoogle");
		ui.bttUnlockAll = sprite (select, "UnlockAll");
		ui.bttNoAds = button<UINoAds> (select, "NoAds");
		ui.iconLock = sprite (select, "Lock", false);
		ui.iconLockShinning = sprite (select, "LockShinning", false);
		tween<TweenScale> (ui.iconLock);
		tween<TweenScale> (ui.iconLockShinning);
		ui.backOptions = sprite (select, "BackOptions");
		ui.backScore = sprite (select, "BackScore");
		ui.backLock = sprite (select, "BackLock");

		// CrossPromotion lives under Root but draws into the button's sprite and a new Icon
		// texture on the button.
		CrossPromotion promotion = child (Root, "CrossPromotion").AddComponent<CrossPromotion> ();
		promotion.crossPromotion = ui.bttCrossPromotion.GetComponent<UISprite> ();
		promotion.crossPromotionTexture = child (ui.bttCrossPromotion, "Icon").AddComponent<UITexture> ();

		GameObject options = ui.panelOptions;
		ui.bttSound = button<UISound> (options, "Sound");
		ui.bttLeaderboard = button<UILeaderboard> (options, "Leaderboard");
		ui.bttRateUs = button<UIRateUs> (options, "RateUs");
		ui.bttRestore = sprite (options, "Restore");
		button<UICloseOptions> (options, "CloseOptions");
		// Language is a sprite that carries the popup list, so show prints it as a popup and
		// choose reaches it by name.
		GameObject language = sprite (options, "Language");
		language.AddComponent<UIPopupList> ();
		language.AddComponent<LanguageSelection> ();

		GameObject gameplay = ui.panelGameplay;
		ui.turboBar = sprite (gameplay, "TurboBar");
		ui.leftArrow = sprite (gameplay, "LeftArrow");
		ui.rightArrow = sprite (gameplay, "RightArrow");
		ui.leftArrowHighlight = sprite (gameplay, "LeftArrowHighlight");
		ui.rightArrowHighlight = sprite (gameplay, "RightArrowHighlight");
		ui.leftHand = sprite (gameplay, "LeftHand");
		ui.rightHand = sprite (gameplay, "RightHand");
		tween<TweenScale> (ui.leftHand);
		tween<TweenScale> (ui.rightHand);
		// Single-element arrays: each side has one arrow with one scale tween and one highlight
		// with one colour tween.
		ui.leftArrowsTweenScale = new[] { tween<TweenScale> (ui.leftArrow) };
		ui.rightArrowsTweenScale = new[] { tween<TweenScale> (ui.rightArrow) };
		ui.leftArrowsTweenColor = new[] { tween<TweenColor> (ui.leftArrowHighlight) };
		ui.rightArrowsTweenColor = new[] { tween<TweenColor> (ui.rightArrowHighlight) };
		ui.groupDistance = raceLabel (gameplay, "Distance", UIRaceLabel.Value.Distance);
		ui.groupTime = raceLabel (gameplay, "Time", UIRaceLabel.Value.Time);
		// The combo group starts hidden.
		ui.groupCombo = raceLabel (gameplay, "Combo", UIRaceLabel.Value.Combo, false);
		ui.groupTurbos = raceLabel (gameplay, "Turbos", UIRaceLabel.Value.Turbos);
		ui.score = sprite (gameplay, "Score");
		ui.cowntDown = child (gameplay, "CowntDown", false);
		ui.cowntDown.AddComponent<UILabel> ();
		tween<TweenScale> (ui.cowntDown);
		ui.background = sprite (gameplay, "Background");
		ui.addScore = child (gameplay, "AddScore").AddComponent<UILabel> ();
		tween<TweenColor> (ui.addScore.gameObject);
		ui.addScoreTweenPos = tween<TweenPosition> (ui.addScore.gameObject);
		tween<TweenScale> (ui.addScore.gameObject);
		// Two sprites share the name Shadow, one per panel. A lookup by name returns the first in
		// hierarchy order.
		ui.shadows = new[] { sprite (select, "Shadow"), sprite (gameplay, "Shadow") };

		GameObject score = ui.panelScore;
		ui.newHighScore = sprite (score, "NewHighScore");
		ui.titleTC = tween<TweenColor> (sprite (score, "Title"));
		GameObject line1 = sprite (score, "Line1");
		GameObject line2 = sprite (score, "Line2");
		ui.line1TC = tween<TweenColor> (line1);
		ui.line2TC = tween<TweenColor> (line2);
		// Both lines carry a colour tween and a position tween.
		ui.scoreTweenPos = new[] { tween<TweenPosition> (line1), tween<TweenPosition> (line2) };
		ui.backResults = child (score, "BackResults").AddComponent<UITexture> ();
		label<UIScoreCounting> (score, "ScoreCount");
		button<UIBackToMenu> (score, "Menu");

		GameObject saveMe = ui.panelSaveMe;
		button<UISaveMe> (saveMe, "SaveMe");
		label<UISaveMeTimer> (saveMe, "SaveMeTimer");
		button<UILoser> (saveMe, "Loser");

		// Fade is a direct child of the UI root, not a panel, and starts fully transparent black.
		// show lists it at the top level.
		UISprite fade = sprite (UiRoot, "Fade").GetComponent<UISprite> ();
		fade.color = new Color (0f, 0f, 0f, 0f);
		ui.fadeSprite = fade;
	}
}
