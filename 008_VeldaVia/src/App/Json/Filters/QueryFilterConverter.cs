/*
 * Reads a polymorphic query filter. The whole JSON object is buffered into a JObject, and its
 * property names are checked against filterTypeKeys to pick a discriminator name. That name
 * chooses the concrete filter class, and the buffered text is deserialized again as that class.
 * Buffering lets the properties be inspected before the target type is known. Writing passes the
 * value straight to the serializer. ArrayConverterBase creates one instance per array and reuses
 * it for every element.
 */
using VeldaVia.IO.DataBase;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace App.Json.Filters
{
	[Serializable]
	internal class QueryFilterConverter : JsonConverter
	{
		/// <summary>
		/// Property names accepted as the filter discriminator; filled by the constructor, and
		/// ReadJson relies on it being set.
		/// </summary>
		private string[] filterTypeKeys;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool CanConvert(Type m_Type)
		{
			// Direction matters: true for QueryFilterBase and types it derives from or implements,
			// such as object, but not for derived filter classes.
			if (m_Type.IsAssignableFrom(typeof(QueryFilterBase)))
			{
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object ReadJson(JsonReader m_Reader, Type m_Type, object m_ExistingValue, JsonSerializer m_Serializer)
		{
			if (m_Reader.TokenType == JsonToken.Null)
			{
				return null;
			}
			// Deserializing to JObject consumes the entire object, leaving the reader on its end
			// token, which the array loop's next Read steps past.
			JObject val = m_Serializer.Deserialize<JObject>(m_Reader);
			if (val.Type != JTokenType.Null)
			{
				string text = "QueryFilterType";
				// The first property found in filterTypeKeys wins; if none matches, the default
				// name is kept.
				foreach (KeyValuePair<string, JToken> item in val)
				{
					if (filterTypeKeys.Contains(item.Key))
					{
						text = item.Key;
						break;
					}
				}
				QueryFilterBase result = null;
				// The object is turned back into text so the serializer can read it from the start
				// as the chosen class.
				string input = val.ToString();
				using (StringReader textReader = new StringReader(input))
				{
					string text2 = text;
					string text3 = text2;
					if (!(text3 == "QueryFilterType"))
					{
						if (!(text3 == "QueryFilterType"))
						{
							if (text3 == "QueryFilterType")
							{
								result = (AndOrQueryFilter)m_Serializer.Deserialize(textReader, typeof(AndOrQueryFilter));
							}
						}
						else
						{
							result = (SpatialQueryFilter)m_Serializer.Deserialize(textReader, typeof(SpatialQueryFilter));
						}
					}
					else
					{
						result = (QueryFilter)m_Serializer.Deserialize(textReader, typeof(QueryFilter));
					}
					// If no name comparison matches, result stays null and null is returned.
					return result;
				}
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void WriteJson(JsonWriter m_Writer, object m_Value, JsonSerializer m_Serializer)
		{
			m_Serializer.Serialize(m_Writer, m_Value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public QueryFilterConverter()
		{
			filterTypeKeys = new string[3]
			{
				"QueryFilterType",
				"QueryFilterType",
				"QueryFilterType"
			};
		}
	}
}
