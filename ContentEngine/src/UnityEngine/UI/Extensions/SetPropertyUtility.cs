/*
 * Setters that assign a new value through ref only when it differs from the current one, and
 * return whether anything changed so callers can skip follow-up work. Colors are compared channel
 * by channel, structs with Equals, and classes by null checks and then Equals.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions {
	internal static class SetPropertyUtility {
		#region SetColor

		public static bool SetColor (ref Color currentValue, Color newValue) {
			if (currentValue.r == newValue.r && currentValue.g == newValue.g && currentValue.b == newValue.b && currentValue.a == newValue.a)
				return false;

			currentValue = newValue;
			return true;
		}

		#endregion

		#region SetStruct

		public static bool SetStruct<T> (ref T currentValue, T newValue) where T : struct {
			if (currentValue.Equals(newValue))
				return false;

			currentValue = newValue;
			return true;
		}

		#endregion

		#region SetClass

		public static bool SetClass<T> (ref T currentValue, T newValue) where T : class {
			// Two nulls count as equal; a null current value with a non-null new one is a change;
			// otherwise the current value's Equals decides.
			if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
				return false;

			currentValue = newValue;
			return true;
		}

		#endregion
	}
}
