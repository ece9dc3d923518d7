// Stand-in for WW.Cad.Model (and its Tables and Text namespaces) of the WW.Cad CAD library (not served):
// the in-memory drawing model (layers, text styles, application ids, entities, extended data, colours),
// cloning of entities into another model, and the scale transform the PDF output uses. Written from the
// project's calls only.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Tables;
using WW.Collections.Generic;
using WW.Math;

namespace WW.Cad.Model
{
    public enum DxfVersion
    {
        Dxf21
    }

    public enum ReferenceResolutionType
    {
        KeepClonedReferences
    }

    /// <summary>
    /// A drawing: its tables, its entities and the file it came from. Every model holds layer "0".
    /// </summary>
    public class DxfModel : IDisposable
    {
        public DxfModel() : this(DxfVersion.Dxf21) { }

        /// <summary>Dxf21 (AutoCAD 2007), the version the writer names, is the only one.</summary>
        public DxfModel(DxfVersion version)
        {
            Layers.Add(new DxfLayer("0"));
        }

        public string Filename { get; set; }

        public DxfTableCollection<DxfLayer> Layers { get; } = new DxfTableCollection<DxfLayer>();

        public DxfTableCollection<DxfTextStyle> TextStyles { get; } = new DxfTableCollection<DxfTextStyle>();

        public DxfTableCollection<DxfAppId> AppIds { get; } = new DxfTableCollection<DxfAppId>();

        public ActiveList<DxfEntity> Entities { get; } = new ActiveList<DxfEntity>();

        /// <summary>Numbers the entities 1, 2, 3... in their order.</summary>
        public void ResetHandles()
        {
            ulong handle = 0;
            foreach (DxfEntity entity in Entities)
                entity.Handle = ++handle;
        }

        public void Dispose()
        {
            Entities.Clear();
        }
    }

    /// <summary>
    /// RGB or indexed colour, or "by layer" (the default) / "by block".
    /// </summary>
    public struct Color
    {
        private const byte KindByLayer = 0, KindByBlock = 1, KindIndex = 2, KindRgb = 3;

        private readonly byte kind;
        private readonly int value;

        private Color(byte kind, int value)
        {
            this.kind = kind;
            this.value = value;
        }

        public static Color CreateFromRgb(byte r, byte g, byte b)
        {
            return new Color(KindRgb, (r << 16) | (g << 8) | b);
        }

        internal static Color ByBlock
        {
            get { return new Color(KindByBlock, 0); }
        }

        internal static Color FromIndex(short index)
        {
            return index == 256 ? new Color() : index == 0 ? ByBlock : new Color(KindIndex, index);
        }

        internal bool IsByLayer
        {
            get { return kind == KindByLayer; }
        }

        internal bool IsRgb
        {
            get { return kind == KindRgb; }
        }

        /// <summary>DXF colour number: 256 by layer, 0 by block, 7 for RGB colours (written with their code 420).</summary>
        internal short Index
        {
            get { return kind == KindByLayer ? (short)256 : kind == KindByBlock ? (short)0 : kind == KindIndex ? (short)value : (short)7; }
        }

        /// <summary>0xRRGGBB of an RGB colour.</summary>
        internal int Rgb
        {
            get { return value; }
        }
    }

    public interface IExtendedDataValue
    {
    }

    /// <summary>
    /// Extended data of one application attached to an entity: the values in their order.
    /// </summary>
    public class DxfExtendedData
    {
        public DxfExtendedData(DxfAppId appId)
        {
            AppId = appId;
        }

        public DxfAppId AppId { get; internal set; }

        public List<IExtendedDataValue> Values { get; } = new List<IExtendedDataValue>();

        /// <summary>DXF code 1000.</summary>
        public class String : IExtendedDataValue
        {
            public String(string value) { Value = value; }
            public string Value { get; set; }
        }

        /// <summary>DXF code 1070.</summary>
        public class Int16 : IExtendedDataValue
        {
            public Int16(short value) { Value = value; }
            public short Value { get; set; }
        }

        /// <summary>DXF code 1071.</summary>
        public class Int32 : IExtendedDataValue
        {
            public Int32(int value) { Value = value; }
            public int Value { get; set; }
        }

        /// <summary>DXF code 1040.</summary>
        public class Double : IExtendedDataValue
        {
            public Double(double value) { Value = value; }
            public double Value { get; set; }
        }

        /// <summary>DXF code 1041.</summary>
        public class Distance : IExtendedDataValue
        {
            public Distance(double value) { Value = value; }
            public double Value { get; set; }
        }
    }

    /// <summary>A named group of entities that inserts place in the drawing.</summary>
    public class DxfBlock
    {
        public string Name { get; set; }

        /// <summary>The point of the block that an insert places at its insertion point.</summary>
        public Point3D BasePoint { get; set; }

        public ActiveList<DxfEntity> Entities { get; } = new ActiveList<DxfEntity>();
    }

    /// <summary>
    /// Copies entities of one model into another. Cloned entities first keep the layer, text style and
    /// application ids of their source; ResolveReferences points them at the target model's records of the
    /// same names, adding copies of the records the target lacks.
    /// </summary>
    public class CloneContext
    {
        private readonly DxfModel target;
        private readonly List<DxfEntity> cloned = new List<DxfEntity>();

        public CloneContext(DxfModel targetModel, ReferenceResolutionType referenceResolution)
        {
            target = targetModel;
        }

        /// <summary>Blocks are not part of what this model reads, so there is nothing to rename.</summary>
        public bool RenameClashingBlocks { get; set; }

        internal void Register(DxfEntity clone)
        {
            cloned.Add(clone);
        }

        public void ResolveReferences()
        {
            foreach (DxfEntity entity in cloned)
            {
                if (entity.Layer != null)
                    entity.Layer = Resolve(target.Layers, entity.Layer, l => new DxfLayer(l.Name) { Color = l.Color });
                DxfText text = entity as DxfText;
                if (text != null && text.Style != null)
                    text.Style = Resolve(target.TextStyles, text.Style, s => new DxfTextStyle(s.Name, s.FontFilename) { TrueTypeFontDescriptor = s.TrueTypeFontDescriptor });
                foreach (DxfExtendedData data in entity.ExtendedDataCollection)
                {
                    if (data.AppId != null)
                        data.AppId = Resolve(target.AppIds, data.AppId, a => new DxfAppId(a.Name));
                }
            }
            cloned.Clear();
        }

        private static T Resolve<T>(DxfTableCollection<T> records, T record, Func<T, T> copy) where T : DxfTableRecord
        {
            if (records.Contains(record))
                return record;
            T found = records.Find(record.Name);
            if (found != null)
                return found;
            T added = copy(record);
            records.Add(added);
            return added;
        }
    }

    public static class DxfUtil
    {
        /// <summary>
        /// A uniform scale that fits the box from1-from2 into the box to1-to2, moving fromReference onto
        /// toReference.
        /// </summary>
        public static Matrix4D GetScaleTransform(Point3D from1, Point3D from2, Point3D fromReference, Point3D to1, Point3D to2, Point3D toReference)
        {
            double sx = System.Math.Abs(from2.X - from1.X) > 0 ? System.Math.Abs((to2.X - to1.X) / (from2.X - from1.X)) : double.PositiveInfinity;
            double sy = System.Math.Abs(from2.Y - from1.Y) > 0 ? System.Math.Abs((to2.Y - to1.Y) / (from2.Y - from1.Y)) : double.PositiveInfinity;
            double scale = System.Math.Min(sx, sy);
            if (double.IsInfinity(scale))
                scale = 1;
            Matrix4D m = Matrix4D.Multiply(Matrix4D.Scaling(scale, scale, scale), Matrix4D.Translation(-fromReference.X, -fromReference.Y, -fromReference.Z));
            return Matrix4D.Multiply(Matrix4D.Translation(toReference.X, toReference.Y, toReference.Z), m);
        }
    }
}

namespace WW.Cad.Model.Tables
{
    /// <summary>A named record of a table; names compare without case, as in DXF.</summary>
    public abstract class DxfTableRecord
    {
        protected DxfTableRecord(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    /// <summary>Records in their order, found by name (the first one of that name).</summary>
    public class DxfTableCollection<T> : Collection<T> where T : DxfTableRecord
    {
        public T this[string name]
        {
            get
            {
                T record = Find(name);
                if (record == null)
                    throw new KeyNotFoundException("No record named " + name + ".");
                return record;
            }
        }

        internal T Find(string name)
        {
            foreach (T record in this)
            {
                if (string.Equals(record.Name, name, StringComparison.OrdinalIgnoreCase))
                    return record;
            }
            return null;
        }
    }

    public class DxfLayer : DxfTableRecord
    {
        public DxfLayer(string name) : base(name) { }

        /// <summary>Colour 7 (white on dark, black on light backgrounds) unless set.</summary>
        public Model.Color Color { get; set; } = Model.Color.FromIndex(7);
    }

    public class DxfTextStyle : DxfTableRecord
    {
        public DxfTextStyle(string name, string fontFilename) : base(name)
        {
            FontFilename = fontFilename;
        }

        public string FontFilename { get; set; }

        public Model.Text.TrueTypeFontDescriptor TrueTypeFontDescriptor { get; set; }
    }

    public class DxfAppId : DxfTableRecord
    {
        public DxfAppId(string name) : base(name) { }
    }

    public class DxfLineType : DxfTableRecord
    {
        public DxfLineType(string name) : base(name) { }
    }
}

namespace WW.Cad.Model.Text
{
    public class TrueTypeFontDescriptor
    {
        public string FontFilename { get; set; }
    }
}
