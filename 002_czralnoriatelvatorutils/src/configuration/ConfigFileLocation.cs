namespace cz.ralnoria.telvator.utils.configuration
{
    public enum ConfigFileLocation
    {
        FileNameIsAbsolutePath,
        CurrentUserOnly,
        AllUsersOnly,
        /// <summary>
        /// The user's file, or the all-users file when the user has none.
        /// </summary>
        CurrentUserOrAllUsers,
        Global_User_First = CurrentUserOrAllUsers
    }
}
