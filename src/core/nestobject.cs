using System.Threading;

namespace Nest.Core.Domain
{
    /// <summary>
    /// The base of every object in a <see cref="Domain.Context"/>, with a name, an optional owner and an Id of its own.
    /// </summary>
    public abstract class NestObject
    {
        /// <summary>
        /// The last Id given to an object.
        /// </summary>
        private static int lastId;

        /// <summary>
        /// The Id of this object, given when it is made and shared by no other object.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// The name of this object.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The optional owner of this object.
        /// </summary>
        public PlayerActor Owner { get; }

        /// <summary>
        /// The context this object lives in.
        /// </summary>
        public Context Context { get; set; }

        /// <summary>
        /// Constructs a new <see cref="NestObject"/> with an Id of its own.
        /// </summary>
        /// <param name="context">The <see cref="Domain.Context"/> instance.</param>
        /// <param name="name">The name of the object.</param>
        /// <param name="owner">The optional owner of the object.</param>
        protected NestObject(Context context, string name, PlayerActor owner = null)
        {
            // The Id comes from a shared counter, since objects may be made with a null context.
            this.Id = Interlocked.Increment(ref lastId);
            this.Context = context;
            this.Name = name;
            this.Owner = owner;
        }
    }
}
