/*
 * Places the active children of this object in a row along local X or Y, spaced distance apart.
 * Inactive children are skipped without leaving a gap.
 */
using UnityEngine;
using Common.Extensions;

public class Layout3D : MonoBehaviour {

  [SerializeField] private ELayout layout;
  [SerializeField] private float totalDistance;
  [SerializeField] private float distance = 2.5f;

  private void Start()
  {
    FixLayout();
  }

  /// <summary>
  /// Example: with distance 2.5 and three active children, they land at 0, 2.5 and 5, and
  /// totalDistance ends at 5, the last child's offset. Horizontal wins if both flags are set; with
  /// neither flag, every active child sits at zero.
  /// </summary>
  public void FixLayout()
  {
    Vector3 _position = Vector3.zero;
    int _childCount = this.transform.childCount;
    int _count = 0;
    for(int i=0; i<_childCount; i++)
    {
      GameObject _go = this.transform.GetChild(i).gameObject;
      if(_go.activeSelf)
      {
        _go.transform.localPosition = _position;
        _count++;
        if(layout.Has(ELayout.Horizontal))
        {
          totalDistance = _position.x;
          _position.x = distance * _count;
        }
        else if(layout.Has(ELayout.Vertical))
        {
          totalDistance = _position.y;
          _position.y = distance * _count;
        }
      }
    }
  }
}
