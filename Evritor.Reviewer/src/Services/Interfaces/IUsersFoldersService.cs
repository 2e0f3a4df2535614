/*
 * Declares user-folder management: listing roots, adding or deleting a folder by path, and
 * building a folder tree, for which an empty path is the default.
 */
using System.Collections.Generic;
using Evritor.Reviewer.Data;
using Reviewer.Services.Data;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Services.Interfaces
{
    public interface IUsersFoldersService
    {
        List<string> GetRoots();
        bool AddUsersFolder(string path);
        Task DelUsersFolder(string path, ReviewerUser currentUser);
        UsersFoldersTree GetTree(string path = "");
    }
}
