/*
 * A UI component that takes its resources (by the ids it holds) from a resource loader.
 */
public interface IResourceOwner
{
    void LoadResource(IResourceLoader loader);
}
