/*
 * Exercises GoogleDriveInst through the Drive API client under a user sign-in that needs no
 * browser. Each test instance gets a fresh temp folder. The folder holds a client-secrets JSON and
 * a token store already holding a token for "user", so Login finds the stored token. xUnit creates
 * a new instance for each test, so every test signs in again, and Dispose deletes the folder
 * afterwards. Helpers write local files, read downloads back as text and check for NotFound
 * errors. Most tests create their own parent folder, so their listing queries only see what they
 * made.
 */
using Cyvevio.WelvaLin.GoogleDrive.Elements;
using Cyvevio.WelvaLin.GoogleDrive.GoogleApi;
using Google;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Drive.v3;
using Google.Apis.Util.Store;
using System;
using System.IO;
using System.Linq;
using System.Net;
using Xunit;

namespace Cyvevio.WelvaLin.GoogleDrive.Tests
{
    /// <summary>What the activities do, through GoogleDriveInst as they call it, signed in as a user who signed in before.</summary>
    public class GoogleDriveInstTests : IDisposable
    {
        const string Folder = "application/vnd.google-apps.folder";
        static readonly string[] Scopes = { DriveService.Scope.Drive, DriveService.Scope.DriveFile };

        /// <summary>
        /// The "N" format gives a GUID without hyphens, so each instance gets its own folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly GoogleDriveInst drive = new GoogleDriveInst();

        string SecretsPath => Path.Combine(dir, "client_secret.json");
        /// <summary>
        /// FileDataStore uses this path as a directory and keeps one file per key inside it.
        /// </summary>
        string TokenPath => Path.Combine(dir, "token.json");

        public GoogleDriveInstTests()
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(SecretsPath, "{\"installed\":{\"client_id\":\"id\",\"client_secret\":\"secret\"}}");
            // The token is stored under the same key that Login passes as user. It was issued now
            // and lasts 3600 seconds, so the broker treats it as valid and opens no browser.
            new FileDataStore(TokenPath, true).StoreAsync("user", new TokenResponse { AccessToken = "access", RefreshToken = "refresh", ExpiresInSeconds = 3600, IssuedUtc = DateTime.UtcNow }).Wait();
            drive.Login(SecretsPath, "user", Scopes, "tests", TokenPath, WFGoogleDriveScope.DEFAULT_TO);
        }

        /// <summary>
        /// Deletes recursively, which removes the downloads and the token store with the folder.
        /// </summary>
        public void Dispose() => Directory.Delete(dir, true);

        string Local(string name, string content)
        {
            var path = Path.Combine(dir, name);
            File.WriteAllText(path, content);
            return path;
        }

        string Download(string fileId)
        {
            // Every call reuses this path, and DownloadFile overwrites it, so only the latest
            // content is returned.
            var path = Path.Combine(dir, "download");
            drive.DownloadFile(fileId, path);
            return File.ReadAllText(path);
        }

        /// <summary>
        /// Assert.Throws requires exactly GoogleApiException, not a derived type.
        /// </summary>
        static void AssertNotFound(Action action) => Assert.Equal(HttpStatusCode.NotFound, Assert.Throws<GoogleApiException>(action).HttpStatusCode);

        [Fact]
        public void Token_sign_in_then_CreateFolder_makes_a_folder_under_its_parent()
        {
            var parent = drive.CreateFolder("parent", null, null, false);
            var folder = drive.CreateFolder("child", "about", parent.Id, false);

            var info = drive.GetFileInfo(folder.Id, false);
            Assert.Equal(("child", "about", Folder), (info.Name, info.Description, info.MimeType));
            Assert.Equal(new[] { parent.Id }, info.Parents);
        }

        [Fact]
        public void Client_sign_in_uses_the_stored_token()
        {
            var client = new GoogleDriveInst();
            // Uses the same TokenPath and user key, so the client-id overload finds the token that
            // the constructor stored.
            client.Login("id", "secret", "user", Scopes, "tests", TokenPath, WFGoogleDriveScope.DEFAULT_TO);
            Assert.Equal(Folder, client.CreateFolder("by client", null, null, false).MimeType);
        }

        [Fact]
        public void Sign_in_fails_without_the_client_secrets_file_or_the_certificate()
        {
            Assert.Throws<FileNotFoundException>(() => new GoogleDriveInst().Login(Path.Combine(dir, "missing.json"), "user", Scopes, "tests", TokenPath, WFGoogleDriveScope.DEFAULT_TO));
            // Expects the current user's store to hold no certificate with this serial number.
            var e = Assert.Throws<ArgumentException>(() => new GoogleDriveInst().Login("robot@example.com", "0BADC0FFEE", Scopes, "tests", WFGoogleDriveScope.DEFAULT_TO));
            Assert.Contains("0BADC0FFEE", e.Message);
        }

        [Fact]
        public void Upload_and_Download_carry_the_content()
        {
            var parent = drive.CreateFolder("uploads", null, null, false);
            var file = drive.UploadFile(Local("report.txt", "first"), parent.Id, false);

            Assert.Equal(("report.txt", parent.Id), (file.Name, file.Parents.Single()));
            Assert.Equal("first", Download(file.Id));
        }

        [Fact]
        public void Upload_with_Update_replaces_the_content_in_place_and_without_it_adds_a_file()
        {
            var parent = drive.CreateFolder("updates", null, null, false);
            var path = Local("data.csv", "old");
            // With update set but no file of that name yet, this first upload creates the file.
            var first = drive.UploadFile(path, parent.Id, true);
            File.WriteAllText(path, "new");

            var updated = drive.UploadFile(path, parent.Id, true);
            Assert.Equal(first.Id, updated.Id);
            Assert.Equal("new", Download(first.Id));

            // Without update, a second file of the same name is added next to the first, which is
            // why two files are counted.
            Assert.NotEqual(first.Id, drive.UploadFile(path, parent.Id, false).Id);
            Assert.Equal(2, drive.FindFilesAndFolders($"'{parent.Id}' in parents", 10, false).Count);
        }

        [Fact]
        public void An_unknown_file_or_permission_id_fails_with_not_found()
        {
            var file = drive.CreateFolder("known", null, null, false);
            AssertNotFound(() => drive.GetFileInfo("unknown", false));
            AssertNotFound(() => drive.DownloadFile("unknown", Path.Combine(dir, "never")));
            AssertNotFound(() => drive.CopyFile("unknown", "copy", null, false));
            AssertNotFound(() => drive.MoveFile("unknown", "moved", null, false));
            // The file exists, so GetFileInfo succeeds; the Update call then fails on the unknown
            // parent.
            AssertNotFound(() => drive.MoveFile(file.Id, "moved", "unknown", false));
            AssertNotFound(() => drive.DeleteFile("unknown", false));
            AssertNotFound(() => drive.ShareFile("unknown", "anyone", "reader", null, null, null, false, false));
            AssertNotFound(() => drive.UpdateFilePermissions(file.Id, "unknown", "reader", null, false, null, false, false));
            AssertNotFound(() => drive.DeleteFilePermissions(file.Id, "unknown", false));
            // DownloadFile throws before writing, so the failed download leaves no file behind.
            Assert.False(File.Exists(Path.Combine(dir, "never")));
        }

        [Fact]
        public void CopyFile_makes_a_named_copy_with_the_content()
        {
            var target = drive.CreateFolder("copies", null, null, false);
            var file = drive.UploadFile(Local("a.txt", "content"), null, false);

            var copy = drive.CopyFile(file.Id, "b.txt", target.Id, false);
            Assert.NotEqual(file.Id, copy.Id);
            Assert.Equal(("b.txt", target.Id), (copy.Name, copy.Parents.Single()));
            Assert.Equal("content", Download(copy.Id));
        }

        [Fact]
        public void MoveFile_renames_and_leaves_the_old_parent()
        {
            var from = drive.CreateFolder("from", null, null, false);
            var to = drive.CreateFolder("to", null, null, false);
            var file = drive.UploadFile(Local("move.txt", "x"), from.Id, false);

            drive.MoveFile(file.Id, "moved.txt", to.Id, false);
            var info = drive.GetFileInfo(file.Id, false);
            Assert.Equal(("moved.txt", to.Id), (info.Name, info.Parents.Single()));

            // A null parent only renames the file; the parent set earlier is kept.
            drive.MoveFile(file.Id, "renamed.txt", null, false);
            Assert.Equal(("renamed.txt", to.Id), (drive.GetFileInfo(file.Id, false).Name, drive.GetFileInfo(file.Id, false).Parents.Single()));
        }

        [Fact]
        public void DeleteFile_removes_the_file()
        {
            var file = drive.CreateFolder("doomed", null, null, false);
            drive.DeleteFile(file.Id, false);
            AssertNotFound(() => drive.GetFileInfo(file.Id, false));
        }

        [Fact]
        public void CreateSpreadsheet_makes_a_google_spreadsheet()
        {
            var parent = drive.CreateFolder("sheets", null, null, false);
            var sheet = drive.CreateSpreadsheet("budget", parent.Id);
            Assert.Equal(("budget", "application/vnd.google-apps.spreadsheet", parent.Id), (sheet.Name, sheet.MimeType, sheet.Parents.Single()));
        }

        [Fact]
        public void FindFilesAndFolders_applies_each_clause_of_the_query()
        {
            var parent = drive.CreateFolder("search", null, null, false);
            var folder = drive.CreateFolder("it's here", null, parent.Id, false);
            var file = drive.UploadFile(Local("here.txt", "x"), parent.Id, false);
            // Limits every query to the test's own folder and joins the names in the order Drive
            // returns them.
            string Names(string q) => string.Join(",", drive.FindFilesAndFolders($"'{parent.Id}' in parents and {q}", 10, false).Select(f => f.Name));

            // The verbatim string passes \' to Drive as an escaped quote, the same form UploadFile
            // builds.
            Assert.Equal("it's here", Names(@"name = 'it\'s here'"));
            Assert.Equal("it's here,here.txt", Names("name contains 'HERE' and trashed = false"));
            Assert.Equal("it's here", Names($"mimeType = '{Folder}'"));
            Assert.Equal("here.txt", Names($"mimeType != '{Folder}'"));
            Assert.Equal("", Names("trashed = true"));
            // Drive does not know the operator like, so the query fails with BadRequest.
            Assert.Equal(HttpStatusCode.BadRequest, Assert.Throws<GoogleApiException>(() => drive.FindFilesAndFolders("name like 'x'", 10, false)).HttpStatusCode);
        }

        [Fact]
        public void FindFilesAndFolders_honours_max_over_several_pages()
        {
            var parent = drive.CreateFolder("many", null, null, false);
            // 1205 children are more than one page of 1000 can hold.
            for (var i = 0; i < 1205; i++) drive.CreateFolder("f" + i, null, parent.Id, false);
            var query = $"'{parent.Id}' in parents";

            // Comes back as pages of 1000 and 100; the Distinct check shows that no item repeats
            // across pages.
            var some = drive.FindFilesAndFolders(query, 1100, false);
            Assert.Equal(1100, some.Select(f => f.Id).Distinct().Count());
            // Pages of 1000 and 205; the loop ends because there is no next page token, not
            // because max was reached.
            Assert.Equal(1205, drive.FindFilesAndFolders(query, 5000, false).Count);
            Assert.Equal(3, drive.FindFilesAndFolders(query, 3, false).Count);
        }

        [Fact]
        public void ShareFile_adds_a_permission_that_GetFilePermissions_lists()
        {
            var file = drive.CreateFolder("shared", null, null, false);
            var permission = drive.ShareFile(file.Id, "user", "writer", "friend@example.com", null, "hello", true, false);

            var listed = drive.GetFilePermissions(file.Id, false).Single();
            Assert.Equal((permission.Id, "user", "writer", "friend@example.com"), (listed.Id, listed.Type, listed.Role, listed.EmailAddress));
        }

        [Fact]
        public void UpdateFilePermissions_changes_the_role_and_sets_or_removes_the_expiration()
        {
            var file = drive.CreateFolder("updated share", null, null, false);
            var permission = drive.ShareFile(file.Id, "anyone", "reader", null, null, null, false, false);
            var expires = new DateTime(2030, 1, 1);

            var updated = drive.UpdateFilePermissions(file.Id, permission.Id, "commenter", null, false, expires, false, false);
            Assert.Equal(("commenter", expires), (updated.Role, updated.ExpirationTime));
            // Clearing the expiry takes remExpTime set to true; the null expTime on its own is not
            // what clears it.
            Assert.Null(drive.UpdateFilePermissions(file.Id, permission.Id, "commenter", null, false, null, true, false).ExpirationTime);
            Assert.Equal("commenter", drive.GetFilePermissions(file.Id, false).Single().Role);
        }

        [Fact]
        public void DeleteFilePermissions_removes_the_permission()
        {
            var file = drive.CreateFolder("unshared", null, null, false);
            // A domain permission takes the domain argument instead of an email address.
            var permission = drive.ShareFile(file.Id, "domain", "reader", null, "example.com", null, false, false);

            drive.DeleteFilePermissions(file.Id, permission.Id, false);
            Assert.Empty(drive.GetFilePermissions(file.Id, false));
        }
    }
}
