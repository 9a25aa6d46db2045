/*
 * Declares four read-only string properties: id, parent id, name and description.
 */
namespace PeachReporting.Core
{
    public interface IMvcPluginData
    {
        string Id { get; }
        string ParentId { get; }
        string Name { get; }
        string Description { get; }
    }
}
