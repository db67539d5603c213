// Replacement for Google's Drive v3 client library (Google.Apis.Drive.v3.Data): the data that the plug-in reads and writes.
using System;
using System.Collections.Generic;

namespace Google.Apis.Drive.v3.Data
{
    /// <summary>
    /// Drive's File carries many more fields, such as Size and CreatedTime; this stub keeps only
    /// five.
    /// </summary>
    public class File
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string MimeType { get; set; }
        public string Description { get; set; }
        public IList<string> Parents { get; set; }
    }

    public class FileList
    {
        public IList<File> Files { get; set; }
        public string NextPageToken { get; set; }
    }

    public class Permission
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string Role { get; set; }
        public string EmailAddress { get; set; }
        public string Domain { get; set; }
        public DateTime? ExpirationTime { get; set; }
    }

    public class PermissionList
    {
        public IList<Permission> Permissions { get; set; }
    }
}
