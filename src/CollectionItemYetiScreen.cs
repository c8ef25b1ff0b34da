/*
 * Builds the collection grid when the screen switches in, with one CollectionItem for each entry
 * in CollectionManager.Collections. On exit it destroys them all, so the list is rebuilt fresh on
 * each visit.
 */
using UnityEngine;
using Valbezo;

public class CollectionItemYetiScreen : MonoBehaviour {

	[SerializeField] private UIGrid _gridPannel;

	[SerializeField] private CollectionItem _collectionItemItemPrefab;

	private void onSwitchFinishExit()
	{
		CollectionItem[] collectionObjects = GetComponentsInChildren<CollectionItem>();
		foreach (CollectionItem collectionItem in collectionObjects)
		{
			Destroy(collectionItem.gameObject);
		}

	}
	private void onSwitchMiddle()
	{
		if (_gridPannel == null || _collectionItemItemPrefab == null)
		{
			ValbezoDebug.LogError("[PromoMenuScreen] You should fill the inspector correctly.");
			return;
		}
		
		foreach (CollectionManager.CollectionInfo info in CollectionManager.Collections)
		{
			string name = info.Name;
			
			CollectionItem collectionItem = null;
			// Each card is initialized by collection name, which CollectionItem uses to look up
			// its data and build its localization and sprite keys.
			collectionItem = NGUITools.AddChild(_gridPannel.gameObject, _collectionItemItemPrefab.gameObject).GetComponent<CollectionItem>();
			collectionItem.transform.localPosition = new Vector3(0, 0, 0);
			collectionItem.transform.localScale = Vector3.one;
			collectionItem.Init(name);
		}
		
		UIDraggablePanel draggablePanel = GetComponentInChildren<UIDraggablePanel>();
		
		// Pointing every drag-contents component at the one draggable panel lets dragging any card
		// scroll the list; Reposition lays the new children out.
		UIDragPanelContents[] contents = GetComponentsInChildren<UIDragPanelContents>();
		foreach (UIDragPanelContents content in contents)
		{
			content.draggablePanel = draggablePanel;
		}
		_gridPannel.Reposition ();
	}
}
