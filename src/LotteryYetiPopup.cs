/*
 * Runs a one-draw lottery popup. ShowPopup shows the accept button, hides the result panel and
 * listens for finished collections. OnAccept hides the button, draws an item from _lottery and
 * fills the result panel. A collection item gets the boxer atlas and a title key; any other item
 * keeps the current atlas and gets its localised subtitle. If a collection is finished while the
 * popup listens, a follow-up popup with the collection name is queued. ExitPopup, also used for
 * the back action, removes the listener before finishing.
 */
using UnityEngine;

public class LotteryYetiPopup : AbstractValbezoPopup {
	[SerializeField] UIAtlas _atlasCalecons;
	[SerializeField] UIPanel _receive;
	[SerializeField] UIButton _button;
	[SerializeField] Lottery _lottery;
	[SerializeField] AbstractValbezoPopup _finihCollection;
	
	private string _collectionFinish = string.Empty;
	
	override public void ShowPopup(object[] args)
	{
		_button.collider.enabled = true;
		_button.GetComponentInChildren<UISprite>().enabled = true;
		_button.GetComponentInChildren<UILabel>().enabled = true;
		NavigationManager.SetActiveState(_receive.transform, false);
		CollectionManager.CollectionHasBeenFinishedEvent += DisplayFinishCollection;
	}
	
	override public void OnBackActionCalled()
	{
		ExitPopup();
	}
	
	public void ExitPopup()
	{
		// Pairs with the subscription in ShowPopup, so each showing adds and removes exactly one
		// handler.
		CollectionManager.CollectionHasBeenFinishedEvent -= DisplayFinishCollection;
		OnFinish();
	}
	
	public void OnAccept()
	{
		// Hiding the button and its collider leaves one draw per showing, until ShowPopup enables
		// it again.
		_button.collider.enabled = false;
		_button.GetComponentInChildren<UISprite>().enabled = false;
		_button.GetComponentInChildren<UILabel>().enabled = false;
		NavigationManager.SetActiveState(_receive.transform, true);
		ItemWinnable item = _lottery.ReceiveLottery();
		if(item != null && item.Type == ItemWinnable.ItemWinnableType.E_COLLECTION)
		{
			_receive.GetComponentInChildren<UISprite>().atlas = _atlasCalecons;
			// Sprite and title keys are built from the item's SpriteName, e.g. "Socks" gives
			// sprite "Boxer_Socks" and key "Title_Socks".
			_receive.GetComponentInChildren<UISprite>().spriteName = "Boxer_"+item.SpriteName;
			_receive.GetComponentInChildren<UILabelValbezo>().KeyLoc = "Title_"+item.SpriteName;
		}
		else if(item != null)
		{
			_receive.GetComponentInChildren<UISprite>().spriteName = item.SpriteName;
			_receive.GetComponentInChildren<UISprite>().MakePixelPerfect();
			// The key is cleared so the plain text set on the next line is shown in its place.
			_receive.GetComponentInChildren<UILabelValbezo>().KeyLoc = string.Empty;
			// The localised subtitle carries an @Number@ placeholder, replaced by the item's
			// count, e.g. Nombre 3 turns "@Number@ coins" into "3 coins".
			_receive.GetComponentInChildren<UILabel>().text = ValbezoLocManager.GetLocalisation(item.SubTitle).Replace("@Number@", item.Nombre.ToString());
		}
		else
		{
			ValbezoDebug.LogError("[Lottery] The item you are trying to give is null");
		}
	}
	
	private void DisplayFinishCollection(CollectionManager.CollectionInfo info)
	{
		NotificationsManager.AskForPopup(_finihCollection, new string[]{info.Name}, false);
	}
}
