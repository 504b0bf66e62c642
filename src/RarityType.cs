/*
 * Rarity levels with fixed numbers, from Common at zero up to Legendary at two.
 */
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;

public enum RarityType
{
	Common =0,
	Rare =1,
	Legendary = 2
}
