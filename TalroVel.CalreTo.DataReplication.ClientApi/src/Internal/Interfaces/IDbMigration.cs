using System.Data.SQLite;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Interfaces
{
    /// <summary>
    /// Describes a database migration - a series of steps
    /// that should be performed to evolve the database
    /// from one version to the next.
    /// </summary>
    public interface IDbMigration
    {
        /// <summary>
        /// Gets the database version that this
        /// migration will upgrade the database *to*
        /// after a successful run of <see cref="Up"/>.
        /// </summary>
        double Version { get; }

        /// <summary>
        /// Code that will run when the migration and any migrations
        /// before it have not been peformed yet, in the prescribed order.
        /// </summary>
        void Up(SQLiteConnection db);
    }
}
