#region Usings

using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using MineVio.Infrastructure.Entities;

#endregion

namespace MineVio.Infrastructure.Helpers
{
    /// <summary>
    ///     A helper class for UAC for creating user groups and Granting access to folders
    /// </summary>
    public sealed class UACHelper
    {
        private static readonly string STR_GROUP = "Group";

        /// <summary>
        ///     Private constructor
        /// </summary>
        private UACHelper()
        {
        }

        #region Internal Methods

        private static string GetMachinePath(string machineName)
        {
            return "WinNT://" + machineName;
        }


        #endregion

        #region Public Methods

        /// <summary>
        ///     Gets all user groups in current Machine
        /// </summary>
        /// <param name="machineName">name of machine</param>
        /// <returns> HashSet of UserGroupNames</returns>
        public static HashSet<string> GetAllUserGroup(string machineName)
        {
            var ret = new HashSet<string>();
            using (var ent = new DirectoryEntry(GetMachinePath(machineName)))
            {
                foreach (DirectoryEntry child in ent.Children)
                {
                    if (child.SchemaClassName.Equals(STR_GROUP,StringComparison.InvariantCultureIgnoreCase))
                    {
                        ret.Add(child.Name);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        ///     gets all user groups in local
        /// </summary>
        /// <returns></returns>
        public static HashSet<string> GetAllUserGroupLocal()
        {
            return GetAllUserGroup(Environment.MachineName);
        }


        /// <summary>
        ///     Add New Local user group in the Machine
        /// </summary>
        /// <param name="userGroupName">Name of the user Group</param>
        /// <param name="desc">Description of meachine</param>
        /// <param name="machineName">Machine name</param>
        public static void AddUserGroup(string userGroupName, string desc, string machineName)
        {
            //create user group
            using (var ent = new DirectoryEntry(GetMachinePath(machineName)))
            {
                using (DirectoryEntry newEntry = ent.Children.Add(userGroupName, STR_GROUP))
                {
                    newEntry.Invoke("Put", new object[] {"Description", desc});
                    newEntry.CommitChanges();
                }
            }
        }


        /// <summary>
        ///     Adds a user group to local Machine
        /// </summary>
        /// <param name="userGroupName">Name of the user group</param>
        /// <param name="desc">Description of the user group</param>
        public static void AddUserGroupLocal(string userGroupName, string desc)
        {
            AddUserGroup(userGroupName, desc, Environment.MachineName);
        }

        /// <summary>
        ///     grant access to userGroup
        /// </summary>
        /// <param name="folderPath">Path of the folder where user Group is to be granted</param>
        /// <param name="userGroupName">name of user group in the machine</param>
        /// <param name="rights">rights asked for the group</param>
        public static void GrantPermissionToUserGroupOnFolder(string folderPath,
                                                              string userGroupName,
                                                              FileSystemRights rights)
        {
            var dirInfo = new DirectoryInfo(folderPath);
            DirectorySecurity dSecurity = dirInfo.GetAccessControl(AccessControlSections.All);
            InheritanceFlags iFlags = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;

            var rule = new FileSystemAccessRule(userGroupName,
                                                rights,
                                                iFlags,
                                                PropagationFlags.None,
                                                AccessControlType.Allow);

            // add it to the directory security
            bool modified;
            dSecurity.ModifyAccessRule(AccessControlModification.Add, rule, out modified);
            // set the access control for the directory.
            dirInfo.SetAccessControl(dSecurity);
        }


        /// <summary>
        ///     returns user info of current user
        /// </summary>
        /// <returns></returns>
        public static UserInfo GetCurrentOSLoginUser()
        {
            UserInfo ret = UserInfo.EMPTY;
            WindowsIdentity wi = null;
            try
            {
                wi = WindowsIdentity.GetCurrent();
                if (wi != null)
                {
                    ret = new UserInfo();
                    ret.Name = wi.Name;
                    var wp = new WindowsPrincipal(wi);
                    ret.IsAdmin = wp.IsInRole(WindowsBuiltInRole.Administrator);
                }
            }
            catch
            {
            }
            return ret;
        }

        #endregion
    }
}
