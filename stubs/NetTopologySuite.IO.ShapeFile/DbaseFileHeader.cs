// Stand-in for the dBASE header of the NetTopologySuite 1.x shapefile API: the record count and the field
// descriptions a shapefile's .dbf is written with (see ShapefileDataWriter).
using System.Collections.Generic;

namespace NetTopologySuite.IO
{
    public class DbaseFileHeader
    {
        private readonly List<DbaseFieldDescriptor> _fields = new List<DbaseFieldDescriptor>();
        private readonly List<string> _attributeNames = new List<string>();

        /// <summary>Number of records the file holds.</summary>
        public int NumRecords { get; set; }

        /// <summary>The fields in column order.</summary>
        public DbaseFieldDescriptor[] Fields
        {
            get { return _fields.ToArray(); }
        }

        /// <summary>The attribute each field takes its values from (its name before it was cut to dBASE's ten characters).</summary>
        internal IList<string> AttributeNames
        {
            get { return _attributeNames; }
        }

        /// <summary>Adds a field; dBASE names hold at most ten characters, so a longer name is cut.</summary>
        public void AddColumn(string fieldName, char fieldType, int fieldLength, int decimalCount)
        {
            string name = fieldName.Length > 10 ? fieldName.Substring(0, 10) : fieldName;
            _fields.Add(new DbaseFieldDescriptor { Name = name, DbaseType = fieldType, Length = fieldLength, DecimalCount = decimalCount });
            _attributeNames.Add(fieldName);
        }
    }
}
