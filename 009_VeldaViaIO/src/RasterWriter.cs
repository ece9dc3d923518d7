/*
 * Reprojects or copies a single raster, and mosaics several rasters into one output file, through
 * GDAL. Each file's georeferencing is kept in a sidecar world file rather than in the dataset.
 * Write turns the source's world file into a GDAL geotransform. It then either hands the whole
 * source to the driver's CreateCopy, or builds a new dataset sized from the transformed corners
 * and copies the source block by block to where each block's transformed corner lands. Merge takes
 * the union extent and finest pixel size of all sources and resamples each one into place.
 * Single-band sources are expanded to four bands, all-zero pixels count as empty, and the caller
 * must dispose the returned Dataset.
 */
using OSGeo.GDAL;
using VeldaVia.Coord;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VeldaVia.IO
{
    /// <summary>
    /// Writes raster output through the GDAL driver named at construction. An instance holds only
    /// that driver name and the Progress subscribers, so successive Write and Merge calls share
    /// nothing else.
    /// </summary>
    public class RasterWriter : WriterBase
    {
        /// <summary>
        /// GDAL driver short name passed to Gdal.GetDriverByName in Write, in Merge and in the
        /// cropping helper. The value "JPEG" sends Write down the plain CreateCopy path even when a
        /// transform is given.
        /// </summary>
        private string _formatName;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="formatName"></param>
        public RasterWriter(string formatName = "GTiff")
        {
            _formatName = formatName;
        }
        /// <summary>
        /// 记录正在执行的进度
        /// </summary>
        public override event ProgressEventHandler Progress;

        #region 方 法
        /// <summary>
        /// 写栅格文件数据
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="sourceRasterFile"></param>
        /// <param name="coordTrans"></param>
        /// <returns></returns>
        public override Dataset Write(string filePath, string sourceRasterFile, CoordTrans coordTrans = null)
        {
            // The first attempt asks for DEFLATE compression. The flag only changes creation
            // options on the reprojection path, since the CreateCopy path passes no options.
            try
            {
                return Write(filePath, sourceRasterFile, true, coordTrans);
            }
            catch
            {
                // Any exception from the first attempt removes what it left on disk, both the
                // raster and its world file, so the second attempt starts from a clean path. An
                // exception from the second attempt reaches the caller.
                if (System.IO.File.Exists(filePath))
                    System.IO.File.Delete(filePath);

                string worldFile = worldFilePath(filePath);
                if (System.IO.File.Exists(worldFile))
                    System.IO.File.Delete(worldFile);

                return Write(filePath, sourceRasterFile, false, coordTrans);
            }
        }
        /// <summary>
        /// 写栅格文件数据
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="sourceRasterFile"></param>
        /// <param name="isCompress"></param>
        /// <param name="coordTrans"></param>
        /// <returns></returns>
        public Dataset Write(string filePath, string sourceRasterFile, bool isCompress, CoordTrans coordTrans = null)
        {
            // Progress is a fraction from 0 to 1, with the output path as the first argument.
            // Subscribers see 0 here, intermediate values while rows are copied, and 1 just before
            // the flush.
            if (Progress != null)
                Progress(filePath, new ProgressEventArgs(0));

            // Registers all GDAL drivers before the lookup by name, so the configured driver can
            // be found.
            Gdal.AllRegister();
            Driver driver = Gdal.GetDriverByName(_formatName);
            string[] options = null;
            // The source is opened read-only. Once inside the try below, the finally disposes it
            // on every exit from that block.
            Dataset srcDataset = Gdal.Open(sourceRasterFile, Access.GA_ReadOnly);
            // Georeferencing is taken only from the sidecar file. A source whose extension has no
            // world-file mapping, or whose world file is absent, makes Write return null without
            // creating any output.
            if (!isWorldFileExist(sourceRasterFile))
                return null;
            // Reads the six world-file numbers and converts them to GDAL's order, with the origin
            // moved from the centre of the top-left pixel to its outer corner.
            // getGeotransformFromWorldFile carries a worked example.
            double[] geotransform = getGeotransformFromWorldFile(sourceRasterFile);
            if (geotransform == null)
                srcDataset.GetGeoTransform(geotransform);

            Dataset targetDataset = null;
            try
            {
                double[] newGeotransform = new double[6];

                // Without a transform, or for the JPEG driver, the source is copied as it is. In
                // the other branch coordTrans is therefore always non-null, which the per-point
                // transforms further down rely on.
                if (coordTrans == null || _formatName == "JPEG")
                {
                    if (Progress != null)
                        Progress(filePath, new ProgressEventArgs(0.01f));

                    //若坐标系相同，则直接复制
                    newGeotransform = geotransform;
                    // CreateCopy runs with the strict flag set to 1 and no creation options. The
                    // world file written at the end repeats the source's geotransform unchanged.
                    targetDataset = driver.CreateCopy(filePath, srcDataset, 1, options: options, callback: null, callback_data: null);
                }
                else
                {
                    // Creation options for the new dataset: pixel interleaving in both cases, plus
                    // DEFLATE when compression is requested. If this attempt throws, the public
                    // Write retries with the plain option set.
                    if (isCompress)
                        options = new string[] { "INTERLEAVE=PIXEL", "COMPRESS=DEFLATE" };
                    else
                        options = new string[] { "INTERLEAVE=PIXEL" };

                    var projection = srcDataset.GetProjection();
                    int xSize = srcDataset.RasterXSize;
                    int ySize = srcDataset.RasterYSize;
                    // Every output band gets the data type of source band 1, while the pixel
                    // buffers below are byte arrays.
                    var dataType = srcDataset.GetRasterBand(1).DataType;

                    //原图的左下角，右下角，右上角，左上角坐标
                    Point leftUpPoint = new Point(geotransform[0], geotransform[3]);
                    // Corners of the source in source map units, taken from the geotransform as
                    // the origin plus pixel size times width or height.
                    Point rightUpPoint = new Point(geotransform[0] + geotransform[1] * xSize, geotransform[3]);
                    Point leftDownPoint = new Point(geotransform[0], geotransform[3] + geotransform[5] * ySize);
                    Point rightDownPoint = new Point(geotransform[0] + geotransform[1] * xSize + geotransform[2] * ySize, geotransform[3] + geotransform[4] * xSize + geotransform[5] * ySize);

                    //转换成新的坐标系
                    if (coordTrans != null)
                    {
                        // Each corner is projected into the target coordinate system by coordTrans
                        // through getTransedPointFromTT. The four transformed points define the
                        // output extent below.
                        leftUpPoint = getTransedPointFromTT(leftUpPoint, coordTrans);
                        rightUpPoint = getTransedPointFromTT(rightUpPoint, coordTrans);
                        leftDownPoint = getTransedPointFromTT(leftDownPoint, coordTrans);
                        rightDownPoint = getTransedPointFromTT(rightDownPoint, coordTrans);

                        // 存储原图转换后左上角的和相邻连个点，以便文件关联的打开此文件
                        storeTransRasterPoint(filePath, leftUpPoint, rightUpPoint, rightDownPoint, leftDownPoint);
                    }

                    // The axis-aligned bounding box of the four transformed corners. For example,
                    // corners with X values 10, 12, 9 and 11 give minX 9 and maxX 12.
                    double[] xArr = new double[] { leftUpPoint.X, rightUpPoint.X, leftDownPoint.X, rightDownPoint.X };
                    double[] yArr = new double[] { leftUpPoint.Y, rightUpPoint.Y, leftDownPoint.Y, rightDownPoint.Y };
                    double minX = xArr.Min();
                    double maxX = xArr.Max();
                    double minY = yArr.Min();
                    double maxY = yArr.Max();
                    double newWidth = maxX - minX;
                    double newHeight = maxY - minY;

                    // Read from Settings.Default, this flag turns on the neighbour-averaging pass
                    // after the block copy. The geographic-to-projected case below forces it on
                    // whatever the setting says.
                    bool isFixNoDataScattered = Settings.Default.IsFixNoData;

                    #region 基本赋值
                    //计算新的坐标翻译
                    newGeotransform[0] = minX;
                    // The output origin is the top-left of the box: smallest X and largest Y,
                    // matching a negative pixel height. Pixel size and rotation start as the
                    // source's and are replaced below when a transform is present.
                    newGeotransform[3] = maxY;
                    newGeotransform[1] = geotransform[1];
                    newGeotransform[5] = geotransform[5];
                    newGeotransform[2] = geotransform[2];
                    newGeotransform[4] = geotransform[4];
                    //计算转换后的长宽
                    int tgtXSize = xSize;
                    int tgtYSize = ySize;
                    if (coordTrans != null)
                    {
                        // Factor by which the source pixel size is divided (projected to
                        // geographic) or multiplied (geographic to projected) before the corner
                        // shifts below are measured in pixels.
                        double metre2deg = 104911.0653162654;
                        //投影坐标系到原地理坐标系，按比例长宽不能超过原本的长宽
                        if ((coordTrans.FromCoordinateSystem.CoordinateSystemType == CoordinateSystemType.Projected && coordTrans.ToCoordinateSystem.CoordinateSystemType == CoordinateSystemType.Projected)
                            || (coordTrans.FromCoordinateSystem.CoordinateSystemType == CoordinateSystemType.Geographic && coordTrans.ToCoordinateSystem.CoordinateSystemType == CoordinateSystemType.Geographic))
                        {
                            // Grows the pixel counts by how far the transformed left edge shifts
                            // in X and the top edge shifts in Y, measured in source pixels. For
                            // example, an X shift of 10.2 pixel widths gives Math.Round(10.7) = 11
                            // extra columns. Any other pair of system types keeps the source
                            // counts here.
                            tgtXSize = xSize + (int)Math.Round(Math.Abs((leftDownPoint.X - leftUpPoint.X) / geotransform[1]) + 0.5);
                            tgtYSize = ySize + (int)Math.Round(Math.Abs((rightUpPoint.Y - leftUpPoint.Y) / geotransform[5]) + 0.5);
                        }
                        else if (coordTrans.FromCoordinateSystem.CoordinateSystemType == CoordinateSystemType.Projected && coordTrans.ToCoordinateSystem.CoordinateSystemType == CoordinateSystemType.Geographic)
                        {
                            // Same growth for projected to geographic, with the pixel size divided
                            // by metre2deg before the shift is measured.
                            tgtXSize = xSize + (int)Math.Round(Math.Abs((leftDownPoint.X - leftUpPoint.X) / (geotransform[1] / metre2deg)) + 0.5);
                            tgtYSize = ySize + (int)Math.Round(Math.Abs((rightUpPoint.Y - leftUpPoint.Y) / (geotransform[5] / metre2deg)) + 0.5);
                        }
                        else if (coordTrans.FromCoordinateSystem.CoordinateSystemType == CoordinateSystemType.Geographic && coordTrans.ToCoordinateSystem.CoordinateSystemType == CoordinateSystemType.Projected)
                        {
                            // This pair always runs the averaging pass. Its offsets are not
                            // wrapped in Math.Abs, so a negative shift lowers the counts instead
                            // of raising them.
                            isFixNoDataScattered = true;
                            tgtXSize = xSize + (int)Math.Round((leftDownPoint.X - leftUpPoint.X) / (geotransform[1] * metre2deg) + 0.5);
                            tgtYSize = ySize + (int)Math.Round((rightUpPoint.Y - leftUpPoint.Y) / Math.Abs(geotransform[5] * metre2deg) + 0.5);
                        }

                        // Rescales so the output keeps the source column count while keeping the
                        // computed aspect ratio. With 1000 source columns and a computed 1011 by
                        // 821, height becomes round(1000 / 1011 × 821 + 0.5) = round(812.57) =
                        // 813, and width goes back to 1000.
                        tgtYSize = (int)Math.Round((double)xSize / tgtXSize * tgtYSize + 0.5);
                        tgtXSize = xSize;

                        //计算新的分辨率
                        newGeotransform[1] = (maxX - minX) / (tgtXSize - 0.5);
                        // Pixel size is the box extent divided by the pixel count less half a
                        // pixel, so the centre of the last pixel falls on the box edge. Height is
                        // negated to match the top-left origin.
                        newGeotransform[5] = -(maxY - minY) / (tgtYSize - 0.5);
                        // Forces square pixels by keeping the X size and adjusting the row count.
                        // For a 1000 by 800 box on 1000 by 813 pixels, X size is 1000 / 999.5 ≈
                        // 1.0005 and Y size is 800 / 812.5 ≈ 0.9846. Rows then become round(0.9846
                        // / 1.0005 × 813) = 800.
                        if (newGeotransform[1] != Math.Abs(newGeotransform[5]))
                        {
                            //保持大小一致
                            tgtYSize = (int)Math.Round(Math.Abs(newGeotransform[5] / newGeotransform[1] * tgtYSize));
                            newGeotransform[5] = -newGeotransform[1];
                        }
                    }
                    #endregion

                    // A single-band source is written as four bands, three colour bands and an
                    // alpha band, filled from its colour table or its grey values.
                    int rasterCount = srcDataset.RasterCount;
                    if (srcDataset.RasterCount == 1)
                        rasterCount = 4;
                    // Creates the output at the computed size. The geotransform and projection set
                    // next describe this grid, and the world file written at the end repeats the
                    // geotransform.
                    targetDataset = driver.Create(filePath, tgtXSize, tgtYSize, rasterCount, dataType, options);
                    targetDataset.SetGeoTransform(newGeotransform);
                    // The projection is set from the target system's WKT only when the transform
                    // carries that information. Otherwise the dataset has only the geotransform.
                    if (coordTrans != null && coordTrans.ToCoordinateSystem != null && coordTrans.ToCoordinateSystem.Info != null)
                    {
                        targetDataset.SetProjection(coordTrans.ToCoordinateSystem.Info.WKT);
                    }
                    // Maps buffer band i to dataset band i+1 for every source band. For
                    // single-band sources this is just band 1, and the four output bands are
                    // written one at a time below.
                    int[] bandmap = new int[srcDataset.RasterCount];
                    for (int rIdx = 0; rIdx < srcDataset.RasterCount; rIdx++)
                    {
                        bandmap[rIdx] = rIdx + 1;
                    }

                    //取块的size
                    int blockSpan = 1024;
                    // With a transform, the source is walked in 5 by 5 pixel blocks, each placed
                    // by its own transformed corner. The 1024 block size applies only when
                    // coordTrans is null.
                    if (coordTrans != null)
                    {
                        blockSpan = 5;
                    }

                    //要生成的三角像元坐标和原像元坐标列阵
                    //左上角
                    double tgtX = geotransform[0] + geotransform[1] * 0;
                    double tgtY = geotransform[3] + geotransform[5] * 0;
                    // Target pixel position of the source's top-left corner: the offset from the
                    // output origin divided by the pixel size and rounded, the same formula used
                    // per block below.
                    Point oriPoint = getTransedPointFromTT(new Point(tgtX, tgtY), coordTrans);
                    int xOffset = (int)Math.Round((oriPoint.X - newGeotransform[0]) / newGeotransform[1]);
                    int yOffset = (int)Math.Round((oriPoint.Y - newGeotransform[3]) / newGeotransform[5]);
                    //右下角
                    tgtX = geotransform[0] + geotransform[1] * xSize;
                    tgtY = geotransform[3] + geotransform[5] * ySize;
                    // Target pixel position of the source's far corner, found the same way.
                    oriPoint = getTransedPointFromTT(new Point(tgtX, tgtY), coordTrans);
                    int xOffset1 = (int)Math.Round((oriPoint.X - newGeotransform[0]) / newGeotransform[1]);
                    int yOffset1 = (int)Math.Round((oriPoint.Y - newGeotransform[3]) / newGeotransform[5]);

                    for (int ySrc = 0; ySrc < ySize; ySrc += blockSpan)
                    {
                        // Reports the fraction of source rows done for each row of blocks. The
                        // label argument is set only when the averaging pass will follow, and that
                        // pass then reports its own fractions starting again from 0.
                        if (Progress != null)
                            Progress(filePath, new ProgressEventArgs((float)ySrc / (float)ySize, isFixNoDataScattered ? "修复白边" : null));

                        for (int xSrc = 0; xSrc < xSize; xSrc += blockSpan)
                        {
                            try
                            {
                                // Without a transform, a block keeps its source position. With
                                // one, its top-left corner is transformed and converted to a
                                // target pixel; for example, a point 12.4 pixel widths right of
                                // the output origin lands on column 12.
                                int tgtX_CorrectionTrans = xSrc;
                                int tgtY_CorrectionTrans = ySrc;
                                if (coordTrans != null)
                                {
                                    //要生成的三角像元坐标和原像元坐标列阵
                                    tgtX = geotransform[0] + geotransform[1] * xSrc;
                                    tgtY = geotransform[3] + geotransform[5] * ySrc;
                                    oriPoint = getTransedPointFromTT(new Point(tgtX, tgtY), coordTrans);
                                    tgtX_CorrectionTrans = (int)Math.Round((oriPoint.X - newGeotransform[0]) / newGeotransform[1]);
                                    tgtY_CorrectionTrans = (int)Math.Round((oriPoint.Y - newGeotransform[3]) / newGeotransform[5]);
                                }

                                // Block size is first cut at the source's right and bottom edges,
                                // then again if the target window would run past the output. The
                                // same spans size both the source read and the target write, so a
                                // block is copied without resampling.
                                int tgtXSpan = blockSpan;
                                int tgtYSpan = blockSpan;
                                if ((ySrc + blockSpan) > ySize)
                                    tgtYSpan = (ySize - ySrc);
                                if ((xSrc + blockSpan) > xSize)
                                    tgtXSpan = (xSize - xSrc);
                                // The target-edge cut applies only when it is tighter than the
                                // source-edge cut, so the span never grows here.
                                if ((tgtY_CorrectionTrans + blockSpan) > tgtYSize)
                                {
                                    if ((tgtYSize - tgtY_CorrectionTrans) < tgtYSpan)
                                        tgtYSpan = tgtYSize - tgtY_CorrectionTrans;
                                }
                                if ((tgtX_CorrectionTrans + blockSpan) > tgtXSize)
                                {
                                    if ((tgtXSize - tgtX_CorrectionTrans) < tgtXSpan)
                                        tgtXSpan = tgtXSize - tgtX_CorrectionTrans;
                                }

                                // Positions outside the output are clamped. Negative ones become
                                // 0; ones past the end become the last row or column with a span
                                // of 1, so such a block writes a one-pixel strip along that edge.
                                if (tgtX_CorrectionTrans < 0)
                                {
                                    tgtX_CorrectionTrans = 0;
                                }
                                else if (tgtX_CorrectionTrans >= tgtXSize)
                                {
                                    tgtX_CorrectionTrans = tgtXSize - 1;
                                    tgtXSpan = 1;
                                }
                                if (tgtY_CorrectionTrans < 0)
                                {
                                    tgtY_CorrectionTrans = 0;
                                }
                                else if (tgtY_CorrectionTrans >= tgtYSize)
                                {
                                    tgtY_CorrectionTrans = tgtYSize - 1;
                                    tgtYSpan = 1;
                                }

                                //读取目标文件
                                if (!isFixNoDataScattered)
                                {
                                    // When the averaging pass is off, a one-pixel seam left of the
                                    // block is patched before the block is written. This happens
                                    // only when the block starts at column 2 or beyond and the
                                    // pixel just left of it is empty.
                                    if (tgtX_CorrectionTrans > 1)
                                    {
                                        byte[] tgtData1 = new byte[srcDataset.RasterCount];
                                        targetDataset.ReadRaster(tgtX_CorrectionTrans - 1, tgtY_CorrectionTrans, 1, 1, tgtData1,
                                            1, 1, srcDataset.RasterCount, bandmap, 0, 0, 0);
                                        if (isNodata(tgtData1))
                                        {
                                            if (!((tgtX_CorrectionTrans - 2) < 0))
                                            {
                                                // The pixel two columns left supplies the values,
                                                // and only when it is itself valid.
                                                targetDataset.ReadRaster(tgtX_CorrectionTrans - 2, tgtY_CorrectionTrans, 1, 1, tgtData1, 1, 1, srcDataset.RasterCount, bandmap, 0, 0, 0);
                                                if (!isNodata(tgtData1))
                                                {
                                                    // The copy goes into the one empty pixel only. The
                                                    // block write that follows starts at
                                                    // tgtX_CorrectionTrans and does not touch it.
                                                    targetDataset.WriteRaster(tgtX_CorrectionTrans - 1, tgtY_CorrectionTrans, 1, 1, tgtData1, 1, 1, srcDataset.RasterCount, bandmap, 0, 0, 0);
                                                }
                                            }
                                        }
                                    }
                                }
                                //读取要素层
                                byte[] srcData = new byte[srcDataset.RasterCount * tgtXSpan * tgtYSpan];
                                // Reads the block from every source band at full resolution into
                                // one byte buffer. All spacing arguments are 0, so GDAL uses its
                                // default packed layout.
                                srcDataset.ReadRaster(xSrc, ySrc, tgtXSpan, tgtYSpan, srcData, tgtXSpan, tgtYSpan, srcDataset.RasterCount, bandmap, 0, 0, 0);
                                //按波段写入数据
                                if (srcDataset.RasterCount == 1)
                                {
                                    //逐像素替换为对应波段色彩值
                                    ColorTable sourceColorTable = srcDataset.GetRasterBand(1).GetRasterColorTable();

                                    // Per-band output buffers are allocated at the full source
                                    // size. Only their first span-by-span entries are filled and
                                    // written, because WriteRaster is given the block's buffer
                                    // size.
                                    byte[] data1 = new byte[xSize * ySize];
                                    byte[] data2 = new byte[xSize * ySize];
                                    byte[] data3 = new byte[xSize * ySize];
                                    byte[] data4 = new byte[xSize * ySize];
                                    // Expands each palette index through the colour table, with
                                    // components c1 to c4 going to bands 1 to 4. GetColorEntry is
                                    // called once per pixel.
                                    for (int i = 0; i < srcData.Length; i++)
                                    {
                                        byte data = srcData[i];
                                        // A grey image without a colour table keeps its value in
                                        // the three colour bands and is opaque.
                                        if (sourceColorTable == null)
                                        {
                                            data1[i] = data2[i] = data3[i] = data;
                                            data4[i] = 255;
                                            continue;
                                        }
                                        // The palette index is the byte value itself, so at most
                                        // 256 entries are reachable.
                                        ColorEntry sourceColorEntry = sourceColorTable.GetColorEntry(data);
                                        data1[i] = (byte)(sourceColorEntry.c1);
                                        data2[i] = (byte)(sourceColorEntry.c2);
                                        data3[i] = (byte)(sourceColorEntry.c3);
                                        data4[i] = (byte)(sourceColorEntry.c4);
                                    }

                                    // All four bands are written because the output was created
                                    // with four bands for single-band sources.
                                    targetDataset.GetRasterBand(1).WriteRaster(tgtX_CorrectionTrans, tgtY_CorrectionTrans, tgtXSpan, tgtYSpan, data1, tgtXSpan, tgtYSpan, 0, 0);
                                    targetDataset.GetRasterBand(2).WriteRaster(tgtX_CorrectionTrans, tgtY_CorrectionTrans, tgtXSpan, tgtYSpan, data2, tgtXSpan, tgtYSpan, 0, 0);
                                    targetDataset.GetRasterBand(3).WriteRaster(tgtX_CorrectionTrans, tgtY_CorrectionTrans, tgtXSpan, tgtYSpan, data3, tgtXSpan, tgtYSpan, 0, 0);
                                    targetDataset.GetRasterBand(4).WriteRaster(tgtX_CorrectionTrans, tgtY_CorrectionTrans, tgtXSpan, tgtYSpan, data4, tgtXSpan, tgtYSpan, 0, 0);
                                }
                                else
                                {
                                    //写入目标文件
                                    targetDataset.WriteRaster(tgtX_CorrectionTrans, tgtY_CorrectionTrans, tgtXSpan, tgtYSpan,
                                        srcData, tgtXSpan, tgtYSpan, srcDataset.RasterCount, bandmap, 0, 0, 0);
                                }

                            }
                            catch (Exception ex)
                            {
                                // A failing block is logged at error level and skipped. The loop
                                // continues, so the output can end with unwritten blocks instead
                                // of the whole call failing.
                                _logs.AddLog(ex.Message, ex, LogLevel.Error);
                            }
                        }
                    }

                    // Averaging pass over the whole output, one pixel at a time. Each empty pixel
                    // takes the per-band mean of its valid left, upper, right and lower neighbours
                    // when there are at least two of them.
                    if (isFixNoDataScattered)
                    {
                        blockSpan = 1;
                        for (int ySrc = 0; ySrc < tgtYSize; ySrc += blockSpan)
                        {
                            if (Progress != null)
                                Progress(filePath, new ProgressEventArgs((float)ySrc / (float)tgtYSize));

                            for (int xSrc = 0; xSrc < tgtXSize; xSrc += blockSpan)
                            {
                                // Reads only as many bands as the source has, through bandmap. For
                                // a single-band source only output band 1 is tested, so a pixel is
                                // empty when that band is 0.
                                byte[] data = new byte[srcDataset.RasterCount];
                                targetDataset.ReadRaster(xSrc, ySrc, 1, 1, data, 1, 1, srcDataset.RasterCount, bandmap, 0, 0, 0);

                                if (!isNodata(data))
                                    continue;

                                // Neighbour buffers outside the raster are never read and stay all
                                // zero, so neighbours past the edge count as empty.
                                byte[] data1 = new byte[srcDataset.RasterCount];
                                byte[] data2 = new byte[srcDataset.RasterCount];
                                byte[] data3 = new byte[srcDataset.RasterCount];
                                byte[] data4 = new byte[srcDataset.RasterCount];
                                if ((xSrc - 1) >= 0)
                                    targetDataset.ReadRaster(xSrc - 1, ySrc, 1, 1, data1, 1, 1, srcDataset.RasterCount, bandmap, 0, 0, 0);
                                if ((ySrc - 1) >= 0)
                                    targetDataset.ReadRaster(xSrc, ySrc - 1, 1, 1, data2, 1, 1, srcDataset.RasterCount, bandmap, 0, 0, 0);
                                if ((xSrc + 1) < tgtXSize)
                                    targetDataset.ReadRaster(xSrc + 1, ySrc, 1, 1, data3, 1, 1, srcDataset.RasterCount, bandmap, 0, 0, 0);
                                if ((ySrc + 1) < tgtYSize)
                                    targetDataset.ReadRaster(xSrc, ySrc + 1, 1, 1, data4, 1, 1, srcDataset.RasterCount, bandmap, 0, 0, 0);

                                // Only the valid neighbours take part in the mean.
                                List<byte[]> datas = new List<byte[]>();
                                if (!isNodata(data1))
                                    datas.Add(data1);
                                if (!isNodata(data2))
                                    datas.Add(data2);
                                if (!isNodata(data3))
                                    datas.Add(data3);
                                if (!isNodata(data4))
                                    datas.Add(data4);

                                // A pixel with just one valid neighbour stays empty. Pixels filled
                                // earlier in this row-by-row sweep are read back as valid
                                // neighbours, so filling can spread right and down within one
                                // pass.
                                if (datas.Count > 1)
                                {
                                    data = new byte[srcDataset.RasterCount];

                                    for (int i = 0; i < srcDataset.RasterCount; i++)
                                    {
                                        int val = 0;
                                        foreach (var ary in datas)
                                        {
                                            val += (int)ary[i];
                                        }
                                        // Sums the neighbours as integers, divides, and truncates
                                        // with the byte cast. Values 100 and 51 give 151 / 2 =
                                        // 75.5, which is stored as 75.
                                        data[i] = (byte)(val / (double)datas.Count);
                                    }

                                    targetDataset.WriteRaster(xSrc, ySrc, 1, 1, data, 1, 1, srcDataset.RasterCount, bandmap, 0, 0, 0);
                                }
                            }
                        }
                    }
                    //设置白边
                    if (Settings.Default.IsSetNoData)
                    {
                        // Marks the value 0 as no-data on the first three bands, matching
                        // isNodata's treatment of zero. Band 4, when present, gets no no-data
                        // value.
                        targetDataset.GetRasterBand(1).SetNoDataValue(0);
                        targetDataset.GetRasterBand(2).SetNoDataValue(0);
                        targetDataset.GetRasterBand(3).SetNoDataValue(0);
                    }
                }

                // The final progress report comes before the flush and the world-file write.
                if (Progress != null)
                    Progress(filePath, new ProgressEventArgs(1));

                //刷新缓冲区
                targetDataset.FlushCache();

                // The world file mirrors the geotransform used for this output, so reading it back
                // with getGeotransformFromWorldFile restores the same six numbers. On the copy
                // path that is the source's geotransform.
                storeGeotransformToWorldFile(filePath, newGeotransform);

                // The returned dataset is still open, with its cache flushed.
                return targetDataset;
            }
            catch (Exception ex)
            {
                // On failure the half-written target is closed before the exception is rethrown,
                // so the public Write can delete the file and retry.
                if (targetDataset != null)
                    targetDataset.Dispose();
                throw ex;
            }
            finally
            {
                // Only the source is closed here; the caller owns the returned dataset.
                if (srcDataset != null)
                    srcDataset.Dispose();
            }
        }
        /// <summary>
        /// 查找有效的数据
        /// </summary>
        /// <param name="rasterDs"></param>
        private void findEffectivePixel(Dataset rasterDs)
        {
            // Looks down the first and last columns for the first non-empty pixel below row 0,
            // keeping the row just above it in ul_y and ur_y. A non-empty pixel in row 0 itself is
            // passed over, and both values stay -1 when no such pixel exists.
            int xSize = rasterDs.RasterXSize;
            int ySize = rasterDs.RasterYSize;
            int[] bandmap = new int[rasterDs.RasterCount];
            for (int rIdx = 0; rIdx < rasterDs.RasterCount; rIdx++)
            {
                bandmap[rIdx] = rIdx + 1;
            }

            int ul_y = -1;
            for (int y = 0; y < ySize; y++)
            {
                byte[] data = new byte[rasterDs.RasterCount];
                rasterDs.ReadRaster(0, y, 1, 1, data, 1, 1, rasterDs.RasterCount, bandmap, 0, 0, 0);
                if (!isNodata(data))
                {
                    if (y > 0)
                    {
                        ul_y = y - 1;
                        break;
                    }
                }
            }

            int ur_y = -1;
            for (int y = 0; y < ySize; y++)
            {
                byte[] data = new byte[rasterDs.RasterCount];
                rasterDs.ReadRaster(xSize - 1, y, 1, 1, data, 1, 1, rasterDs.RasterCount, bandmap, 0, 0, 0);
                if (!isNodata(data))
                {
                    if (y > 0)
                    {
                        ur_y = y - 1;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// 抽后四个点根据情况进行去白边
        /// </summary>
        /// <param name="rasterDs"></param>
        /// <param name="geotransform"></param>
        /// <param name="targetFilePath"></param>
        /// <param name="options"></param>
        private void scatterFixNodata(Dataset rasterDs, double[] geotransform, string targetFilePath, string[] options)
        {
            // Finds four corner pixels of the valid area. When they describe a rectangle smaller
            // than the raster, it writes that inner rectangle to targetFilePath with a shifted
            // geotransform and a world file. Every scan reads one pixel at a time through
            // ReadRaster.
            int xSize = rasterDs.RasterXSize;
            int ySize = rasterDs.RasterYSize;
            int[] bandmap = new int[rasterDs.RasterCount];
            for (int rIdx = 0; rIdx < rasterDs.RasterCount; rIdx++)
            {
                bandmap[rIdx] = rIdx + 1;
            }

            //从左至右，从上到下
            int[] leftUpPoint = new int[2];
            // Corners are {x, y} pixel positions. One that no scan finds stays {0, 0}.
            int[] rightUpPoint = new int[2];
            int[] leftDownPoint = new int[2];
            int[] rightDownPoint = new int[2];

            //扫描左边，获取左上顶点
            bool isGetleftUpPoint = false;
            // Left-up corner: columns from the left, each read top to bottom, taking the first
            // valid pixel whose left and upper neighbours are empty. Neighbours off the raster
            // stay zero arrays and count as empty.
            for (int x = 0; x < xSize; x++)
            {
                for (int y = 0; y < ySize; y++)
                {
                    byte[] data = new byte[rasterDs.RasterCount];
                    rasterDs.ReadRaster(x, y, 1, 1, data, 1, 1, rasterDs.RasterCount, bandmap, 0, 0, 0);
                    //如果不是空白区域
                    if (!isNodata(data))
                    {
                        byte[] data1 = new byte[rasterDs.RasterCount];
                        byte[] data2 = new byte[rasterDs.RasterCount];
                        if ((x - 1) >= 0)
                            rasterDs.ReadRaster(x - 1, y, 1, 1, data1, 1, 1, rasterDs.RasterCount, bandmap, 0, 0, 0);
                        if ((y - 1) >= 0)
                            rasterDs.ReadRaster(x, y - 1, 1, 1, data2, 1, 1, rasterDs.RasterCount, bandmap, 0, 0, 0);
                        //并且紧挨此像元的左侧和上侧是空白区域
                        if (isNodata(data1) && isNodata(data2))
                        {
                            leftUpPoint = new int[] { x, y };
                            isGetleftUpPoint = true;
                            break;
                        }
                    }
                }

                if (isGetleftUpPoint)
                    break;
            }

            //扫描上边，获取右上顶点
            bool isGetrightUpPoint = false;

            // Right-up corner: rows from the top, each read right to left, taking the first valid
            // pixel with empty neighbours above and to the right.
            for (int y = 0; y < ySize; y++)
            {
                for (int x = xSize - 1; x >= 0; x--)
                {
                    byte[] data = new byte[rasterDs.RasterCount];
                    rasterDs.ReadRaster(x, y, 1, 1, data, 1, 1, rasterDs.RasterCount, bandmap, 0, 0, 0);
                    //如果不是空白区域
                    if (!isNodata(data))
                    {
                        byte[] data1 = new byte[rasterDs.RasterCount];
                        byte[] data2 = new byte[rasterDs.RasterCount];
                        if ((y - 1) >= 0)
                            rasterDs.ReadRaster(x, y - 1, 1, 1, data1, 1, 1, rasterDs.RasterCount, bandmap, 0, 0, 0);
                        if ((x + 1) < xSize)
                            rasterDs.ReadRaster(x + 1, y, 1, 1, data2, 1, 1, rasterDs.RasterCount, bandmap, 0, 0, 0);
                        //并且紧挨此像元的上侧和右侧是空白区域
                        if (isNodata(data2) && isNodata(data1))
                        {
                            rightUpPoint = new int[] { x, y };
                            isGetrightUpPoint = true;
                            break;
                        }
                    }
                }

                if (isGetrightUpPoint)
                    break;
            }

            //扫描下边，获取左下顶点
            bool isGetleftDownPoint = false;
            // Left-down corner: rows from the bottom, each read left to right, taking the first
            // valid pixel with empty neighbours to the left and below.
            for (int y = ySize - 1; y >= 0; y--)
            {
                for (int x = 0; x < xSize; x++)
                {
                    byte[] data = new byte[rasterDs.RasterCount];
                    rasterDs.ReadRaster(x, y, 1, 1, data, 1, 1, rasterDs.RasterCount, bandmap, 0, 0, 0);
                    //如果不是空白区域
                    if (!isNodata(data))
                    {
                        byte[] data1 = new byte[rasterDs.RasterCount];
                        byte[] data2 = new byte[rasterDs.RasterCount];
                        if ((x - 1) >= 0)
                            rasterDs.ReadRaster(x - 1, y, 1, 1, data1, 1, 1, rasterDs.RasterCount, bandmap, 0, 0, 0);
                        if ((y + 1) < ySize)
                            rasterDs.ReadRaster(x, y + 1, 1, 1, data2, 1, 1, rasterDs.RasterCount, bandmap, 0, 0, 0);
                        //并且紧挨此像元的左侧和下侧是空白区域
                        if (isNodata(data1) && isNodata(data2))
                        {
                            leftDownPoint = new int[] { x, y };
                            isGetleftDownPoint = true;
                            break;
                        }
                    }
                }

                if (isGetleftDownPoint)
                    break;
            }

            //扫描右边，获取右下顶点
            bool isGetrightDownPoint = false;
            // Right-down corner: columns from the right, each read bottom to top, taking the first
            // valid pixel with empty neighbours to the right and below.
            for (int x = xSize - 1; x >= 0; x--)
            {
                for (int y = ySize - 1; y >= 0; y--)
                {
                    byte[] data = new byte[rasterDs.RasterCount];
                    rasterDs.ReadRaster(x, y, 1, 1, data, 1, 1, rasterDs.RasterCount, bandmap, 0, 0, 0);
                    //如果不是空白区域
                    if (!isNodata(data))
                    {
                        byte[] data1 = new byte[rasterDs.RasterCount];
                        byte[] data2 = new byte[rasterDs.RasterCount];
                        if ((x + 1) < xSize)
                            rasterDs.ReadRaster(x + 1, y, 1, 1, data1, 1, 1, rasterDs.RasterCount, bandmap, 0, 0, 0);
                        if ((y + 1) < ySize)
                            rasterDs.ReadRaster(x, y + 1, 1, 1, data2, 1, 1, rasterDs.RasterCount, bandmap, 0, 0, 0);
                        //并且紧挨此像元的右侧和下侧是空白区域
                        if (isNodata(data1) && isNodata(data2))
                        {
                            rightDownPoint = new int[] { x, y };
                            isGetrightDownPoint = true;
                            break;
                        }
                    }
                }

                if (isGetrightDownPoint)
                    break;
            }

            //计算有效区域的长宽
            int newXSize = Math.Min(rightUpPoint[0], rightDownPoint[0]) - Math.Max(leftUpPoint[0], leftDownPoint[0]) + 1;
            // The kept rectangle lies inside all four corners. For left-up (3,10), left-down
            // (5,90), right-up (95,2) and right-down (97,88), columns run from 5 to 95, giving 91,
            // and rows from 10 to 88, giving 79.
            int newYSize = Math.Min(leftDownPoint[1], rightDownPoint[1]) - Math.Max(leftUpPoint[1], rightUpPoint[1]) + 1;
            // Nothing is written when the rectangle covers the whole raster in both directions.
            if (newXSize < xSize || newYSize < ySize)
            {
                int xStart = Math.Max(leftUpPoint[0], leftDownPoint[0]);
                int yStart = Math.Max(leftUpPoint[1], rightUpPoint[1]);
                // The copy keeps pixel size and rotation; only the origin moves, by xStart columns
                // and yStart rows.
                double[] newGeotransform = (double[])geotransform.Clone();
                newGeotransform[0] = geotransform[0] + geotransform[1] * xStart;
                newGeotransform[3] = geotransform[3] + geotransform[5] * yStart;

                //创建去白边后的影像文件
                Driver driver = Gdal.GetDriverByName(_formatName);
                var dataType = rasterDs.GetRasterBand(1).DataType;
                // The output has the source's band count and band 1's data type.
                Dataset targetDataset = driver.Create(targetFilePath, newXSize, newYSize, rasterDs.RasterCount, dataType, options);
                targetDataset.SetGeoTransform(newGeotransform);

                // Copies one pixel per read and write, for every pixel of the rectangle.
                int blockSpan = 1;
                for (int y = 0; y < newYSize; y += blockSpan)
                {
                    for (int x = 0; x < newXSize; x += blockSpan)
                    {
                        byte[] data = new byte[rasterDs.RasterCount];
                        rasterDs.ReadRaster(xStart + x, yStart + y, 1, 1, data, 1, 1, rasterDs.RasterCount, bandmap, 0, 0, 0);
                        targetDataset.WriteRaster(x, y, 1, 1, data, 1, 1, rasterDs.RasterCount, bandmap, 0, 0, 0);
                    }
                }

                //刷新缓冲区
                targetDataset.FlushCache();
                // This output is closed here, and no projection is set on it, so its world file
                // carries the georeferencing.
                targetDataset.Dispose();

                storeGeotransformToWorldFile(targetFilePath, newGeotransform);
            }
        }
        /// <summary>
        /// 合并栅格数据
        /// </summary>
        /// <param name="targetFilePath"></param>
        /// <param name="sourceFilePaths"></param>
        /// <param name="coordTrans"></param>
        /// <returns></returns>
        public override Dataset Merge(string targetFilePath, List<string> sourceFilePaths, CoordTrans coordTrans = null)
        {
            // Same retry as Write. A failed first attempt has its output and world file removed,
            // and the private Merge runs again with isCompress false; a second failure propagates.
            try
            {
                return Merge(targetFilePath, sourceFilePaths, true, coordTrans);
            }
            catch
            {
                if (System.IO.File.Exists(targetFilePath))
                    System.IO.File.Delete(targetFilePath);

                string worldFile = worldFilePath(targetFilePath);
                if (System.IO.File.Exists(worldFile))
                    System.IO.File.Delete(worldFile);

                return Merge(targetFilePath, sourceFilePaths, false, coordTrans);
            }
        }

        /// <summary>
        /// Builds one mosaic on the finest grid among the sources. Sources are opened and measured
        /// first, the output is created, then each source is written and disposed in dictionary
        /// enumeration order. Where sources overlap, the later write wins.
        /// </summary>
        private Dataset Merge(string filePath, List<string> sourceFilePaths, bool isCompress, CoordTrans coordTrans = null)
        {
            if (Progress != null)
                Progress(filePath, new ProgressEventArgs(0));

            // lefts gathers every corner X value and ups every corner Y value. downs gathers pixel
            // widths and rights gathers absolute pixel heights, each as named here.
            List<double> lefts = new List<double>();
            List<double> rights = new List<double>();
            List<double> ups = new List<double>();
            List<double> downs = new List<double>();
            // Sum of source heights, used only as the progress denominator. With sources 300 and
            // 700 rows high, starting the second one reports 0.3.
            int mergedHeight = 0;

            int maxBandCount = 0;
            Gdal.AllRegister();
            //待合并数据集，影像及对应的地理坐标数组集合
            Dictionary<Dataset, double[]> srcDatasets = new Dictionary<Dataset, double[]>();
            foreach (var sourceFilePath in sourceFilePaths)
            {
                // Sources without a world file are skipped silently and take no part in the
                // extent, the band count or the output.
                if (!isWorldFileExist(sourceFilePath))
                    continue;

                //读取各个影像文件地理坐标和大小数组
                var srcDataset = Gdal.Open(sourceFilePath, Access.GA_ReadOnly);
                var xSize = srcDataset.RasterXSize;
                var ySize = srcDataset.RasterYSize;
                mergedHeight += ySize;
                var geotransform = getGeotransformFromWorldFile(sourceFilePath);
                if (geotransform == null)
                    srcDataset.GetGeoTransform(geotransform);
                int bandCount = srcDataset.RasterCount;
                // A single-band source counts as four bands, so any single-band input makes the
                // mosaic at least four bands wide.
                if (bandCount == 1)
                    bandCount = 4;
                maxBandCount = Math.Max(maxBandCount, bandCount);
                srcDatasets.Add(srcDataset, geotransform);

                //获取各个影像文件地理坐标包含的X、Y值范围列阵
                var leftUpPoint = new Point(geotransform[0], geotransform[3]);
                var rightUpPoint = new Point(geotransform[0] + geotransform[1] * xSize, geotransform[3]);
                var leftDownPoint = new Point(geotransform[0], geotransform[3] + geotransform[5] * ySize);
                var rightDownPoint = new Point(geotransform[0] + geotransform[1] * xSize + geotransform[2] * ySize,
                    geotransform[3] + geotransform[4] * xSize + geotransform[5] * ySize);
                lefts.Add(leftUpPoint.X);
                lefts.Add(rightUpPoint.X);
                lefts.Add(leftDownPoint.X);
                lefts.Add(rightDownPoint.X);
                ups.Add(leftUpPoint.Y);
                ups.Add(rightUpPoint.Y);
                ups.Add(leftDownPoint.Y);
                ups.Add(rightDownPoint.Y);

                //获取各个影像文件的分辨率
                downs.Add(geotransform[1]);
                rights.Add(Math.Abs(geotransform[5]));
            }

            #region 生成合并输出的影像文件

            //从地理坐标数组集合获取最大地理坐标范围
            double tgtLeft = lefts.Min();
            // The X range comes from the minimum and maximum of lefts. For Y, tgtUp is the
            // smallest value and tgtDown the largest, so tgtDown is the top edge used as the
            // origin below. With every source skipped, lefts is empty and Min throws
            // InvalidOperationException.
            double tgtRight = lefts.Max();
            double tgtUp = ups.Min();
            double tgtDown = ups.Max();
            double tgtWidth = tgtRight - tgtLeft;
            double tgtHeight = tgtDown - tgtUp;
            //计算要生成的影像文件大小
            int tgtXSize = (int)((tgtRight - tgtLeft) / downs.Min() + 0.5);
            // Pixel counts divide the extent by the finest pixel width and height, rounding by
            // adding 0.5 before truncation. A 2000-unit width at pixel width 0.5 gives 4000
            // columns.
            int tgtYSize = (int)((tgtDown - tgtUp) / rights.Min() + 0.5);

            //获取影像文件通道信息
            var firstDataset = srcDatasets.First().Key;
            // Band 1 of the first stored source sets the data type of every output band.
            var dataType = firstDataset.GetRasterBand(1).DataType;
            string[] options = null;
            if (!isCompress)
                options = new string[] { "INTERLEAVE=PIXEL" };
            else
                options = new string[] { "INTERLEAVE=PIXEL" };
            //创建影像文件
            var driver = Gdal.GetDriverByName(_formatName);
            // The dataset is created before the try, so a Create failure leaves nothing to dispose
            // here. The public Merge still deletes any file and retries.
            var targetDataset = driver.Create(filePath, tgtXSize, tgtYSize, maxBandCount, dataType, options);

            try
            {
                double[] geotransform = new double[6];
                geotransform[0] = tgtLeft;
                geotransform[3] = tgtDown;
                // Pixel size is recomputed as extent over pixel count, so it can differ slightly
                // from the finest source size because of the rounding above. Height is negative to
                // match the top-left origin.
                geotransform[1] = tgtWidth / tgtXSize;
                geotransform[5] = -tgtHeight / tgtYSize;

                targetDataset.SetGeoTransform(geotransform);
                if (coordTrans != null && coordTrans.ToCoordinateSystem != null && coordTrans.ToCoordinateSystem.Info != null)
                {
                    targetDataset.SetProjection(coordTrans.ToCoordinateSystem.Info.WKT);
                }

                // Rows of sources already written, used for the progress fraction.
                int hasWroteHeight = 0;
                //读写待合并的影像文件
                foreach (KeyValuePair<Dataset, double[]> pair in srcDatasets)
                {
                    var srcDataset = pair.Key;
                    var srcGeoTransform = pair.Value;
                    //计算待合并影像文件在目标合并文件中的offset
                    Point srcLeftUpPoint = new Point(srcGeoTransform[0], srcGeoTransform[3]);
                    // Placement is in target pixels, rounded; a source at a coarser resolution is
                    // scaled by xScale and yScale to the target grid, which uses the finest one.
                    int xOffset = (int)Math.Round((srcLeftUpPoint.X - tgtLeft) / geotransform[1]);
                    // Example with origin (0, 2000) and pixel size 1: a source whose corner is
                    // (1000, 1500) lands at column 1000 and row (1500 − 2000) / −1 = 500.
                    int yOffset = (int)Math.Round((srcLeftUpPoint.Y - tgtDown) / geotransform[5]);
                    // A source with pixel width 2 on a grid of width 1 has xScale 2, so its
                    // 100-pixel block becomes 200 target pixels wide.
                    double xScale = srcGeoTransform[1] / geotransform[1], yScale = srcGeoTransform[5] / geotransform[5];

                    //按波段数组
                    int[] bandmap = new int[srcDataset.RasterCount];
                    for (int rIdx = 0; rIdx < srcDataset.RasterCount; rIdx++)
                    {
                        bandmap[rIdx] = rIdx + 1;
                    }

                    //读写栅格数据
                    var srcXSize = srcDataset.RasterXSize;
                    var srcYSize = srcDataset.RasterYSize;
                    // Source blocks are 1024 by 1024 pixels, and each is read and written once.
                    int blockSpan = 1024;
                    for (int ySrc = 0; ySrc < srcYSize; ySrc += blockSpan)
                    {
                        if (Progress != null)
                            Progress(filePath, new ProgressEventArgs(((float)hasWroteHeight + ySrc) / (float)mergedHeight));

                        for (int xSrc = 0; xSrc < srcXSize; xSrc += blockSpan)
                        {
                            int spanX = blockSpan;
                            int spanY = blockSpan;
                            // The last partial block is cut to the source's edge here; its window in
                            // the target, below, is kept inside the target.
                            if ((ySrc + blockSpan) > srcYSize)
                            {
                                // The span is also cut if the unscaled position yOffset + ySrc
                                // would run past the target. The scaled window is capped again
                                // below.
                                spanY = srcYSize - ySrc;
                                if (spanY > (tgtYSize - (yOffset + ySrc)))
                                    spanY = tgtYSize - (yOffset + ySrc);
                            }
                            if ((xSrc + blockSpan) > srcXSize)
                            {
                                spanX = srcXSize - xSrc;
                                if (spanX > (tgtXSize - (xOffset + xSrc)))
                                    spanX = tgtXSize - (xOffset + xSrc);
                            }
                            // The block's window in the target, in target pixels: from here on spanX and
                            // spanY are its size there, and reading the source block into a buffer of
                            // that size resamples it.
                            int srcSpanX = spanX, srcSpanY = spanY;
                            // Window ends are the rounded scaled block ends, capped at the output
                            // size. With xOffset 10, xScale 2, xSrc 0 and srcSpanX 100, tgtX is 10
                            // and spanX is min(210, tgtXSize) − 10.
                            int tgtX = xOffset + (int)Math.Round(xSrc * xScale), tgtY = yOffset + (int)Math.Round(ySrc * yScale);
                            spanX = Math.Min(xOffset + (int)Math.Round((xSrc + srcSpanX) * xScale), tgtXSize) - tgtX;
                            spanY = Math.Min(yOffset + (int)Math.Round((ySrc + srcSpanY) * yScale), tgtYSize) - tgtY;
                            // Single-band sources are read already resampled to the target window,
                            // then expanded through the colour table as in Write.
                            if (srcDataset.RasterCount == 1)
                            {
                                //原始数据
                                byte[] srcData = new byte[srcDataset.RasterCount * spanX * spanY];
                                srcDataset.ReadRaster(xSrc, ySrc, srcSpanX, srcSpanY, srcData, spanX, spanY, srcDataset.RasterCount, bandmap, 0, 0, 0);

                                //逐像素替换为对应波段色彩值
                                ColorTable sourceColorTable = srcDataset.GetRasterBand(1).GetRasterColorTable();

                                byte[] data1 = new byte[spanX * spanY];
                                byte[] data2 = new byte[spanX * spanY];
                                byte[] data3 = new byte[spanX * spanY];
                                byte[] data4 = new byte[spanX * spanY];

                                // The buffer holds one entry per target pixel, spanX × spanY, so
                                // data1 to data4 match it index for index.
                                for (int i = 0; i < srcData.Length; i++)
                                {
                                    byte data = srcData[i];
                                    // A grey image without a colour table keeps its value in the
                                    // three colour bands and is opaque.
                                    if (sourceColorTable == null)
                                    {
                                        data1[i] = data2[i] = data3[i] = data;
                                        data4[i] = 255;
                                        continue;
                                    }
                                    ColorEntry sourceColorEntry = sourceColorTable.GetColorEntry(data);
                                    data1[i] = (byte)(sourceColorEntry.c1);
                                    data2[i] = (byte)(sourceColorEntry.c2);
                                    data3[i] = (byte)(sourceColorEntry.c3);
                                    data4[i] = (byte)(sourceColorEntry.c4);
                                }

                                // Each band write is gated on the mosaic band count. That count is
                                // at least four whenever a single-band source is present, so all
                                // four bands are written.
                                if (maxBandCount >= 1)
                                    targetDataset.GetRasterBand(1).WriteRaster(tgtX, tgtY, spanX, spanY, data1, spanX, spanY, 0, 0);
                                if (maxBandCount >= 2)
                                    targetDataset.GetRasterBand(2).WriteRaster(tgtX, tgtY, spanX, spanY, data2, spanX, spanY, 0, 0);
                                if (maxBandCount >= 3)
                                    targetDataset.GetRasterBand(3).WriteRaster(tgtX, tgtY, spanX, spanY, data3, spanX, spanY, 0, 0);
                                if (maxBandCount >= 4)
                                    targetDataset.GetRasterBand(4).WriteRaster(tgtX, tgtY, spanX, spanY, data4, spanX, spanY, 0, 0);
                            }
                            else
                            {
                                //将原始影像读取并写入目标影像，逐波段进行
                                foreach (var b in bandmap)
                                {
                                    // Multi-band sources are copied band by band to the same band
                                    // numbers, each resampled by GDAL from the source block to the
                                    // target window.
                                    byte[] srcData = new byte[spanX * spanY];
                                    srcDataset.GetRasterBand(b).ReadRaster(xSrc, ySrc, srcSpanX, srcSpanY, srcData, spanX, spanY, 0, 0);
                                    targetDataset.GetRasterBand(b).WriteRaster(tgtX, tgtY, spanX, spanY, srcData, spanX, spanY, 0, 0);
                                }
                                //farward fillter: fill the rest of bands with no-data
                                for (int i = srcDataset.RasterCount + 1; i <= maxBandCount; i++)
                                {
                                    // Output bands the source lacks are filled with 255 over the
                                    // block, for example band 4 of a three-band source placed
                                    // among four-band sources.
                                    byte[] srcData = new byte[spanX * spanY];
                                    for (int j = 0; j < srcData.Length; j++)
                                    {
                                        srcData[j] = 255;
                                    }
                                    targetDataset.GetRasterBand(i).WriteRaster(tgtX, tgtY, spanX, spanY, srcData, spanX, spanY, 0, 0);
                                }
                            }
                        }
                    }

                    // Advances the progress base by this source's full height, then closes the
                    // source; the mosaic keeps only what was written.
                    hasWroteHeight += srcYSize;
                    srcDataset.Dispose();
                }

                //设置白边
                if (Settings.Default.IsSetNoData)
                {
                    // Same no-data marking as Write, on bands 1 to 3.
                    targetDataset.GetRasterBand(1).SetNoDataValue(0);
                    targetDataset.GetRasterBand(2).SetNoDataValue(0);
                    targetDataset.GetRasterBand(3).SetNoDataValue(0);
                }

                if (Progress != null)
                    Progress(filePath, new ProgressEventArgs(1));

                //刷新缓冲区
                targetDataset.FlushCache();

                // The returned mosaic stays open for the caller, and its world file carries the
                // grid used above.
                storeGeotransformToWorldFile(filePath, geotransform);

                return targetDataset;
            }
            catch (Exception ex)
            {
                // The target is closed and the rethrow lets the public Merge delete the partial
                // output and retry; on success the caller owns the returned mosaic.
                targetDataset.Dispose();
                throw ex;
            }
            #endregion
        }

        /// <summary>
        /// True only when the extension maps to a world-file extension and that file exists.
        /// </summary>
        private bool isWorldFileExist(string sourceRasterFile)
        {
            string worldFile = worldFilePath(sourceRasterFile);
            if (!string.IsNullOrWhiteSpace(worldFile))
            {
                if (System.IO.File.Exists(worldFile))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null when there is no world-file path or file. Otherwise it reads up to six
        /// lines, one number each, parsed with double.Parse under the current culture. A missing
        /// line leaves a zero, and a line that does not parse throws FormatException.
        /// </summary>
        private double[] getGeotransformFromWorldFile(string rasterFile)
        {
            string worldFile = worldFilePath(rasterFile);

            if (string.IsNullOrWhiteSpace(worldFile))
                return null;

            if (!System.IO.File.Exists(worldFile))
                return null;

            using (var reader = new System.IO.StreamReader(worldFile))
            {
                double[] tworld = new double[6];
                int count = 0;
                while (!reader.EndOfStream)
                {
                    tworld[count++] = double.Parse(reader.ReadLine());
                    if (count > 5)
                        break;
                }

                reader.Close();

                // Worked example with no rotation: values 2, 0, 0, −2, 101, 199 give origin X 101
                // − 1 = 100 and Y 199 + 1 = 200, pixel width 2 and height −2.
                double[] geotransform = new double[6];
                // Reorder to GDAL's geotransform layout: origin X and Y, pixel width and height,
                // and the rotation terms. A world file gives the centre of the top-left pixel, GDAL
                // its outer corner.
                geotransform[0] = tworld[4] - tworld[0] / 2 - tworld[2] / 2;
                geotransform[3] = tworld[5] - tworld[1] / 2 - tworld[3] / 2;
                geotransform[2] = tworld[1];
                geotransform[4] = tworld[2];
                geotransform[1] = tworld[0];
                geotransform[5] = tworld[3];
                return geotransform;
            }
        }

        /// <summary>
        /// Inverse of getGeotransformFromWorldFile. It writes pixel width, gt[2], gt[4] and pixel
        /// height, then the top-left pixel centre, so reading the file back gives the same
        /// geotransform. Nothing is written for an extension without a world-file mapping, and an
        /// existing file is overwritten.
        /// </summary>
        private void storeGeotransformToWorldFile(string rasterFile, double[] geotransform)
        {
            string worldFile = worldFilePath(rasterFile);
            if (!string.IsNullOrWhiteSpace(worldFile))
            {
                using (var writer = new System.IO.StreamWriter(worldFile))
                {
                    writer.WriteLine(geotransform[1]);
                    writer.WriteLine(geotransform[2]);
                    writer.WriteLine(geotransform[4]);
                    writer.WriteLine(geotransform[5]);
                    // Centre example: origin 100, pixel width 2 and gt[4] 0 give 101.
                    writer.WriteLine(geotransform[0] + geotransform[1] / 2 + geotransform[4] / 2);
                    writer.WriteLine(geotransform[3] + geotransform[2] / 2 + geotransform[5] / 2);
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// Records the four transformed source corners in a file beside the output with the same
        /// name and the .extent extension. Each line holds one "x,y" pair, in the order left-up,
        /// right-up, right-down, left-down.
        /// </summary>
        private void storeTransRasterPoint(string filePath, Point leftUpPoint, Point rightUpPoint, Point rightDownPoint, Point leftDownPoint)
        {
            string storeFile = System.IO.Path.ChangeExtension(filePath, ".extent");

            using (var writer = new System.IO.StreamWriter(storeFile))
            {
                writer.WriteLine(leftUpPoint.X.ToString() + "," + leftUpPoint.Y.ToString());
                writer.WriteLine(rightUpPoint.X.ToString() + "," + rightUpPoint.Y.ToString());
                writer.WriteLine(rightDownPoint.X.ToString() + "," + rightDownPoint.Y.ToString());
                writer.WriteLine(leftDownPoint.X.ToString() + "," + leftDownPoint.Y.ToString());
                writer.Close();
            }
        }

        /// <summary>
        /// Maps raster extensions to sidecar names case-insensitively: .tif and .tiff to .tfw, .jpg
        /// and .jpeg to .jpgw, .bmp to .bmpw, .png to .pngw. For example, map.TIF gives map.tfw.
        /// </summary>
        private string worldFilePath(string filePath)
        {
            var extension = System.IO.Path.GetExtension(filePath).ToUpper();

            string targetExtension = string.Empty;
            switch (extension)
            {
                case ".TIF":
                case ".TIFF":
                    targetExtension = ".tfw";
                    break;
                case ".JPG":
                case ".JPEG":
                    targetExtension = ".jpgw";
                    break;
                case ".BMP":
                    targetExtension = ".bmpw";
                    break;
                case ".PNG":
                    targetExtension = ".pngw";
                    break;
            }

            // Any other extension yields an empty string, which every caller here treats as having
            // no world file.
            if (targetExtension == string.Empty)
                return string.Empty;

            return System.IO.Path.ChangeExtension(filePath, targetExtension);
        }

        /// <summary>
        /// Rounds sizes above 256 to the nearest multiple of 256. Sizes up to 256, including zero
        /// and negatives, come back unchanged.
        /// </summary>
        private int correctToStandardSize(int size)
        {
            if (size <= 256)
                return size;

            if ((size % 256) != 0)
            {
                // Math.Round rounds halves to even by default, so 384 gives 512 and 640 also gives
                // 512, while 300 gives 256.
                size = (int)Math.Round((double)(size / 256.0)) * 256;
            }

            return size;
        }

        /// <summary>
        /// A pixel is empty when every band value is 0. Any positive byte makes it valid, and an
        /// empty array counts as empty.
        /// </summary>
        private bool isNodata(byte[] dataPointer)
        {
            for (int i = 0; i < dataPointer.Length; i++)
            {
                if (dataPointer[i] > 0)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Runs one point through coordTrans.TransCoord, carrying Z along. coordTrans must be
        /// non-null, which holds for every call in Write.
        /// </summary>
        private Point getTransedPointFromTT(Point srcPoint, CoordTrans coordTrans)
        {
            double x = 0;
            double y = 0;
            double z = 0;
            coordTrans.TransCoord(srcPoint.X, srcPoint.Y, srcPoint.Z, out x, out y, out z);

            var point = new Point(x, y, z);

            return point;
        }
        #endregion
    }
}
