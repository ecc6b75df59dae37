/*
 * Serializable inspector data that describes a purchasable product and its per-store IDs. It holds
 * only fields and defines no behaviour.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;

[System.Serializable]
public class InforProducts {
	public string Name;

	[Tooltip ("If the empty data field is understood to be advertising")]
	public string ID;

	[Tooltip ("Add all ID products if you want to customize the store. Emptying will initialize all stores and using default ID")]
	public List<DetailProdutcs> DetailProductID;

	public Sprite Sprite;

	public ProductType ProductType;

	[Multiline]
	public string Description;

	[Tooltip ("Default price. Currency unit in USA dolla")]
	public float Price;

	public Modification Modification;

	public int Quantity;
}

[System.Serializable]
public class DetailProdutcs{
	/// <summary>
	/// Pairs one Store value with the product ID to use in that store in place of the default ID.
	/// </summary>
	public Store Store;
	public string ID;
}
