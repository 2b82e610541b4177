using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;



namespace BRARIMEX.Collections
{
	/// <summary>
	/// Предоставляет фабричные методы для создания коллекций односвязного массива представленных в классе SinglyLinkArray&lt;T&gt;.
	/// </summary>
	public class SinglyLinkArray
	{
		public static SinglyLinkArray<T> Create< T >( IEnumerable<T> source )
		{
			return new SinglyLinkArray<T>( source );
		}
	}


	/// <summary>
	/// Представляет массив односвязных узлов.
	/// </summary>
	public class SinglyLinkArray< T > : IEnumerable
	{
		/// <summary>
		/// Slot encoding for next: a value of zero or more links to the next live slot, and a slot
		/// whose next equals its own index is the tail. A negative value marks a free slot and
		/// holds the negated index to continue from.
		/// </summary>
		public struct Node
		{
			public T	value;

			public int	next;


			public Node( T value , int next )
			{
				this.value = value;
				this.next = next;
			}



			internal void Get( out T value , out int next )
			{
				value = this.value;
				next = this.next;
			}

			internal void Set( T value , int next )
			{
				this.value = value;
				this.next = next;
			}

			internal int Modify( T value , int next )
			{
				var result = this.next;
				this.next = next;
				this.value = value;
				// Returns the old link as non-negative, so Clear can walk the chain whether slots
				// were live or already freed.
				return result >= 0 ? result : -result;
			}



			internal int Clear()
			{
				value = default( T );
				var result = (this.next);
				// Negating frees the slot but keeps the link recoverable. Zero stays zero, so slot
				// 0 cannot be marked free this way.
				if ( next > 0 )
					next = -next;
				return result;
			}



			public override string ToString()
			{
				return "value: " + value + " next: " + next;
			}
		}



		#region containers
		/// <summary>
		/// Перечислитель для односвязного массива <see cref="T:BRARIMEX.Collections.SinglyLinkArray`1" />.
		/// </summary>
		public struct Enumerator : IEnumerator
		{
			#region variables
			private int index;

			private int now; //позиция на элементе матрицы, который еще не прочитан
			private int next;
			private int size;

			private bool canMoveNext;


			/// <summary>
			/// Copy of the tail value taken at construction. If the tail slot holds something else
			/// later, the collection changed and enumeration stops.
			/// </summary>
			private readonly T eofValue; //значение для последнего элемента матрицы... в которое его обернули при записи
			private readonly int tail;
			private readonly SinglyLinkArray<T> collection;

			public T current;
			#endregion variables



			#region constructor
			/// <summary>
			/// Инициализирует новый экземпляр структуры <see cref="T:BRARIMEX.Collections.SinglyLinkArray`1.Enumerator" /> определенной односвязной матрицы.
			/// </summary>
			public Enumerator( SinglyLinkArray<T> collection )
			{
				index = -1;
				current = default( T );

				this.collection = collection;
				if ( collection != null )
				{
					size = collection.size;

					canMoveNext = size > 0;
					if ( canMoveNext )
					{
						tail = collection.tail;
						now = next = collection.head;
						eofValue = collection.array[ tail ].value;
					}
					else
					{
						now = tail = next = 0;
						eofValue = default( T );
					}
				}
				else
				{
					size = now = next = tail = 0;
					canMoveNext = false;
					current = default( T );
					eofValue = default( T );
				}
			}


			#endregion constructor



			object IEnumerator.Current { get { return this.current; } }



			/// <summary>
			/// Перемещает перечислитель к следующему элементу односвязной коллекции <see cref="T:BRARIMEX.Collections.SinglyLinkArray`1" />.
			/// </summary>
			public bool MoveNext()
			{
				if ( !canMoveNext )
					return false;

				var nextValue = collection.array[ next ].next;
				// Tries to notice a removal that happened during enumeration and shrinks the
				// expected count to match.
				if ( nextValue < 0 && collection.array[ now ].next != next )
					size--;


				if ( next >= collection.capacity )
					return canMoveNext = false;
				if ( index + 1 >= size )
					return canMoveNext = false;

				while ( canMoveNext )
				{
					now = next > 0 ? next : -next;
					collection.array[ now ].Get( out current , out next );
					if ( next >= 0 ) //стоим на весу элементе
					{
						if ( now != tail )
						{
							// Outside the tail, a self-link means a broken chain, so enumeration
							// ends.
							if ( now == next ) //обрыв цепочки, т.к. значение switch указывающий следующую позицию - содержит ее.
								return canMoveNext = false;
						}
						else
						{
							if ( !EqualityComparer< T >.Default.Equals( this.current , eofValue ) ) //последний добавленный элемент представлен значением по умолчанию.
							{
								current = default( T );
								return canMoveNext = false;
							}
							// Reaching the tail pushes index to the end so the next MoveNext
							// stops.
							index = size;
						}

						index++;
						return canMoveNext;
					}
					//стоим либо на пустом элементе, либо на оборванном
					if ( now == -next )
						return canMoveNext = false;
					if ( next >= collection.capacity )
						return this.canMoveNext = false;
					if ( index + 1 >= size )
						return canMoveNext = false;

				}

				return true;
			}

			public void Reset()
			{
			}

			public T Current { get { return this.current; } }
		}
		#endregion containers



		#region variables
		protected Node[] array;

		protected int head;
		protected int tail;
		protected int next;


		protected int size;
		protected int capacity;
		#endregion variables



		#region constructors
		public SinglyLinkArray()
		{
			// An empty array leaves tail at 0, and Enqueue links the tail only when tail is at
			// least 0.
			this.array = Arrays< Node >.Empty;
		}


		public SinglyLinkArray( IEnumerable< T > source )
		{
			IEnumerator enumerator = source.GetEnumerator();

			while ( enumerator.MoveNext() )
				Enqueue( (T)enumerator.Current );
		}


		public SinglyLinkArray( T[] source )
		{
			// An empty array leaves the collection empty, as the parameterless constructor does.
			if ( source.Length == 0 )
			{
				this.array = Arrays< Node >.Empty;
				return;
			}
			size = capacity = source.Length;

			tail = size - 1;
			array = new Node[ size ];
			for ( var order = 0 ; order < tail ; order++ )
				array[ order ].Set( source[ order ] , order + 1 );
			// The last element links to itself, which marks it as the tail.
			array[ tail ].Set( source[ tail ] , tail );
		}
		#endregion constructors



		IEnumerator IEnumerable.GetEnumerator()
		{
			return new Enumerator( this );
		}


		#region properties
		/// <summary>
		/// Возвращает позицию, по которой хранится первый элемент коллекции.
		/// </summary>
		public int Head { get { return head; } }


		/// <summary>
		/// Возвращает позицию, по которой хранится последний (законченный элемент) коллекции.
		/// </summary>
		public int Tail { get { return tail; } }


		/// <summary>
		/// Возвращает количество элементов в коллекции.
		/// </summary>
		public int Count { get { return size; } }


		/// <summary>
		/// Возвращает общее количество элементов, когда либо хранившихся в коллекции. Емкость увеличивается автоматически, по мере добавления новых элементов, 
		/// при этом элементы не перемещаются, т.е. все добавленные данные сохраняются.
		/// </summary>
		public int Capacity { get { return capacity; } }
		#endregion properties



		#region public methods
		/// <summary>
		/// Добавляет элемент в конец коллекции <see cref="T:BRARIMEX.Collections.SinglyLinkArray`1" />.
		/// <para>Элемент добавляется в конец последовательности элементов, так чтобы он стал новым значением <see cref="T:BRARIMEX.Collections.SinglyLinkArray`1" />.</para>
		/// </summary>
		/// <param name="value">Добавляемый элемент.</param>
		public void Enqueue( T value )
		{
			// After a grow, new items go straight to index size because growth keeps existing
			// slots in place. Example: size 4, capacity 8 puts the item at slot 4 and sets next to
			// 5.
			if ( Grow( size + 1 ) ) //изменялась емкость
			{
				capacity = array.Length;

				next = size + 1;
				if ( tail >= 0 )
					array[ tail ].next = size;

				tail = size;
				array[ tail ].value = value;
				array[ tail ].next = tail;
			}
			else
			{
				if ( tail >= 0 )
					array[ tail ].next = next;

				tail = next;
				array[ tail ].value = value;
				array[ tail ].next = tail;

				// Finds the next free slot starting from the new tail and wraps around the array.
				next = GetNextFree( tail );
			}

			size++;
		}



		/// <summary>
		/// Определяет, содержится ли элемент в <see cref="T:BRARIMEX.Collections.SinglyLinkArray`1" />.
		/// </summary>
		public bool Contains( T value )
		{
			return IndexOf( value ) >= 0;
		}



		/// <summary>
		/// Запрашивает позицию определенного элемента; если значение не найдено, то возвращается значение <c>-1</c>.
		/// </summary>
		public int IndexOf( T value )
		{
			var comparer = EqualityComparer<T>.Default;

			var step = 0;
			var now = head;
			// Walks by link count, not by array index, so freed slots are skipped. The result is a
			// slot position, not a sequence index.
			while ( step < size )
			{
				var node = array[ now ];
				if ( comparer.Equals( value , node.value ) )
					return now;

				now = node.next;
				step++;
			}

			return -1;
		}



		/// <summary>
		/// Удаляет первое вхождение указанного значения из <see cref="T:BRARIMEX.Collections.SinglyLinkArray`1" /> при помощи компаратора по умолчанию.
		/// </summary>
		/// <param name="value">Удаляемое значение. Для ссылочных типов это может быть значение <see langword="null" />, которое является значением по умолчанию для ссылочных типов.</param>
		/// <returns>Значение <see langword="true" />, если value удалено из <see cref="T:BRARIMEX.Collections.SinglyLinkArray`1" />, в противном случае — значение <see langword="false" />.</returns>
		public bool Remove( T value )
		{
			return Remove( value , EqualityComparer<T>.Default );
		}



		/// <summary>
		/// Удаляет первое вхождение указанного значения из <see cref="T:BRARIMEX.Collections.SinglyLinkArray`1" /> 
		/// с помощью реализации делегата <see cref="T:System.Collections.Generic.IEqualityComparer`1" />, переданного в качестве аргумента.
		/// </summary>
		/// <param name="value">Удаляемое значение. Для ссылочных типов это может быть значение <see langword="null" />, которое является значением по умолчанию для ссылочных типов.</param>
		/// <param name="equality">Реализация интерфейса <see cref="T:System.Collections.Generic.IEqualityComparer`1" />, используемого для проверки равенства значений.</param>
		/// <returns>Значение <see langword="true" />, если value удалено из <see cref="T:BRARIMEX.Collections.SinglyLinkArray`1" />, в противном случае — значение <see langword="false" />.</returns>
		public bool Remove( T value , IEqualityComparer< T > equality )
		{
			if ( size < 0 )
				return false;

			var previous = -1;
			var now = head;

			for ( var remain = 0 ; remain < size ; remain++ )
			{
				var node = array[ now ];
				if ( equality.Equals( node.value , value ) )
				{
					// Delete needs the predecessor to relink the chain, which is why the loop
					// keeps previous.
					Delete( previous , now );
					return true;
				}

				previous = now;
				now = node.next;
			}
			return false;
		}



		/// <summary>
		/// Удаляет первый элемент, совпадающий с заданным делегатом predicate.
		/// </summary>
		/// <returns>Значение <see langword="true" />, если элемент успешно удален; в противном случае — значение <see langword="false" />. Этот метод также возвращает значение <see langword="false" />, если элемент не найден в <see cref="T:BRARIMEX.Collections.SinglyLinkArray`1" />.</returns>
		public bool Remove( Predicate<T> predicate )
		{
			if ( size < 0 )
				return false;

			var previus = -1;
			var now = head;

			for ( var disposed = 0 ; disposed < size ; disposed++ )
			{
				var node = array[ now ];
				if ( predicate( node.value ) )
				{
					Delete( previus , now );
					return true;
				}
				previus = now;
				now = node.next;
			}

			return false;
		}



		/// <summary>
		/// Удаляет все элементы, которые соответствуют условиям, определенным заданным делегатом predicate. 
		/// </summary>
		/// <returns>Количество элементов, удаленных из <see cref="T:BRARIMEX.Collections.SinglyLinkArray`1" />.</returns>
		public int RemoveAll( Predicate<T> predicate )
		{
			if ( size < 0 )
				return 0;

			var previus = -1;
			var index = 0;
			var now = head;

			var count = size;
			// The loop compares against the size taken before any deletion, while index
			// keeps counting visited nodes.
			while ( index < count )
			{
				var node = array[ now ];
				if ( predicate( node.value ) )
					Delete( previus , now );
				else
					previus = now;

				// The link is read from the copy taken before Delete, because Delete rewrites the
				// slot's next field.
				now = node.next;
				index++;
			}

			return count - size;
		}



		/// <summary>
		/// <para>Удаляет все элементы из <see cref="T:BRARIMEX.Collections.SinglyLinkArray`1" />.</para>
		/// </summary>
		public void Clear()
		{
			var i = 0;
			var pos = head;
			while ( i < size )
			{
				// Each step stores the negated position as the slot's next and follows the old
				// link, freeing the slot while walking on.
				pos = array[ pos ].Modify( default( T ) , -pos );
				i++;
			}
			// Capacity and the array are kept, so later Enqueues reuse the slots.
			head = size = next = tail = 0;
		}
		#endregion public methods



		#region protected methods
		protected bool Grow( int nextCapacity )
		{
			if ( !ArrayTools.GrowPow2< Node >( ref array , size , nextCapacity ) )
				return false;

			// Fresh slots are marked free by storing negated indices; slot 0 gets 0, which reads
			// as not negative.
			for ( var order = size ; order < array.Length ; order++ )
				array[ order ].next = -order;

			return true;
		}


		protected void Delete( int previous , int position )
		{
			if ( position == head )
				head = array[ head ].next;
			else if ( position == tail )
				tail = previous;
			else
				array[ previous ].next = array[ position ].next;




			// When the array was full there was no free slot, so the slot just vacated becomes the
			// next free one.
			if ( size == capacity )
				next = position;

			size--;
			if ( size == 0 )
				head = size = next = tail = 0;


			//если в ссылочном приеме была указана позиция, дальнейшая область свободной памяти которой вне границ массива - отобразить размерность таковой
			var nextValue = array[ position ].next;
			// A link of 0 is turned into capacity so the freed slot does not read as pointing back
			// to slot 0.
			if ( nextValue == 0 )
				nextValue = capacity;
			else if ( nextValue > 0 && nextValue < capacity )
				nextValue = -nextValue;
			array[ position ].next = nextValue;
			array[ position ].value = default( T );
		}


		private int GetNextFree( int offset )
		{
			// A full array has no free slot, so the negated offset is returned as a marker.
			if ( size >= capacity )
				return -offset;

			var step = 0;
			while ( step < capacity )
			{
				var value = array[ offset ].next;
				// A negative link or one at or above capacity marks a free slot.
				if ( value < 0 || value >= capacity )
					return offset;

				step++;
				// ReSharper disable once RedundantAssignment
				offset = ( offset = offset + 1 ) % capacity;
			}
			return capacity;
		}
		#endregion protected methods


		[Conditional( "SINGLY_LINK_TRACKER" )]
		private void InitializeTracker(){}



		public Enumerator GetEnumerator()
		{
			return new Enumerator( this );
		}
		
	}
}
