/*
 * Appends one timestamped line per call to a named file in the temporary folder, reporting success
 * as a bool instead of throwing.
 */
using System;
using System.Linq;

namespace dsCore.Tipos
{
    using System.IO;


    using System.Security.Permissions;


    internal sealed class WriteLogFileTipos
    {
     
        public static bool WriteLog(string strFileName, string strMessage)
        {
            try
            {

                // The line format is DateTime.Now in the current culture, a dash, then the
                // message; FileMode.Append creates the file when it is missing.
                strMessage = String.Format("{0} - {1}", DateTime.Now, strMessage);
                using FileStream fs = new FileStream(
                String.Format("{0}\\{1}", System.IO.Path.GetTempPath(), strFileName),
                FileMode.Append, FileAccess.Write);

                using StreamWriter streamWriter = new StreamWriter(fs);
                streamWriter.WriteLine(strMessage);
                streamWriter.Close();
                fs.Close();
                return true;
            }
            catch (Exception)
            {
                // Any failure, such as a bad name or a locked file, is swallowed and reported as
                // false.
                return false;
            }
        }
    }
}
