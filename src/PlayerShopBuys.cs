/*
 * Serializable shop state kept as four arrays: item ids, levels, upgrade-in-progress flags and
 * purchase dates.
 */
using System;

[Serializable]
public class PlayerShopBuys
{
	public int[] itemIds;

	public int[] itemLevels;

	public bool[] itemUpgradeProcessing;

	public DateTime[] itemsPurchaseDate;
}
