// Stand-in for the Unity attributes the game's scripts carry; SerializeField and RequireComponent are honoured by the engine stand-in.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	public sealed class HideInInspector : Attribute
	{
	}

	/// <summary>AddComponent adds the required components first.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		/// <summary>
		/// Both constructors drop their arguments, while Unity's attribute keeps them as
		/// componentMenu and componentOrder.
		/// </summary>
		public AddComponentMenu(string menuName)
		{
		}

		public AddComponentMenu(string menuName, int order)
		{
		}
	}
}
