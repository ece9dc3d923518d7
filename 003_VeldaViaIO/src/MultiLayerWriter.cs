/*
 * Shared argument check for multi-layer writers: Write clears the log, rejects unusable input and
 * returns the collection unchanged.
 */
using System;
using System.IO;

namespace VeldaVia.IO
{
	public class MultiLayerWriter : WriterBase
	{
		#region Public Methods

		public override FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection, VeldaVia.Coord.CoordTrans coordTrans = null)
		{
			_logs.Clear();

			#region 检测合法性

			if (string.IsNullOrWhiteSpace(filePath)) throw new ArgumentNullException("filePath");
			if (featureLayerCollection == null || featureLayerCollection.FeatureLayers == null) throw new ArgumentNullException("featureLayerCollection");
			// A directory path needs the collection name to form a file name, so a blank name is
			// rejected here.
			if (Directory.Exists(filePath) && string.IsNullOrWhiteSpace(featureLayerCollection.Name)) throw new ArgumentException("featureLayerCollection图层名为空时，路径传入非文件！");

			#endregion 

			return featureLayerCollection;
		}

		#endregion Public Methods
	}
}
