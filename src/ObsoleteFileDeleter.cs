using System.Collections.Generic;

/// <summary>
/// List of files that have been permanently obsoleted.
///
/// The file names in this list will be permanently deleted from their file path.
/// 
/// If loading a file caused an error for any player in the server,
/// add that file to this list so we can remove all instances of the file.
/// </summary>
public static class ObsoleteFileDeleter
{
    private static readonly List<string> OBSOLETE_FILES =
        new List<string>
        {
            "pet_unlockable_collection.dat", "AbilityCollection.dat", "achievement_unlockable_collection.dat",
            "crafting_unlockable_collection.dat", "inventory_unlockable_collection.dat"
        };

    /// <summary>
    /// Deletes all obsoleted files from the file path.
    /// </summary>
    public static void Cleanup()
    {
        // The names are relative, so they resolve against the process working directory.
        // File.Delete does not throw for a missing file, so Cleanup can run on every start.
        foreach (var fileName in OBSOLETE_FILES)
        {
            System.IO.File.Delete(fileName);
        }
    }
}
