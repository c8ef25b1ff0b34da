/*
 * Extends the price entry's buy-click hook to play an optional sound at the entry's position.
 */
using UnityEngine;

public class SerializedPriceEntryYeti : SerializedPriceEntry
{
    [SerializeField]
    private AudioClip _sound;

    protected override void ExtraBuyButtonClick()
    {
        if (_sound != null)
            AudioManager.Instance.PlaySoundAtPos(_sound, this.transform.position);
    }
}
