/*
 * Gives entities a Guid identity with equality and hashing that stay stable across saving. Two
 * saved entities of the same generic base are equal when their Ids match. Unsaved ones, whose Id
 * is Guid.Empty, compare by reference. GetHashCode caches the first hash taken while transient, so
 * an object placed in a set before saving keeps its bucket after it gets an Id.
 */
using System;

namespace RecordingApp.Core.DataModel.Entities
{
    public abstract class EntityBase
    {
        /// <summary>
        /// Set only when a hash is first taken while the entity is transient. After that it always
        /// overrides the Id-based hash.
        /// </summary>
        private int? oldHashCode;

        public virtual Guid Id { get; set; }

        public override int GetHashCode()
        {
            // Once we have a hash code we'll never change it
            if (oldHashCode.HasValue)
                return oldHashCode.Value;

            bool thisIsTransient = Equals(Id, Guid.Empty);

            // When this instance is transient, we use the base GetHashCode()
            // and remember it, so an instance can NEVER change its hash code.
            if (thisIsTransient)
            {
                oldHashCode = base.GetHashCode();
                return oldHashCode.Value;
            }

            // When an Id is already assigned at the first call, the hash follows the Id and is not
            // cached.
            return Id.GetHashCode();
        }

        internal static readonly Type BaseEntityType = typeof(EntityBase);

        public static bool IsEntity(Type t)
        {
            // True for any type deriving from EntityBase, directly or through EntityBase<T>, and
            // false for EntityBase itself.
            return t.IsSubclassOf(BaseEntityType);
        }
    }

    public abstract class EntityBase<TEntity> : EntityBase where TEntity : class
    {
        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param>
        /// <filterpriority>2</filterpriority>
        public override bool Equals(object obj)
        {
            // The cast is to this same generic base, so an Account and a Case with equal Ids are
            // never equal.
            var that = obj as EntityBase<TEntity>;

            if (that == null)
                return false;

            bool thatIsTransient = Equals(that.Id, Guid.Empty);
            bool thisIsTransient = Equals(Id, Guid.Empty);

            // When both instances are transient we use reference equality, since both instances
            // would need an Id to compare by value.
            if (thisIsTransient && thatIsTransient)
                return ReferenceEquals(that, this);

            // Reached when at least one side is saved. If the other side is transient, its empty
            // Id makes the result false.
            return that.Id.Equals(Id);
        }

        public static bool operator ==(EntityBase<TEntity> first, EntityBase<TEntity> second)
        {
            // The static object.Equals handles nulls: two nulls are equal, one null is not, and
            // otherwise the override above decides.
            return Equals(first, second);
        }

        public static bool operator !=(EntityBase<TEntity> first, EntityBase<TEntity> second)
        {
            return !(first == second);
        }
    }
}
