/*
 * Immutable message that carries the newly selected and the previously selected spinner items;
 * ToString names both in one line.
 */
using GameFramework.Messaging;
using UnityEngine;

public class SpinnerItemChangeMessage : BaseMessage
{
    public readonly SpinnerItem NewItem;
    public readonly SpinnerItem OldItem;

    public SpinnerItemChangeMessage(SpinnerItem newItem, SpinnerItem oldItem)
    {
        NewItem = newItem;
        OldItem = oldItem;
    }

    public override string ToString()
    {
        return string.Format("New Spinner {0}, Old Spinner {1}", NewItem, OldItem);
    }
}
