/*
 * Overrides a value owned elsewhere, reading and writing it through get and set delegates, and
 * keeps a stack of the values it replaced. Redifine pushes the current value and sets the new one.
 * Back pops and restores the latest saved value, and Recover restores the oldest one and drops the
 * rest. Clear drops the history without writing anything.
 */
namespace BRARIMEX.Collections
{
    using System;

    public class ExternalOverride<T>
    {
        protected int              size;
        protected T[]              history;
        protected Func<T> @get;
        protected Action<T>        @set;
        
        public ExternalOverride(Func<T> @get, Action<T> @set)
        {
            this.@get = @get;
            this.@set = @set;
        }

        public T Now => this.@get();
        
        /// <summary>
        /// history[0] holds the value read before the first Redifine since the history was last
        /// emptied. With no history, the current value is returned.
        /// </summary>
        public T Initial => (this.size > 0) ? this.history[0] : this.@get();

        public int Count => this.size;

        public void Redifine(T value)
        {
            ArrayTools.GrowPow2( ref this.history, this.size, this.size + 1 );
            this.history[this.size++] = this.@get();
            
            this.@set( value );
        }

        public bool Back()
        {
            if(this.size < 1)
                return false;

            var value = this.history[this.size -= 1];
            this.history[this.size] = default(T);
            
            this.@set( value );
            
            return true;
        }

        public bool Recover()
        {
            if(this.size < 1)
                return false;

            var value = this.history[0];
            Array.Clear( this.history, 0, this.size );
            this.size = 0;
            
            this.@set( value );

            return true;
        }

        public void Clear()
        {
            if(this.size < 1)
                return;

            Array.Clear( this.history, 0, this.size );
            this.size = 0;
        }
    }
}
