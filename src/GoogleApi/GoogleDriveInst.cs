/*
 * Wraps a Google Drive v3 DriveService for the activities. One of the Login overloads must run
 * first, because each sets the service field that every other method reads; calls made before that
 * throw NullReferenceException. Two overloads sign in a user through the web authorization broker
 * and cache the token in a file data store. The third signs in a service account with a
 * certificate from the current user's store. The other methods build Drive files or permissions
 * requests, copy flags such as shared-drive support onto them, and execute them synchronously, so
 * API errors reach the caller as exceptions. UploadFile uses FindFilesAndFolders to find the file
 * to replace, and MoveFile uses GetFileInfo to learn which parents to drop.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.Download;
using Google.Apis.Drive.v3;
using Google.Apis.Drive.v3.Data;
using Google.Apis.Http;
using Google.Apis.Services;
using Google.Apis.Upload;
using Google.Apis.Util.Store;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using File = Google.Apis.Drive.v3.Data.File;

namespace Cyvevio.WelvaLin.GoogleDrive.GoogleApi
{
    /// <summary>
    /// A signed-in connection to Google Drive: the scope signs in through it and keeps it, its activities call it.
    /// </summary>
    public class GoogleDriveInst
    {
        /// <summary>
        /// A WPF pack URI that names the image resource googledrive.png inside the
        /// Cyvevio.WelvaLin.GoogleDrive assembly.
        /// </summary>
        public const string CIcon = "pack://application:,,,/Cyvevio.WelvaLin.GoogleDrive;component/Images/googledrive.png";

        const string FolderMimeType = "application/vnd.google-apps.folder";
        const string SpreadsheetMimeType = "application/vnd.google-apps.spreadsheet";
        /// <summary>
        /// Every upload is sent as generic binary content, whatever the file's extension is.
        /// </summary>
        const string ContentType = "application/octet-stream";

        /// <summary>
        /// Null until a Login overload runs; each Login replaces it, so a later sign-in moves all
        /// later calls to the new account.
        /// </summary>
        DriveService service;

        /// <summary>Signs in as <paramref name="user"/> with the client secrets in the JSON file, keeping the user's token in the folder <paramref name="tokenPath"/>.</summary>
        public void Login(string jsonPath, string user, string[] scopes, string appName, string tokenPath, int to)
        {
            // A missing secrets file throws FileNotFoundException before any sign-in starts, as
            // the tests check.
            Login(GoogleClientSecrets.FromFile(jsonPath).Secrets, user, scopes, appName, tokenPath, to);
        }

        /// <summary>Signs in as <paramref name="user"/> with the client id and secret given, keeping the user's token in the folder <paramref name="tokenPath"/>.</summary>
        public void Login(string clientId, string clientSecret, string user, string[] scopes, string appName, string tokenPath, int to)
        {
            // Builds the same ClientSecrets that the JSON route reads, so both routes share the
            // private overload below.
            Login(new ClientSecrets { ClientId = clientId, ClientSecret = clientSecret }, user, scopes, appName, tokenPath, to);
        }

        /// <summary>Signs in as the service account <paramref name="scEmail"/> with the certificate of serial number <paramref name="scCertSn"/> in the current user's personal store.</summary>
        public void Login(string scEmail, string scCertSn, string[] scopes, string appName, int to)
        {
            using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadOnly);
                // With validOnly set to false, certificates that fail chain validation are kept
                // too, so only the serial number decides the match; no match throws
                // ArgumentException naming the serial.
                var certificate = store.Certificates.Find(X509FindType.FindBySerialNumber, scCertSn, false).OfType<X509Certificate2>().FirstOrDefault()
                    ?? throw new ArgumentException($"No certificate with the serial number {scCertSn} in the current user's personal store.");
                // FromCertificate takes the certificate's private key, which signs the service
                // account's token requests.
                Connect(new ServiceAccountCredential(new ServiceAccountCredential.Initializer(scEmail) { Scopes = scopes }.FromCertificate(certificate)), appName);
                // The timeout is set only once Connect has created the service; for example, a to
                // of 30000 gives each request 30 seconds.
                service.HttpClient.Timeout = TimeSpan.FromMilliseconds(to);
            }
        }

        void Login(ClientSecrets secrets, string user, string[] scopes, string appName, string tokenPath, int to)
        {
            // Here to only bounds the authorization, which is cancelled after that many
            // milliseconds; it sets no request timeout. FileDataStore with true treats tokenPath
            // as a full path, so a token stored earlier under the user key is reused without a
            // browser. GetResult blocks and rethrows the original exception, not an
            // AggregateException.
            using (var cancel = new CancellationTokenSource(to))
                Connect(GoogleWebAuthorizationBroker.AuthorizeAsync(secrets, scopes, user, cancel.Token, new FileDataStore(tokenPath, true)).GetAwaiter().GetResult(), appName);
        }

        void Connect(IConfigurableHttpClientInitializer credential, string appName)
        {
            // As the HttpClientInitializer, the credential adds the authorization header to every
            // request this service sends.
            service = new DriveService(new BaseClientService.Initializer { HttpClientInitializer = credential, ApplicationName = appName });
        }

        /// <summary>
        /// Both null and "" give null, which leaves the parents field unset; "abc" gives a list
        /// holding only "abc".
        /// </summary>
        static List<string> Parents(string parentId) => string.IsNullOrEmpty(parentId) ? null : new List<string> { parentId };

        public File CreateFolder(string name, string descr, string parentId, bool teamDrive)
        {
            var request = service.Files.Create(new File { Name = name, Description = descr, MimeType = FolderMimeType, Parents = Parents(parentId) });
            // Without SupportsAllDrives, Drive rejects parents that sit in a shared drive.
            request.SupportsAllDrives = teamDrive;
            return request.Execute();
        }

        /// <summary>Uploads the local file under its own name; with <paramref name="update"/>, the file of that name under the parent gets the new content in place.</summary>
        public File UploadFile(string filePath, string parentId, bool update)
        {
            // For example, C:\data\report.txt becomes report.txt.
            var name = Path.GetFileName(filePath);
            // Backslashes are doubled before quotes are escaped, so the backslash added before a
            // quote is not doubled again: it's becomes it\'s. Trashed files are excluded, so a
            // trashed file of the same name is never the one updated.
            var query = $"name = '{name.Replace("\\", "\\\\").Replace("'", "\\'")}' and trashed = false" + (string.IsNullOrEmpty(parentId) ? "" : $" and '{parentId}' in parents");
            // Asks for at most one match, searching outside shared drives; if several files share
            // the name, the first one returned is replaced.
            var existing = update ? FindFilesAndFolders(query, 1, false).FirstOrDefault() : null;
            using (var stream = System.IO.File.OpenRead(filePath))
            {
                if (existing == null)
                {
                    var create = service.Files.Create(new File { Name = name, Parents = Parents(parentId) }, stream, ContentType);
                    // Upload returns a progress object, not an exception; ThrowOnFailure rethrows
                    // its failure. ResponseBody then holds the created file's metadata.
                    create.Upload().ThrowOnFailure();
                    return create.ResponseBody;
                }
                // The empty metadata leaves the name and parents as they are; only the content
                // changes, and the Id stays the same.
                var replace = service.Files.Update(new File(), existing.Id, stream, ContentType);
                replace.Upload().ThrowOnFailure();
                return replace.ResponseBody;
            }
        }

        public void DownloadFile(string fileId, string filePath)
        {
            var content = new MemoryStream();
            // The whole file is buffered in memory. ThrowOnFailure runs before anything is
            // written, so a failed download creates no local file; a successful one overwrites
            // filePath.
            service.Files.Get(fileId).DownloadWithStatus(content).ThrowOnFailure();
            System.IO.File.WriteAllBytes(filePath, content.ToArray());
        }

        public File GetFileInfo(string fileId, bool teamDrive)
        {
            var request = service.Files.Get(fileId);
            // "*" asks for every field; the default response leaves out fields such as Description
            // and Parents, which MoveFile and the tests read.
            request.Fields = "*";
            request.SupportsAllDrives = teamDrive;
            return request.Execute();
        }

        public File CopyFile(string fileId, string fileName, string parentId, bool teamDrive)
        {
            var request = service.Files.Copy(new File { Name = fileName, Parents = Parents(parentId) }, fileId);
            request.SupportsAllDrives = teamDrive;
            return request.Execute();
        }

        /// <summary>Renames the file and, when <paramref name="parentId"/> is given, moves it there out of its old parents.</summary>
        public void MoveFile(string fileId, string fileName, string parentId, bool teamDrive)
        {
            var request = service.Files.Update(new File { Name = fileName }, fileId);
            request.SupportsAllDrives = teamDrive;
            if (!string.IsNullOrEmpty(parentId))
            {
                request.AddParents = parentId;
                // Drive expects comma-separated ids; for example, parents [a, b] give "a,b", and a
                // file with no parents gives "". This costs one extra GetFileInfo call. Without a
                // parentId, only the name changes.
                request.RemoveParents = string.Join(",", GetFileInfo(fileId, teamDrive).Parents ?? new List<string>());
            }
            request.Execute();
        }

        public void DeleteFile(string fileId, bool teamDrive)
        {
            var request = service.Files.Delete(fileId);
            request.SupportsAllDrives = teamDrive;
            // Drive's files.delete removes the file permanently rather than moving it to the
            // trash.
            request.Execute();
        }

        public File CreateSpreadsheet(string docName, string parentId)
        {
            // Sends metadata only, so the result is an empty Google spreadsheet.
            return service.Files.Create(new File { Name = docName, MimeType = SpreadsheetMimeType, Parents = Parents(parentId) }).Execute();
        }

        /// <summary>The files and folders that match the Drive query, at most <paramref name="max"/>, page after page.</summary>
        public List<File> FindFilesAndFolders(string query, int max, bool teamDrive)
        {
            var files = new List<File>();
            string pageToken = null;
            do
            {
                var request = service.Files.List();
                request.Q = query;
                // Drive caps a page at 1000 items, so the size asked for is the smaller of that
                // cap and what is still missing. For example, a max of 1100 gives pages of 1000
                // and then 100.
                request.PageSize = Math.Min(max - files.Count, 1000);
                request.PageToken = pageToken;
                request.SupportsAllDrives = teamDrive;
                request.IncludeItemsFromAllDrives = teamDrive;
                var page = request.Execute();
                files.AddRange(page.Files);
                pageToken = page.NextPageToken;
            } while (pageToken != null && files.Count < max);
            return files;
        }

        public Permission ShareFile(string fileId, string type, string role, string email, string domain, string msg, bool sendMsg, bool useDomainAccess)
        {
            // Email applies to user and group permissions, and Domain applies to domain
            // permissions; Drive reads only the field that matches the type.
            var request = service.Permissions.Create(new Permission { Type = type, Role = role, EmailAddress = email, Domain = domain }, fileId);
            request.EmailMessage = msg;
            request.SendNotificationEmail = sendMsg;
            request.UseDomainAdminAccess = useDomainAccess;
            return request.Execute();
        }

        public List<Permission> GetFilePermissions(string fileId, bool teamDrive)
        {
            var request = service.Permissions.List(fileId);
            request.SupportsAllDrives = teamDrive;
            return request.Execute().Permissions.ToList();
        }

        public Permission UpdateFilePermissions(string fileId, string permissionId, string role, string domain, bool useDomainAccess, DateTime? expTime, bool remExpTime, bool teamDrive)
        {
            var request = service.Permissions.Update(new Permission { Role = role, Domain = domain, ExpirationTime = expTime }, fileId, permissionId);
            request.UseDomainAdminAccess = useDomainAccess;
            // RemoveExpiration drops an existing expiry, which a null ExpirationTime alone does
            // not do.
            request.RemoveExpiration = remExpTime;
            request.SupportsAllDrives = teamDrive;
            return request.Execute();
        }

        public void DeleteFilePermissions(string fileId, string permissionId, bool teamDrive)
        {
            var request = service.Permissions.Delete(fileId, permissionId);
            request.SupportsAllDrives = teamDrive;
            request.Execute();
        }
    }
}
