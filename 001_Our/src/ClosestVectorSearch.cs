/*
 * Finds, among the checked vectors, the one with the smallest angle to a reference vector and
 * returns its id.
 */
using UnityEngine;


namespace Our
{
  public struct ClosestVectorSearch
  {
    #region Public members.

    public ClosestVectorSearch(Vector3 referenceVector) : this()
    {
      Init(referenceVector);
    }

    public void Init(Vector3 referenceVector)
    {
      _ReferenceVector = referenceVector;
      // Until a vector is checked, GetClosestID returns int.MinValue. The float.MaxValue start
      // lets the first vector checked win.
      _LastID = int.MinValue;
      _LastAngle = float.MaxValue;
    }

    public void CheckVector(Vector3 vector, int id)
    {
      float angle = Vector3.Angle(_ReferenceVector, vector);
      // Vector3.Angle gives an unsigned angle from 0 to 180 degrees. The strict comparison keeps
      // the earliest id when angles tie.
      if (angle < _LastAngle)
      {
        _LastAngle = angle;
        _LastID = id;
      }
    }

    public int GetClosestID()
    {
      return _LastID;
    }

    #endregion //Public members.


    #region Variables.

    private const string TAG = "VectorSearch: ";
    private Vector3 _ReferenceVector;
    private int _LastID;
    private float _LastAngle;

    #endregion // Variables.
  }
}
