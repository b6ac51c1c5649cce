/*
 * Static class for account queries; it declares no members.
 */
using NHibernate;
using NHibernate.Linq;
using RecordingApp.Core.DataModel.Entities;

namespace RecordingApp.Core.DataModel.Query
{
    public static class AccountQueries
    {
    }
}
