namespace MineVio.Infrastructure.Entities
{
    /// <summary>
    ///     Class representing a user name and whether he is an administration
    /// </summary>
    public class UserInfo
    {
        /// <summary>
        ///     an empty UserInfo instance to be used in cases pf failure operation
        /// </summary>
        public static readonly UserInfo EMPTY = new UserInfo {Name = "", IsAdmin = false};

        /// <summary>
        ///     Default Cinsturctor
        /// </summary>
        public UserInfo()
        {
            Name = "";
            IsAdmin = false;
        }


        /// <summary>
        ///     name of the user
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///     flag indicating whether user has admin priveledges
        /// </summary>
        public bool IsAdmin { get; set; }

        /// <summary>
        ///     gets the diplay name for the user
        /// </summary>
        public string DisplayName
        {
            get { return IsAdmin ? Name + "(Admin)" : Name; }
        }

        /// <summary>
        ///     checks whether the user instance represents and empty user
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public static bool IsEmpty(UserInfo user) { return user.Name.Equals(EMPTY.Name); }
    }
}
