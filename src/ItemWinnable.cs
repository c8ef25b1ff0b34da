/*
 * Describes one winnable prize with a type, sprite, subtitle, quantity and weight, serialisable
 * for the inspector; WinItem grants it through the shop or the collection manager.
 */
using UnityEngine;
using System;
using Valbezo;

[System.Serializable]
public class ItemWinnable
{
	public enum ItemWinnableType
	{
		E_NONE,
		E_CONSUM_TRIANGLE,
		E_CONSUM_SNEEZE,
		E_CONSUM_CONTINUE,
		E_CONSUM_LOTTERY,
		E_COLLECTION,
		E_MONEY
	}
	[SerializeField]
	private ItemWinnableType	type;
	[SerializeField]
	private string			_spriteName;
	[SerializeField]
	private string			_subTitle;
	/// <summary>
	/// Default of 1 applies to inspector-made items; both constructors overwrite it with their nb
	/// argument.
	/// </summary>
	[SerializeField]
	private int				_nombre = 1;
	[SerializeField]
	private int				_probability = 1;
	
	private string _collectionName = string.Empty;
	
	/// <summary>
	/// Leaves _probability at its default of 1.
	/// </summary>
	public ItemWinnable(string sprite, string subTitle, int nb, ItemWinnableType itemType)
	{
		_subTitle = subTitle;
		_spriteName = sprite;
		type = itemType;
		_nombre = nb;
	}
	
	public ItemWinnable(string sprite, string subTitle, int nb, int proba, ItemWinnableType itemType)
	{
		_subTitle = subTitle;
		_spriteName = sprite;
		type = itemType;
		_nombre = nb;
		_probability = proba;
	}
	
	public string	SpriteName	{ get { return _spriteName; } }
	public string	SubTitle	{ get { return _subTitle; } }
	public int		Probability	{ get { return _probability; } }
	public int		Nombre		{ get { return _nombre; } }
	public ItemWinnableType Type { get { return type; } }
	public string	CollectionName	{ get { return _collectionName; } }

	/// <summary>
	/// Consumables and money give _nombre units of the matching shop item. A collection prize
	/// instead takes the collection chosen by CollectionManager and replaces _spriteName with its
	/// name, so later displays show that collection. E_NONE and E_CONSUM_LOTTERY grant nothing.
	/// </summary>
	public void WinItem()
	{
		if (type == ItemWinnableType.E_CONSUM_CONTINUE)
		{
			Valbezo.Shop.Instance.GetGameItem("Continue").Give(_nombre);
		}
		else if (type == ItemWinnableType.E_CONSUM_SNEEZE)
		{
			Valbezo.Shop.Instance.GetGameItem("Sneeze").Give(_nombre);
		}
		else if (type == ItemWinnableType.E_CONSUM_TRIANGLE)
		{
			Valbezo.Shop.Instance.GetGameItem("Triangle").Give(_nombre);
		}
		else if (type == ItemWinnableType.E_MONEY)
		{
			Valbezo.Shop.Instance.GetGameItem(Valbezo.Shop.Instance.MoneyName).Give(_nombre);
		}
		else if (type == ItemWinnableType.E_COLLECTION)
		{
			CollectionManager.CollectionInfo info = CollectionManager.Instance.CollectionHasBeenEarnedInLottery();
			_spriteName = info.Name;
		}
	}
}
