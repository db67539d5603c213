// Replacement for Google's Drive v3 client library (Google.Apis.Drive.v3) and for Google Drive itself:
// the service hands sign-in and errors on to the served Google.Apis, and its requests work on one drive kept in memory.
using Google.Apis.Download;
using Google.Apis.Services;
using Google.Apis.Upload;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace Google.Apis.Drive.v3
{
    public class DriveService : BaseClientService
    {
        public static class Scope
        {
            public const string Drive = "https://www.googleapis.com/auth/drive";
            public const string DriveAppdata = "https://www.googleapis.com/auth/drive.appdata";
            public const string DriveFile = "https://www.googleapis.com/auth/drive.file";
            public const string DriveMetadata = "https://www.googleapis.com/auth/drive.metadata";
            public const string DriveMetadataReadonly = "https://www.googleapis.com/auth/drive.metadata.readonly";
            public const string DrivePhotosReadonly = "https://www.googleapis.com/auth/drive.photos.readonly";
            public const string DriveReadonly = "https://www.googleapis.com/auth/drive.readonly";
            public const string DriveScripts = "https://www.googleapis.com/auth/drive.scripts";
        }

        /// <summary>The drive: every file with its metadata, content and permissions, in the order they were made.</summary>
        internal static readonly List<Item> Drive = new List<Item>();

        /// <summary>
        /// The real service sends each request to Google over HTTP, but every instance here reads
        /// and writes one static in-memory list, so all services share a drive that lasts only as
        /// long as the process.
        /// </summary>
        public DriveService(Initializer initializer) : base(initializer)
        {
            Files = new FilesResource();
            Permissions = new PermissionsResource();
        }

        public FilesResource Files { get; }
        public PermissionsResource Permissions { get; }

        public override string Name => "drive";
        public override string BaseUri => "https://www.googleapis.com/drive/v3/";
        public override string BasePath => "drive/v3/";
        public override IList<string> Features => new string[0];

        internal static GoogleApiException Error(HttpStatusCode status, string message) => new GoogleApiException("drive", message) { HttpStatusCode = status };

        internal static Item Find(string fileId) => Drive.Find(i => i.File.Id == fileId) ?? throw Error(HttpStatusCode.NotFound, $"File not found: {fileId}.");

        internal static string NewId() => Guid.NewGuid().ToString("N");

        /// <summary>A copy of the data, as a client gets it over the wire.</summary>
        internal static T Copy<T>(T data) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(data));
    }

    internal class Item
    {
        public Data.File File;
        public byte[] Content = new byte[0];
        public List<Data.Permission> Permissions = new List<Data.Permission>();
    }

    /// <summary>A request to the drive: its options, then Execute.</summary>
    public class DriveRequest<T>
    {
        internal Func<T> Run;

        public bool? SupportsAllDrives { get; set; }

        public T Execute() => Run();
    }

    public class FilesResource
    {
        public class GetRequest : DriveRequest<Data.File>
        {
            internal string FileId;

            /// <summary>
            /// Fields is ignored in this stub: Get always returns all five stored fields, where
            /// Drive returns only those asked for or a default few.
            /// </summary>
            public string Fields { get; set; }

            public IDownloadProgress DownloadWithStatus(System.IO.Stream stream) => Progress.Of(() =>
            {
                var content = DriveService.Find(FileId).Content;
                stream.Write(content, 0, content.Length);
                return content.Length;
            });
        }

        public class UpdateRequest : DriveRequest<Data.File>
        {
            public string AddParents { get; set; }
            public string RemoveParents { get; set; }
        }

        public class ListRequest : DriveRequest<Data.FileList>
        {
            public string Q { get; set; }
            public int? PageSize { get; set; }
            public string PageToken { get; set; }
            public bool? IncludeItemsFromAllDrives { get; set; }
        }

        public class MediaUpload
        {
            internal Func<Data.File> Run;

            public Data.File ResponseBody { get; private set; }

            public IUploadProgress Upload() => Progress.Of(() => DriveService.Find((ResponseBody = Run()).Id).Content.Length);
        }

        public DriveRequest<Data.File> Create(Data.File body) => new DriveRequest<Data.File> { Run = () => Put(body, new byte[0], null) };

        public MediaUpload Create(Data.File body, System.IO.Stream stream, string contentType) => new MediaUpload { Run = () => Put(body, Read(stream), contentType) };

        public GetRequest Get(string fileId) => new GetRequest { FileId = fileId, Run = () => DriveService.Copy(DriveService.Find(fileId).File) };

        public DriveRequest<Data.File> Copy(Data.File body, string fileId) => new DriveRequest<Data.File>
        {
            Run = () =>
            {
                var item = DriveService.Find(fileId);
                var file = DriveService.Copy(item.File);
                file.Name = body.Name ?? "Copy of " + file.Name;
                file.Parents = body.Parents ?? file.Parents;
                return Put(file, item.Content, null);
            }
        };

        public UpdateRequest Update(Data.File body, string fileId)
        {
            var request = new UpdateRequest();
            request.Run = () =>
            {
                var file = DriveService.Find(fileId).File;
                file.Name = body.Name ?? file.Name;
                file.Description = body.Description ?? file.Description;
                file.MimeType = body.MimeType ?? file.MimeType;
                foreach (var parent in Ids(request.RemoveParents)) file.Parents.Remove(parent);
                foreach (var parent in Ids(request.AddParents)) file.Parents.Add(DriveService.Find(parent).File.Id);
                return DriveService.Copy(file);
            };
            return request;
        }

        public MediaUpload Update(Data.File body, string fileId, System.IO.Stream stream, string contentType) => new MediaUpload
        {
            Run = () =>
            {
                var file = Update(body, fileId).Execute();
                DriveService.Find(fileId).Content = Read(stream);
                return file;
            }
        };

        /// <summary>
        /// Only the item itself is removed here; when Drive deletes a folder it also deletes the
        /// descendants the user owns, but in this stub they stay, listing a parent that no longer
        /// exists.
        /// </summary>
        public DriveRequest<string> Delete(string fileId) => new DriveRequest<string> { Run = () => { DriveService.Drive.Remove(DriveService.Find(fileId)); return ""; } };

        public ListRequest List()
        {
            var request = new ListRequest();
            request.Run = () =>
            {
                var matches = Query(request.Q);
                var found = DriveService.Drive.Select(i => i.File).Where(matches).ToList();
                var start = int.Parse(request.PageToken ?? "0");
                var count = Math.Min(request.PageSize ?? 100, 1000);
                return new Data.FileList
                {
                    Files = found.Skip(start).Take(count).Select(DriveService.Copy).ToList(),
                    NextPageToken = start + count < found.Count ? (start + count).ToString() : null,
                };
            };
            return request;
        }

        static Data.File Put(Data.File body, byte[] content, string contentType)
        {
            var file = DriveService.Copy(body);
            file.Id = DriveService.NewId();
            file.Name = file.Name ?? "Untitled";
            file.MimeType = file.MimeType ?? contentType ?? "application/octet-stream";
            file.Parents = (file.Parents ?? new List<string>()).Select(p => DriveService.Find(p).File.Id).ToList();
            DriveService.Drive.Add(new Item { File = file, Content = content });
            return DriveService.Copy(file);
        }

        static byte[] Read(System.IO.Stream stream)
        {
            var buffer = new System.IO.MemoryStream();
            stream.CopyTo(buffer);
            return buffer.ToArray();
        }

        static IEnumerable<string> Ids(string list) => (list ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// This stub accepts only name, mimeType and trashed tests with =, != or contains, and 'id'
        /// in parents, joined by and; Drive's other fields and its or and not fail here as a bad
        /// request.
        /// </summary>
        static readonly Regex Clause = new Regex(
            @"\G\s*(?:(?<field>name|mimeType|trashed)\s*(?<op>=|!=|contains)\s*(?:'(?<value>(?:[^'\\]|\\.)*)'|(?<value>true|false))|'(?<value>(?:[^'\\]|\\.)*)'\s+(?<op>in)\s+parents)\s*(?:and\b|$)");

        /// <summary>The test of a Drive query: clauses on name, mimeType, parents and trashed, joined by and.</summary>
        static Func<Data.File, bool> Query(string q)
        {
            var clauses = Clause.Matches(q ?? "").Cast<Match>().ToList();
            if (clauses.Sum(c => c.Length) != (q ?? "").Length) throw DriveService.Error(HttpStatusCode.BadRequest, $"Invalid query: {q}");
            return file => clauses.All(c =>
            {
                var value = Regex.Replace(c.Groups["value"].Value, @"\\(.)", "$1");
                var field = c.Groups["field"].Value;
                // trashed always reads as false, since this drive keeps no trash.
                var actual = field == "name" ? file.Name : field == "mimeType" ? file.MimeType : "false";
                switch (c.Groups["op"].Value)
                {
                    case "in": return file.Parents.Contains(value);
                    case "=": return actual == value;
                    case "!=": return actual != value;
                    // contains matches any substring, ignoring case, whereas Drive matches name
                    // terms by prefix only.
                    default: return actual.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
                }
            });
        }
    }

    public class PermissionsResource
    {
        public class CreateRequest : DriveRequest<Data.Permission>
        {
            public string EmailMessage { get; set; }
            public bool? SendNotificationEmail { get; set; }
            public bool? UseDomainAdminAccess { get; set; }
        }

        public class UpdateRequest : DriveRequest<Data.Permission>
        {
            public bool? RemoveExpiration { get; set; }
            public bool? UseDomainAdminAccess { get; set; }
        }

        /// <summary>
        /// EmailMessage and SendNotificationEmail are ignored and no mail is sent, whereas Drive by
        /// default notifies a user or group that is given access.
        /// </summary>
        public CreateRequest Create(Data.Permission body, string fileId) => new CreateRequest
        {
            Run = () =>
            {
                var permission = DriveService.Copy(body);
                permission.Id = body.Type == "anyone" ? "anyoneWithLink" : DriveService.NewId();
                DriveService.Find(fileId).Permissions.Add(permission);
                return DriveService.Copy(permission);
            }
        };

        public DriveRequest<Data.PermissionList> List(string fileId) => new DriveRequest<Data.PermissionList>
        {
            Run = () => new Data.PermissionList { Permissions = DriveService.Find(fileId).Permissions.Select(DriveService.Copy).ToList() }
        };

        public UpdateRequest Update(Data.Permission body, string fileId, string permissionId)
        {
            var request = new UpdateRequest();
            request.Run = () =>
            {
                var permission = Find(fileId, permissionId);
                permission.Role = body.Role ?? permission.Role;
                permission.Domain = body.Domain ?? permission.Domain;
                permission.ExpirationTime = request.RemoveExpiration == true ? null : body.ExpirationTime ?? permission.ExpirationTime;
                return DriveService.Copy(permission);
            };
            return request;
        }

        public DriveRequest<string> Delete(string fileId, string permissionId) => new DriveRequest<string>
        {
            Run = () => { DriveService.Find(fileId).Permissions.Remove(Find(fileId, permissionId)); return ""; }
        };

        static Data.Permission Find(string fileId, string permissionId) =>
            DriveService.Find(fileId).Permissions.Find(p => p.Id == permissionId) ?? throw DriveService.Error(HttpStatusCode.NotFound, $"Permission not found: {permissionId}.");
    }

    /// <summary>How an upload or a download went: completed, or failed with the drive's error.</summary>
    class Progress : IUploadProgress, IDownloadProgress
    {
        public Exception Exception { get; private set; }
        long bytes;

        UploadStatus IUploadProgress.Status => Exception == null ? UploadStatus.Completed : UploadStatus.Failed;
        DownloadStatus IDownloadProgress.Status => Exception == null ? DownloadStatus.Completed : DownloadStatus.Failed;
        long IUploadProgress.BytesSent => bytes;
        long IDownloadProgress.BytesDownloaded => bytes;

        public static Progress Of(Func<long> transfer)
        {
            var progress = new Progress();
            try { progress.bytes = transfer(); }
            catch (GoogleApiException e) { progress.Exception = e; }
            return progress;
        }
    }
}
