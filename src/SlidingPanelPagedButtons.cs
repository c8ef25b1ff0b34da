using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Sliding panel paged buttons.
/// This script allows to have NGUI dragpanel with a sprite pager at the bottom 
/// which color and size are depending on the selected page, with a smooth transition.
/// This script uses depth when rendering childrens of the panels to make selected button appears on top.
/// </summary>
public class SlidingPanelPagedButtons : MonoBehaviour 
{
	/// <summary>
	/// Has to contain Draggable Contents as childrens.
	/// </summary>
	[SerializeField]
	UIPanel _refPanelForDots;

	/// <summary>
	/// Atlas with the remplacer for pager image (i.e. the cercle by default)
	/// </summary>
	[SerializeField]
	UIAtlas _atlas;

	/// <summary>
	/// The name of the sprite in the atlas.
	/// </summary>
	[SerializeField]
	string _spriteName;

	/// <summary>
	/// The initial size of all pagers.
	/// </summary>
	[SerializeField]
	Vector3 _initialSize = Vector3.zero;

	/// <summary>
	/// The initial color for all pagers.
	/// </summary>
	[SerializeField]  
	Color _initialColor= Color.white;

	/// <summary>
	/// The scale ratio for selevcted page.
	/// </summary>
	[SerializeField]
	float _scaleRatio = 1.5f;

	/// <summary>
	/// The color of selected pagers.
	/// </summary>
	[SerializeField]  
	Color _selectedColor= Color.grey;

	// The horizontal spacing between the pagers;
	[SerializeField]
	float _horizontalSpacing = 10f;

	/// <summary>
	/// The start position of the sliding panel
	/// </summary>
	private Vector3 _StartPos;

	/// <summary>
	/// The reference panel clip X value
	/// </summary>
	private float _PanelCenterX;

	/// <summary>
	/// The start position has been set
	/// </summary>
	private bool _StartPosSet;

	// List of pages
	List<UISprite> _buttonList = new List<UISprite>();

	/// <summary>
	/// The UI grid.
	/// </summary>
	private UIGrid _uiGrid;

	void Start () 
	{
		Refresh();
	}

	/// <summary>
	/// The page index is the panel's drag offset in grid cells, so a dot reaches full size and
	/// selected color when its page is centered and shrinks linearly over one cell on each side.
	/// </summary>
	void Update()
	{
		// Find the current page position
		float fPageIndex = (-transform.localPosition.x + this._StartPos.x) / _uiGrid.cellWidth;

		for( int i = 0; i < _buttonList.Count; i++)
		{
			// fActiveCoeff is 1 at dot i's page; the clamp turns it into a tent from 0 to 1 and
			// back to 0.
			float fActiveCoeff = fPageIndex - i + 1;
			float fCoeff = Mathf.Clamp01( fActiveCoeff > 1.0f ? ( 2.0f - fActiveCoeff) : fActiveCoeff);

			_buttonList[i].spriteName = _spriteName;
			_buttonList[i].transform.localScale = _initialSize * (fCoeff * _scaleRatio + ( 1.0f - fCoeff));
			// Larger dots get a higher depth, so the selected one draws on top.
			_buttonList[i].depth = 1 * Mathf.RoundToInt(_buttonList[i].transform.localScale.x);
			_buttonList[i].color = Color.Lerp( _initialColor, _selectedColor, fCoeff);
		}
	}

	private void Init()
	{
		// Gets panels bellow
		UIDragPanelContents[] panels = GetComponentsInChildren<UIDragPanelContents>();

		// The first call records the start position and clip center; later calls move the panel
		// back to them before rebuilding.
		if (!this._StartPosSet)
		{
			this._StartPosSet = true;
			this._StartPos = base.transform.localPosition;
			this._PanelCenterX = base.GetComponent<UIPanel>().clipRange.x;
		}
		else
		{
			base.transform.localPosition = this._StartPos;

			// Set to the original position
			Vector4 tClipRange = GetComponent<UIPanel>().clipRange;
			
			tClipRange.x = _PanelCenterX;
			
			GetComponent<UIPanel>().clipRange = tClipRange;
		}

		// Frgaile mais suffisant car _scroll unique.
		_uiGrid = GetComponentInChildren<UIGrid>();
		for (int i = 0 ; i < panels.Length; i++ )
		{
			UISprite uiButton = NGUITools.AddWidget<UISprite>(_refPanelForDots.gameObject);
			uiButton.atlas = _atlas;
			uiButton.spriteName = _spriteName;
			uiButton.transform.localScale = _initialSize ;
			// Dots are spaced by their width plus the spacing, then shifted so the row is
			// centered.
			uiButton.transform.localPosition = new Vector3( i * (uiButton.transform.localScale.x + _horizontalSpacing), 0.0f, -1);
			_buttonList.Add(uiButton);
		}

		// Re-centering.
		float size = _buttonList[0].transform.position.x + _buttonList[_buttonList.Count-1].transform.position.x;
		for (int i = 0 ; i < panels.Length; i++ )
		{
			_buttonList[i].transform.position -= new Vector3( size / 2.0f,0,0);
		}
	}

	/// <summary>
	/// Destroys the old dots and rebuilds one for each draggable content.
	/// </summary>
	public void Refresh()
	{
		// Kill all
		foreach(UISprite dot in _buttonList)
		{
			GameObject.Destroy(dot.gameObject);
		}
		_buttonList.Clear();

		Init();
	}
}
