/*
 * Weekly cleanup of Helper.TEMP_FOLDER_PATH: when run on Sunday at 02:00 it deletes every .zip
 * file directly in the folder and every subfolder except the one written most recently. Each
 * deletion goes through Helper with the job's logger, and its result is logged without stopping
 * the loop.
 */
using MineVio.Infrastructure.Helpers;
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace MineVio.ServiceLogic.Jobs
{
    [Serializable]
    public class CleanTempServiceJob : IJob
    {
        /* variables */
        Infrastructure.Interfaces.ILogWrapper logger;

        public CleanTempServiceJob()
        {
            logger = Helper.GetLogger("CleanTempServiceJob", "Run");
        }

        public void Run(Entities.ServiceConfigEntity config, DateTime now)
        {
            logger.DebugFormat("now: {0}", now);

            // The test matches a whole minute, so cleanup happens only if Run is called during
            // that minute, and again on every call within it.
            if (now.DayOfWeek == DayOfWeek.Sunday && now.ToString("HH:mm", CultureInfo.InvariantCulture) == "02:00")
            {
                logger.InfoFormat("It is time {0} to clean the temp folder", now);

                // clean zip files
                string[] zfiles = Directory.GetFiles(Helper.TEMP_FOLDER_PATH, "*.zip");
                // GetFiles with a pattern searches only the top folder, so zip files inside
                // subfolders are left to the folder step below.
                if (zfiles.Any())
                {
                    foreach (string zfile in zfiles)
                    {
                        if (Helper.DeleteFile(zfile, logger))
                        {
                            logger.InfoFormat("success to delete the file {0}", zfile);
                        }
                        else
                        {
                            logger.ErrorFormat("fail to delete the file {0}", zfile);
                        }
                    }
                }

                // clean expired folders
                string[] folders = Directory.GetDirectories(Helper.TEMP_FOLDER_PATH);
                // At least two subfolders are needed, so a lone subfolder is never deleted.
                if (folders.Any() && folders.Count() > 1)
                {
                    // Folders are sorted by last write time and the last one is kept; on equal
                    // times OrderBy keeps the listing order, so the later one in the listing
                    // survives.
                    string latestFolder = folders.OrderBy((folder) => { return new DirectoryInfo(folder).LastWriteTime; }).Last();
                    if (!string.IsNullOrEmpty(latestFolder))
                    {
                        folders = folders.Where(f => f != latestFolder).ToArray();
                    }
                    foreach (string folder in folders)
                    {
                        if (Helper.DeleteFolder(folder, logger))
                        {
                            logger.InfoFormat("success to delete the folder {0}", folder);
                        }
                        else
                        {
                            logger.ErrorFormat("fail to delete the folder {0}", folder);
                        }
                    }
                }
            }
        }
    }
}
