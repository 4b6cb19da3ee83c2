namespace Nest.Core.Domain
{
    /// <summary>
    /// A player, who may own <see cref="NestObject"/> instances.
    /// </summary>
    public class PlayerActor
    {
    }
}
