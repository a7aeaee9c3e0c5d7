#region Usings

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Serialization;
using MineVio.Infrastructure.Entities;
using MineVio.Infrastructure.Interfaces;
using MineVio.Infrastructure.LoggerWrappers;

#endregion

namespace MineVio.Infrastructure.Helpers
{
    /// <summary>
    ///     A helper class for the install folder: paths, loggers, config, commands, services and upgrades
    /// </summary>
    public sealed class Helper
    {
        /// <summary>
        ///     The install folder: the folder of the running program
        /// </summary>
        public static readonly string InstallLocation = Path.GetDirectoryName(typeof(Helper).Assembly.Location);

        /// <summary>
        ///     The folder of the service and of the Java service it starts, the install folder
        /// </summary>
        public static readonly string ServiceLocation = InstallLocation;

        public static readonly string CONFIG_PATH = Path.Combine(InstallLocation, "config.json");
        public static readonly string LOG4NET_CONFIG_PATH = Path.Combine(InstallLocation, "log4net.config");
        public static readonly string TEMP_FOLDER_PATH = Path.Combine(InstallLocation, "temp");
        public static readonly string CERT_FILE_NAME = "wss.crt";
        public static readonly string BAT_PATH_START = Path.Combine(ServiceLocation, "start.bat");
        public static readonly string BAT_PATH_STOP = Path.Combine(ServiceLocation, "stop.bat");

        /// <summary>
        ///     app setting naming the hosts file, so that a run can point it at a file of its own
        /// </summary>
        private static readonly string HOSTS_FILE_SETTING = "HostsFile";

        private static readonly object SyncRoot = new object();
        private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        /// <summary>
        ///     Kinds of logger that GetLogger hands out
        /// </summary>
        public enum LoggerType
        {
            Log4Net,
            File
        }

        /// <summary>
        ///     Private constructor
        /// </summary>
        private Helper()
        {
        }

        /// <summary>
        ///     true while AutoUpgrade runs
        /// </summary>
        public static bool IsUpgradeInProgress { get; private set; }

        #region Loggers

        /// <summary>
        ///     gets a log4net logger named after the type and method
        /// </summary>
        public static ILogWrapper GetLogger(Type type, string method)
        {
            return GetLogger(type.FullName, method);
        }

        /// <summary>
        ///     gets a log4net logger named after the name and method
        /// </summary>
        public static ILogWrapper GetLogger(string name, string method)
        {
            ILogWrapper logger = new Log4NetWrapper();
            logger.SetName(string.IsNullOrEmpty(method) ? name : name + "." + method);
            return logger;
        }

        /// <summary>
        ///     gets a logger of the given type: a file logger writing to path, or log4net configured from path
        /// </summary>
        public static ILogWrapper GetLogger(LoggerType type, string path)
        {
            if (type == LoggerType.File)
            {
                return new FileLogWrapper(path);
            }
            return new Log4NetWrapper(path);
        }

        #endregion

        #region Files and config

        /// <summary>
        ///     reads a JSON file; null when the file is absent
        /// </summary>
        public static T ReadJSON<T>(string path) where T : class
        {
            if (!File.Exists(path))
            {
                return null;
            }
            using (var stream = File.OpenRead(path))
            {
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
            }
        }

        /// <summary>
        ///     writes the object as indented JSON to path
        /// </summary>
        public static void SaveJSON(object obj, string path)
        {
            using (var stream = File.Create(path))
            using (var writer = JsonReaderWriterFactory.CreateJsonWriter(stream, Encoding.UTF8, false, true))
            {
                new DataContractJsonSerializer(obj.GetType()).WriteObject(writer, obj);
            }
        }

        /// <summary>
        ///     reads config.json of the install folder
        /// </summary>
        public static ConfigEntity GetConfig()
        {
            return ReadJSON<ConfigEntity>(CONFIG_PATH);
        }

        /// <summary>
        ///     saves config.json of the install folder
        /// </summary>
        public static void SaveConfig(ConfigEntity config)
        {
            SaveJSON(config, CONFIG_PATH);
        }

        /// <summary>
        ///     parses an integer, or gives fallback
        /// </summary>
        public static int ParseInt(string value, int fallback)
        {
            int result;
            return int.TryParse(value, out result) ? result : fallback;
        }

        /// <summary>
        ///     deletes a file; failures are logged and give false
        /// </summary>
        public static bool DeleteFile(string path, ILogWrapper logger)
        {
            try
            {
                File.Delete(path);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("fail to delete file " + path, ex);
                return false;
            }
        }

        /// <summary>
        ///     deletes a folder with all it holds; failures are logged and give false
        /// </summary>
        public static bool DeleteFolder(string path, ILogWrapper logger)
        {
            try
            {
                Directory.Delete(path, true);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("fail to delete folder " + path, ex);
                return false;
            }
        }

        /// <summary>
        ///     gets the file version of an assembly or program
        /// </summary>
        public static string GetFileVersion(string path)
        {
            return FileVersionInfo.GetVersionInfo(path).FileVersion;
        }

        #endregion

        #region Commands

        /// <summary>
        ///     runs the command line through the Windows shell and returns its output
        /// </summary>
        /// <param name="command">command line, pipes allowed</param>
        /// <param name="workingDirectory">folder to run in; empty for the current one</param>
        public static string ExecuteCommand(string command, string workingDirectory)
        {
            using (var process = Process.Start(ShellStartInfo(command, workingDirectory, true)))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>
        ///     starts the batch file with the parameters, as name=value arguments, and does not wait
        /// </summary>
        public static void ExecuteAsyncBatFile(string path, Dictionary<string, string> parameters)
        {
            Process.Start(ShellStartInfo(BatCommandLine(path, parameters), ServiceLocation, false)).Dispose();
        }

        /// <summary>
        ///     runs the batch file with the parameters, as name=value arguments, and returns its output
        /// </summary>
        public static string ExecuteSyncBatFile(string path, Dictionary<string, string> parameters)
        {
            return ExecuteCommand(BatCommandLine(path, parameters), ServiceLocation);
        }

        private static string BatCommandLine(string path, Dictionary<string, string> parameters)
        {
            return string.Format("\"{0}\" {1}", path, string.Join(" ", parameters.Select(p => string.Format("\"{0}={1}\"", p.Key, p.Value))));
        }

        private static ProcessStartInfo ShellStartInfo(string command, string workingDirectory, bool redirect)
        {
            // cmd strips the outer quotes and keeps the ones inside
            return new ProcessStartInfo("cmd.exe", "/c \"" + command + "\"")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = redirect,
                WorkingDirectory = workingDirectory ?? ""
            };
        }

        #endregion

        #region Install

        /// <summary>
        ///     trusts the certificate of the Java service in the machine's root store
        /// </summary>
        public static bool InstallCertificate(string path, ILogWrapper logger)
        {
            try
            {
                using (var store = new X509Store(StoreName.Root, StoreLocation.LocalMachine))
                {
                    store.Open(OpenFlags.ReadWrite);
                    store.Add(new X509Certificate2(path));
                }
                logger.Info("success to install certificate " + path);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("fail to install certificate " + path, ex);
                return false;
            }
        }

        /// <summary>
        ///     adds the line "ip host" to the hosts file, once
        /// </summary>
        public static bool AddHostFile(string host, string ip, ILogWrapper logger)
        {
            return ChangeHostFile(host, ip, true, logger);
        }

        /// <summary>
        ///     removes the line "ip host" from the hosts file
        /// </summary>
        public static bool RemoveHostFile(string host, string ip, ILogWrapper logger)
        {
            return ChangeHostFile(host, ip, false, logger);
        }

        private static bool ChangeHostFile(string host, string ip, bool add, ILogWrapper logger)
        {
            var path = ConfigurationManager.AppSettings[HOSTS_FILE_SETTING]
                       ?? Path.Combine(Environment.SystemDirectory, "drivers", "etc", "hosts");
            var entry = ip + " " + host;
            try
            {
                var lines = File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
                lines.RemoveAll(l => string.Join(" ", l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)) == entry);
                if (add)
                {
                    lines.Add(entry);
                }
                File.WriteAllLines(path, lines);
                logger.InfoFormat("success to {0} {1} in hosts file {2}", add ? "add" : "remove", entry, path);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("fail to change {0} in hosts file {1}", entry, path), ex);
                return false;
            }
        }

        #endregion

        #region Services

        /// <summary>
        ///     creates, once, the class in the install folder's assemblies that implements T, and hands
        ///     back that same instance on later calls
        /// </summary>
        public static T LoadService<T>() where T : class
        {
            lock (SyncRoot)
            {
                object service;
                if (!services.TryGetValue(typeof(T), out service))
                {
                    var type = Directory.GetFiles(InstallLocation, "*.dll")
                                        .SelectMany(GetTypes)
                                        .First(t => t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t));
                    service = Activator.CreateInstance(type);
                    services[typeof(T)] = service;
                }
                return (T)service;
            }
        }

        private static IEnumerable<Type> GetTypes(string assemblyPath)
        {
            try
            {
                return Assembly.LoadFrom(assemblyPath).GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
            catch (BadImageFormatException)
            {
                return Enumerable.Empty<Type>();
            }
        }

        /// <summary>
        ///     disposes the loaded services and forgets them
        /// </summary>
        public static void DisposeServices()
        {
            lock (SyncRoot)
            {
                foreach (var service in services.Values.OfType<IDisposable>())
                {
                    service.Dispose();
                }
                services.Clear();
            }
        }

        #endregion

        #region Upgrade

        /// <summary>
        ///     Installs the package of the upgrade server when its version is newer than LocalVersion.
        ///     The files it replaces and config.json are kept in temp\[new version] for RollBack.
        /// </summary>
        /// <returns>true when a new version was installed</returns>
        public static bool AutoUpgrade(ConfigEntity config)
        {
            var logger = GetLogger(typeof(Helper), "AutoUpgrade");
            IsUpgradeInProgress = true;
            try
            {
                var serverUrl = new Uri(config.UpgradeServerUrl.TrimEnd('/') + "/");
                using (var client = new WebClient())
                {
                    ServerVersionEntity server;
                    using (var reader = new StringReader(client.DownloadString(new Uri(serverUrl, config.ServerVersionFile))))
                    {
                        server = (ServerVersionEntity)new XmlSerializer(typeof(ServerVersionEntity)).Deserialize(reader);
                    }
                    logger.InfoFormat("server version {0}, local version {1}", server.Version, config.LocalVersion);
                    if (!IsNewer(server.Version, config.LocalVersion))
                    {
                        return false;
                    }

                    Directory.CreateDirectory(TEMP_FOLDER_PATH);
                    var package = Path.Combine(TEMP_FOLDER_PATH, server.Version + ".zip");
                    client.DownloadFile(new Uri(serverUrl, server.URL), package);
                    if (!string.Equals(GetMD5(package), server.MD5, StringComparison.OrdinalIgnoreCase))
                    {
                        logger.ErrorFormat("MD5 of {0} does not match {1}, won't upgrade", package, server.MD5);
                        return false;
                    }

                    DisposeServices();
                    var backup = Path.Combine(TEMP_FOLDER_PATH, server.Version);
                    if (Directory.Exists(backup))
                    {
                        Directory.Delete(backup, true);
                    }
                    Directory.CreateDirectory(backup);
                    File.Copy(CONFIG_PATH, Path.Combine(backup, "config.json"));
                    using (var archive = ZipFile.OpenRead(package))
                    {
                        foreach (var entry in archive.Entries.Where(e => e.Name.Length > 0))
                        {
                            var target = Path.Combine(InstallLocation, entry.FullName);
                            if (File.Exists(target))
                            {
                                var kept = Path.Combine(backup, entry.FullName);
                                Directory.CreateDirectory(Path.GetDirectoryName(kept));
                                File.Copy(target, kept, true);
                            }
                            Directory.CreateDirectory(Path.GetDirectoryName(target));
                            entry.ExtractToFile(target, true);
                        }
                    }

                    config.LocalVersion = server.Version;
                    SaveConfig(config);
                    logger.InfoFormat("success to upgrade to {0}", server.Version);
                    return true;
                }
            }
            finally
            {
                IsUpgradeInProgress = false;
            }
        }

        /// <summary>
        ///     undoes the upgrade to version: restores the files it replaced and config.json from before it
        /// </summary>
        public static void RollBack(string version)
        {
            var logger = GetLogger(typeof(Helper), "RollBack");
            var backup = Path.Combine(TEMP_FOLDER_PATH, version);
            DisposeServices();
            foreach (var kept in Directory.GetFiles(backup, "*", SearchOption.AllDirectories))
            {
                File.Copy(kept, Path.Combine(InstallLocation, kept.Substring(backup.Length + 1)), true);
            }
            logger.InfoFormat("success to roll back {0} to {1}", version, GetConfig().LocalVersion);
        }

        private static bool IsNewer(string serverVersion, string localVersion)
        {
            Version server, local;
            if (Version.TryParse(serverVersion, out server) && Version.TryParse(localVersion, out local))
            {
                return server > local;
            }
            return string.CompareOrdinal(serverVersion, localVersion) > 0;
        }

        private static string GetMD5(string path)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(path))
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "");
            }
        }

        #endregion
    }
}
