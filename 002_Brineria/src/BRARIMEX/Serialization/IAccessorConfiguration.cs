/*
 * Contracts for reading and writing named properties on untyped objects; IEntityPatcher adds a
 * primary-key name. IAccessorConfiguration is the fluent per-property setup. Its generic form
 * hides the non-generic OnModified with one returning the generic type, so chained calls keep the
 * entity type.
 */
using System;
using BRARIMEX.Runtime.Serialization;


namespace BRARIMEX.Serialization
{
	#region Setup: IEntityPatcher

	public interface IEntityPatcher : IPatcher
	{
		PackKey PrimaryKey { get; }
	}

	#endregion
	#region Setup: IPatcher

	public interface IPatcher
	{
		Type ObjectType { get; }
		Fact SetProperty(object instance, PackKey name, PackValue value);
		Fact GetProperty(object instance, PackKey name, out PackValue value);
	}

	#endregion


	#region Setup: IAccessorConfiguration

	public interface IAccessorConfiguration
	{
		PackKey Name { get; }

		IAccessorConfiguration AsPrimaryKey();
		IAccessorConfiguration OnModified(Action callback);
	}
		
	#endregion
	#region Setup: IAccessorConfiguration<TEntity>

	public interface IAccessorConfiguration<TEntity> : IAccessorConfiguration
	{
		new IAccessorConfiguration<TEntity> OnModified(Action callback);
		IAccessorConfiguration<TEntity> OnModified(Action<TEntity> callback);
	}
		
	#endregion
}
