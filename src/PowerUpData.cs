/*
 * A bonus asset subtype that adds no members to BonusData.
 */
using UnityEngine;

public class PowerUpData : BonusData
{
  
}
