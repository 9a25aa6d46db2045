/*
 * Holds a parent id, name and description set through the constructor. It does not derive from
 * Attribute, so it is used as an ordinary object and cannot be placed on code.
 */
namespace PeachReporting.Core
{
    public class PluginMetadataAttribute
    {
        public PluginMetadataAttribute(string parent, string name, string description)
        {
            ParentId = parent;
            Name = name;
            Description = description;
        }

        public string ParentId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

}
