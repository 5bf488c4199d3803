// Stand-in for SLua's marker attributes: CustomLuaClass (the class gets a generated Lua wrapper)
// and DoNotToLua (the member is left out of it). They only mark code here.
using System;

namespace SLua
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
	public sealed class CustomLuaClassAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class DoNotToLuaAttribute : Attribute
	{
	}
}
