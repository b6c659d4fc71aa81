/*
 * Shows or hides a status label on an item card. Disable deactivates the object, and any
 * deactivation cancels Invoke-scheduled calls on this component.
 */
using System;
using UnityEngine;

public class ItemCardStatusCounter : MonoBehaviour
{
    public ItemCard itemCard;
    public UILabel label;

    public bool showStatus;
    public DateTime stolenDate;

    public void Init(ItemCard itemCard)
    {
        gameObject.SetActive(true);
        this.itemCard = itemCard;
        if (itemCard.item != null)
        {
        }
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    void OnDisable()
    {
        CancelInvoke();
    }

    void Tick()
    {
        DateTime now = DateTime.UtcNow;
        // Each call moves stolenDate forward by one day.
        stolenDate = stolenDate + new TimeSpan(24, 0, 0);
        TimeSpan elapsed = stolenDate - now;
    }
}
