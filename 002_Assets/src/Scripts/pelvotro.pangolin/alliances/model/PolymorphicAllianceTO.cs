using System;
using System.Collections.Generic;
using System.Reflection;
using valvivex;

namespace pelvotro.alliances.model
{
	// The polymorphic container the alliance TOs travel in: a subclass writes its _PolymorphicId
	// (ReservedFieldNumberPolymorphicId) and its own fields (ReservedFieldNumberPolymorphicContent) before its base's.
	public static class PolymorphicAllianceTO
	{
		static readonly Dictionary<Type, Dictionary<int, Type>> subclasses = new Dictionary<Type, Dictionary<int, Type>>();

		// Reads the sub-message at hand as the subclass its id names, or as T when it names none this build knows.
		public static T ReadAndCreate<T>(ProtoInput _input) where T : ProtoItem, new()
		{
			ProtoInput.CheckpointItem checkpoint = _input.StartCheckPoint();
			Type type = null;
			int key;
			while (type == null && (key = _input.ReadFieldHeader()) != 0)
			{
				if (key == ValvivexConstants.ReservedFieldNumberPolymorphicId)
				{
					SubclassesOf(typeof(T)).TryGetValue(_input.ReadInt(), out type);
					type = type ?? typeof(T);
				}
				else
				{
					_input.Skip();
				}
			}
			_input.RestoreCheckpoint(checkpoint);
			return (T)_input.ReadObject(type == null ? new T() : (ProtoItem)Activator.CreateInstance(type));
		}

		static Dictionary<int, Type> SubclassesOf(Type baseType)
		{
			lock (subclasses)
			{
				Dictionary<int, Type> byId;
				if (!subclasses.TryGetValue(baseType, out byId))
				{
					byId = new Dictionary<int, Type>();
					foreach (Type type in baseType.Assembly.GetTypes())
					{
						FieldInfo id = type.IsSubclassOf(baseType) ? type.GetField("_PolymorphicId", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly) : null;
						if (id != null && id.IsLiteral)
						{
							byId[(int)id.GetRawConstantValue()] = type;
						}
					}
					subclasses[baseType] = byId;
				}
				return byId;
			}
		}
	}
}
