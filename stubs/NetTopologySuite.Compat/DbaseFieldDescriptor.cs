// Stand-in for the dBASE field description of the NetTopologySuite 1.x shapefile API (with the old customised
// GetDbaseField), which NetTopologySuite 2 does not hold: a field's name, dBASE type letter, length and decimals.
using System;

namespace NetTopologySuite.IO
{
    public class DbaseFieldDescriptor
    {
        /// <summary>Field name.</summary>
        public string Name { get; set; }

        /// <summary>dBASE type letter: C text, N integer (or decimal when DecimalCount > 0), F floating, L logical, D date.</summary>
        public char DbaseType { get; set; }

        /// <summary>Field width in characters.</summary>
        public int Length { get; set; }

        /// <summary>Digits after the decimal point.</summary>
        public int DecimalCount { get; set; }

        /// <summary>Whether the field is its table's primary key (kept by the database readers).</summary>
        public bool IsPrimaryKey { get; set; }

        /// <summary>The .NET type that values of this field take.</summary>
        public Type Type
        {
            get
            {
                switch (DbaseType)
                {
                    case 'C': return typeof(string);
                    case 'L': return typeof(bool);
                    case 'D': return typeof(DateTime);
                    case 'F': return typeof(double);
                    case 'N': return DecimalCount > 0 ? typeof(double) : Length > 10 ? typeof(long) : typeof(int);
                    default: throw new NotSupportedException("dBASE type '" + DbaseType + "' is not supported.");
                }
            }
        }

        /// <summary>The dBASE type letter for values of the given .NET type.</summary>
        public static char GetDbaseType(Type type)
        {
            if (type == typeof(string) || type == typeof(char)) return 'C';
            if (type == typeof(bool)) return 'L';
            if (type == typeof(DateTime)) return 'D';
            if (type == typeof(float) || type == typeof(double) || type == typeof(decimal)) return 'F';
            if (type == typeof(byte) || type == typeof(sbyte) || type == typeof(short) || type == typeof(ushort) || type == typeof(int)
                || type == typeof(uint) || type == typeof(long) || type == typeof(ulong)) return 'N';
            throw new NotSupportedException(type + " has no dBASE type.");
        }

        /// <summary>A field of the given name for values of the given .NET type, with a width that holds them.</summary>
        public static DbaseFieldDescriptor GetDbaseField(string name, Type type)
        {
            var field = new DbaseFieldDescriptor { Name = name, DbaseType = GetDbaseType(type) };
            switch (field.DbaseType)
            {
                case 'C': field.Length = 254; break;
                case 'L': field.Length = 1; break;
                case 'D': field.Length = 8; break;
                case 'F': field.Length = 19; field.DecimalCount = 8; break;
                default: field.Length = type == typeof(long) || type == typeof(ulong) || type == typeof(uint) ? 18 : 10; break;
            }
            return field;
        }
    }
}
