/*
 * Runs several commands as one unit on a connection: opens it if needed, binds all commands to a
 * single transaction, commits when every command succeeds, rolls back and rethrows on the first
 * failure, and restores the closed state only if it opened the connection itself.
 */
using System.Data.SqlClient;

namespace Zenlero.Extensions
{
    public static class SqlConnectionExtensions
    {
        /// <summary>
        /// Executes commands in transaction on the given connection.
        /// Commands don't have to have their <see cref="SqlCommand.Transaction"/> property initialized,
        /// it'll be overwritten (even if it's not empty).
        /// </summary>
        /// <param name="connection">Connection to use (will be opened and closed if necessary, don't have to have <see cref="SqlCommand.Transaction"/> initialized)</param>
        /// <param name="sqlCommands">Commands to be executed in transaction</param>
        /// <example>
        /// var procedure = new SqlCommand("dbo.myStoredProc");
        /// procedure.CommandType = CommandType.StoredProcedure;
        /// procedure.Parameters.Add(...)
        /// ...
        /// 
        /// var update = new SqlCommand("update anyTable set anyProperty = @anyValue");
        /// update.Parameters.Add(...)
        /// ...
        /// 
        /// var insert = new SqlCommand("insert into anyTable (anyProperty, x, y) values (@anyValue, @x, @y)";
        /// insert.Parameters.Add(...)
        /// ...
        /// 
        /// SqlConnection connection = ...
        /// ...
        /// 
        /// connection.DoTransaction(procedure, update, insert);
        /// </example>
        public static void DoTransaction(this SqlConnection connection, params SqlCommand[] sqlCommands)
        {   
            // HasFlag tests only the Open bit, so a connection that is open but busy counts as
            // open and is left open afterwards.
            var isOpen = connection.State.HasFlag(System.Data.ConnectionState.Open);
            // Remembering isOpen makes the finally block close only a connection this method
            // opened, leaving a caller's open connection as it was.
            if (!isOpen) connection.Open();
            
            try
            {
                var transaction = connection.BeginTransaction();
                // Each command must already have this connection as its Connection; only
                // Transaction is assigned here, replacing any earlier value.
                foreach (var c in sqlCommands) c.Transaction = transaction;

                // Commands run in array order, and a failure stops the rest, so no partial set of
                // changes survives; with no commands an empty transaction is begun and committed.
                try
                {
                    // execute all commands
                    foreach (var c in sqlCommands) c.ExecuteNonQuery();

                    // when everything went ok, commit
                    transaction.Commit();
                }
                catch
                {
                    // when anything went wrong, rollback
                    transaction.Rollback();
                    // Rethrowing with a bare throw keeps the original stack trace for the caller.
                    throw;
                }
            }
            finally
            {
                if (!isOpen) connection.Close();
            }
        }
    }
}
