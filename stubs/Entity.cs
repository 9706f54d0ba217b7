// Stand-in for the maker's shared library Garretor.Entities, not to be had here:
// the entity base class with the members this library reads.
using System;

namespace Garretor.Entities
{
    public abstract class Entity
    {
        public long Id { get; set; }
        public DateTime? CreationTime { get; set; } = DateTime.Now;
    }
}
