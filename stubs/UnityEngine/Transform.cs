// Stand-in for Unity's Transform and RectTransform: the hierarchy, sibling order, path lookup and
// positions as plain values (local position, rotation and scale; world values through the parents).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		private Transform parentTransform;
		internal readonly List<Transform> Children = new List<Transform>();

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return this.parentTransform; }
			set { this.SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentTransform != null)
				{
					t = t.parentTransform;
				}
				return t;
			}
		}

		public int childCount
		{
			get { return this.Children.Count; }
		}

		public void SetParent(Transform _parent)
		{
			this.SetParent(_parent, true);
		}

		public void SetParent(Transform _parent, bool _worldPositionStays)
		{
			if (_parent == this.parentTransform)
			{
				return;
			}
			Vector3 worldPosition = this.position;
			Quaternion worldRotation = this.rotation;
			bool wasActive = this.gameObject.activeInHierarchy;
			if (this.parentTransform != null)
			{
				this.parentTransform.Children.Remove(this);
			}
			this.parentTransform = _parent;
			if (_parent != null)
			{
				_parent.Children.Add(this);
				if (this.gameObject.isAsset != _parent.gameObject.isAsset)
				{
					Engine.SetAsset(this.gameObject, _parent.gameObject.isAsset);
				}
			}
			if (_worldPositionStays)
			{
				this.position = worldPosition;
				this.rotation = worldRotation;
			}
			bool isActive = this.gameObject.activeInHierarchy;
			if (wasActive != isActive)
			{
				Lifecycle.HierarchyActiveChanged(this.gameObject, isActive);
			}
		}

		internal void SetParentSilently(Transform _parent)
		{
			this.parentTransform = _parent;
			_parent.Children.Add(this);
		}

		public Transform GetChild(int _index)
		{
			// A blank placeholder answers a blank child where its missing art would have one, as Find does.
			if (this.gameObject.isPlaceholder && _index >= this.Children.Count)
			{
				for (int i = this.Children.Count; i <= _index; i++)
				{
					Placeholders.BlankChildAtPath(this, this.name + "_child" + i);
				}
			}
			if (_index < 0 || _index >= this.Children.Count)
			{
				throw new UnityException("Transform child out of bounds");
			}
			return this.Children[_index];
		}

		public int GetSiblingIndex()
		{
			return this.parentTransform == null ? 0 : this.parentTransform.Children.IndexOf(this);
		}

		public void SetSiblingIndex(int _index)
		{
			if (this.parentTransform == null)
			{
				return;
			}
			List<Transform> siblings = this.parentTransform.Children;
			siblings.Remove(this);
			siblings.Insert(Math.Max(0, Math.Min(_index, siblings.Count)), this);
		}

		public void SetAsFirstSibling()
		{
			this.SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			this.SetSiblingIndex(int.MaxValue);
		}

		public void DetachChildren()
		{
			foreach (Transform child in this.Children.ToArray())
			{
				child.SetParent(null, true);
			}
		}

		public bool IsChildOf(Transform _parent)
		{
			Transform t = this;
			while (t != null)
			{
				if (t == _parent)
				{
					return true;
				}
				t = t.parentTransform;
			}
			return false;
		}

		/// <summary>Finds a descendant by a path of names; on a placeholder, a missing one is a blank child.</summary>
		public Transform Find(string _name)
		{
			Transform found = this.FindExisting(_name);
			if (found == null && this.gameObject.isPlaceholder)
			{
				found = Placeholders.BlankChildAtPath(this, _name);
			}
			return found;
		}

		public Transform FindChild(string _name)
		{
			return this.Find(_name);
		}

		internal Transform FindExisting(string _path)
		{
			Transform current = this;
			foreach (string part in _path.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				Transform next = null;
				foreach (Transform child in current.Children)
				{
					if (child.gameObject.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		public IEnumerator GetEnumerator()
		{
			return this.Children.ToArray().GetEnumerator();
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(this.localPosition, this.localRotation, this.localScale);
				return this.parentTransform == null ? local : this.parentTransform.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return this.localToWorldMatrix.inverse; }
		}

		public Vector3 position
		{
			get { return this.parentTransform == null ? this.localPosition : this.parentTransform.TransformPoint(this.localPosition); }
			set { this.localPosition = this.parentTransform == null ? value : this.parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return this.parentTransform == null ? this.localRotation : this.parentTransform.rotation * this.localRotation; }
			set { this.localRotation = this.parentTransform == null ? value : Quaternion.Inverse(this.parentTransform.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return this.parentTransform == null ? this.localScale : Vector3.Scale(this.parentTransform.lossyScale, this.localScale); }
		}

		public Vector3 eulerAngles
		{
			get { return this.rotation.eulerAngles; }
			set { this.rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return this.localRotation.eulerAngles; }
			set { this.localRotation = Quaternion.Euler(value); }
		}

		public Vector3 forward
		{
			get { return this.rotation * Vector3.forward; }
			set { this.rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 up
		{
			get { return this.rotation * Vector3.up; }
			set { this.rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Vector3 right
		{
			get { return this.rotation * Vector3.right; }
			set { this.rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Vector3 TransformPoint(Vector3 _point)
		{
			return this.localToWorldMatrix.MultiplyPoint3x4(_point);
		}

		public Vector3 TransformPoint(float _x, float _y, float _z)
		{
			return this.TransformPoint(new Vector3(_x, _y, _z));
		}

		public Vector3 InverseTransformPoint(Vector3 _point)
		{
			return this.worldToLocalMatrix.MultiplyPoint3x4(_point);
		}

		public Vector3 TransformDirection(Vector3 _direction)
		{
			return this.rotation * _direction;
		}

		public Vector3 InverseTransformDirection(Vector3 _direction)
		{
			return Quaternion.Inverse(this.rotation) * _direction;
		}

		public Vector3 TransformVector(Vector3 _vector)
		{
			return this.localToWorldMatrix.MultiplyVector(_vector);
		}

		public Vector3 InverseTransformVector(Vector3 _vector)
		{
			return this.worldToLocalMatrix.MultiplyVector(_vector);
		}

		public void Translate(Vector3 _translation)
		{
			this.Translate(_translation, Space.Self);
		}

		public void Translate(Vector3 _translation, Space _relativeTo)
		{
			this.position += _relativeTo == Space.Self ? this.TransformDirection(_translation) : _translation;
		}

		public void Translate(float _x, float _y, float _z)
		{
			this.Translate(new Vector3(_x, _y, _z), Space.Self);
		}

		public void Translate(Vector3 _translation, Transform _relativeTo)
		{
			this.position += _relativeTo == null ? _translation : _relativeTo.TransformDirection(_translation);
		}

		public void Rotate(Vector3 _eulers)
		{
			this.Rotate(_eulers, Space.Self);
		}

		public void Rotate(Vector3 _eulers, Space _relativeTo)
		{
			Quaternion q = Quaternion.Euler(_eulers);
			if (_relativeTo == Space.Self)
			{
				this.localRotation = this.localRotation * q;
			}
			else
			{
				this.rotation = q * this.rotation;
			}
		}

		public void Rotate(float _x, float _y, float _z)
		{
			this.Rotate(new Vector3(_x, _y, _z), Space.Self);
		}

		public void Rotate(Vector3 _axis, float _angle)
		{
			this.Rotate(_axis, _angle, Space.Self);
		}

		public void Rotate(Vector3 _axis, float _angle, Space _relativeTo)
		{
			Quaternion q = Quaternion.AngleAxis(_angle, _axis);
			if (_relativeTo == Space.Self)
			{
				this.localRotation = this.localRotation * q;
			}
			else
			{
				this.rotation = q * this.rotation;
			}
		}

		public void RotateAround(Vector3 _point, Vector3 _axis, float _angle)
		{
			Quaternion q = Quaternion.AngleAxis(_angle, _axis);
			this.position = _point + q * (this.position - _point);
			this.rotation = q * this.rotation;
		}

		public void LookAt(Transform _target)
		{
			if (_target != null)
			{
				this.LookAt(_target.position, Vector3.up);
			}
		}

		public void LookAt(Transform _target, Vector3 _worldUp)
		{
			if (_target != null)
			{
				this.LookAt(_target.position, _worldUp);
			}
		}

		public void LookAt(Vector3 _worldPosition)
		{
			this.LookAt(_worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 _worldPosition, Vector3 _worldUp)
		{
			Vector3 direction = _worldPosition - this.position;
			if (direction.sqrMagnitude > 0f)
			{
				this.rotation = Quaternion.LookRotation(direction, _worldUp);
			}
		}
	}

	public enum Space
	{
		World,
		Self
	}

	/// <summary>Every stand-in GameObject carries a RectTransform, so UI code and 3D code both find one.</summary>
	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100f, 100f);

		public Vector2 anchoredPosition
		{
			get { return new Vector2(this.localPosition.x, this.localPosition.y); }
			set { this.localPosition = new Vector3(value.x, value.y, this.localPosition.z); }
		}

		public Vector3 anchoredPosition3D
		{
			get { return this.localPosition; }
			set { this.localPosition = value; }
		}

		public Rect rect
		{
			get { return new Rect(-this.pivot.x * this.sizeDelta.x, -this.pivot.y * this.sizeDelta.y, this.sizeDelta.x, this.sizeDelta.y); }
		}

		public Vector2 offsetMin
		{
			get { return this.anchoredPosition - Vector2.Scale(this.sizeDelta, this.pivot); }
			set
			{
				Vector2 max = this.offsetMax;
				this.sizeDelta = max - value;
				this.anchoredPosition = value + Vector2.Scale(this.sizeDelta, this.pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return this.anchoredPosition + Vector2.Scale(this.sizeDelta, Vector2.one - this.pivot); }
			set
			{
				Vector2 min = this.offsetMin;
				this.sizeDelta = value - min;
				this.anchoredPosition = min + Vector2.Scale(this.sizeDelta, this.pivot);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis _axis, float _size)
		{
			Vector2 size = this.sizeDelta;
			size[(int)_axis] = _size;
			this.sizeDelta = size;
		}

		public void SetInsetAndSizeFromParentEdge(Edge _edge, float _inset, float _size)
		{
			bool horizontal = _edge == Edge.Left || _edge == Edge.Right;
			this.SetSizeWithCurrentAnchors(horizontal ? Axis.Horizontal : Axis.Vertical, _size);
		}

		public void GetWorldCorners(Vector3[] _corners)
		{
			this.GetLocalCorners(_corners);
			for (int i = 0; i < 4; i++)
			{
				_corners[i] = this.TransformPoint(_corners[i]);
			}
		}

		public void GetLocalCorners(Vector3[] _corners)
		{
			Rect r = this.rect;
			_corners[0] = new Vector3(r.xMin, r.yMin, 0f);
			_corners[1] = new Vector3(r.xMin, r.yMax, 0f);
			_corners[2] = new Vector3(r.xMax, r.yMax, 0f);
			_corners[3] = new Vector3(r.xMax, r.yMin, 0f);
		}

		public void ForceUpdateRectTransforms()
		{
		}

		public enum Axis
		{
			Horizontal,
			Vertical
		}

		public enum Edge
		{
			Left,
			Right,
			Top,
			Bottom
		}
	}
}
