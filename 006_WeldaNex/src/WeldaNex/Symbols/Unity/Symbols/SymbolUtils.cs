using System;
using System.Reflection;
using UnityEngine;

namespace pelvotro.unityui
{

	/// <summary>
	/// Symbol variable utility methods
	/// </summary>
	public static class SymbolUtils {
		#region Static Symbol Utils

		/// <summary>
		/// A null component never has symbol features.
		/// </summary>
		public static bool HasSymbolFeatures(Component c) {
			return c != null 
					&& (c is SymbolPrePostSpawnable || HasSymbolVariableAttributes(c));
		}

		#region Static - Editor symbol Variable Attributes


		/// <summary>
		/// Does this object have a Symbol Variable attribute?
		/// 
		/// do not call often, as Type.GetType() is slow only use on Spawning
		/// </summary>
		/// <returns><c>true</c> if this instance has any  symbol variable attributes; otherwise, <c>false</c>.</returns>
		public static bool HasSymbolVariableAttributes(Component c) {
			if (c == null) return false;
			
			var type = c.GetType();
			
			// The flags include non-public members, but private fields declared in base classes
			// are not returned.
			FieldInfo[] fields = type.GetFields(VariableBindingFlags);
			if(ArrayUtils.Exists(fields, IsSymbolVariable)) return true;

			PropertyInfo[] properties = type.GetProperties(VariableBindingFlags);
			if (ArrayUtils.Exists(properties, IsSymbolVariable)) return true;
			
			return false;
		}

		public static bool IsSymbolVariable(FieldInfo field) {
			if(field == null) return false;
			// Passing inherit and the base attribute type also matches UISymbolField and
			// UISymbolProperty.
			return field.GetCustomAttributes(SymbolVariableType, true).Length>0;
		}

		public static bool IsSymbolVariable(PropertyInfo property) {
			if(property == null) return false;
			// A property only counts if it can be both read and written. Read-only and write-only
			// properties are ignored even when marked.
			return property.CanRead && property.CanWrite 
				&& property.GetCustomAttributes(SymbolVariableType, true).Length>0;
		}

		/// <summary>
		/// Is this a symbol component? 
		/// Core symbol unity components will provide default functionality for Symbols associated with some uobjects, such as Transforms.
		/// </summary>
		/// <param name="obj">The object being checked</param>
		/// <returns></returns>
		public static bool IsCoreSymbolComponent(Component obj)
		{
			// Transforms and the symbol's own components.
			return obj is Transform
				|| obj is SymbolReference //this is a symbol () instance on the app
				|| obj is SymbolDefinition; //this is a symbol { } package definition
		}

		public static readonly Type SymbolVariableType = typeof(SymbolVariable);
		/// <summary>
		/// Gets the component variable Binding flags.
		/// </summary>
		/// <value>The variable binding flags.</value>
		public static readonly BindingFlags VariableBindingFlags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
		#endregion
		#endregion
	}

	#region SymbolVariable attributes

	/// <summary>
	/// Symbol Variable attribute, denoting a property to expose to the symbol editor
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class SymbolVariable : Attribute
	{
		/// <summary>
		/// The object path of this property (generated at editor save)
		/// </summary>
		public string SerializedPath;
	}

	#endregion
}
