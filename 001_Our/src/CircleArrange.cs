/*
 * Places the children of this transform evenly on a circle around its position in the XY plane.
 * The radius is the average current distance of the children from that position. It runs in Awake
 * and can also be run from the inspector context menu.
 */
using UnityEngine;


namespace Our
{
  public class CircleArrange : MonoBehaviour
  {
    #region Public members.

    protected void Awake()
    {
      ArrangeChildrenInCircle();
    }

    #endregion // Public members.


    #region Private members.

    [ContextMenu("ArrangeChildrenInCircle")]
    protected void ArrangeChildrenInCircle()
    {
      var center = transform.position;
      int count = transform.childCount;
      float distanceAverage = 0;
      for (int i = 0; i < count; ++i)
      {
        float distance = Vector3.Distance(center, transform.GetChild(i).position);
        distanceAverage += distance;
      }

      // Every child ends up at this one averaged radius, whatever distance it started at.
      distanceAverage /= count;

      for (int i = 0; i < count; ++i)
      {
        // With 4 children and a multiplier of 1, the angles are 0, 90, 180 and 270 degrees.
        // Because Sin drives x and Cos drives y, child 0 sits on +Y and child 1 on +X, so the
        // order runs clockwise. A multiplier of 0.5 fits the same children into half a circle.
        float angle = 2 * Mathf.PI / count * i * _AngleMultiplier;
        var position = center;
        position.x += distanceAverage * Mathf.Sin(angle);
        position.y += distanceAverage * Mathf.Cos(angle);
        transform.GetChild(i).position = position;

        if (_Rotate)
        {
          float degAngle = angle * Mathf.Rad2Deg;
          // A negative z rotation by the angle turns each child's local up vector to point away
          // from the center.
          transform.GetChild(i).rotation = Quaternion.Euler(0f, 0f, -degAngle);
        }
      }
    }

    #endregion // Private members.


    #region Variables.

    private const string TAG = "CircleArrange: ";
    [SerializeField] private bool  _Rotate          = false;
    [SerializeField] private float _AngleMultiplier = 1.0f;

    #endregion // Variables.
  }
}
