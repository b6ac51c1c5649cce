/*
 * Contract for finding entities by Guid id, registering them, and listing all entities of one
 * type.
 */
using System;
using System.Collections.Generic;
using RecordingApp.Core.DataModel.Entities;

namespace RecordingApp.Core.DataModel
{
	public interface IEntityReferenceResolver
	{
		T Resolve<T>(Guid id) where T : EntityBase<T>;

		void Register<T>(T entity) where T : EntityBase<T>;

		ICollection<T> GetAll<T>() where T : EntityBase<T>;
	}
}
