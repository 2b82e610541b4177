namespace Brineria.Data
{
	/// <summary>Defines 'Find' at <see cref="ISerializeableRepository{T, TKey}"/> should behave when ref is not resolved at first.</summary>
	public interface IRefPolicy
	{
		/// <summary>Recovery is preferred to 'find' or 'create' at <see cref="ISerializeableRepository{T, TKey}"/>.</summary>
		bool PreferRecovery { get; }
	}
}
