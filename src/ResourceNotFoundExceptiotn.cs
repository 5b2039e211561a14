/// <summary>
/// Thrown when a resource that a builder needs could not be loaded.
/// </summary>
public class ResourceNotFoundExceptiotn : System.Exception
{
	public ResourceNotFoundExceptiotn(string message) : base(message)
	{
	}
}
