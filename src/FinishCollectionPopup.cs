/*
 * Shows the reward for a finished collection. ShowPopup adds one to the stored count of finished
 * collections and spawns a CollectionItem child for the name in args[0], which plays its reward
 * animation. ExitPopup destroys those children before closing.
 */
using UnityEngine;
using Valbezo;

/// <summary>
/// Popup shown when a collection is finished, playing its reward animation.
/// </summary>
public class FinishCollectionPopup : AbstractValbezoPopup 
{
	[SerializeField]
	private CollectionItem _collectionItemItemPrefab;
	
	public override void ShowPopup(object[] args)
	{
		int count = 0;
		
		// A missing value counts as zero, so the first finish stores 1.
		if(!Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_ENV_USER_PREFERENCES, "CollectionsFinish", out count))
		{
			count = 0;
		}
		
		Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.E_ENV_USER_PREFERENCES, "CollectionsFinish", count + 1);
		InitCollecion((string)args[0]);
	}
	
	private void InitCollecion(string collectionName)
	{
		if(_collectionItemItemPrefab == null)
		{
			ValbezoDebug.LogError("[PromoMenuScreen] You should fill the inspector correctly.");
			return;
		}
		
		CollectionItem collectionItem = null;
		// The child is placed at the popup's origin with unit scale before Init, then animated.
		collectionItem = NGUITools.AddChild(this.gameObject, _collectionItemItemPrefab.gameObject).GetComponent<CollectionItem>();
		collectionItem.transform.localPosition = new Vector3(0,0,0);
		collectionItem.transform.localScale = Vector3.one;
		collectionItem.Init(collectionName);
		collectionItem.PlayRewardAnimation();
	}
	
	private void OnBuySuperPower(ShopEntry item, int oldCount, int newCount)
	{
		ExitPopup();
	}
	
	/// Callback use on Back button.
	public override void OnBackActionCalled()
	{
		ExitPopup();
	}
	
	#region Exit
	/// Callback use when exit the popup.
	public void ExitPopup()
	{
		// Removing the spawned items keeps them from piling up on the next opening.
		foreach(CollectionItem item in GetComponentsInChildren<CollectionItem>())
		{
			Destroy(item.gameObject);
		}
		
		OnFinish();
	}
	#endregion
}
