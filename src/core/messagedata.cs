using System;

namespace Nest.Core.Domain.Data
{
    /// <summary>
    /// The base of all data objects which are sent in messages.
    /// </summary>
    [Serializable]
    public abstract class MessageData
    {
    }
}
