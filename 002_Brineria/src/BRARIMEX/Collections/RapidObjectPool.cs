namespace BRARIMEX.Collections
{
	/// <summary>
	/// Набор предназначен для хранения объектов, создание и удаление которых требует больших ресурсов.
	/// Все методы реализованны максимально простым и безопасным способом. Т.е отсутствуют сложные проверки и лишние действия.
	/// Подразрозумевается, что набор будет использован с корректными данными. 
	/// Использование ошибочных данных - приводит к неопределенному результату.
	/// </summary>
	public class RapidObjectPool< T >: NativeObjectPool<T>, IObjectPool, IObjectPool< T > where T : class, new()
	{
		#region constructor
		public RapidObjectPool(){}
		public RapidObjectPool( int capacity ): base( capacity ){}
		#endregion constructor



		/// <summary>
		/// The number of instances held in the base array and ready for reuse.
		/// </summary>
		public int FreeCount { get{ return this.size; } }



		#region methods
		/// <summary>
		/// Создает и возвращает экземпляр объекта определенного типа, если в репозитории отсутствуют объекты; 
		/// в противном случае - возвращает объект из репозитория.
		/// </summary>
		public object GetObject()
		{
			return Get();
		}
		public int ReturnObject( object value )
		{
			if ( value == null )
				return -1;
			// Returns -2 for an object that is not a T, matching QuickObjectPool's codes. Unlike
			// that pool, a successful return always reports 0.
			if ( ( value as T ) == null )
				return -2;

			Return( value as T );
			return 0;
		}
	
		public int Return( T value )
		{
			if ( value == null )
				return -1;

			base.Return( value );
			return 0;
		}


		public int Clear()
		{
			var result = size;
			
			// Slots are nulled so the pool stops holding references to discarded instances.
			System.Array.Clear( array , 0 , size );
			size = 0;
			
			return result;
		}
		#endregion methods



		#region protected
		T IObjectPool< T >.Get()
		{
			return Get();
		}
		#endregion protected
	}
}
