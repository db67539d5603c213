/*
 * Builds the flow a user would build in the studio, without the studio: a Google Drive scope
 * signed in by token, with thirteen activities dropped into it and their properties set as
 * expression text. Quoted text is a literal. A bare name such as folderId is a variable that an
 * earlier activity stores through its Variable property, so later activities depend on the run
 * order. Every component's validation errors are printed first. Then the scope and its activities
 * run in turn on one shared ScriptingData, stopping at the first failure, and every variable left
 * in it is printed as JSON.
 */
using Cyvevio.WelvaLin.GoogleDrive.Elements;
using Cyvevio.WelvaLin.GoogleDrive.Model;
using LTools.Common.Model;
using LTools.Common.UIElements;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;

namespace Cyvevio.WelvaLin.GoogleDrive.Example
{
    /// <summary>
    /// The host's part: a Google Drive Scope signed in by token, the activities a user drops into it with their
    /// properties typed as in the studio, then the robot's run of the scope and of each activity inside it.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// WPF, which the activities' views use, requires the main thread to be a single-threaded
        /// apartment.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // The secrets file, token folder, user, upload file and download path are all
            // required; with any other count only the usage line is printed.
            if (args.Length != 5)
            {
                Console.WriteLine("usage: Example <client secrets JSON file> <token folder> <user> <file to upload> <download path>");
                return;
            }
            string Literal(string text) => JsonConvert.ToString(text);

            var scope = new WFGoogleDriveScope(null) { ConnType = ConnectionTypes.Token, AppName = "\"Google Drive example\"", JsonPath = Literal(args[0]), TokenPath = Literal(args[1]), User = Literal(args[2]) };
            // Adds the produced activity to the scope's components and casts it back to its own
            // type so its properties can be set; the cast throws InvalidCastException if
            // ProduceControl returned another type.
            T Drop<T>(IWFComponent produced)
            {
                scope.AddComponent(produced, null);
                return (T)produced;
            }

            var createFolder = Drop<WFCreateFolder>(new WFCreateFolder().ProduceControl(scope));
            createFolder.FolderName = "\"Example folder\"";
            createFolder.FolderDescr = "\"Made by the example\"";
            // Names where the activity leaves its result, which UploadFile, CopyFile and
            // CreateSpreadsheet then read as their ParentId.
            createFolder.Variable = "folderId";
            var uploadFile = Drop<WFUploadFile>(new WFUploadFile().ProduceControl(scope));
            uploadFile.FilePath = Literal(args[3]);
            uploadFile.ParentId = "folderId";
            uploadFile.Update = true;
            uploadFile.Variable = "fileId";
            var find = Drop<WFFindFilesAndFolders>(new WFFindFilesAndFolders().ProduceControl(scope));
            // The file name is quoted inside a Drive query, so an apostrophe in it is escaped
            // first: it's.txt gives name = 'it\'s.txt' and trashed = false, which Literal then
            // wraps as quoted text.
            find.Query = Literal($"name = '{Path.GetFileName(args[3]).Replace("'", "\\'")}' and trashed = false");
            find.Variable = "found";
            find.Vfirst = "first";
            var getFileInfo = Drop<WFGetFileInfo>(new WFGetFileInfo().ProduceControl(scope));
            getFileInfo.FileId = "fileId";
            getFileInfo.Variable = "fileInfo";
            var copyFile = Drop<WFCopyFile>(new WFCopyFile().ProduceControl(scope));
            copyFile.FileId = "fileId";
            copyFile.FileName = "\"Copy of the upload\"";
            copyFile.ParentId = "folderId";
            copyFile.Variable = "copyId";
            var moveFile = Drop<WFMoveFile>(new WFMoveFile().ProduceControl(scope));
            moveFile.FileId = "copyId";
            moveFile.FileName = "\"Renamed copy\"";
            var shareFile = Drop<WFShareFile>(new WFShareFile().ProduceControl(scope));
            shareFile.FileId = "fileId";
            shareFile.GuarType = GaranteeTypes.anyone;
            shareFile.Role = Roles.reader;
            shareFile.Variable = "permission";
            var getPermissions = Drop<WFGetFilePermissions>(new WFGetFilePermissions().ProduceControl(scope));
            getPermissions.FileId = "fileId";
            getPermissions.Variable = "permissions";
            var updatePermissions = Drop<WFUpdateFilePermissions>(new WFUpdateFilePermissions().ProduceControl(scope));
            updatePermissions.FileId = "fileId";
            // ShareFile with GuarType anyone makes a permission whose id Drive sets to
            // anyoneWithLink, so the update and delete can name it as fixed text.
            updatePermissions.PermissionId = "\"anyoneWithLink\"";
            updatePermissions.Role = Roles.commenter;
            updatePermissions.Variable = "updatedPermission";
            var deletePermission = Drop<WFDeleteFilePermission>(new WFDeleteFilePermission().ProduceControl(scope));
            deletePermission.FileId = "fileId";
            deletePermission.PermissionId = "\"anyoneWithLink\"";
            var downloadFile = Drop<WFDownloadFile>(new WFDownloadFile().ProduceControl(scope));
            downloadFile.FileId = "fileId";
            downloadFile.FilePath = Literal(args[4]);
            var createSpreadsheet = Drop<WFCreateSpreadsheet>(new WFCreateSpreadsheet().ProduceControl(scope));
            createSpreadsheet.DocName = "\"Example sheet\"";
            createSpreadsheet.ParentId = "folderId";
            createSpreadsheet.Variable = "sheetId";
            var deleteFile = Drop<WFDeleteFile>(new WFDeleteFile().ProduceControl(scope));
            // Only the copy, renamed by MoveFile, is deleted, so the uploaded file stays in the
            // folder.
            deleteFile.FileId = "copyId";

            // The scope comes first, then scope.Components; validation errors are only printed and
            // do not stop the run from starting.
            var components = new IWFComponent[] { scope }.Concat(scope.Components).ToList();
            foreach (var component in components)
                foreach (var item in component.Validate().Items)
                    Console.WriteLine($"{component.GetType().Name}: {item.PropertyName}: {item.Error}");

            var sd = new ScriptingData();
            foreach (var component in components)
            {
                var result = component.SimpleAction(sd);
                Console.WriteLine($"{component.GetType().Name}: {(result.IsSuccess ? result.SuccessMessage : "error: " + result.ErrorMessage)}");
                // The first failure ends the loop, so the variables printed below are only those
                // set up to that point.
                if (!result.IsSuccess) break;
            }
            foreach (var variable in sd.Variables)
                Console.WriteLine($"{variable.Key} = {JsonConvert.SerializeObject(variable.Value)}");
        }
    }
}
