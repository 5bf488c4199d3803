// Stand-in for Unity's UnityEngine.Types (Unity 5 era): a type by name within an engine assembly.
using System;
using System.Linq;

namespace UnityEngine
{
	public static class Types
	{
		/// <summary>The type of that full name in the named assembly; the stand-in's engine types live in one assembly.</summary>
		public static Type GetType(string _typeName, string _assemblyName)
		{
			if (_assemblyName == "UnityEngine" || _assemblyName.StartsWith("UnityEngine.", StringComparison.Ordinal))
			{
				return typeof(Object).Assembly.GetType(_typeName);
			}
			return AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == _assemblyName).Select(a => a.GetType(_typeName)).FirstOrDefault(t => t != null);
		}
	}
}
