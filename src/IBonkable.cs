/*
 * Contract for objects that react when a BonkieController bonks them.
 */
using UnityEngine;

public interface IBonkable
{
    public void GetBonked(BonkieController bonkieController);
}
