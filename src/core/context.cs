namespace Nest.Core.Domain
{
    /// <summary>
    /// The context that <see cref="NestObject"/> instances live in.
    /// </summary>
    public class Context
    {
    }
}
