using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using VeldaVia.Coord;
using VeldaVia.IO.Base;

namespace VeldaVia.IO
{
    public class DatabaseReader : ReaderBase
    {
        
        #region abstract
        /// <summary>
        /// The default geometry column name that derived readers use.
        /// </summary>
        protected const string GeoFieldName = "SHAPE";
        #endregion

        #region virtual member
        /// <summary>
        /// read all database name, the login user can see.
        /// </summary>
        /// <param name="connStr"></param>
        /// <returns></returns>
        public virtual List<string> ReadDatabaseNames(string connStr)
        {
            // Derived readers must override this. The base throws.
            throw new NotImplementedException();
        }

        /// <summary>
        /// read current database name.
        /// </summary>
        /// <param name="connStr"></param>
        /// <returns></returns>
        public virtual string ReadDatabaseName(string connStr)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Derived readers must override this. The base throws instead of returning false or
        /// setting errMsg.
        /// </summary>
        public virtual bool TestConnection(string connStr, out string errMsg)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
