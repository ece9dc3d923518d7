/*
 * Geometry value that holds a one-dimensional array of doubles, exposed as a data-contract member
 * so serializers can read and write it.
 */
using Newtonsoft.Json;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace App.Geometry
{
	[DataContract]
	internal class CoordinateGeometry : VeldaVia.IO.DataBase.MyGeometry
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double[] coordinates;

		[DataMember]
		public double[] Coordinates
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return coordinates;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Stores the caller's array itself rather than a copy, so later edits to it are
				// visible here.
				coordinates = value;
			}
		}
	}
}
