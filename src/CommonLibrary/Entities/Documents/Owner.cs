/*
 * Names one owner of a document or package by an owner-type string and a code. Document.Owners and
 * FenlalioPackage.PackageOwners hold lists of them.
 */
namespace Fenlalio.CommonLibrary.Entities.Documents
{
    public class Owner : EntityBase
    {
        public string OwnerType { get; set; }
        public string Code { get; set; }
    }
}
