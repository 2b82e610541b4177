/*
 * Maps property names to getter and setter delegates for objects of type T, so code holding only
 * an object and a PackKey can read or write a property. Property registers or updates an entry and
 * returns it for fluent setup of the primary key and change callbacks. SetProperty and GetProperty
 * cast the instance to T, run the delegate and report the outcome as a Fact. Missing entries,
 * missing delegates and thrown exceptions are returned as Fact values instead of escaping.
 */
using System;
using System.Collections.Generic;
using BRARIMEX.Runtime.Serialization;


namespace BRARIMEX.Serialization
{
	public class ConfigurablePatcher<T> : IEntityPatcher
	{
		#region Implementation: Definitions

		/// <summary>
		/// One entry per property name; owner lets AsPrimaryKey write the name back to the patcher.
		/// </summary>
		protected class Accessor : IAccessorConfiguration<T>
		{
			public readonly PackKey name;
			public readonly ConfigurablePatcher<T> owner;

			public Func<T, PackValue> getter;
			public Func<T, PackValue, Fact> setter;
			public Brineria.MVCS.Signal<T> onModified;

			public Accessor(ConfigurablePatcher<T> owner, PackKey name)
			{
				this.owner = owner;
				this.name = name;
			}

			/// <summary>
			/// Explicit non-generic form; it adds to the same onModified signal as the generic
			/// overloads.
			/// </summary>
			IAccessorConfiguration IAccessorConfiguration.OnModified(Action callback)
			{
				onModified += callback;
				return this;
			}
			public PackKey Name
			{
				get { return name; }
			}
			/// <summary>
			/// Only one name is stored, so marking a second property replaces the first.
			/// </summary>
			public IAccessorConfiguration AsPrimaryKey()
			{
				owner.SetPrimaryKey(name);
				return this;
			}
			public IAccessorConfiguration<T> OnModified(Action callback)
			{
				onModified += callback;
				return this;
			}
			public IAccessorConfiguration<T> OnModified(Action<T> callback)
			{
				onModified += callback;
				return this;
			}
		}
		
		#endregion
		#region Implementation

		protected PackKey primaryKey;
		protected readonly Dictionary<PackKey, Accessor> accessors;

		public ConfigurablePatcher()
		{
			// Name lookups use the PackKey.Equality.Default comparer, so name matching follows
			// that comparer.
			accessors = new Dictionary<PackKey, Accessor>(PackKey.Equality.Default);
		}

		#endregion
		#region API

		public Type ObjectType
		{
			get { return typeof(T); }
		}
		public PackKey PrimaryKey
		{
			get { return primaryKey; }
		}

		/// <summary>
		/// Registering an existing name keeps its Accessor, including its onModified listeners, and
		/// only swaps the getter and setter.
		/// </summary>
		public IAccessorConfiguration<T> Property(PackKey name, Func<T, PackValue> getter, Func<T, PackValue, Fact> setter)
		{
			Accessor accessor;
			if (!accessors.TryGetValue(name, out accessor))
			{
				accessor = new Accessor(this, name);
				accessors[name] = accessor;
			}
			accessor.getter = getter;
			accessor.setter = setter;
			return accessor;
		}
		protected void SetPrimaryKey(PackKey name)
		{
			primaryKey = name;
		}

		public Fact SetProperty(object instance, PackKey name, PackValue value)
		{
			Accessor accessor;
			if (!accessors.TryGetValue(name, out accessor))
				return "Type doesn't provide info about property!";
			Func<T, PackValue, Fact> setter = accessor.setter;
			if (setter == null)
				return "Property doesn't provide setter!";
			try
			{
				// A wrong instance type throws here; the catch below turns that exception into the
				// returned Fact.
				T casted = (T)instance;
				Fact result = setter(casted, value);
				// A faulty setter result returns at once and skips the onModified dispatch.
				if (result.Faulty)
					return result;
				var onModified = accessor.onModified;
				// Listeners run inside the try, so one that throws makes SetProperty return the
				// exception even though the setter already applied the value.
				if (onModified != null && onModified.ListenersCount > 0)
					onModified.Dispatch(casted);
				return result;
			}
			catch (Exception ex)
			{
				return ex;
			}
		}
		public Fact GetProperty(object instance, PackKey name, out PackValue value)
		{
			// Reset first so that every failure path leaves value defined.
			value = PackValue.Empty;
			Accessor accessor;
			if (!accessors.TryGetValue(name, out accessor))
				return "Type doesn't provide info about property!";
			Func<T, PackValue> getter = accessor.getter;
			if (getter == null)
				return "Property doesn't provide getter!";
			try
			{
				value = getter((T)instance);
				return Fact.OK;
			}
			catch (Exception ex)
			{
				return ex;
			}
		}

		#endregion
	}
}
