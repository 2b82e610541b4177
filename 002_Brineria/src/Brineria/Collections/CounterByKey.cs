/*
 * Keeps an integer tally per key and notifies ValueChanged listeners whenever Modify changes a
 * tally; the indexer and Clear change values without notifying.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BRARIMEX;
using BRARIMEX.Collections;
namespace Brineria.Collections
{
    public class CounterByKey<TKey> 
    {
        private TKey _notifyKey;
        public Dictionary<TKey, int> values;
        protected EventList<Action<CounterByKey<TKey>, TKey>> valueChanged;

        public CounterByKey()
        {
            values = new Dictionary<TKey, int>();
        }
        public EventList<Action<CounterByKey<TKey>, TKey>> ValueChanged { get { return valueChanged; } set { valueChanged = value; } }

        public int this[TKey key]
        {
            // Throws KeyNotFoundException for a key that was never set, unlike Modify.
            get { return values[key]; }
            set { values[key] = value; }
        }

        public virtual bool Modify(TKey key, int deltaValue)
        {
            // A zero delta returns false and raises no event.
            if (deltaValue == 0) return false;
            int value;
            // An absent key reads as 0: Modify(k, 3) then Modify(k, -5) leaves -2, with no lower
            // bound.
            values.TryGetValue(key, out value);
            values[key] = value + deltaValue;

            Notify(key);
            return true;
        }

        public void Clear()
        {
            values.Clear();
        }

        public override string ToString()
        {
            var sb = StringBuilderPool.Lazy.Get();

            foreach (var item in values)
                sb.AppendFormat("{0}: {1}\n",item.Key, item.Value);

            return ObjectPoolCollections.LazyTextReturn(sb);
        }

        protected void Notify(TKey key)
        {
            if (valueChanged == null) return;
            _notifyKey = key;
        
            valueChanged.Execute(this, _notifyKey);
        }
    }
}
