/*
 * Array converter for query filters: it plugs QueryFilterConverter into the generic array reading,
 * so each element resolves to its concrete filter class.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;

namespace App.Json.Collections
{
	[Serializable]
	internal class QueryFilterArrayConverter : App.Json.Converters.ArrayConverterBase<VeldaVia.IO.DataBase.QueryFilterBase>
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override JsonConverter CreateElemConverter()
		{
			// The base class calls this once per array read and uses the returned instance for
			// every element.
			return new App.Json.Filters.QueryFilterConverter();
		}
	}
}
