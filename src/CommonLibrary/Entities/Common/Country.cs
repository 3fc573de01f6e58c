/*
 * A country as a code and a display name. FileFactory builds one from each semicolon-separated
 * line of Countries.txt, and EntitiesHelper matches the codes ignoring case.
 */
namespace Fenlalio.CommonLibrary.Entities.Common
{
    public class Country
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
