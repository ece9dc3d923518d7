/*
 * Copies raster images through GDAL into files of the driver named at construction, in two ways.
 * Write either duplicates one source directly or maps its corners and 5×5-pixel blocks through a
 * coordinate transform into a new grid, then fills black gaps from their neighbours. Merge opens
 * several sources and paints each, rescaled, into one grid covering them all. Each image is
 * georeferenced by a world file beside it: GetParamFile picks its name, GetTransParam reads it
 * into GDAL geotransform order, and CreateParamFile writes the result back in the same layout.
 * Returned datasets stay open for the caller to dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using OSGeo.GDAL;

using VeldaVia.Coord;

namespace VeldaVia.IO
{
    /// <summary>
    /// 栅格数据写器 —— 支持影像裁切、拼接、格式转换
    /// </summary>
    public class RasterWriter : WriterBase
    {
        /// <summary>
        /// GDAL driver short name used to create every output, both in Write and Merge and in
        /// CutNodata; in Write the values "PNG" and "MRSID" also force the straight-copy path.
        /// </summary>
        private string _formatName;
        #region 构造
        /// <summary>
        /// With no argument the writer produces GeoTIFF through GDAL's "GTiff" driver; the name is
        /// not checked here, so an unknown driver only shows up when Write or Merge uses it.
        /// </summary>
        public RasterWriter(string formatName = "GTiff")
        {
            this._formatName = formatName;
            
        }
        #endregion

        #region Progress事件
        /// <summary>
        /// Raised with the output path and a fraction between 0 and 1, sometimes with a status
        /// text; handlers run on the calling thread between blocks.
        /// </summary>
        public override event ProgressEventHandler Progress;
        #endregion

        /// <summary>
        /// 写入 注意：只支持第一张地图为底部地图
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="sourceRasterFile"></param>
        /// <param name="coordTrans"></param>
        /// <returns></returns>
        public override Dataset Write(string filePath, string sourceRasterFile, CoordTrans coordTrans = null)
        {
            // Passes a null compression choice, so the transform path below creates its output
            // with the driver's default options.
            return Write(filePath, sourceRasterFile, null, coordTrans);
        }
        /// <summary>
        /// Writes sourceRasterFile to filePath and returns the open output dataset. isCompress is
        /// honoured only on the transform path: false asks for no compression, true for deflate on
        /// all CPUs, null for driver defaults.
        /// </summary>
        public Dataset Write(string filePath, string sourceRasterFile, bool? isCompress, CoordTrans coordTrans = null)
        {
            // At 4294967296 bytes (4 GiB) or more the compression choice is dropped, e.g. a 5 GiB
            // source with isCompress true still gets no COMPRESS option. FileInfo.Length throws
            // FileNotFoundException when the source does not exist.
            if (new System.IO.FileInfo(sourceRasterFile).Length >= 4294967296) isCompress = null;

            // Progress 0 is reported before the driver or the source is opened.
            if (null != Progress) Progress(filePath, new ProgressEventArgs(0));

            OSGeo.GDAL.Driver driver = Gdal.GetDriverByName(_formatName);
            string[] options = null;

            // The source is opened read-only and is disposed in the finally block at the end,
            // whichever branch runs.
            OSGeo.GDAL.Dataset srcDataset = OSGeo.GDAL.Gdal.Open(sourceRasterFile, OSGeo.GDAL.Access.GA_ReadOnly);

            // A world file beside the source is required, e.g. "scene.tif" needs "scene.tfw"; the
            // exception message carries only the expected extension, and is empty when the
            // source's extension has no world-file mapping.
            if (!HasParamFile(sourceRasterFile))
            {
                string ext = System.IO.Path.GetExtension(GetParamFile(sourceRasterFile));
                throw new FileNotFoundException(String.Format("需要{0}。", ext));
            }
            // Geotransform from the world file, already reordered into GDAL's six-value layout by
            // GetTransParam.
            double[] srcGeoTrans = GetTransParam(sourceRasterFile);
            if (null == srcGeoTrans) srcDataset.GetGeoTransform(srcGeoTrans);

            OSGeo.GDAL.Dataset dstDataset = null;
            try
            {
                // Overwritten in both branches; it is the transform later saved in the output's
                // world file.
                double[] dstGeoTrans = new double[6];

                // Straight copy when there is no transform, or the format is PNG or MRSID:
                // CreateCopy with strict set to 1 duplicates the source, options stays null so
                // isCompress has no effect, and the world file keeps the source's geotransform.
                // Every other case reaches the else branch, where coordTrans is never null.
                if (!(coordTrans != null && _formatName != "PNG") || _formatName == "MRSID")
                {
                    if (null != Progress) Progress(filePath, new ProgressEventArgs(0.01f));

                    dstGeoTrans = srcGeoTrans;
                    dstDataset = driver.CreateCopy(filePath, srcDataset, 1, options, null, null);
                }
                else
                {
                    // Compression options exist only on this path; false gives COMPRESS=NONE, true
                    // gives deflate with NUM_THREADS=ALL_CPUS, and null leaves options null.
                    if (isCompress != null)
                    {
                        if (!(bool)isCompress) options = new string[] { "COMPRESS=NONE" };
                        else options = new string[] { "COMPRESS=deflate", "NUM_THREADS=ALL_CPUS" };
                    }

                    string srcProjection = srcDataset.GetProjection();
                    int srcXSize = srcDataset.RasterXSize;
                    int srcYSize = srcDataset.RasterYSize;
                    // Band 1's data type is used for every output band, even when the source bands
                    // differ.
                    OSGeo.GDAL.DataType dataType = srcDataset.GetRasterBand(1).DataType;

                    // Corners follow X = gt0 + gt1·col + gt2·row and Y = gt3 + gt4·col + gt5·row;
                    // upper right and lower left use only the pixel-size terms, lower right also
                    // the rotation terms. Example: gt {500000, 10, 0, 4000000, 0, -10} and 100×50
                    // pixels give UL (500000, 4000000), UR (501000, 4000000), LL (500000,
                    // 3999500), LR (501000, 3999500).
                    Point srcULPoint = new Point(srcGeoTrans[0], srcGeoTrans[3], 0d);
                    Point srcURPoint = new Point(srcGeoTrans[0] + srcGeoTrans[1] * srcXSize, srcGeoTrans[3], 0d);
                    Point srcLLPoint = new Point(srcGeoTrans[0], srcGeoTrans[3] + srcGeoTrans[5] * srcYSize, 0d);
                    Point srcLRPoint = new Point(srcGeoTrans[0] + srcGeoTrans[1] * srcXSize + srcGeoTrans[2] * srcYSize, srcGeoTrans[3] + srcGeoTrans[4] * srcXSize + srcGeoTrans[5] * srcYSize, 0d);

                    // coordTrans is non-null on this branch, so the four corners are always moved
                    // into the target system before the box is measured.
                    if (coordTrans != null)
                    {
                        srcULPoint = TransPoint(srcULPoint, coordTrans);
                        srcURPoint = TransPoint(srcURPoint, coordTrans);
                        srcLLPoint = TransPoint(srcLLPoint, coordTrans);
                        srcLRPoint = TransPoint(srcLRPoint, coordTrans);


                        // Records the transformed footprint in a .res file beside the output, in
                        // the order upper left, upper right, lower right, lower left.
                        CreateBoxFile(filePath, srcULPoint, srcURPoint, srcLRPoint, srcLLPoint);
                    }

                    // The output box is the axis-aligned bounds of the four transformed corners,
                    // e.g. corner X values 10, 20, 12, 22 give left 10 and right 22.
                    double[] lefts = new double[] { srcULPoint.X, srcURPoint.X, srcLLPoint.X, srcLRPoint.X };
                    double[] ups = new double[] { srcULPoint.Y, srcURPoint.Y, srcLLPoint.Y, srcLRPoint.Y };

                    double dstLeft = lefts.Min();
                    double dstUp = ups.Max();
                    double dstRight = lefts.Max();
                    double dstDown = ups.Min();

                    double dstXRes = dstRight - dstLeft;
                    double dstYRes = dstUp - dstDown;

                    // Set true and never changed, so progress carries the background-processing
                    // text and the gap-filling pass after the block copy always runs.
                    bool isClassifiedImage = true;
                    // The output grid starts at the box's upper-left corner with the source pixel
                    // size and rotation; the block below replaces the pixel sizes.
                    dstGeoTrans[0] = dstLeft;
                    dstGeoTrans[3] = dstUp;
                    dstGeoTrans[1] = srcGeoTrans[1];
                    dstGeoTrans[5] = srcGeoTrans[5];
                    dstGeoTrans[2] = srcGeoTrans[2];
                    dstGeoTrans[4] = srcGeoTrans[4];

                    // Size before adjustment equals the source size; the transform block below
                    // always changes it on this branch.
                    int dstXSize = srcXSize;
                    int dstYSize = srcYSize;

                    if (coordTrans != null  )
                    {
                        // f scales the source pixel size in the estimate below: it divides it when
                        // going from geographic to projected coordinates and multiplies it the
                        // other way; a same-type transform does not use it.
                        double f = 104911.06531626540d;

                        // Same-type transforms, geographic to geographic or projected to
                        // projected: extra columns come from the horizontal drift between
                        // transformed LL and UL, extra rows from the vertical drift between UR and
                        // UL, each over the source pixel size. Example: drift 20 at pixel size 10
                        // gives 2 + 0.5 = 2.5, which Math.Round takes to 2 because it rounds
                        // halves to even.
                        if (!(coordTrans.FromCoordinateSystem.CoordinateSystemType != CoordinateSystemType.地理坐标系 || coordTrans.ToCoordinateSystem.CoordinateSystemType != CoordinateSystemType.地理坐标系)
                            || (coordTrans.FromCoordinateSystem.CoordinateSystemType == CoordinateSystemType.投影坐标系 && coordTrans.ToCoordinateSystem.CoordinateSystemType == CoordinateSystemType.投影坐标系)
                            )
                        {// 以X轴方向初略计算Y轴方向
                            dstXSize = srcXSize + (int)Math.Round(Math.Abs((srcLLPoint.X - srcULPoint.X) / srcGeoTrans[1]) + 0.5);
                            dstYSize = srcYSize + (int)Math.Round(Math.Abs((srcURPoint.Y - srcULPoint.Y) / srcGeoTrans[5]) + 0.5);
                        }
                        else if (coordTrans.FromCoordinateSystem.CoordinateSystemType == CoordinateSystemType.地理坐标系 && coordTrans.ToCoordinateSystem.CoordinateSystemType == CoordinateSystemType.投影坐标系)
                        {
                            // Geographic to projected: the drift is measured in projected units
                            // against the pixel size divided by f; absolute values keep both
                            // additions non-negative.
                            dstXSize = srcXSize + (int)Math.Round(Math.Abs((srcLLPoint.X - srcULPoint.X) / (srcGeoTrans[1] / f)) + 0.5);
                            dstYSize = srcYSize + (int)Math.Round(Math.Abs((srcURPoint.Y - srcULPoint.Y) / (srcGeoTrans[5] / f)) + 0.5);
                        }
                        else if (coordTrans.FromCoordinateSystem.CoordinateSystemType == CoordinateSystemType.投影坐标系 && coordTrans.ToCoordinateSystem.CoordinateSystemType == CoordinateSystemType.地理坐标系)
                        {
                            // Projected to geographic: the X quotient keeps its sign and the Y
                            // divisor alone is made positive, so a negative drift lowers the
                            // column or row count instead of raising it.
                            dstXSize = srcXSize + (int)Math.Round((srcLLPoint.X - srcULPoint.X) / (srcGeoTrans[1] * f) + 0.5);
                            dstYSize = srcYSize + (int)Math.Round((srcURPoint.Y - srcULPoint.Y) / Math.Abs(srcGeoTrans[5] * f) + 0.5);
                        }

                        // Keeps the estimated aspect ratio but pins the width to the source width.
                        // Example: source 1000 wide, estimate 1010×520: 1000 / 1010 × 520 =
                        // 514.85, + 0.5 = 515.35, so 515 rows and 1000 columns.
                        dstYSize = (int)Math.Round((double)srcXSize / dstXSize * dstYSize + 0.5);
                        dstXSize = srcXSize;

                        // Pixel size spreads the box over the size less half a pixel, with Y
                        // negative so rows run downward. Example: a box 10000 wide over 1000
                        // columns gives 10000 / 999.5 ≈ 10.005.
                        dstGeoTrans[1] = (dstRight - dstLeft) / (dstXSize - 0.5);
                        dstGeoTrans[5] = -(dstUp - dstDown) / (dstYSize - 0.5);

                        // Forces square pixels: the X size is kept, the row count is scaled by the
                        // size ratio and Y takes the negated X size. Example: gt1 10, gt5 -12, 515
                        // rows gives round(1.2 × 515) = 618 rows and gt5 -10. The test is exact,
                        // so any floating-point difference triggers it.
                        if (dstGeoTrans[1] != Math.Abs(dstGeoTrans[5]))
                        {// 由于存在负数导致原始大小过大，重新计算尺寸
                            dstYSize = (int)Math.Round(Math.Abs(dstGeoTrans[5] / dstGeoTrans[1] * dstYSize));
                            dstGeoTrans[5] = -dstGeoTrans[1];
                        }
                    }

                    // 影像波段数
                    int dstBandCount = srcDataset.RasterCount;
                    // A one-band source is written as four bands, filled below as red, green, blue
                    // and alpha; other sources keep their band count.
                    if (srcDataset.RasterCount == 1) dstBandCount = 4;
                    dstDataset = driver.Create(filePath, dstXSize, dstYSize, dstBandCount, dataType, options);

                    // 分块读取，每块图片读取后直接写入
                    dstDataset.SetGeoTransform(dstGeoTrans);

                    // The target projection is written only when the target system carries Info;
                    // otherwise the output has a geotransform but no projection.
                    if (coordTrans != null && coordTrans.ToCoordinateSystem != null && coordTrans.ToCoordinateSystem.Info != null)
                    {
                        dstDataset.SetProjection(coordTrans.ToCoordinateSystem.Info.WKT);
                    }

                    // GDAL numbers bands from 1, so this list is {1, 2, …, n} for the multi-band
                    // reads and writes.
                    int[] srcBands = new int[srcDataset.RasterCount];
                    for (int i = 0; i < srcDataset.RasterCount; i++)
                    {
                        srcBands[i] = i + 1;
                    }

                    // With a transform, and so always on this branch, the source is copied in 5×5
                    // blocks, each placed at its own transformed position so the copy follows the
                    // transform's curvature at the cost of many small reads and writes.
                    int blockSize = 1024;
                    if (coordTrans != null)
                    {
                        blockSize = 5;
                    }

                    double srcPointX0 = srcGeoTrans[0] + srcGeoTrans[1] * 0;
                    double srcPointY0 = srcGeoTrans[3] + srcGeoTrans[5] * 0;
                    var dstXOff0 = TransPoint(new Point(srcPointX0, srcPointY0, 0d), coordTrans);

                    int xOff = (int)Math.Round((dstXOff0.X - dstGeoTrans[0]) / dstGeoTrans[1]);
                    int yOff = (int)Math.Round((dstXOff0.Y - dstGeoTrans[3]) / dstGeoTrans[5]);

                    double srcPointX1 = srcGeoTrans[0] + srcGeoTrans[1] * srcXSize;
                    double srcPointY1 = srcGeoTrans[3] + srcGeoTrans[5] * srcYSize;
                    var dstXOff1 = TransPoint(new Point(srcPointX1, srcPointY1, 0d), coordTrans);

                    int xOff1 = (int)Math.Round((dstXOff1.X - dstGeoTrans[0]) / dstGeoTrans[1]);
                    int yOff1 = (int)Math.Round((dstXOff1.Y - dstGeoTrans[3]) / dstGeoTrans[5]);
                     

                    // 8M:分块大小=1024
                    for (int j = 0; j < srcYSize; j += blockSize)
                    {
                        // Fraction of source rows started, e.g. j = 500 of 1000 reports 0.5.
                        if (null != Progress) Progress(filePath, new ProgressEventArgs((float)j / srcYSize, isClassifiedImage ? "正在处理图像背景……" : null));

                        // 纵向分块，最后一块尺寸除余当前解析
                        int i = 0;
                        // Columns are walked in blockSize steps; the step at the end runs even
                        // after a failed block, so one bad block never stops the loop.
                        while (i < srcXSize)
                        {
                            // A failure inside one block is logged through _logs and the block is
                            // skipped, leaving its output area as it was.
                            try
                            {
                                // The block's upper-left source corner is transformed and turned
                                // into output pixel indexes by the output geotransform, e.g. a
                                // point 52.4 pixels right of dstLeft lands in column 52.
                                int xOff0 = i, yOff0 = j;
                                if (coordTrans != null)
                                {
                                    double srcPointX = srcGeoTrans[0] + srcGeoTrans[1] * i;
                                    double srcPointY = srcGeoTrans[3] + srcGeoTrans[5] * j;
                                    var dstPoint = TransPoint(new Point(srcPointX, srcPointY, 0d), coordTrans);

                                    xOff0 = (int)Math.Round((dstPoint.X - dstGeoTrans[0]) / dstGeoTrans[1]);
                                    yOff0 = (int)Math.Round((dstPoint.Y - dstGeoTrans[3]) / dstGeoTrans[5]);
                                }

                                // Blocks are first trimmed to the source edge: with 1003 columns
                                // and step 5, the block at i = 1000 is 3 wide.
                                int blockXSize = blockSize;
                                int blockYSize = blockSize;
                                if (j + blockSize > srcYSize) blockYSize = srcYSize - j;
                                if (i + blockSize > srcXSize) blockXSize = srcXSize - i;

                                // Then trimmed to the room left in the output from the mapped
                                // offset; an offset past the edge leaves zero or negative room
                                // here, which the clamp below turns into a one-pixel block.
                                if (yOff0 + blockSize > dstYSize  )
                                    if (dstYSize - yOff0 < blockYSize)
                                        blockYSize = dstYSize - yOff0;

                                if (xOff0 + blockSize > dstXSize)
                                    if (dstXSize - xOff0 < blockXSize)
                                        blockXSize = dstXSize - xOff0;

                                // Offsets are clamped into the grid: a negative offset becomes 0
                                // with the size kept, one at or past the far edge moves to the
                                // last row or column with size 1. Example: 1000 columns and xOff0
                                // 1002 gives size -2 above, then column 999 and size 1.
                                if (xOff0 < 0)
                                    xOff0 = 0;
                                else if (xOff0 >= dstXSize)
                                {
                                    xOff0 = dstXSize - 1;
                                    blockXSize = 1;
                                }
                                if (yOff0 < 0)
                                    yOff0 = 0;
                                else if (yOff0 >= dstYSize)
                                {
                                    yOff0 = dstYSize - 1;
                                    blockYSize = 1;
                                }

                                if (!isClassifiedImage)
                                {
                                    if (xOff0 >1)
                                    {
                                        byte[] dstArray = new byte[srcDataset.RasterCount];
                                        dstDataset.ReadRaster(xOff0 - 1, yOff0, 1, 1, dstArray, 1, 1, srcDataset.RasterCount, srcBands, 0, 0, 0);
                                        if (IsNodata(dstArray))
                                        {
                                            if (xOff0 - 2 >= 0)
                                            {
                                                dstDataset.ReadRaster(xOff0 - 2, yOff0, 1, 1, dstArray, 1, 1, srcDataset.RasterCount, srcBands, 0, 0, 0);
                                                if (!IsNodata(dstArray))
                                                {
                                                    dstDataset.WriteRaster(xOff0 - 1, yOff0, 1, 1, dstArray, 1, 1, srcDataset.RasterCount, srcBands, 0, 0, 0);
                                                }
                                            }
                                        }
                                    }
                                }

                                // One byte per band per pixel, read band after band with GDAL's
                                // default spacing; the byte[] overloads make GDAL convert other
                                // data types to 8-bit on the way.
                                byte[] buffer = new byte[srcDataset.RasterCount * blockXSize * blockYSize];
                                srcDataset.ReadRaster(i, j, blockXSize, blockYSize, buffer, blockXSize, blockYSize, srcDataset.RasterCount, srcBands, 0, 0, 0);

                                // One-band sources are expanded to four channels, through the
                                // colour table when one exists.
                                if (srcDataset.RasterCount == 1)
                                {
                                    var srcColorTable = srcDataset.GetRasterBand(1).GetRasterColorTable();

                                    // The channel buffers are sized for the whole image, but only
                                    // the first blockXSize × blockYSize entries are filled and
                                    // written.
                                    byte[] rBuffer = new byte[srcXSize * srcYSize];
                                    byte[] gBuffer = new byte[srcXSize * srcYSize];
                                    byte[] bBuffer = new byte[srcXSize * srcYSize];
                                    byte[] aBuffer = new byte[srcXSize * srcYSize];

                                    for (int k = 0; k < buffer.Length; k++)
                                    {
                                        var e = buffer[k];

                                        // Without a colour table the grey value goes to red, green
                                        // and blue and alpha is 255, e.g. 128 becomes (128, 128,
                                        // 128, 255).
                                        if (srcColorTable == null)
                                        {
                                            rBuffer[k] = gBuffer[k] = bBuffer[k] = e;
                                            aBuffer[k] = 255;
                                            continue;
                                        }
                                        // A colour-table entry gives red, green, blue and alpha in
                                        // c1 to c4; each entry object is disposed after use, and
                                        // the table after the loop.
                                        var c = srcColorTable.GetColorEntry(e);

                                        rBuffer[k] = (byte)(c.c1);
                                        gBuffer[k] = (byte)(c.c2);
                                        bBuffer[k] = (byte)(c.c3);
                                        aBuffer[k] = (byte)(c.c4);

                                        c.Dispose();
                                    }

                                    if (srcColorTable != null) srcColorTable.Dispose();

                                    // The four channels go to output bands 1 to 4 at the mapped
                                    // offset, with the same window and buffer size, so no
                                    // resampling happens.
                                    dstDataset.GetRasterBand(1).WriteRaster(xOff0, yOff0, blockXSize, blockYSize, rBuffer, blockXSize, blockYSize, 0, 0);
                                    dstDataset.GetRasterBand(2).WriteRaster(xOff0, yOff0, blockXSize, blockYSize, gBuffer, blockXSize, blockYSize, 0, 0);
                                    dstDataset.GetRasterBand(3).WriteRaster(xOff0, yOff0, blockXSize, blockYSize, bBuffer, blockXSize, blockYSize, 0, 0);
                                    dstDataset.GetRasterBand(4).WriteRaster(xOff0, yOff0, blockXSize, blockYSize, aBuffer, blockXSize, blockYSize, 0, 0);
                                }
                                else
                                {
                                    // Multi-band sources are written with all bands in one call,
                                    // source band k into output band k.
                                    dstDataset.WriteRaster(xOff0, yOff0, blockXSize, blockYSize, buffer, blockXSize, blockYSize, srcDataset.RasterCount, srcBands, 0, 0, 0);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Only the message and exception are logged; progress and the next
                                // block continue.
                                _logs.AddLog(ex.Message, ex);
                            }

                            i += blockSize;
                        }
                    }

                    // 处理黑色黑线问题
                    if (isClassifiedImage)
                    {
                        // Visits every output pixel; one whose read bands are all zero, for
                        // instance a seam left between 5×5 blocks, takes the mean of its non-black
                        // four-neighbours when at least two qualify. Pixels are visited row by
                        // row, so a filled pixel can serve as the left or upper neighbour of later
                        // ones.
                        blockSize = 1;
                        for (int j = 0; j < dstYSize; j += blockSize)
                        {
                            if (null != Progress) Progress(filePath, new ProgressEventArgs((float)j / dstYSize));

                            int i = 0;
                            while (i < dstXSize)
                            {
                                // Only as many bands as the source has are read and averaged here,
                                // so for a one-band source only output band 1 is checked and
                                // filled.
                                byte[] dstArray = new byte[srcDataset.RasterCount];
                                dstDataset.ReadRaster(i, j, 1, 1, dstArray, 1, 1, srcDataset.RasterCount, srcBands, 0, 0, 0);
                                if (IsNodata(dstArray))
                                {
                                    byte[] leftBuffer = new byte[srcDataset.RasterCount];
                                    byte[] upBuffer = new byte[srcDataset.RasterCount];
                                    byte[] rightBuffer = new byte[srcDataset.RasterCount];
                                    byte[] downBuffer = new byte[srcDataset.RasterCount];

                                    // Neighbours outside the grid leave their buffers all zero, so
                                    // they count as black and never join the average.
                                    if (i - 1 >= 0)
                                        dstDataset.ReadRaster(i - 1, j, 1, 1, leftBuffer, 1, 1, srcDataset.RasterCount, srcBands, 0, 0, 0);

                                    if (j - 1 >= 0)
                                        dstDataset.ReadRaster(i, j - 1, 1, 1, upBuffer, 1, 1, srcDataset.RasterCount, srcBands, 0, 0, 0);

                                    if (i + 1 < dstXSize)
                                        dstDataset.ReadRaster(i + 1, j, 1, 1, rightBuffer, 1, 1, srcDataset.RasterCount, srcBands, 0, 0, 0);

                                    if (j + 1 < dstYSize)
                                        dstDataset.ReadRaster(i, j + 1, 1, 1, downBuffer, 1, 1, srcDataset.RasterCount, srcBands, 0, 0, 0);

                                    List<byte[]> notNullArrays = new List<byte[]>();
                                    if (!IsNodata(leftBuffer)) notNullArrays.Add(leftBuffer);
                                    if (!IsNodata(upBuffer)) notNullArrays.Add(upBuffer);
                                    if (!IsNodata(rightBuffer)) notNullArrays.Add(rightBuffer);
                                    if (!IsNodata(downBuffer)) notNullArrays.Add(downBuffer);

                                    // A single non-black neighbour is not enough; the pixel stays
                                    // black.
                                    if (notNullArrays.Count > 1)
                                    {
                                        dstArray = new byte[srcDataset.RasterCount];
                                        for (int bandIndex = 0; bandIndex < srcDataset.RasterCount; bandIndex++)
                                        {
                                            int sum = 0;
                                            foreach (byte[] ab in notNullArrays)
                                            {
                                                sum += ab[bandIndex];
                                            }
                                            // The cast truncates, e.g. neighbour values 100 and
                                            // 121 average to 110.5 and store 110.
                                            dstArray[bandIndex] = (byte)((double)sum / notNullArrays.Count);
                                        }
                                        dstDataset.WriteRaster(i, j, 1, 1, dstArray, 1, 1, srcDataset.RasterCount, srcBands, 0, 0, 0);
                                    }
                                }

                                i += blockSize;
                            }
                        }
                    }

                    // When the setting is on, 0 is declared as no-data for bands 1 to 3 only; band
                    // 4 is left alone, and the output must have at least three bands.
                    if (Settings.Default.IsSetNoData)
                    {
                        dstDataset.GetRasterBand(1).SetNoDataValue(0);
                        dstDataset.GetRasterBand(2).SetNoDataValue(0);
                        dstDataset.GetRasterBand(3).SetNoDataValue(0);
                    }
                }

                // Progress 1 is reported before the flush and the world file are written.
                if (null != Progress) Progress(filePath, new ProgressEventArgs(1));

                dstDataset.FlushCache();

                // The world file gets the copied geotransform on the straight-copy path and the
                // computed one otherwise; for an unmapped extension none is written.
                CreateParamFile(filePath, dstGeoTrans);
                return dstDataset;
            }
            catch (Exception ex)
            {
                // On failure the output dataset is disposed and the exception rethrown to the
                // caller.
                if (dstDataset != null) dstDataset.Dispose();
                throw ex;
            }
            finally
            {
                // Only the source is closed here; the caller owns the returned dataset.

                if (srcDataset != null) srcDataset.Dispose();
            }
        }

        /// <summary>
        /// 裁剪（裁掉无数据区域）
        /// </summary>
        /// <param name="dataset"></param>
        private void CutNodata1(Dataset dataset)
        {
            // Walks the first column from the top, then the last column, looking for the first
            // non-black pixel below row 0; results stay in local variables.
            int srcXSize = dataset.RasterXSize;
            int srcYSize = dataset.RasterYSize;
            int[] srcBands = new int[dataset.RasterCount];
            for (int i = 0; i < dataset.RasterCount; i++)
            {
                srcBands[i] = i + 1;
            }

            // top0 becomes the row just above the first non-black pixel at row 1 or lower, e.g.
            // black rows 0 to 2 and colour at row 3 give 2; a non-black row 0 does not stop the
            // scan.
            int top0 = -1;
            for (int i = 0; i < srcYSize; i++)
            {
                byte[] buffer = new byte[dataset.RasterCount];
                dataset.ReadRaster(0, i, 1, 1, buffer, 1, 1, dataset.RasterCount, srcBands, 0, 0, 0);

                if (!IsNodata(buffer))
                {
                    if (i > 0)
                    {
                        top0 = i - 1;
                        break;
                    }
                }
            }

            // Same scan down the last column; the method returns as soon as one is found.
            int bottom0 = -1;
            for (int i = 0; i < srcYSize; i++)
            {
                byte[] buffer = new byte[dataset.RasterCount];
                dataset.ReadRaster(srcXSize - 1, i, 1, 1, buffer, 1, 1, dataset.RasterCount, srcBands, 0, 0, 0);

                if (!IsNodata(buffer))
                {
                    if (i > 0)
                    {
                        bottom0 = i - 1;
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// 裁剪（裁掉无数据区域）
        /// </summary>
        /// <param name="dataset"></param>
        /// <param name="transParam"></param>
        /// <param name="cutFilePath"></param>
        /// <param name="createOptions"></param>
        private void CutNodata(Dataset dataset, double[] transParam, string cutFilePath, string[] createOptions)
        {
            // Finds the four outer corners of the non-black area and, when they enclose a smaller
            // rectangle than the image, copies that rectangle pixel by pixel to cutFilePath with a
            // shifted geotransform and world file. Every test reads single pixels through GDAL, so
            // large images mean many calls.
            int srcXSize = dataset.RasterXSize;
            int srcYSize = dataset.RasterYSize;
            int[] srcBands = new int[dataset.RasterCount];
            for (int i = 0; i < dataset.RasterCount; i++)
            {
                srcBands[i] = i + 1;
            }

            int[] leftUPPoint = new int[2];
            int[] rightUPPoint = new int[2];
            int[] leftDownPoint = new int[2];
            int[] rightDownPoint = new int[2];

            // Upper-left corner: columns left to right, each from the top; the first non-black
            // pixel whose left neighbour and the pixel above it (held in downBuffer) are black or
            // off the grid. If none is found the corner stays (0, 0).
            bool lu = false;
            for (int i = 0; i < srcXSize; i++)
            {
                for (int j = 0; j < srcYSize; j++)
                {
                    byte[] buffer = new byte[dataset.RasterCount];
                    dataset.ReadRaster(i, j, 1, 1, buffer, 1, 1, dataset.RasterCount, srcBands, 0, 0, 0);
                    if (!IsNodata(buffer))
                    {
                        byte[] leftBuffer = new byte[dataset.RasterCount];
                        byte[] downBuffer = new byte[dataset.RasterCount];
                        if (i - 1 >= 0) dataset.ReadRaster(i - 1, j, 1, 1, leftBuffer, 1, 1, dataset.RasterCount, srcBands, 0, 0, 0);
                        if (j - 1 >= 0) dataset.ReadRaster(i, j - 1, 1, 1, downBuffer, 1, 1, dataset.RasterCount, srcBands, 0, 0, 0);

                        if (IsNodata(leftBuffer) && IsNodata(downBuffer))
                        {
                            leftUPPoint = new int[] { i, j };
                            lu = true;
                            break;
                        }
                    }
                }

                if (lu)
                {
                    break;
                }
            }
            // Upper-right corner: rows from the top, each from the right; the first non-black
            // pixel whose upper and right neighbours are black or off the grid.
            bool ru = false;
            for (int j = 0; j < srcYSize; j++)
            {
                for (int i = srcXSize - 1; i >= 0; i--)
                {
                    byte[] buffer = new byte[dataset.RasterCount];
                    dataset.ReadRaster(i, j, 1, 1, buffer, 1, 1, dataset.RasterCount, srcBands, 0, 0, 0);
                    if (!IsNodata(buffer))
                    {
                        byte[] upBuffer = new byte[dataset.RasterCount];
                        byte[] rightBuffer = new byte[dataset.RasterCount];

                        if (j - 1 >= 0) dataset.ReadRaster(i, j - 1, 1, 1, upBuffer, 1, 1, dataset.RasterCount, srcBands, 0, 0, 0);
                        if (i + 1 < srcXSize) dataset.ReadRaster(i + 1, j, 1, 1, rightBuffer, 1, 1, dataset.RasterCount, srcBands, 0, 0, 0);

                        if (IsNodata(rightBuffer) && IsNodata(upBuffer))
                        {
                            rightUPPoint = new int[] { i, j };
                            ru = true;
                            break;
                        }
                    }
                }

                if (ru)
                {
                    break;
                }
            }

            // Lower-left corner: rows from the bottom, each from the left; the first non-black
            // pixel whose left and lower neighbours are black or off the grid.
            bool ld = false;
            for (int j = srcYSize - 1; j >= 0; j--)
            {
                for (int i = 0; i < srcXSize; i++)
                {
                    byte[] buffer = new byte[dataset.RasterCount];
                    dataset.ReadRaster(i, j, 1, 1, buffer, 1, 1, dataset.RasterCount, srcBands, 0, 0, 0);
                    if (!IsNodata(buffer))
                    {
                        byte[] leftBuffer = new byte[dataset.RasterCount];
                        byte[] downBuffer = new byte[dataset.RasterCount];

                        if (i - 1 >= 0) dataset.ReadRaster(i - 1, j, 1, 1, leftBuffer, 1, 1, dataset.RasterCount, srcBands, 0, 0, 0);
                        if (j + 1 < srcYSize) dataset.ReadRaster(i, j + 1, 1, 1, downBuffer, 1, 1, dataset.RasterCount, srcBands, 0, 0, 0);

                        if (IsNodata(downBuffer) && IsNodata(leftBuffer))
                        {
                            leftDownPoint = new int[] { i, j };
                            ld = true;
                            break;
                        }
                    }
                }

                if (ld)
                {
                    break;
                }
            }

            // Lower-right corner: columns from the right, each from the bottom; the first
            // non-black pixel whose right and lower neighbours are black or off the grid.
            bool rd = false;
            for (int i = srcXSize - 1; i >= 0; i--)
            {
                for (int j = srcYSize - 1; j >= 0; j--)
                {
                    byte[] buffer = new byte[dataset.RasterCount];
                    dataset.ReadRaster(i, j, 1, 1, buffer, 1, 1, dataset.RasterCount, srcBands, 0, 0, 0);
                    if (!IsNodata(buffer))
                    {
                        byte[] rightBuffer = new byte[dataset.RasterCount];
                        byte[] downBuffer = new byte[dataset.RasterCount];

                        if (i + 1 < srcXSize) dataset.ReadRaster(i + 1, j, 1, 1, rightBuffer, 1, 1, dataset.RasterCount, srcBands, 0, 0, 0);
                        if (j + 1 < srcYSize) dataset.ReadRaster(i, j + 1, 1, 1, downBuffer, 1, 1, dataset.RasterCount, srcBands, 0, 0, 0);

                        if (IsNodata(rightBuffer) && IsNodata(downBuffer))
                        {
                            rightDownPoint = new int[] { i, j };
                            rd = true;
                            break;
                        }
                    }
                }

                if (rd)
                {
                    break;
                }
            }

            // Inner rectangle between the corners. Example: LU (3, 2), LD (2, 97), RU (96, 1), RD
            // (98, 95) give width min(96, 98) − max(3, 2) + 1 = 94 and height min(97, 95) − max(2,
            // 1) + 1 = 94, starting at (3, 2).
            int dstXSize = Math.Min(rightUPPoint[0], rightDownPoint[0]) - Math.Max(leftUPPoint[0], leftDownPoint[0]) + 1;
            int dstYSize = Math.Min(leftDownPoint[1], rightDownPoint[1]) - Math.Max(leftUPPoint[1], rightUPPoint[1]) + 1;

            // Nothing is written when the rectangle is at least as large as the image in both
            // directions.
            if (dstXSize < srcXSize || dstYSize < srcYSize)
            {
                // 以左上矩形角为变换后的参考点
                int x0Off = Math.Max(leftUPPoint[0], leftDownPoint[0]);
                int y0Off = Math.Max(leftUPPoint[1], rightUPPoint[1]);

                // The origin moves by the offset times pixel size, using only gt1 and gt5; the
                // rotation terms are copied unchanged.
                double[] dstGeoTrans = (double[])transParam.Clone();
                dstGeoTrans[0] = transParam[0] + transParam[1] * x0Off;
                dstGeoTrans[3] = transParam[3] + transParam[5] * y0Off;

                // create dest file.
                Driver driver = Gdal.GetDriverByName(_formatName);
                var dataType = dataset.GetRasterBand(1).DataType;

                // Same band count and band-1 data type as the input, with the caller's creation
                // options.
                Dataset dstDataset = driver.Create(cutFilePath, dstXSize, dstYSize, dataset.RasterCount, dataType, createOptions);
                dstDataset.SetGeoTransform(dstGeoTrans);

                int blockSize = 1;
                for (int j = 0; j < dstYSize; j += blockSize)
                {
                    for (int i = 0; i < dstXSize; i += blockSize)
                    {
                        byte[] buffer = new byte[dataset.RasterCount];
                        dataset.ReadRaster(x0Off + i, y0Off + j, 1, 1, buffer, 1, 1, dataset.RasterCount, srcBands, 0, 0, 0);

                        dstDataset.WriteRaster(i, j, 1, 1, buffer, 1, 1, dataset.RasterCount, srcBands, 0, 0, 0);
                    }
                }
                dstDataset.FlushCache();
                ((MajorObject)dstDataset).Dispose();

                // The cut file's world file is written after the dataset is flushed and disposed.
                CreateParamFile(cutFilePath, dstGeoTrans);
            }
        }

        /// <summary>
        /// 合并影像
        /// </summary>
        /// <param name="targetFilePath"></param>
        /// <param name="sourceFilePaths"></param>
        /// <param name="coordTrans"></param>
        public override Dataset Merge(string targetFilePath, List<string> sourceFilePaths, CoordTrans coordTrans = null)
        {
            // 读取数据源文件
            bool hasBigTiff;
            // hasBigTiff is filled in, but compression is passed as null, so the mosaic uses the
            // driver's default options.
            var dicSourceRasters = this.ReadSourceFiles(sourceFilePaths, out hasBigTiff);

            return Merge(targetFilePath, dicSourceRasters, null, coordTrans);
        }

        private Dictionary<OSGeo.GDAL.Dataset, double[]> ReadSourceFiles(List<string> sourceFilePaths, out bool hasBigTiff)
        {
            // Opens each listed file that has a world file, pairing the dataset with its
            // geotransform; the datasets stay open until the private Merge disposes each one after
            // copying it.
            hasBigTiff = false;

            Dictionary<OSGeo.GDAL.Dataset, double[]> dicSourceRasters = new Dictionary<Dataset, double[]>();

            // Post-increment makes the first report 1/n, e.g. three files report 1/3, 2/3 and 1
            // before each is read.
            float indexCount = 1;
            foreach (var filePath in sourceFilePaths)
            {//读取图片至所需内存
                if (null != Progress) Progress(filePath, new ProgressEventArgs(indexCount++ / sourceFilePaths.Count, "读取影像文件……"));

                // Files without a world file are skipped without notice, so the result can hold
                // fewer entries than the list, or none.
                if (!HasParamFile(filePath)) continue;

                // Once one file of 4 GiB or more is seen, later files are not measured.
                if (!hasBigTiff)
                {
                    if (new System.IO.FileInfo(filePath).Length >= 4294967296) hasBigTiff = true;
                }

                // Datasets are dictionary keys, so each opened file is its own entry even when a
                // path is listed twice.
                OSGeo.GDAL.Dataset dataset = OSGeo.GDAL.Gdal.Open(filePath, OSGeo.GDAL.Access.GA_ReadOnly);

                int srcXSize = dataset.RasterXSize;
                int srcYSize = dataset.RasterYSize;

                // Geotransform from the world file, in GDAL order.
                double[] srcGeoTrans = GetTransParam(filePath);
                if (null == srcGeoTrans) dataset.GetGeoTransform(srcGeoTrans);

                dicSourceRasters.Add(dataset, srcGeoTrans);
            }

            return dicSourceRasters;
        }


        /// <summary>
        /// 合并
        /// </summary>
        /// <param name="targetFilePath"></param>
        /// <param name="dicSourceRasters">sourceRaster,GeoTrans</param>
        /// <returns></returns>
        private OSGeo.GDAL.Dataset Merge(string targetFilePath, Dictionary<OSGeo.GDAL.Dataset, double[]> dicSourceRasters, bool? isCompress = null, CoordTrans coordTrans = null)
        {
            if (null != Progress) Progress(targetFilePath, new ProgressEventArgs(0));

            // First pass gathers every source's corners and pixel sizes to size the mosaic; the
            // second pass copies the pixels.
            List<double> lefts = new List<double>();
            List<double> ups = new List<double>();
            List<double> broadths = new List<double>();
            List<double> heights = new List<double>();

            int srcYSizeAll = 0;
            int dstBandCount = 0;
            foreach (var item in dicSourceRasters)
            {
                OSGeo.GDAL.Dataset sourceRaster = item.Key;
                double[] sourceGeoTrans = item.Value;

                int srcXSize = sourceRaster.RasterXSize; ;
                int srcYSize = sourceRaster.RasterYSize;

                // Every source's height is added to the progress denominator here.
                srcYSizeAll += srcYSize;

                // A one-band source counts as four bands because it is expanded to RGBA; the
                // mosaic takes the largest count, e.g. sources of 1 and 3 bands give 4.
                int srcBandCount = sourceRaster.RasterCount;
                if (srcBandCount == 1) srcBandCount = 4;
                if (srcBandCount > dstBandCount) dstBandCount = srcBandCount;

                Point leftUpPoint = new Point(sourceGeoTrans[0], sourceGeoTrans[3], 0d);
                Point rightUpPoint = new Point(sourceGeoTrans[0] + sourceGeoTrans[1] * srcXSize, sourceGeoTrans[3], 0d);
                Point leftDownPoint = new Point(sourceGeoTrans[0], sourceGeoTrans[3] + sourceGeoTrans[5] * srcYSize, 0d);
                Point rightDownPoint = new Point(sourceGeoTrans[0] + sourceGeoTrans[1] * srcXSize + sourceGeoTrans[2] * srcYSize, sourceGeoTrans[3] + sourceGeoTrans[4] * srcXSize + sourceGeoTrans[5] * srcYSize, 0d);

                lefts.Add(leftUpPoint.X);
                lefts.Add(rightUpPoint.X);
                lefts.Add(leftDownPoint.X);
                lefts.Add(rightDownPoint.X);
                ups.Add(leftUpPoint.Y);
                ups.Add(rightUpPoint.Y);
                ups.Add(leftDownPoint.Y);
                ups.Add(rightDownPoint.Y);
                broadths.Add(sourceGeoTrans[1]);
                heights.Add(Math.Abs(sourceGeoTrans[5]));
            }

            // Union box of all corners; with no sources, Min throws InvalidOperationException here
            // before any file is created.
            double dstLeft = lefts.Min();
            double dstUp = ups.Max();
            double dstRight = lefts.Max();
            double dstDown = ups.Min();

            double dstXRes = dstRight - dstLeft;
            double dstYRes = dstUp - dstDown;

            // The mosaic uses the finest source pixel size, rounded by adding 0.5 and truncating,
            // e.g. extent 2005 at 10 per pixel gives 200.5 + 0.5 = 201 columns.
            int dstXSize = (int)((dstRight - dstLeft) / broadths.Min() + 0.5);
            int dstYSize = (int)((dstUp - dstDown) / heights.Min() + 0.5);

            // The first source's band-1 data type is used for the whole mosaic.
            var firstRaster = dicSourceRasters.First().Key;
            var dstDataType = firstRaster.GetRasterBand(1).DataType;

            string[] options = null;
            if (isCompress != null)
            {
                if (!(bool)isCompress) options = new string[] { "COMPRESS=NONE" };
                else options = new string[] { "COMPRESS=deflate", "NUM_THREADS=ALL_CPUS" };
            }

            OSGeo.GDAL.Driver driver = OSGeo.GDAL.Gdal.GetDriverByName(_formatName);
            // Creation happens before the try, so a driver or create failure propagates without
            // cleanup here.
            Dataset dstDataset = driver.Create(targetFilePath, dstXSize, dstYSize, dstBandCount, dstDataType, options);
            try
            {
                double[] dstGeoTrans = new double[6];
                dstGeoTrans[0] = dstLeft;
                dstGeoTrans[3] = dstUp;
                // Pixel size is recomputed from the rounded count, e.g. 2005 / 201 ≈ 9.975, so it
                // can differ slightly from the finest source size.
                dstGeoTrans[1] = dstXRes / dstXSize;
                dstGeoTrans[5] = -dstYRes / dstYSize;

                dstDataset.SetGeoTransform(dstGeoTrans);
                // The target projection is set only when a transform with projection Info is
                // supplied; pixel positions are not transformed in Merge.
                if (coordTrans != null && coordTrans.ToCoordinateSystem != null && coordTrans.ToCoordinateSystem.Info != null)
                {
                    dstDataset.SetProjection(coordTrans.ToCoordinateSystem.Info.WKT);
                }

                int srcYSizeOffset = 0;
                foreach (var item in dicSourceRasters)
                {
                    OSGeo.GDAL.Dataset sourceRaster = item.Key;
                    double[] sourceGeooTrans = item.Value;

                    Point point = new Point(sourceGeooTrans[0], sourceGeooTrans[3], 0d);

                    // Offsets are measured in mosaic pixels and rounded; a source at a coarser
                    // resolution is scaled by xScale and yScale to the mosaic's finest one.
                    int xOff = (int)Math.Round((point.X - dstLeft) / dstGeoTrans[1]);
                    int yOff = (int)Math.Round((point.Y - dstUp) / dstGeoTrans[5]);
                    double xScale = sourceGeooTrans[1] / dstGeoTrans[1], yScale = sourceGeooTrans[5] / dstGeoTrans[5];

                    int[] srcBands = new int[sourceRaster.RasterCount];
                    for (int i = 0; i < sourceRaster.RasterCount; i++)
                    {
                        srcBands[i] = i + 1;
                    }

                    // 66M = 512 + 256；显存较小时，分块大小应适当减少
                    int srcXSize = sourceRaster.RasterXSize;
                    int srcYSize = sourceRaster.RasterYSize;
                    // Sources are read in 1024×1024 source-pixel blocks; sources are painted in
                    // dictionary enumeration order, and later ones overwrite earlier ones where
                    // they overlap.
                    int intersectBlockSize = 1024;
                    for (int j = 0; j < srcYSize; j += intersectBlockSize)
                    {
                        // Progress counts source rows across all sources, e.g. heights 3000 and
                        // 1000: the first block of the second source reports 3000 / 4000 = 0.75.
                        if (null != Progress) Progress(targetFilePath, new ProgressEventArgs((float)(srcYSizeOffset + j) / srcYSizeAll));

                        int i = 0;
                        while (i < srcXSize)
                        {
                            // 纵向分块，最后一块尺寸除余当前解析
                            int blockXSize = intersectBlockSize;
                            int blockYSize = intersectBlockSize;
                            // The last row or column of blocks is cut to the source's edge here; each
                            // block's window in the mosaic, below, is kept inside the mosaic.
                            if (j + intersectBlockSize > srcYSize)
                            {
                                blockYSize = srcYSize - j;
                                if (blockYSize > dstYSize - (yOff + j)) blockYSize = dstYSize - (yOff + j);
                            }

                            if (i + intersectBlockSize > srcXSize)
                            {
                                blockXSize = srcXSize - i;
                                if (blockXSize > dstXSize - (xOff + i)) blockXSize = dstXSize - (xOff + i);
                            }
                            // The block's window in the mosaic, in mosaic pixels: from here on blockXSize
                            // and blockYSize are its size there, and reading the source block into a
                            // buffer of that size resamples it.
                            int srcBlockXSize = blockXSize, srcBlockYSize = blockYSize;
                            // Example: xOff 100, xScale 2, i = 1024, a 500-pixel-wide block: dstX
                            // = 100 + 2048 = 2148 and the right edge is min(100 + 3048, dstXSize),
                            // so the window is 1000 wide when the mosaic is large enough.
                            int dstX = xOff + (int)Math.Round(i * xScale), dstY = yOff + (int)Math.Round(j * yScale);
                            blockXSize = Math.Min(xOff + (int)Math.Round((i + srcBlockXSize) * xScale), dstXSize) - dstX;
                            blockYSize = Math.Min(yOff + (int)Math.Round((j + srcBlockYSize) * yScale), dstYSize) - dstY;

                            // One-band sources are read into a buffer of the window size and
                            // expanded to red, green, blue and alpha as in Write.
                            if (sourceRaster.RasterCount == 1)
                            {
                                byte[] buffer = new byte[sourceRaster.RasterCount * blockXSize * blockYSize];

                                sourceRaster.ReadRaster(i, j, srcBlockXSize, srcBlockYSize, buffer, blockXSize, blockYSize, sourceRaster.RasterCount, srcBands, 0, 0, 0);

                                var srcColorTable = sourceRaster.GetRasterBand(1).GetRasterColorTable();

                                byte[] rBuffer = new byte[blockXSize * blockYSize];
                                byte[] gBuffer = new byte[blockXSize * blockYSize];
                                byte[] bBuffer = new byte[blockXSize * blockYSize];
                                byte[] aBuffer = new byte[blockXSize * blockYSize];

                                for (int k = 0; k < buffer.Length; k++)
                                {
                                    var e = buffer[k];

                                    // A grey image without a colour table keeps its value in the
                                    // three colour bands and is opaque.
                                    if (srcColorTable == null)
                                    {
                                        rBuffer[k] = gBuffer[k] = bBuffer[k] = e;
                                        aBuffer[k] = 255;
                                        continue;
                                    }
                                    var c = srcColorTable.GetColorEntry(e);

                                    rBuffer[k] = (byte)(c.c1);
                                    gBuffer[k] = (byte)(c.c2);
                                    bBuffer[k] = (byte)(c.c3);
                                    aBuffer[k] = (byte)(c.c4);

                                    c.Dispose();
                                }

                                if (srcColorTable != null) srcColorTable.Dispose();

                                if (dstBandCount >= 1) dstDataset.GetRasterBand(1).WriteRaster(dstX, dstY, blockXSize, blockYSize, rBuffer, blockXSize, blockYSize, 0, 0);
                                if (dstBandCount >= 2) dstDataset.GetRasterBand(2).WriteRaster(dstX, dstY, blockXSize, blockYSize, gBuffer, blockXSize, blockYSize, 0, 0);
                                if (dstBandCount >= 3) dstDataset.GetRasterBand(3).WriteRaster(dstX, dstY, blockXSize, blockYSize, bBuffer, blockXSize, blockYSize, 0, 0);
                                if (dstBandCount >= 4) dstDataset.GetRasterBand(4).WriteRaster(dstX, dstY, blockXSize, blockYSize, aBuffer, blockXSize, blockYSize, 0, 0);
                            }
                            else
                            {
                                // Multi-band sources are copied band by band into the same band
                                // numbers, each read resampled to the window.
                                foreach (int band in srcBands)
                                {
                                    byte[] buffer = new byte[blockXSize * blockYSize];
                                    sourceRaster.GetRasterBand(band).ReadRaster(i, j, srcBlockXSize, srcBlockYSize, buffer, blockXSize, blockYSize, 0, 0);

                                    dstDataset.GetRasterBand(band).WriteRaster(dstX, dstY, blockXSize, blockYSize, buffer, blockXSize, blockYSize, 0, 0);
                                }
                                //缺省波段补齐
                                for (int i0 = sourceRaster.RasterCount + 1; i0 <= dstBandCount; i0++)
                                {
                                    // Bands beyond the source's count are filled with 255, e.g. a
                                    // 3-band source in a 4-band mosaic gets an opaque alpha band.
                                    byte[] buffer = new byte[blockXSize * blockYSize];
                                    for (int j0 = 0; j0 < buffer.Length; j0++)
                                    {
                                        buffer[j0] = 255;
                                    }
                                    dstDataset.GetRasterBand(i0).WriteRaster(dstX, dstY, blockXSize, blockYSize, buffer, blockXSize, blockYSize, 0, 0);
                                }
                            }

                            i += intersectBlockSize;
                        }
                    }

                    // After each source the progress offset advances, the mosaic is flushed and
                    // the source dataset disposed, so the dictionary's datasets cannot be reused
                    // afterwards.
                    srcYSizeOffset += srcYSize;
                    dstDataset.FlushCache();
                    ((MajorObject)sourceRaster).Dispose();
                }

                // As in Write, 0 becomes no-data for bands 1 to 3 when the setting is on.
                if (Settings.Default.IsSetNoData)
                {
                    dstDataset.GetRasterBand(1).SetNoDataValue(0);
                    dstDataset.GetRasterBand(2).SetNoDataValue(0);
                    dstDataset.GetRasterBand(3).SetNoDataValue(0);
                }

                // Progress 1 comes before the world file and the final flush; the mosaic is
                // returned open.
                if (null != Progress) Progress(targetFilePath, new ProgressEventArgs(1));

                CreateParamFile(targetFilePath, dstGeoTrans);

                dstDataset.FlushCache();

                return dstDataset;
            }
            catch (Exception ex)
            {
                // On failure the mosaic is disposed and the exception rethrown; source datasets
                // not yet reached stay open.
                if (dstDataset != null) ((MajorObject)dstDataset).Dispose();
                throw ex;
            }
            finally
            {
                // The caller owns the returned mosaic.
            }
        }

        private bool HasParamFile(string filePath)
        {
            // True only when the extension has a world-file mapping and that file exists.
            var transParamFile = GetParamFile(filePath);
            if (!string.IsNullOrWhiteSpace(transParamFile))
            {
                if (File.Exists(transParamFile)) return true;
            }

            return false;
        }

        private double[] GetTransParam(string filePath)
        {
            // Null for an unmapped extension or a missing world file; otherwise an array is always
            // returned.
            var transParamFile = GetParamFile(filePath);
            if (string.IsNullOrWhiteSpace(transParamFile)) return null;
            if (!File.Exists(transParamFile)) return null;

            using (StreamReader sr = new StreamReader(transParamFile))
            {
                double[] transParam = new double[6];
                int i = 0;
                while (!sr.EndOfStream)
                {
                    // Reads at most six lines with Double.Parse under the current culture; a
                    // non-number or blank line throws FormatException, and a shorter file leaves
                    // the remaining values 0.
                    transParam[i++] = Double.Parse(sr.ReadLine());
                    if (i > 5)
                    {
                        break;
                    }
                }
                sr.Close();

                // adfGeoTransform[0]：左上角x坐标
                // adfGeoTransform[3]：左上角y坐标
                // adfGeoTransform[1]：东西方向分辨率
                // adfGeoTransform[5]：南北方向分辨率
                // adfGeoTransform[2]：旋转角度, 0表示图像 "北方朝上"
                // adfGeoTransform[4]：旋转角度, 0表示图像 "北方朝上"

                double[] adfGeoTransform = new double[6];
                adfGeoTransform[0] = transParam[4];
                adfGeoTransform[3] = transParam[5];

                adfGeoTransform[2] = transParam[1];
                adfGeoTransform[4] = transParam[2];

                adfGeoTransform[1] = transParam[0];
                adfGeoTransform[5] = transParam[3];

                return adfGeoTransform;
            }
        }

        private void CreateParamFile(string filePath, double[] targetTransParam)
        {
            // Writes gt[1], gt[2], gt[4], gt[5], gt[0], gt[3], the inverse of GetTransParam, so a
            // round trip restores the same array; an existing file is overwritten, and an unmapped
            // extension writes nothing.
            var transParamFile = GetParamFile(filePath);
            if (!string.IsNullOrWhiteSpace(transParamFile))
            {
                using (StreamWriter sw = new StreamWriter(transParamFile))
                {
                    sw.WriteLine(targetTransParam[1]);
                    sw.WriteLine(targetTransParam[2]);
                    sw.WriteLine(targetTransParam[4]);
                    sw.WriteLine(targetTransParam[5]);
                    sw.WriteLine(targetTransParam[0]);
                    sw.WriteLine(targetTransParam[3]);
                    sw.Close();
                }
            }
        }

        private void CreateBoxFile(string filePath, Point leftUp, Point rightUp, Point rightDown, Point leftDown)
        {
            // The .res file sits beside the output with the same base name; each line is "X,Y"
            // formatted with the current culture, in the order the corners are passed.
            var transParamFile = System.IO.Path.ChangeExtension(filePath, ".res");
            using (StreamWriter sw = new StreamWriter(transParamFile))
            {
                sw.WriteLine(leftUp.X.ToString() + "," + leftUp.Y.ToString());
                sw.WriteLine(rightUp.X.ToString() + "," + rightUp.Y.ToString());
                sw.WriteLine(rightDown.X.ToString() + "," + rightDown.Y.ToString());
                sw.WriteLine(leftDown.X.ToString() + "," + leftDown.Y.ToString());
                sw.Close();
            }
        }

        private string GetParamFile(string fileName)
        {
            // The extension is compared in upper case, so ".tif", ".TIF" and ".Tif" all map to
            // ".tfw", e.g. "scene.TIF" gives "scene.tfw".
            string ext = System.IO.Path.GetExtension(fileName).ToUpper();

            string result = string.Empty;
            string sExt;
            switch (sExt = ext)
            {
                case ".TIF":
                case ".TIFF":
                    result = ".tfw";
                    break;

                case ".GIF":
                    result = ".gfw";
                    break;

                case ".BMP":
                    result = ".bpw";
                    break;

                case ".JPG":
                case ".JPEG":
                    result = ".jgw";
                    break;

                case ".JP2":
                    result = ".j2w";
                    break;

                case ".PNG":
                    result = ".pgw";
                    break;

            }

            // Any other extension, such as ".img", gives an empty string, which HasParamFile,
            // GetTransParam and CreateParamFile treat as having no world file.
            if (result == string.Empty) return string.Empty;

            return System.IO.Path.ChangeExtension(fileName, result);

        }

        /// <summary>
        /// 获取大于等于当前宽高的，且2的公倍数可以被256整除的数；
        /// （256的整数倍）设置宽高大小对图像切割效率影响较大，修改此方法可能导致切割异常
        /// </summary>
        /// <param name="size">数值计算大小大于256</param>
        /// <returns></returns>
        private int GetRightSize(int size)
        {
            // Sizes up to 256 and exact multiples of 256 are returned unchanged.
            if (size <= 256) return size;

            if (size % 256 != 0)
            {
                // Rounds to the nearest multiple, with halves going to even: 300 gives 256, 400
                // gives 512, 384 (1.5) gives 512 and 640 (2.5) gives 512.
                size = (int)Math.Round((double)(size / 256d)) * 256;
            }

            return size;
        }

        /// <summary>
        /// 是否背景数据，忽略透明背景的png图片
        /// </summary>
        /// <param name="dstArray"></param>
        /// <returns></returns>
        private bool IsNodata(byte[] dstArray)
        {
            // True only when every byte is 0, e.g. (0, 0, 0) is no-data but (0, 0, 1) or opaque
            // black (0, 0, 0, 255) is not; an empty array counts as no-data.
            for (int i = 0; i < dstArray.Length; i++)
            {
                if (dstArray[i] > 0) return false;
            }

            return true;
        }

        private Point TransPoint(Point p, CoordTrans coordTrans)
        {
            // coordTrans.TransCoord fills x, y and z by reference, and the new point is built from
            // them; a null coordTrans fails on this call.
            double x = 0, y = 0, z = 0;
            coordTrans.TransCoord(p.X, p.Y, p.Z, ref x, ref y, ref z);

            return new Point(x, y, z);
        }
    }
}
