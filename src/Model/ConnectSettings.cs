/*
 * Declares the ConnectionTypes, GaranteeTypes and Roles enums, which serve as fixed value sets.
 */
namespace Cyvevio.WelvaLin.GoogleDrive.Model
{
    public enum ConnectionTypes { Token, Client, ServiceAccount }

    public enum GaranteeTypes { user, group, domain, anyone }
    public enum Roles { reader, writer, owner, commenter }
}
