// The stand-in's scene wiring rules (no Unity type): what a scene or prefab would hold, found from
// the code's own declarations: [RequireComponent] companions, and the row component of a blank
// list row (a field linked to the component above it: Placeholders.LinkedAncestor).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Wiring
	{
		private static readonly Dictionary<Type, Type[]> implementers = new Dictionary<Type, Type[]>();

		/// <summary>Unity's [RequireComponent]: the types that must be on the object before the component is added.</summary>
		internal static IEnumerable<Type> RequiredBy(Type _type)
		{
			foreach (RequireComponent attribute in _type.GetCustomAttributes<RequireComponent>(true))
			{
				foreach (Type required in new[] { attribute.m_Type0, attribute.m_Type1 })
				{
					if (required != null && Placeholders.CanAdd(required))
					{
						yield return required;
					}
				}
			}
		}

		/// <summary>
		/// The component a blank row answers for an interface the list asks its rows for: the one
		/// project class implementing it whose serialized fields link to a component above the
		/// row (the view or generator the row belongs to). Null unless exactly one class fits.
		/// </summary>
		internal static Type RowComponent(Type _interface, GameObject _row)
		{
			if (!_interface.IsInterface || _row.transform.parent == null)
			{
				return null;
			}
			List<Component> above = new List<Component>();
			for (Transform t = _row.transform.parent; t != null; t = t.parent)
			{
				above.AddRange(t.gameObject.ComponentList.Where(c => !Object.IsNull(c) && !Placeholders.IsEngineType(c.GetType())));
			}
			Type[] fits = Implementers(_interface)
				.Where(type => Placeholders.SerializedFields(type).Any(f => !Placeholders.IsEngineType(f.FieldType) && above.Any(c => f.FieldType.IsInstanceOfType(c))))
				.ToArray();
			return fits.Length == 1 ? fits[0] : null;
		}

		private static Type[] Implementers(Type _interface)
		{
			Type[] found;
			if (!implementers.TryGetValue(_interface, out found))
			{
				found = _interface.Assembly.GetTypes().Where(t => _interface.IsAssignableFrom(t) && Placeholders.CanAdd(t)).ToArray();
				implementers[_interface] = found;
			}
			return found;
		}
	}
}
