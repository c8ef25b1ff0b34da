/*
 * Yeti component: it registers itself as the in-game scene's yeti through a static accessor and
 * sets its max hit points from the highest owned "LifeLevel" shop item. It then watches only the
 * next level's item so each purchase raises the max by one step. It heals on health crate rewards,
 * shows the old or young model from a stored tutorial flag, and plays flag, hit or defeat
 * animations. Its event handlers are removed when scene exit starts, or on destroy if that never
 * happened.
 */
using Valbezo;
using Valbezo.Game;
using UnityEngine;

[RequireComponent (typeof (YetiAnimator))]
public class Yeti : Hittable {
	private YetiAnimator        _cachedAnimator;
	private bool                _processingEndClimbing;
	private GameItem            _currentShopLife;
	private bool                _registeredOnExitScene;

	/// <summary>
	/// Shared static, so Instance returns null once OnDestroy clears it.
	/// </summary>
	private static InGameScene.InGameSceneAccessor _accessor = null;

	[SerializeField]
	private GameObject      _oldYeti;
	[SerializeField]
	private GameObject      _youngYeti;

	private void OnDestroy()
	{
		// Skips cleanup if OnStartExitScene already ran and unsubscribed.
		if (_registeredOnExitScene)
		{
			OnStartExitScene();
		}
		_accessor.DismissAccessor ();
		_accessor = null;
	}

	public static Yeti Instance
	{
		get
		{
			return _accessor == null ? null : _accessor.InGameSceneInstance.YetiInstance;
		}

	}

	private void Awake() {
		_accessor = InGameScene.GetInGameSceneAccessor();
		_accessor.InGameSceneInstance.YetiInstance = this;
		
		_cachedAnimator = gameObject.GetComponent<YetiAnimator>();
		InitMaxLife();
		hitPointProperties.ResetHitPoint();
		
		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		_registeredOnExitScene = true;
		Crate.RewardHasBeenEarnedEvent       += HealYeti;
		_currentShopLife.OwnedCountHasChanged += ChangeLevelLife;
	}

	private void Start ()
	{
		bool hasFinishedTutoWinFirst;
		bool found = UserSettings.Instance.GetStoredValue (EEnvDict.E_SETTINGS, "hasFinishedTutoWinFirst", out hasFinishedTutoWinFirst);
		
		if (found && hasFinishedTutoWinFirst) {
			_oldYeti.SetActive(false);
			_youngYeti.SetActive(true);
		} else {
			_oldYeti.SetActive(true);
			_youngYeti.SetActive(false);
			// The old model stays until the tutorial flag turns true during a menu state switch.
			MenuYeti.switchingStateEvent += MenuYetiSwitchingState;
		}
	}

	private void MenuYetiSwitchingState (MenuYeti.EState oldState, MenuYeti.EState newState)
	{
		bool hasFinishedTutoWinFirst;
		bool found = UserSettings.Instance.GetStoredValue (EEnvDict.E_SETTINGS, "hasFinishedTutoWinFirst", out hasFinishedTutoWinFirst);

		if (found && hasFinishedTutoWinFirst) {
			_oldYeti.SetActive(false);
			_youngYeti.SetActive(true);
			MenuYeti.switchingStateEvent -= MenuYetiSwitchingState;
		}
	}

	/// <summary>
	/// If the bought item's "Upgrade" tag reads 3, max becomes 3, current hit points rise by one,
	/// and LifeLevel4 is watched next.
	/// </summary>
	private void ChangeLevelLife(GameItem item, int oldCount, int newCount)
	{
		_currentShopLife.OwnedCountHasChanged -= ChangeLevelLife;
		ShopEntry shopItem = Shop.Instance.GetShopItem(_currentShopLife.Name);
		int level = int.Parse(shopItem.GetTagValue("Upgrade"));
		hitPointProperties.maxHitPoint = level;
		hitPointProperties.hitPoint++;
		if(level < 6)
		{
			_currentShopLife = Shop.Instance.GetGameItem("LifeLevel" + (level + 1));
			_currentShopLife.OwnedCountHasChanged += ChangeLevelLife;
		}

	}

	private void InitMaxLife()
	{
		// Level 1 is always owned, so the loop below finds at least one level.
		Shop.Instance.GetGameItem("LifeLevel" + 1).Give(1);
		
		// Highest owned level wins: owning levels 1 to 3 gives max 3 and watches LifeLevel4.
		for (int i = 1; i < 7; ++i) {
			if (Shop.Instance.GetGameItem("LifeLevel" + i).IsOwned) 
			{
				hitPointProperties.maxHitPoint = i;
				if(i < 6)
				{
					_currentShopLife = Shop.Instance.GetGameItem("LifeLevel" + (i + 1));
				}
			}
		}
	}

	private void OnStartExitScene() {
		ShopEntry shopItem = Shop.Instance.GetShopItem(_currentShopLife.Name);
		int level = int.Parse(shopItem.GetTagValue("Upgrade"));
		// At level 6 no next item was subscribed, so there is nothing to remove.
		if(level < 6)
		{
			_currentShopLife.OwnedCountHasChanged -= ChangeLevelLife;  
		}

		InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		Crate.RewardHasBeenEarnedEvent -= HealYeti;
		MenuYeti.switchingStateEvent -= MenuYetiSwitchingState;
		_registeredOnExitScene = false;
	}
	
	private void HealYeti(Crate sender, CratePattern.ERewardType eRewardType, int amount)
	{
		if (CratePattern.ERewardType.REWARD_TYPE_HEALTH == eRewardType)
		{
			Heal (amount);
		}
	}
	
	public void CharacterHasClimbed (DamageProperties damages)
	{	
		// The yeti has been climbed and could die from this hit, so we
		// flag that this hit is a climb hit to play the specific
		// end climb animation
		_processingEndClimbing = true;
		Hit (damages);
		_processingEndClimbing = false;
	}	
	
	/// <summary>
	/// Plays the flag animation without applying any damage.
	/// </summary>
	public void CharacterHasClimbed ()
	{
		_cachedAnimator.PlaySpecificAnimation (YetiAnimator.EYetiAnimation.FLAG);
	}

	public override void SpecificHit (DamageProperties info)
	{
		if (_processingEndClimbing) {
			// The yeti has been climbed and has been defeated so the flag
			// anim will be played
			_cachedAnimator.PlaySpecificAnimation(YetiAnimator.EYetiAnimation.FLAG);
		}
		else {
			_cachedAnimator.PlayAdditionalHitAnimation();
		}
	}
	
	public Vector3 GetRandomHitPosition(Vector3 from)
	{
		// The from argument is ignored; the point is always 70 units above the yeti.
		return transform.position + Vector3.up * 70.0f;
	}

	public override void SpecificDeath (DamageProperties info)
	{
		_cachedAnimator.PlaySpecificAnimation (YetiAnimator.EYetiAnimation.DEFEAT);
	}
}
