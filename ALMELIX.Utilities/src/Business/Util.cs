using System;
using System.Data;
using System.Text;
using System.Web;
using System.Net.Mail;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace ALMELIX.Utilities.Business
{
    //Useful functions to be encapsulated here
    public static class Util
    {
        /// <summary>
        /// Sends the text as a UTF-8 attachment and ends the request, so nothing may be written to
        /// the response after this call.
        /// </summary>
        public static void StreamFileToClient(string fileContent, string fileName)
        {
            HttpResponse response = HttpContext.Current.Response;
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] fileToByte = encoding.GetBytes(fileContent);

            // Clear drops any page output already buffered so the file bytes are the whole body.
            response.Clear();
            response.StatusCode = 200;
            response.Buffer = true;
            response.AppendHeader("content-disposition", "attachment;filename=" + fileName);
            response.AddHeader("Content-Transfer-Encoding", "binary");
            // Byte count after UTF-8 encoding, not character count: "é" is 1 character but 2
            // bytes.
            response.AddHeader("Content-Length", fileToByte.Length.ToString());
            response.ContentType = "application-download";
            response.Charset = "UTF-8";
            response.BinaryWrite(fileToByte);
            response.Flush();
            //Notify that we should complete this request b/c problems with HTTP 302
            HttpContext.Current.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Returns null when the key is missing; callers must cast the result.
        /// </summary>
        public static object Resource(string className, string key)
        {
            return HttpContext.GetGlobalResourceObject(className, key);
        }

        /// <summary>
        /// Reports true only when a SharePoint context exists for the current request.
        /// </summary>
        public static bool RunningInSharePoint()
        {
            bool sharepoint = false;

            try
            {
                if(SPContext.Current != null)
                    sharepoint = true;

            }
            catch(NullReferenceException e)
            {
                //not running inside sharepoint
            }

            return sharepoint;
        }

        /// <summary>
        /// Reads the current user under elevated privileges; userName is empty when no user is
        /// signed in. Requires SPContext.Current, so it fails outside SharePoint.
        /// </summary>
        public static bool SharePointLogin(out string userName)
        {
            bool loggedIn = false;
            string loginName = string.Empty;

            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                SPUser user = SPContext.Current.Web.CurrentUser;
                if(user != null)
                {
                    loggedIn = true;
                    loginName = user.LoginName;
                }
            });

            userName = loginName;

            return loggedIn;
        }

        /// <summary>
        /// Treats null, DBNull and an empty string as no value. Any other value goes through
        /// Convert.ChangeType, which throws if it cannot convert, e.g. "abc" to int.
        /// </summary>
        public static T? GetValueOrNull<T>(this object value) where T : struct
        {
            if(value == null || value == DBNull.Value)
                return null;
            else if(object.Equals(value, String.Empty))
                return null;
            else
                return (T?)Convert.ChangeType(value, typeof(T));
        }

        /// <summary>
        /// This function given a DataTable, will transpose the row and columns,
        /// make the column names into row elements, and vice-versa for the first column
        /// </summary>
        /// <param name="inputDataTable"></param>
        /// <returns></returns>
        public static System.Data.DataTable GenerateTransposedTable(DataTable inputDataTable)
        {
            //Create a new DataTable
            DataTable outputDataTable = new DataTable();

            //Column 0
            outputDataTable.Columns.Add(inputDataTable.Columns[0].ColumnName);


            //add the Column Names to become rows, in this new table, 
            //and add another column at the same time, to make the columns read as rows
            string rowName;
            // Each value in the first input column becomes an output column name; duplicate or
            // empty values make Columns.Add throw.
            foreach(DataRow inputRow in inputDataTable.Rows)
            {
                rowName = inputRow[0].ToString();
                outputDataTable.Columns.Add(rowName);
            }

            //Transfer the rows to columns
            DataRow outputRow;
            // Starts at 1 because input column 0 already became the header row. For example, a 3x4
            // input gives 3 output rows with 4 columns.
            for(int i = 1; i <= inputDataTable.Columns.Count - 1; i++)
            {
                outputRow = outputDataTable.NewRow();
                outputRow[0] = inputDataTable.Columns[i].ColumnName.ToString();
                for(int j = 0; j <= inputDataTable.Rows.Count - 1; j++)
                {
                    string columnValue = inputDataTable.Rows[j][i].ToString();
                    // j + 1 skips output column 0, which holds the input column name.
                    outputRow[j + 1] = columnValue;
                }
                outputDataTable.Rows.Add(outputRow);
            }

            return outputDataTable;
        }
    }
}
