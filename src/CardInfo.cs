/*
 * Base asset for cards, holding the id, image, recycle price, stackability, card type and battle
 * or level use, with shop prices and localization keys derived from the id.
 */
using UnityEngine;

public abstract class CardInfo : ScriptableObject
{
    public string id;
	public Sprite image;

	public bool isAffectedByInflation; 
	public int recyclePrice;
	
	[SerializeField] private int shopBuyPrice;
	[SerializeField] private int shopSellPrice;

	/// <summary>
	/// With inflation on, the stored price is multiplied by the level's inflation and truncated, so
	/// 15 × 1.3 = 19.5 gives 19.
	/// </summary>
	public int ShopBuyPrice(int levelNum)
	{
		return isAffectedByInflation ? (int)(shopBuyPrice * GameManager.Instance.CurrentInflation(levelNum)) : shopBuyPrice;
	}

	public int ShopSellPrice(int levelNum)
	{
		return isAffectedByInflation ? (int)(shopSellPrice * GameManager.Instance.CurrentInflation(levelNum)) : shopSellPrice;
	}

	public bool isStackable;
	
    public abstract CardType Type { get; }
    public virtual bool ForBattle { get { return false;} }
    public virtual bool ForLevel { get { return false;} }

    public virtual string TitleLanguageKey { get { return "CARD_TITLE_" + id.ToUpper(); } }
    public string DescriptionLanguageKey { get { return "CARD_DESCRIPTION_" + id.ToUpper(); } }
}
