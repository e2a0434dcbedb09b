/*
 * Declares an empty class with only a parameterless constructor.
 */
namespace BackupDB
{
    class SetSqlFolderPermission
    {
        public SetSqlFolderPermission()
        {
        }
    }
}
