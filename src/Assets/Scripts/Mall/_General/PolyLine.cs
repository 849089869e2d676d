/*
 * Maps a share from 0 to 1 to a point by walking the segments, subtracting each segment's length
 * until the remainder falls inside one, then interpolating within it. _points holds copied
 * positions, since Vector3 is a value type, so SetPoints must run again after the transforms move.
 */
using System;
using UnityEngine;

// A path through points; a position along it is given as a share (0..1) of its total length.
// The points come from _transforms (SetPoints) or are set directly in _points.
[Serializable]
public class PolyLine
{
    public Transform[] _transforms;
    public Vector3[] _points;

    public PolyLine()
    {
        _points = new Vector3[0];
    }

    public PolyLine(Transform[] pTransforms)
    {
        _transforms = pTransforms;
        _points = new Vector3[0];
        SetPoints();
    }

    public void SetPoints()
    {
        // Null or empty transforms leave _points as it was, for example the empty array from the
        // constructor.
        if (_transforms == null || _transforms.Length == 0)
        {
            return;
        }
        _points = new Vector3[_transforms.Length];
        for (int i = 0; i < _transforms.Length; i++)
        {
            _points[i] = _transforms[i].position;
        }
    }

    public Vector3 GetPointOnPathPercent(float pPercent)
    {
        if (_points == null || _points.Length == 0)
        {
            return Vector3.zero;
        }
        float _total = 0;
        for (int i = 1; i < _points.Length; i++)
        {
            _total += (_points[i] - _points[i - 1]).magnitude;
        }
        // A zero total, with a single point or all points equal, gives the first point.
        if (_total <= 0 || pPercent <= 0)
        {
            return _points[0];
        }
        if (pPercent >= 1)
        {
            return _points[_points.Length - 1];
        }
        // Example: points (0,0,0), (10,0,0) and (10,5,0) give a total of 15; 0.8 leaves 12, the
        // first segment uses 10, and 2/5 of the second gives (10,2,0).
        float _left = _total * pPercent;
        for (int i = 1; i < _points.Length; i++)
        {
            float _length = (_points[i] - _points[i - 1]).magnitude;
            // Zero-length segments are skipped, so there is no division by zero.
            if (_left <= _length && _length > 0)
            {
                return _points[i - 1] + (_points[i] - _points[i - 1]) * (_left / _length);
            }
            _left -= _length;
        }
        // Only float rounding can leave a remainder past the final segment.
        return _points[_points.Length - 1];
    }

    public void DrawHelperLine()
    {
    }
}
