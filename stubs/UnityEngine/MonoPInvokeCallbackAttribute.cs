// Stand-in for the engine's AOT.MonoPInvokeCallbackAttribute, which marks a method that native code calls back.
using System;

namespace AOT
{
	[AttributeUsage (AttributeTargets.Method)]
	public class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute (Type type)
		{
		}
	}
}
