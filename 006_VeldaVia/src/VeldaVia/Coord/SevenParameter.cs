/*
 * Holds the seven parameters of a coordinate transform: three shifts, three rotations and a scale.
 * Each can be set by hand or solved from pairs of matching points. Every property setter raises
 * PropertyChanged so bound views refresh. CalculateTransParam packs the point pairs into an n×6
 * matrix and passes it to a CoordTrans7Param built by CreateCoordTrans. It then copies the solved
 * values back through the setters, so one solve raises seven change events.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Threading;

namespace VeldaVia.Coord;

public class SevenParameter : CoordTransParamBase, INotifyPropertyChanged, ICloneable
{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private PropertyChangedEventHandler propertyChangedHandler;

		/// <summary>
		/// Each parameter is nullable, so null means not set, which IsNull relies on.
		/// </summary>
		private double? dx;

		private double? dy;

		private double? dz;

		private double? ex;

		private double? ey;

		private double? ez;

		private double? k;

		public event PropertyChangedEventHandler PropertyChanged
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				// This is a lock-free subscribe. The loop combines onto a snapshot and publishes
				// with CompareExchange, and retries if another thread changed the handler in
				// between.
				PropertyChangedEventHandler propertyChangedEventHandler = propertyChangedHandler;
				PropertyChangedEventHandler propertyChangedEventHandler2;
				do
				{
					propertyChangedEventHandler2 = propertyChangedEventHandler;
					PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler2, value);
					propertyChangedEventHandler = Interlocked.CompareExchange(ref propertyChangedHandler, value2, propertyChangedEventHandler2);
				}
				while (propertyChangedEventHandler != propertyChangedEventHandler2);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				PropertyChangedEventHandler propertyChangedEventHandler = propertyChangedHandler;
				PropertyChangedEventHandler propertyChangedEventHandler2;
				do
				{
					propertyChangedEventHandler2 = propertyChangedEventHandler;
					PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
					propertyChangedEventHandler = Interlocked.CompareExchange(ref propertyChangedHandler, value2, propertyChangedEventHandler2);
				}
				while (propertyChangedEventHandler != propertyChangedEventHandler2);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnPropertyChanged(string propertyName)
		{
			// Copying to a local keeps a concurrent unsubscribe from nulling the handler between
			// the check and the call.
			PropertyChangedEventHandler propertyChangedEventHandler = propertyChangedHandler;
			if (propertyChangedEventHandler != null)
			{
				propertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public object Clone()
		{
			// The copy is shallow. The nullable values are copied, but the handler field is
			// shared, so the clone notifies the same subscribers.
			return MemberwiseClone();
		}

		public double? Dx
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return dx;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				dx = value;
				OnPropertyChanged("Dx");
			}
		}

		public double? Dy
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return dy;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				dy = value;
				OnPropertyChanged("Dy");
			}
		}

		public double? Dz
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return dz;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				dz = value;
				OnPropertyChanged("Dz");
			}
		}

		public double? Rx
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ex;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				ex = value;
				OnPropertyChanged("Rx");
			}
		}

		public double? Ry
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ey;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				ey = value;
				OnPropertyChanged("Ry");
			}
		}

		public double? Rz
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ez;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				ez = value;
				OnPropertyChanged("Rz");
			}
		}

		public double? K
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return k;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				k = value;
				OnPropertyChanged("K");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsNull()
		{
			// This is true only when all seven values are unset; one set value, such as K alone,
			// makes it false.
			if (!dx.HasValue && !dy.HasValue && !dz.HasValue && !Rx.HasValue && !Ry.HasValue && !Rz.HasValue && !k.HasValue)
			{
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CalculateTransParam(Dictionary<Point, Point> samePoints)
		{
			base.CalculateTransParam(samePoints);
			if (samePoints == null)
			{
				throw new NullReferenceException("同名点为空对象，请初始设置同名点");
			}
			// Three pairs give nine equations for the seven unknowns; fewer pairs leave the system
			// underdetermined.
			if (samePoints.Count < 3)
			{
				throw new CoordTransException("七参数计算时至少需要3对同名点");
			}
			// Each row holds the source X, Y, Z and then the target X, Y, Z. With 4 pairs the
			// array is 4×6, and rows follow dictionary enumeration order.
			double[,] array = new double[samePoints.Count, 6];
			int num = 0;
			foreach (KeyValuePair<Point, Point> samePoint in samePoints)
			{
				array[num, 0] = samePoint.Key.X;
				array[num, 1] = samePoint.Key.Y;
				array[num, 2] = samePoint.Key.Z;
				array[num, 3] = samePoint.Value.X;
				array[num, 4] = samePoint.Value.Y;
				array[num, 5] = samePoint.Value.Z;
				num++;
			}
			// CreateCoordTrans always builds a CoordTrans7Param, so the as-cast does not yield
			// null here.
			CoordTrans7Param coordTrans7Param = CreateCoordTrans() as CoordTrans7Param;
			coordTrans7Param.CalculateTransParam(array, samePoints.Count);
			Dx = coordTrans7Param.DX;
			Dy = coordTrans7Param.DY;
			Dz = coordTrans7Param.DZ;
			Rx = coordTrans7Param.RX;
			Ry = coordTrans7Param.RY;
			Rz = coordTrans7Param.RZ;
			K = coordTrans7Param.K;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override ICoordTrans CreateCoordTrans()
		{
			ICoordTrans coordTrans = new CoordTrans7Param();
			// The transform keeps a reference to this instance, so later edits to these properties
			// reach it.
			coordTrans.Param = this;
			return coordTrans;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SevenParameter()
		{
		}
}
