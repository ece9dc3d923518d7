/*
 * Newtonsoft converter base for T[]: reading walks a JSON array token by token, hands each element
 * to the converter a subclass supplies, and collects the results into an array, while writing
 * defers to the serializer.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace App.Json.Converters
{
	[Serializable]
	internal abstract class ArrayConverterBase<T> : JsonConverter
	{
		protected abstract JsonConverter CreateElemConverter();

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool CanConvert(Type m_Type)
		{
			// Matches only the exact T[] type, not List<T> or other collections of T.
			if (typeof(T[]).Equals(m_Type))
			{
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object ReadJson(JsonReader m_Reader, Type m_Type, object m_ExistingValue, JsonSerializer m_Serializer)
		{
			IList<T> list = new List<T>();
			// A JSON null gives null rather than an empty array.
			if (m_Reader.TokenType == JsonToken.Null)
			{
				return null;
			}
			if (m_Reader.TokenType == JsonToken.StartArray)
			{
				JsonConverter converter = CreateElemConverter();
				while (m_Reader.Read())
				{
					if (m_Reader.TokenType == JsonToken.EndArray)
					{
						break;
					}
					// The element converter receives the array's type and existing value, with the
					// reader on the element's first token.
					T value = (T)converter.ReadJson(m_Reader, m_Type, m_ExistingValue, m_Serializer);
					list.Add(value);
				}
			}
			else if (m_Reader.TokenType == JsonToken.StartObject)
			{
				// An object where an array was expected is consumed and discarded, giving an empty
				// array.
				m_Reader.Skip();
			}
			return list.ToArray();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void WriteJson(JsonWriter m_Writer, object m_Value, JsonSerializer m_Serializer)
		{
			m_Serializer.Serialize(m_Writer, m_Value);
		}
	}
}
