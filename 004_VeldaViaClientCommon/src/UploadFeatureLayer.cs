/*
 * Writes feature layers to a MySQL database through an IDataClassHelper, first one index row
 * describing the layer, then the layer's features in a table chosen by geometry type, each tagged
 * with the index row's GUID. The collection overload calls the per-layer overload for each layer,
 * passing the collection name as workspace. Server and database values come from parsing the
 * connection string with GetConnection. Features are buffered and flushed through BatchInsert in
 * groups of up to 100.
 */
using NetTopologySuite.Geometries;
using VeldaVia.Client.Protection;
using VeldaVia.IO;
using VeldaVia.IO.DataBase;
using Newtonsoft.Json;
using NetTopologySuite.Features;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace VeldaVia.Client.Common
{
    public class UploadFeatureLayer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Upload(FeatureLayerCollection featureLayerCollection, string email, string connectionString)
        {
            foreach (FeatureLayer featureLayer in featureLayerCollection.FeatureLayers)
            {
                // Layers go in order with no catch, so an exception from one layer leaves earlier
                // layers written and skips the rest.
                this.Upload(featureLayer, email, connectionString, featureLayerCollection.Name);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Upload(FeatureLayer featureLayer, string email, string connectionString, string workspace = null)
        {
            Dictionary<string, string> strs = new Dictionary<string, string>();
            IDataClassHelper dataBaseClassHelper = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.MySql, connectionString, "", strs, null);
            // Written into the index row and copied into every feature row, linking the features
            // to their layer.
            string id = Guid.NewGuid().ToString();
            string layerName = featureLayer.LayerName;
            OgcGeometryType? geometryType = featureLayer.GeometryType;
            string fieldsJson = JsonConvert.SerializeObject(featureLayer.Fields);
            // The two lookups below throw KeyNotFoundException if the connection string lacks
            // either key, and GetConnection has already lower-cased the values.
            Dictionary<string, string> connectionDic = this.GetConnection(connectionString);
            string serverIP = connectionDic[StringDecryptor.Decrypt(14830)];
            string databaseName = connectionDic[StringDecryptor.Decrypt(14846)];
            string tableName = string.Empty;
            // A null geometry type, or one outside the point, line and polygon families such as
            // GeometryCollection, leaves tableName empty, and the layer is then skipped without
            // writing anything or raising an error.
            if (geometryType.HasValue)
            {
                switch (geometryType.Value)
                {
                    case OgcGeometryType.Point:
                    case OgcGeometryType.MultiPoint:
                        {
                            tableName = StringDecryptor.Decrypt(14866);
                            break;
                        }
                    case OgcGeometryType.LineString:
                    case OgcGeometryType.MultiLineString:
                        {
                            tableName = StringDecryptor.Decrypt(14890);
                            break;
                        }
                    case OgcGeometryType.Polygon:
                    case OgcGeometryType.MultiPolygon:
                        {
                            tableName = StringDecryptor.Decrypt(14912);
                            break;
                        }
                }
            }
            if (!string.IsNullOrEmpty(tableName))
            {
                Dictionary<string, object> keyValuePairs = new Dictionary<string, object>()
                {
                    { StringDecryptor.Decrypt(14940), id },
                    { StringDecryptor.Decrypt(14948), email }
                };
                // The workspace column is set only when a name is given.
                if (!string.IsNullOrEmpty(workspace))
                {
                    keyValuePairs.Add(StringDecryptor.Decrypt(14962), workspace);
                }
                keyValuePairs.Add(StringDecryptor.Decrypt(14984), layerName);
                // Stored as the enum name, e.g. OgcGeometryType.MultiPolygon becomes
                // "MultiPolygon".
                keyValuePairs.Add(StringDecryptor.Decrypt(15006), geometryType.Value.ToString());
                keyValuePairs.Add(StringDecryptor.Decrypt(15034), fieldsJson);
                keyValuePairs.Add(StringDecryptor.Decrypt(15056), serverIP);
                keyValuePairs.Add(StringDecryptor.Decrypt(15076), databaseName);
                keyValuePairs.Add(StringDecryptor.Decrypt(15092), tableName);
                keyValuePairs.Add(StringDecryptor.Decrypt(15114), DateTime.Now);
                dataBaseClassHelper.DataBaseKyFieldTableDic.Add(StringDecryptor.Decrypt(15138), StringDecryptor.Decrypt(15162));
                // The index row is written before any feature, so a failure during feature
                // insertion leaves it in place with only part of its features.
                dataBaseClassHelper.UpdateObjects(StringDecryptor.Decrypt(15170), new Dictionary<string, object>[] { keyValuePairs }, false);
                dataBaseClassHelper.DataBaseKyFieldTableDic.Add(tableName, StringDecryptor.Decrypt(15194));
                // i counts features buffered since the last flush: with 250 features, batches go
                // out after the 100th and 200th, and the final call below inserts the remaining
                // 50.
                int i = 0;
                List<Dictionary<string, object>> dicList = new List<Dictionary<string, object>>();
                foreach (IFeature feature in featureLayer.Features)
                {
                    i++;
                    string analysisResultId = id;
                    string attributesInfo = JsonConvert.SerializeObject(feature.Attributes);
                    DateTime now = DateTime.Now;
                    Dictionary<string, object> keyValuePairs1 = new Dictionary<string, object>()
                    {
                        { StringDecryptor.Decrypt(15202), analysisResultId }
                    };
                    // Geometry is stored as WKT with SRID fixed at 0, so the source coordinate
                    // system is not recorded.
                    string aSWKT = feature.Geometry.AsText();
                    MyGeometry myGeometry = new MyGeometry()
                    {
                        WKT = aSWKT,
                        SRID = 0
                    };
                    keyValuePairs1.Add(StringDecryptor.Decrypt(15230), myGeometry);
                    keyValuePairs1.Add(StringDecryptor.Decrypt(15244), attributesInfo);
                    keyValuePairs1.Add(StringDecryptor.Decrypt(15276), now);
                    dicList.Add(keyValuePairs1);
                    if (i == 100)
                    {
                        this.BatchInsert(dataBaseClassHelper, featureLayer, tableName, dicList);
                        dicList.Clear();
                        i = 0;
                    }
                }
                // Flushes the remainder; when the feature count is a multiple of 100, including
                // zero, this passes an empty list.
                this.BatchInsert(dataBaseClassHelper, featureLayer, tableName, dicList);
            }
        }

        /// <summary>
        /// If the whole batch fails, each row is retried alone; the rows that still fail are
        /// skipped, and the last of their errors is thrown once every row has been tried.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BatchInsert(IDataClassHelper dataBaseClassHelper, FeatureLayer featureLayer, string tableName, List<Dictionary<string, object>> dicList)
        {
            try
            {
                dataBaseClassHelper.UpdateObjects(tableName, dicList.ToArray(), false);
            }
            catch
            {
                // Rows inserted one by one stay written even when an exception is rethrown, and
                // Upload does not catch it, so the layer's later features are then not inserted.
                // Example: a 100-row batch fails and rows 7 and 42 fail alone, so 98 rows go in
                // here and row 42's exception is thrown.
                Exception error = null;
                foreach (Dictionary<string, object> dic in dicList)
                {
                    try
                    {
                        dataBaseClassHelper.UpdateObjects(tableName, new Dictionary<string, object>[] { dic }, false);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                }
                if (error != null)
                    throw error;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<string, string> GetConnection(string connectionString)
        {
            // Splits on ';' then '=', keeping only pieces with exactly one '=', with keys
            // upper-cased, values lower-cased and spaces not trimmed. Example: "a=X;b=Y;c;d=1=2;"
            // gives {"A":"x","B":"y"}. A key repeated in any letter case makes Add throw
            // ArgumentException.
            Dictionary<string, string> keyValue = new Dictionary<string, string>();
            string[] strs = connectionString.Split(';');
            for (int i = 0; i < strs.Length; i++)
            {
                string[] kv = strs[i].Split('=');
                if (kv.Length == 2)
                {
                    keyValue.Add(kv[0].ToUpper(), kv[1].ToLower());
                }
            }
            return keyValue;
        }
    }
}
