/*
 * One entry of a game's Backups list. Nothing of it is read yet.
 */
namespace DSSaveEditor
{
    public class BackupItem
    {
    }
}
