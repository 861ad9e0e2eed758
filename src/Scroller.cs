using UnityEngine;

/// <summary>
/// A slider of itemsCount items; item i sits at the local offset -pozycje[i], so the slider stands at
/// pozycje[i] when that item is in the middle.
/// </summary>
public class Scroller : MonoBehaviour
{
    public int itemsCount;
    public float[] pozycje;
    public float speed = 10f;

    public event System.Action OnScrollerMoved;
    public event System.Action<int> OnItemSelected;

    private int targetIndex;
    private bool moving;

    public int GetTargetIndex()
    {
        return targetIndex;
    }

    public void ScrollLeft()
    {
        MoveTarget(targetIndex - 1);
    }

    public void ScrollRight()
    {
        MoveTarget(targetIndex + 1);
    }

    /// <summary>
    /// Jumps there without raising events.
    /// </summary>
    public void SetSliderPosImmediately(int index)
    {
        targetIndex = index;
        moving = false;
        transform.localPosition = TargetPosition();
    }

    private void MoveTarget(int index)
    {
        targetIndex = System.Math.Max(0, System.Math.Min(itemsCount - 1, index));
        moving = true;
    }

    private Vector3 TargetPosition()
    {
        Vector3 position = transform.localPosition;
        position.x = pozycje[targetIndex];
        return position;
    }

    private void Update()
    {
        if (!moving)
            return;

        Vector3 target = TargetPosition();
        transform.localPosition = Vector3.Lerp(transform.localPosition, target, Time.unscaledDeltaTime * speed);

        if (Vector3.Distance(transform.localPosition, target) < 0.01f)
        {
            transform.localPosition = target;
            moving = false;
            if (OnItemSelected != null)
                OnItemSelected(targetIndex);
        }
        else if (OnScrollerMoved != null)
        {
            OnScrollerMoved();
        }
    }
}
