using System;
using UnityEngine;


namespace Brineria
{
    /// <summary>
    /// The container to store value than can be refreshed
    /// </summary>
    [Serializable]
    public class DirtyObject
	{
        [SerializeField]
		protected bool isDirty;

        public DirtyObject()
        {
        }
        public bool IsDirty
        {
            get { return isDirty; }
            set { if (value) SetDirty();else SetClean(); }
        }


        public void SetDirty()
		{
			isDirty = true;
		}
		public void SetClean()
		{
			isDirty = false;
		}
	}

    /// <summary>
    /// The container to store value than can be refreshed
    /// </summary>
    [Serializable]
    public class DirtyValue<T> : DirtyObject
    {
        [SerializeField]
        protected T value;
        /// <summary>
        /// Unity does not serialize delegates, so this must be assigned again after loading.
        /// </summary>
        public Func<DirtyValue<T>, T> cleaner;

        public DirtyValue()
		{
		}

        public T Value
        {
            get
            {
                // With no cleaner, or one that throws, the stale value is returned and the flag
                // stays set, so the next read retries.
                if (isDirty) Refresh(); // it refreshes on get by default
                return value;
            }
            set
            {
                if (BRARIMEX.Property.Set(ref this.value, value))
                {
                    SetClean();
                }
            }
        }


        /// <returns>
        /// TRUE in case when the refresh has happend.
        /// FALSE in otherwise case.
        /// </returns>
        public bool Refresh(bool force = false)
        {
            // force recomputes even a clean value.
            if (isDirty == false && force == false)return false;
            if (cleaner == null) return false;
            try
            {
                value = cleaner(this);
                SetClean();
                return true;
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                return false;
            }
        }
    }
}
