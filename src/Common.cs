/*
 * Holds shared business-layer helpers: the AppResultSet struct that the data methods fill in, JPEG
 * thumbnail creation, and a check for whether a table has a matching row. Data methods take an
 * AppResultSet by ref, set success to true first, and set it to false only when they catch an
 * exception. The width/height thumbnail overload wraps its two numbers into a Size and calls the
 * Size overload, so both share one scaling path.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Drawing;
using DataAccess;

/// <summary>
/// Summary description for Common
/// </summary>

namespace DORROVIA.OBDEREL.BusinessLogicLayer
{
    public class Common
    {
        #region method

        #region Upload image

        /// <summary>
        /// Because this is a value type, it is passed by ref so the caller sees the changes. A
        /// default instance has success false and message null until something assigns them.
        /// </summary>
        public struct AppResultSet
        {
            public bool success;
            private string _message;

            public string message
            {
                get { return _message; }
                // Every assignment goes through setError, which ignores the text it is given. So
                // after message = ex.Message, reading message returns the fixed generic sentence.
                set { setError(value); }
            }

            private void setError(string msg)
            {
                _message = "It seems some problem has occurred! Please contact Administrator!";
            }
        }
        /// <summary>
        /// Fits the source's longer side within the larger of imageSize's two numbers, never
        /// enlarging, and saves as JPEG whatever the destination extension. The smaller target
        /// number is not a bound: a 1600x1200 source with imageSize 200x50 comes out at 200x150.
        /// </summary>
        public void createThumbnailImage(string sourceImagePath, string destImaegePath, System.Drawing.Size imageSize)
        {
            //Temporary image is opend using the image path
            System.Drawing.Image sourceImage = new System.Drawing.Bitmap(sourceImagePath);

            try
            {
                int height = sourceImage.Height;
                int width = sourceImage.Width;
                int maxSize = height > width ? height : width;
                int imageMaxSize = imageSize.Width > imageSize.Height
                                                    ? imageSize.Width : imageSize.Height;

                // For a 1600x1200 source and a 200 bound, the scale is 200/1600 = 0.125. A 120x90
                // source keeps scale 1 and is saved at its own size.
                double imageScale = maxSize > imageMaxSize
                    ? imageMaxSize * 1.0 / maxSize : 1;
                height = (int)(height * imageScale);
                width = (int)(width * imageScale);

                System.Drawing.Image thumbnailImage = sourceImage.GetThumbnailImage(width, height,
                                                        new System.Drawing.Image.GetThumbnailImageAbort(Abort), new
                                                        IntPtr());
                // The nested finally blocks dispose the thumbnail even if Save throws, and after
                // that the source bitmap.
                try
                {
                    thumbnailImage.Save(destImaegePath, System.Drawing.Imaging.ImageFormat.Jpeg);
                }
                finally { if (thumbnailImage != null) thumbnailImage.Dispose(); }
            }
            finally
            {
                if (sourceImage != null) sourceImage.Dispose();
            }
        }

        //Thumbnail Created Stop Request
        private bool Abort()
        {
            return false;
        }

        public bool IsReusable
        {
            get { return true; }
        }
        #endregion

        #region Checking Record Existance

        /// <summary>
        /// Returns true when the built query yields at least one row. ExceptCondition always
        /// follows Where or and, so it must be a valid SQL condition. For example, table UserRoles,
        /// column Name, value O'Neil and condition Id&lt;&gt;5 give Select Name From UserRoles
        /// Where Name='O''Neil' and Id&lt;&gt;5.
        /// </summary>
        public bool IsExistRecord(string Table, string column, string value, ref Common.AppResultSet appResultSet,string ExceptCondition)
        {
            appResultSet.success = true;
            SqlDataReader dr;
            DBAccess db = new DBAccess();
            string strSQL;
            bool result=false;
            // A null or empty value drops the column test, so only ExceptCondition decides the
            // result.
            if (value == null || value == "")
            {
                strSQL = "Select " + column + " From " + Table + " Where " + ExceptCondition;
            }
            else
            {
                strSQL = "Select " + column + " From " + Table + " Where " + column + "='" + value.Replace("'", "''") + "' and " + ExceptCondition;
            }
            try
            {
                dr = db.RunSQLReturnDR(strSQL);
                if (dr.HasRows)
                    result = true;
                else
                    result = false;
                dr.Close();
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                // result stays false here, so callers must check success to tell a failed query
                // from a query that found no matching row.
                appResultSet.message = ex.Message;
            }
            return result;
        }
        #endregion

        #region Create Thumbnail Images

        /// <summary>
        /// This function can be used to create Thumbnail image for a give image file.
        /// </summary>
        /// <param name="sourceImagePath">source image file path.</param>
        /// <param name="destImaegePath">destination image file path.</param>
        /// <param name="width">width for thumbnail image.</param>
        /// <param name="height">Height for thumbnail image.</param>
        public void createThumbnailImage(string sourceImagePath, string destImaegePath, int width, int height)
        {
            createThumbnailImage(sourceImagePath, destImaegePath, new System.Drawing.Size(width, height));
        }

        #endregion
        #endregion
    }
}
