// Stand-in for Camera Path Animator's point list (the points of the path on the same object) and
// its path point. The path's points are data of its asset, which the stand-in does not have: a
// blank path has a single point, at its origin.
using System.Collections.Generic;
using UnityEngine;

public class CameraPathPointList : MonoBehaviour
{
	private readonly List<CameraPathPoint> points = new List<CameraPathPoint> { new CameraPathPoint(Vector3.zero) };

	public int numberOfPoints
	{
		get { return this.points.Count; }
	}

	public CameraPathPoint this[int _index]
	{
		get { return this.points[_index]; }
	}
}

public class CameraPathPoint
{
	private readonly Vector3 position;

	public CameraPathPoint(Vector3 _worldPosition)
	{
		this.position = _worldPosition;
	}

	public Vector3 worldPosition
	{
		get { return this.position; }
	}
}
