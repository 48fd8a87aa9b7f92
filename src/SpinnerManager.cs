/*
 * Spinner item manager that queues a SpinnerItemChangeMessage with the new and old items on each
 * selection change.
 */
using GameFramework.GameStructure;
using GameFramework.GameStructure.GameItems.ObjectModel;

public class SpinnerManager : GameItemManager<SpinnerItem, GameItem>
{
	public override void OnSelectedChanged(SpinnerItem newSelection, SpinnerItem oldSelection)
    {
        GameManager.SafeQueueMessage(new SpinnerItemChangeMessage(newSelection, oldSelection));
	}
}
