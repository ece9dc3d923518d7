/*
 * Writes images as multi-page TIFF files that are turned into 1-bit black-and-white pages with
 * CCITT Group 4 compression, and also makes single-page TIFF thumbnails. AddTiffFile copies every
 * page of an existing TIFF plus one new image into fresh bitmaps and passes them to CreateTiff.
 * CreateTiff binarizes each one through TransIndexed, then saves the first page, appends the
 * others and flushes the file. CreateTiff disposes every image in the array it is given, so
 * callers must not use those images afterwards. GetThumbnail is static and works apart from the
 * rest.
 */
using System;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace VeldaVia.IO
{
   public class TifHelper
    {
       /// <summary>
       /// Returns false instead of throwing when fewer than two images are given or saving fails;
       /// the passed images are disposed in every case.
       /// </summary>
       public bool CreateTiffFile(Image[] img,string dstFile)
       {
           return CreateTiff(img, dstFile);
       }

       public bool AddTiffFile(string srcFile,string dstFile,string RootPath,int tifNumber)
       {
           try
           {
               string targetPath = RootPath + @"Scratch\";
               Image image=null;
               image=Image.FromFile(srcFile);
               // The copy lets the loaded source image be disposed below while its pixels stay
               // available as the new last page.
               Image sm = new Bitmap(image);

               Image img = Image.FromFile(dstFile);
               int frameCount = GetFrameCount(img);
               Image[] imgArr = new Image[frameCount + 1];

               for (int i = 0; i < frameCount; i++)
               {
                   // The Bitmap constructor copies only the active frame, so each page must be
                   // selected before it is copied.
                   img.SelectActiveFrame(FrameDimension.Page, i);
                   imgArr[i] = new Bitmap(img);
               }
               imgArr[frameCount] = sm;
               // Image.FromFile keeps its file locked until disposal; releasing both images here
               // lets CreateTiff delete and rewrite dstFile.
               img.Dispose();
               image.Dispose();
               return CreateTiff(imgArr, dstFile);
           }
           catch (System.Exception) 
           {
               // Any failure here, including reading dstFile, is reported with srcFile's name;
               // failures inside CreateTiff come back as false instead.
               throw new System.Exception("This file is not readed :" + srcFile);
           }
       }

       private bool CreateTiff(Image[] citer_info, string full_path)
       {
           EncoderParameter ep = null;
           EncoderParameter ep2 = null;
           EncoderParameters eps = null;
           try
           {
               if (citer_info == null) return false;
               // A single-page result is refused, so at least two images are needed.
               if (citer_info.Length < 2) return false;
               // Takes the fourth installed encoder and gives up unless its FormatDescription is
               // "TIFF".
               ImageCodecInfo codec_info = ImageCodecInfo.GetImageEncoders()[3];//使用TIF(Tagged Image File Format)格式
               if (codec_info.FormatDescription != "TIFF") return false;
               for (int i = 0; i < citer_info.Length; i++)
               {
                   // A null entry ends the conversion, and any later entries are left as they
                   // were.
                   if (citer_info[i] == null) break;
                   // Each element must be a Bitmap; a failed cast throws, which the catch turns
                   // into false.
                   citer_info[i] = TransIndexed((Bitmap)citer_info[i]);
               }

               if (citer_info.Length < 2) return false;

               Encoder encoder = Encoder.SaveFlag;
               Encoder encoder2 = Encoder.Compression;
               ep = new EncoderParameter(encoder, (long)EncoderValue.MultiFrame);
               ep2 = new EncoderParameter(encoder2, (long)EncoderValue.CompressionCCITT4);
               eps = new EncoderParameters(2);
               eps.Param[0] = ep2;
               eps.Param[1] = ep;

               if (System.IO.File.Exists(full_path)) System.IO.File.Delete(full_path);
               // The order is required: the first Save with MultiFrame opens the file, each
               // SaveAdd with FrameDimensionPage appends a page, and the final Flush closes it.
               citer_info[0].Save(full_path, codec_info, eps);

               for (int i = 1; i < citer_info.Length; i++)
               {
                   ep = new EncoderParameter(encoder, (long)EncoderValue.FrameDimensionPage);
                   ep2 = new EncoderParameter(encoder2, (long)EncoderValue.CompressionCCITT4);
                   eps.Param[0] = ep2;
                   eps.Param[1] = ep;

                   citer_info[0].SaveAdd(citer_info[i], eps);
               }

               ep = new EncoderParameter(encoder, (long)EncoderValue.Flush);
               eps.Param[0] = ep;

               citer_info[0].SaveAdd(eps);
           }
           catch (Exception)
           {
               return false;
           }
           finally
           {
               if (ep != null) ep.Dispose();
               if (ep2 != null) ep2.Dispose();
               if (eps != null) eps.Dispose();
               // Inputs and their converted copies are disposed here, even when the method returns
               // false early.
               if (citer_info != null)
               {
                   foreach(Image cimg in citer_info)
                   {
                       if (cimg != null) cimg.Dispose();
                   }
               }
               GC.Collect();
           }
           return true;
       }


       /// <summary>
       /// 方法说明：生成缩略图
       /// </summary>
       /// <param name="serverImagePath">服务器上图片的绝对路径</param>
       /// <param name="thumbnailImagePath">生成的缩略图的绝对路径</param>
       /// <param name="width">缩略图的长(宽)像素</param>
       /// <param name="height">缩略图的高(长)像素</param>
       public static void GetThumbnail(string serverImagePath, string thumbnailImagePath, int width, int height)
       {
           Image serverImg = Image.FromFile(serverImagePath);
           int w = width;
           int h = height;
           int owidth = serverImg.Width;
           int oheight = serverImg.Height;
           // Fits the longer side and scales the other, e.g. 800x400 into 200x200 gives h =
           // 400*200/800 = 100, so w stays 200.
           if (owidth > oheight)
           {
               h = serverImg.Height * width / serverImg.Width;
           }
           else
           {
               w = serverImg.Width * height / serverImg.Height;
           }

           // The canvas is always width by height; the scaled image is centred on white, e.g. at
           // (0, 50) in the example above.
           System.Drawing.Image obitmap = new System.Drawing.Bitmap(width, height);
           System.Drawing.Graphics og = System.Drawing.Graphics.FromImage(obitmap);

           og.InterpolationMode = InterpolationMode.High;
           og.SmoothingMode = SmoothingMode.HighQuality;

           og.Clear(Color.White);
           og.DrawImage(serverImg, new Rectangle((width - w) / 2, (height - h) / 2, w, h),
               0, 0, owidth, oheight, GraphicsUnit.Pixel);
           try
           {
               //以tif格式保存缩略图
               obitmap.Save(thumbnailImagePath, ImageFormat.Tiff);

           }
           catch (Exception ex)
           { throw ex; }
           finally
           {
               // The source, canvas and Graphics are released whether or not the save succeeded; a
               // save error is rethrown.
               serverImg.Dispose();
               obitmap.Dispose();
               og.Dispose();
               System.GC.Collect();

           }


       }


       private Bitmap TransIndexed(Bitmap atoimg)
       {
           Bitmap monoimage;

           //取得一个未索引化过的数据
           System.Drawing.Imaging.BitmapData uimagedata;
           Bitmap timg = null;
           // Anything not already 32bppArgb is redrawn into a 32bppArgb bitmap at the same
           // resolution, so the byte reader below can assume 4 bytes per pixel.
           if (atoimg.PixelFormat != PixelFormat.Format32bppArgb)
           {
               // 创建一个32位彩色图片大小和正确的分辨率

               timg = new Bitmap(atoimg.Width, atoimg.Height, PixelFormat.Format32bppArgb);
               timg.SetResolution(atoimg.HorizontalResolution, atoimg.VerticalResolution);

               using (Graphics gr = Graphics.FromImage(timg))
               {
                   gr.DrawImageUnscaled(atoimg, 0, 0);
               }
           }
           else
           {
               //Image is already 32bppARGB
               timg = atoimg;
           }
           // The whole pixel buffer is copied out; Stride is the byte length of one row.
           uimagedata = timg.LockBits(new Rectangle(0, 0, timg.Width, timg.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
           //未索引化数据

           int pixelsize;
           pixelsize = uimagedata.Stride * uimagedata.Height;
           byte[] ivalues = new byte[pixelsize];
           System.Runtime.InteropServices.Marshal.Copy(uimagedata.Scan0, ivalues, 0, pixelsize);
           timg.UnlockBits(uimagedata);

           //创建一个黑白图片
           monoimage = new Bitmap(timg.Width, timg.Height, PixelFormat.Format1bppIndexed);
           //锁定数据
           BitmapData bwimgdata = monoimage.LockBits(new Rectangle(0, 0, monoimage.Width, monoimage.Height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
           // In 1bpp each row is Stride bytes, so one byte holds eight pixels, with the most
           // significant bit first.
           pixelsize = bwimgdata.Stride * bwimgdata.Height;

           byte[] rvalues = new byte[pixelsize];

           int sourceposition = 0;
           int newposition = 0;
           int cvalue = 0;
           byte bitloc = 0;
           int bitmask = 128;
           int cheigth = timg.Height;
           int cwidth = timg.Width;

           int brightlim = 500;

           for (int i = 0; i < cheigth; i++)
           {

               sourceposition = i * uimagedata.Stride;
               newposition = i * bwimgdata.Stride;

               // Each row starts on a fresh byte at its own stride offset, so the bit packing
               // restarts here.
               bitloc = 0;
               bitmask = 128;
               for (int k = 0; k < cwidth; k++)
               {
                   // Sums bytes 0 to 2 (blue, green, red) of each 4-byte pixel, so cvalue ranges from 0 to 765. For
                   // example, 200+200+200 = 600 is above 500, so the bit is set and the pixel
                   // takes palette entry 1 (white in the default 1bpp palette).
                   cvalue = ivalues[sourceposition] + ivalues[sourceposition + 1] + ivalues[sourceposition + 2];
                   if (cvalue > brightlim) bitloc += (byte)bitmask;

                   // After the eighth pixel the byte is complete, is stored, and the mask restarts
                   // at the high bit.
                   if (bitmask == 1)
                   {
                       rvalues[newposition] = bitloc;
                       newposition++;
                       bitloc = 0;
                       bitmask = 128;
                   }
                   else
                   {
                       bitmask >>= 1;
                   }

                   sourceposition += 4;
               }

               // Writes out a partly filled last byte, e.g. a width of 10 stores one full byte,
               // then two pixels in the high bits of the next.
               if (bitmask != 128)
               {
                   rvalues[newposition] = bitloc;
               }

           }

           System.Runtime.InteropServices.Marshal.Copy(rvalues, 0, bwimgdata.Scan0, pixelsize);
           monoimage.UnlockBits(bwimgdata);

           return monoimage;

       }
        
       private int GetFrameCount(Image img)
       {
           // Counts frames along the image's first frame dimension, which is the page count for a
           // multi-page TIFF.
           Guid objGuid = img.FrameDimensionsList[0];
           FrameDimension objDimension = new FrameDimension(objGuid);
           int nNum = img.GetFrameCount(objDimension);
           return nNum;
       }
    }
}
