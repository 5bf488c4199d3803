// Stand-in for the Triangulator script (from the Unify community wiki): splits a simple polygon
// into triangles by ear clipping.
using System.Collections.Generic;
using UnityEngine;

public class Triangulator
{
	private const float EPSILON = 1e-7f;

	private readonly Vector2[] points;

	public Triangulator(Vector2[] _points)
	{
		this.points = _points ?? new Vector2[0];
	}

	/// <summary>Indices into the points, three per triangle, each wound the way the polygon is.</summary>
	public List<int> Triangulate()
	{
		List<int> triangles = new List<int>();
		if (this.points.Length < 3)
		{
			return triangles;
		}
		List<int> corners = new List<int>();
		for (int i = 0; i < this.points.Length; i++)
		{
			corners.Add(i);
		}
		float winding = this.Area() >= 0f ? 1f : -1f;
		while (corners.Count > 3)
		{
			int ear = 0;
			for (int i = 0; i < corners.Count; i++)
			{
				if (this.IsEar(corners, i, winding))
				{
					ear = i;
					break;
				}
			}
			// With no ear (only when points are in line or repeated) the first corner is cut anyway.
			this.AddTriangle(triangles, corners, ear);
			corners.RemoveAt(ear);
		}
		this.AddTriangle(triangles, corners, 1);
		return triangles;
	}

	/// <summary>Twice the signed area: positive when the points run counter-clockwise.</summary>
	private float Area()
	{
		float area = 0f;
		for (int i = 0; i < this.points.Length; i++)
		{
			Vector2 a = this.points[i];
			Vector2 b = this.points[(i + 1) % this.points.Length];
			area += a.x * b.y - b.x * a.y;
		}
		return area;
	}

	private void AddTriangle(List<int> _triangles, List<int> _corners, int _index)
	{
		_triangles.Add(_corners[(_index + _corners.Count - 1) % _corners.Count]);
		_triangles.Add(_corners[_index]);
		_triangles.Add(_corners[(_index + 1) % _corners.Count]);
	}

	/// <summary>A convex corner whose triangle holds no other corner.</summary>
	private bool IsEar(List<int> _corners, int _index, float _winding)
	{
		Vector2 a = this.points[_corners[(_index + _corners.Count - 1) % _corners.Count]];
		Vector2 b = this.points[_corners[_index]];
		Vector2 c = this.points[_corners[(_index + 1) % _corners.Count]];
		if (Cross(a, b, c) * _winding <= EPSILON)
		{
			return false;
		}
		foreach (int corner in _corners)
		{
			Vector2 p = this.points[corner];
			if (p == a || p == b || p == c)
			{
				continue;
			}
			if (Cross(a, b, p) * _winding >= 0f && Cross(b, c, p) * _winding >= 0f && Cross(c, a, p) * _winding >= 0f)
			{
				return false;
			}
		}
		return true;
	}

	private static float Cross(Vector2 _a, Vector2 _b, Vector2 _c)
	{
		return (_b.x - _a.x) * (_c.y - _a.y) - (_b.y - _a.y) * (_c.x - _a.x);
	}
}
