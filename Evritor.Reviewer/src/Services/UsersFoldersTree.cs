using System.Collections.Generic;

namespace Reviewer.Services.Data
{
    /// <summary>
    /// One folder of the server's file system and the folders directly inside it, as offered when a
    /// user folder is picked. The top of the tree has an empty path and the file system roots as
    /// its folders.
    /// </summary>
    public class UsersFoldersTree
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public List<UsersFoldersTree> Folders { get; set; } = new List<UsersFoldersTree>();
    }
}
