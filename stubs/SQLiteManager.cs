// Stand-in for the maker's shared library Garretor.Dispenser.Managers.SQLiteManagers, not to be had here:
// the base class of GlobalUserManager, with only the constructor it calls.
using Garretor.Entities;
using Garretor.Repositories;

namespace Garretor.Dispenser.Managers.SQLiteManagers
{
    public abstract class SQLiteManager<T> where T : Entity
    {
        protected SQLiteManager(IRepository repository)
        {
        }
    }
}
