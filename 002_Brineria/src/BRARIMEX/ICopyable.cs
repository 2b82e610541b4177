/*
 * Copy contracts: CopyFrom pulls state from another object, and CopyTo returns a copy that may
 * reuse the target passed in.
 */
namespace BRARIMEX
{
	#region Setup: ICopyableFrom<TObject>

	public interface ICopyableFrom<TObject>
	{
		void CopyFrom(TObject other);
	}
		
	#endregion
	#region Setup: ICopyable<TObject>

	public interface ICopyable<T>
	{
		T CopyTo(T other);
	}
		
	#endregion
}
