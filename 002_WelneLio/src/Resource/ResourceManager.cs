namespace WelneLio.Resource
{
    /// <summary>
    /// The top provider of a set of resources; it serves them as a group does.
    /// </summary>
    public class ResourceManager : ResourceProviderGroup
    {
    }
}
