using System.Reflection;
using System.Text;

namespace PELVENIX
{
	public static class ObjectUtility
	{
		/// <summary>
		/// Create a string based on the fields and property values of the specified object.
		/// 
		/// Output format is similar to a dictionary, with <Property Name>: <Property Value>
		/// on each line.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public static string ReflectToString(this object obj)
		{
			StringBuilder builder = new StringBuilder();
			var fArray = obj.GetType().GetFields();
			// Indexers are left out: they have no value without an index.
			var pArray = System.Array.FindAll(obj.GetType().GetProperties(), p => p.GetIndexParameters().Length == 0);
		
			for (int i = 0; i < fArray.Length; i++) {
				var f = fArray[i];
				builder.Append(f.Name + ": " + f.GetValue(obj));
				
				if (i != fArray.Length - 1 || pArray.Length > 0) {
					builder.Append('\n');
				}
			}

			for (int i = 0; i < pArray.Length; i++) {
				var p = pArray[i];
				builder.Append(p.Name + ": " + p.GetValue(obj, null));

				if (i != pArray.Length - 1) {
					builder.Append('\n');
				}
			}
			
			return builder.ToString();
		}
	}
}
