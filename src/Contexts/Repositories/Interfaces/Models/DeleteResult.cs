/*
 * Carries the number of rows a delete affected; equality, hashing, summing and truth tests all
 * depend on that count alone.
 */
using System.Collections.Generic;
using System.Linq;

namespace Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces.Models
{
    
    public class DeleteResult
    {
        public DeleteResult(): this(0) { }

        public DeleteResult(int count)
        {
            this.Count = count;
        }

        public int Count { get; }

        public override bool Equals(object obj)
        {
            if(ReferenceEquals(this, obj)) return true;
            if(obj == null) return false;
            return obj is DeleteResult other && Count == other.Count;
        }

        public override int GetHashCode()
        {
            return Count;
        }

        public static DeleteResult NoDeleted() => new DeleteResult(0);

        /// <summary>
        /// Enumerates the sequence once to count it; for example, three deleted objects give a
        /// Count of 3.
        /// </summary>
        public static DeleteResult Deleted(IEnumerable<object> deleted) => new DeleteResult(deleted.Count());

        /// <summary>
        /// For example, Count 2 plus Count 3 gives a new result with Count 5, leaving both operands
        /// unchanged.
        /// </summary>
        public static DeleteResult operator +(DeleteResult left, DeleteResult right) => new DeleteResult(left.Count + right.Count);

        /// <summary>
        /// Lets a result stand in a condition: a Count of 0 is false and any other count is true.
        /// </summary>
        public static implicit operator bool(DeleteResult source) => source.Count != 0;
    }
}
