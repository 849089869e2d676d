/*
 * Holds inspector-set lists of sprites, product segments and customer groups. On Awake it turns
 * every group's customer textures into sprites, which other code then reads from customerSprite.
 */
using UnityEngine;
using System.Collections.Generic;

public class ContentManager
: Singleton<ContentManager>
{
	public List<Sprite> smallsprites;
	public List<SpriteContainer> bigSprites;
	public List<ProductSegment> productSegments;
	public List<BuyMoreCustomers> customers;
	
	[System.Serializable]
	public class BuyMoreCustomers
	{
		public string name;
		public List<Transform> customers;
		public Texture2D[] customerImage;
		/// <summary>
		/// Hidden in the inspector because Awake rebuilds it: one sprite for each customerImage
		/// entry, in the same order.
		/// </summary>
		[HideInInspector]
		public Sprite[] customerSprite;
	}

	[System.Serializable]
	public class BuyMoreCombo
	{
		public string requiredProducts;
		public string forbiddenProducts;
		public int multiplier = 1;
	}
	[System.Serializable]
	public class BuyMoreProduct {
		public string productName;
		public int id;
	}

	[System.Serializable]
	public class MegaUpgrade {
		public string productName;
		public Sprite smallSprite;
		public Sprite bigSprite;
	}
	[System.Serializable]
	public class ProductSegment
	{
		public string name;
		public List<BuyMoreProduct> myProducts;
	}
	[System.Serializable]
	public class SpriteContainer
	{
		public List<Sprite> sprites;
	}

    // Use this for initialization
    public void Awake()
    {
		for(int ii = 0; ii < customers.Count; ii ++)
		{
			customers[ii].customerSprite = new Sprite[customers[ii].customerImage.Length];
			
			for(int i = 0; i < customers[ii].customerSprite.Length; i ++)
			{
				// Each sprite cuts a 138 by 232 pixel rect from the texture's bottom-left corner,
				// pivots at its centre and uses 10 pixels per unit, giving a sprite 13.8 by 23.2
				// units in size.
				customers[ii].customerSprite[i] = Sprite.Create(customers[ii].customerImage[i], new Rect(0, 0, 138, 232), new Vector2(0.5f, 0.5f), 10f);
			}
		}
    }
}
