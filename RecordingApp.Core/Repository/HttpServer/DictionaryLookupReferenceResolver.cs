/*
 * Keeps registered entities in memory, with one Guid-keyed dictionary per entity type, so an
 * entity can later be found by its type and id.
 */
using RecordingApp.Core.DataModel;
using RecordingApp.Core.DataModel.Entities;
using System;
using System.Collections;
using System.Collections.Generic;

namespace RecordingApp.Core.Repository.HttpServer
{
  public class DictionaryLookupReferenceResolver : IEntityReferenceResolver
  {
    /// <summary>
    /// Values are typed as the non-generic IDictionary so one map can hold dictionaries for
    /// different T.
    /// </summary>
    private readonly IDictionary<Type, IDictionary> lookup = new Dictionary<Type, IDictionary>();

    private IDictionary<Guid, T> GetLookup<T>() where T : EntityBase<T>
    {
      var type = typeof(T);

      if (!this.lookup.ContainsKey(type))
      {
        this.lookup[type] = new Dictionary<Guid, T>();
      }

      // The cast holds because only this method adds entries, always a Dictionary<Guid, T> under
      // typeof(T).
      return (IDictionary<Guid, T>)this.lookup[type];
    }

    public T Resolve<T>(Guid id) where T : EntityBase<T>
    {
      // Looking up an id that was never registered throws KeyNotFoundException.
      return this.GetLookup<T>()[id];
    }

    public void Register<T>(T entity) where T : EntityBase<T>
    {
      // Registering an entity with an id already present replaces the earlier entity.
      this.GetLookup<T>()[entity.Id] = entity;
    }

    public ICollection<T> GetAll<T>() where T : EntityBase<T>
    {
      // Returns the dictionary's live Values view, which reflects later registrations.
      return this.GetLookup<T>().Values;
    }
  }
}
