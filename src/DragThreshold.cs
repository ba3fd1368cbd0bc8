using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A class that adjusts the drag threshold.
/// The threshold must be proportional to the size of the screen because if the
/// screen gets too high resolution, too small movements will be registered as a
/// drag offsetting the clicks.
/// </summary>
public class DragThreshold : MonoBehaviour
{
	/// <summary>
	/// 160 dpi is taken as the baseline; at 320 dpi a threshold of 5 becomes 10, and it never drops
	/// below the original.
	/// </summary>
	private void Start()
	{
		var oldDragThreshold = EventSystem.current.pixelDragThreshold;
		// Screen.dpi is 0 when unknown, which the Max keeps at the old threshold.
		var newDragThreshold = Mathf.Max(oldDragThreshold, (int)(oldDragThreshold * Screen.dpi / 160f));
		EventSystem.current.pixelDragThreshold = newDragThreshold;
	}
}
